/*
 * Snapshots shape and player GameObjects into GameObjectProfile values and restores them later.
 * Save copies the transform, ShapeAction flags and Rigidbody2D motion, marking a profile MOVING
 * when a body exists and SLEEPING otherwise. Shapes are restored through SaveProfile.Load, which
 * finds the profile whose name equals the shape's GameObject name and applies it, or destroys the
 * shape when none matches. The player is restored separately from playerProfile through
 * LoadPlayer. When several profiles share a name, the first in the list wins.
 */
using UnityEngine;
using System.Collections.Generic;

public class SaveProfile
{
    /**************************************************************************************/
    /* CONSTANT                                                                           */
    public enum PROFILE_STATE
    {
        SLEEPING,
        MOVING,
        /// <summary>
        /// Save only ever assigns SLEEPING or MOVING, and Load acts only on those two.
        /// </summary>
        DEAD,
        COUNT
    }

    /**************************************************************************************/
    /* MEMBERS                                                                            */

    // list of all objects
    public List<GameObjectProfile> listShapesProfile;
    public GameObjectProfile playerProfile;
       
    /**************************************************************************************/
    /* STRUCT                                                                             */

    public struct GameObjectProfile
    {
        /// <summary>
        /// Private, so only Save sets it; a profile never saved keeps the default SLEEPING, value
        /// 0.
        /// </summary>
        private PROFILE_STATE state;

        public string name;
        public int life;
        public Vector3 position;
        public Quaternion rotation;

        public Vector3 velocity;
        public float angularVelocity;

        public bool killed;
        public float killedAlarm;

        public bool sleeping;
        public float awakeAlarm;

        /// <summary>
        /// Save changes this struct, so the caller must store the profile back afterwards; calling
        /// it on a copy, such as a foreach variable or a list indexer result, changes only the
        /// copy.
        /// </summary>
        public void Save(GameObject gameObject)
        {
            if (gameObject == null)
                return;

            name = gameObject.name;
            position = gameObject.transform.position;
            rotation = gameObject.transform.rotation;

            // Without a ShapeAction the kill and sleep fields keep whatever values they held
            // before.
            ShapeAction action = gameObject.GetComponent<ShapeAction>();
            if (action != null)
            {
                killed = action.killed;
                killedAlarm = action.killedAlarm;
                sleeping = action.sleeping;
                awakeAlarm = action.awakeAlarm;
            }

            // The presence of a Rigidbody2D alone decides the saved state: a body means MOVING
            // with its motion copied, no body means SLEEPING with zero motion.
            Rigidbody2D rigid = gameObject.GetComponent<Rigidbody2D>();
            if (rigid != null)
            {
                velocity = rigid.velocity;
                angularVelocity = rigid.angularVelocity;
                state = PROFILE_STATE.MOVING;
            }
            else
            {
                velocity = Vector3.zero;
                angularVelocity = 0.0f;
                state = PROFILE_STATE.SLEEPING;
            }

            // player specifics
            PlayerControlMario player = gameObject.GetComponent<PlayerControlMario>();
            // life is updated only for objects carrying PlayerControlMario; other profiles keep
            // their previous life.
            if (player != null)
            {
                life = player.life;
            }
        }

        public void LoadPlayer(GameObject gameObject)
        {
            if (gameObject == null)
                return;

            gameObject.transform.position = position;
            gameObject.transform.rotation = rotation;

            // physic
            Rigidbody2D rbody = gameObject.GetComponent<Rigidbody2D>();
            // A missing body is added with continuous collision detection so the saved velocity
            // can be applied.
            if (rbody == null)
            {
                rbody = gameObject.AddComponent<Rigidbody2D>();
                rbody.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            }
            rbody.velocity = velocity;
            rbody.angularVelocity = angularVelocity;

            // player
            PlayerControlMario player = gameObject.GetComponent<PlayerControlMario>();
            // Precondition: the object must have a PlayerControlMario component, because the
            // lookup result is used without a null check.
            player.groundTime = Time.time - 0.2f;
            player.life = life;
        }

        public void Load(PW_Shape shape, PW_Level level)
        {
            if (shape == null || shape.gameObject == null)
                return;

            shape.gameObject.transform.position = position;
            shape.gameObject.transform.rotation = rotation;

            // ActivatePhysics runs first; the saved state then removes any Rigidbody2D for
            // SLEEPING, or ensures one and restores motion for MOVING.
            shape.ActivatePhysics(level);
            switch (state)
            {
                case PROFILE_STATE.SLEEPING:
                    Rigidbody2D sRbody = shape.gameObject.GetComponent<Rigidbody2D>();
                    if (sRbody != null)
                    {
                        // GameObject.Destroy takes effect at the end of the frame, so the body
                        // still exists for the rest of this frame.
                        GameObject.Destroy(sRbody);
                    }
                    break;

                case PROFILE_STATE.MOVING:

                    Rigidbody2D mBody = shape.gameObject.GetComponent<Rigidbody2D>();
                    if (mBody == null)
                    {
                        mBody = shape.gameObject.AddComponent<Rigidbody2D>();
                        mBody.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
                    }
                    mBody.velocity = velocity;
                    mBody.angularVelocity = angularVelocity;

                    // Kill and sleep flags are restored only in the MOVING case, even though Save
                    // copies them for any profile.
                    ShapeAction action = shape.gameObject.GetComponent<ShapeAction>();
                    if (action != null)
                    {
                        action.killed = killed;
                        action.killedAlarm = killedAlarm;
                        action.sleeping = sleeping;
                        action.awakeAlarm = awakeAlarm;
                    }
                    break;
            }


        }
    }

    /// <summary>
    /// Returns the matched profile's killed flag, or true when no profile matches;
    /// listShapesProfile and shape must be non-null.
    /// </summary>
    public bool Load(PW_Shape shape, PW_Level level)
    {
        foreach (GameObjectProfile profile in listShapesProfile)
        {
            if(profile.name == shape.gameObject.name)
            {
                profile.Load(shape, level);
                return profile.killed;
            }
        }

        // object is not needed => destroy
        GameObject.Destroy(shape.gameObject);
        shape.gameObject = null;
        return true;
    }
}
