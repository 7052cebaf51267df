/*
 * Per-block behaviour in a level. A block starts asleep with no rigidbody. On a collision with
 * another shape or a player, it looks up a TOUCH_ACTION in level.config.blocHitAction by its own
 * shape type and what it hit. The action can wake the block by adding a rigidbody after a delay,
 * push it, or kill it. Each frame, Update fades and destroys killed blocks, tints blocks counting
 * down to waking, kills blocks that fall below -1000, and runs the shape's own action. KillRequest
 * releases the shape from the level and removes the collider.
 */
using UnityEngine;

public class ShapeAction : MonoBehaviour {

    /// <summary>
    /// The time at which a sleeping block gets physics; -1 means no wake is pending.
    /// </summary>
    public float awakeAlarm = -1f;

    public PW_Shape shape;
    public PW_Level level;

    public bool killed;
    /// <summary>
    /// The time at which a killed block is destroyed.
    /// </summary>
    public float killedAlarm;

    public bool sleeping;

    public bool isBlueBlox;

    private const int maxAge = 0;

    // Use this for initialization
    void Start () {
        this.awakeAlarm = -1f;
        this.sleeping = true;

        this.killed = false;
        this.killedAlarm = 0;
	}
	
	// Update is called once per frame
	void Update () {
        if (this.killed)
        {
            // Blue blocks turn red. Other blocks get a grey whose components equal the seconds
            // remaining, so they fade from white to black over the last second; 0.5 s left gives
            // 0.5 grey.
            if (this.isBlueBlox) GetComponent<Renderer>().material.SetColor("_TintColor", Color.red);
            else GetComponent<Renderer>().material.color = new Color(this.killedAlarm - Time.time, this.killedAlarm - Time.time, this.killedAlarm - Time.time, 1f);

            // Returning after Destroy skips the rest of the frame for this block.
            if (killedAlarm < Time.time)
            {
                Destroy(gameObject);
                return;
            }

        }

        // KillRequest returns immediately once the block is killed, so repeat calls in later
        // frames do nothing more.
        if (transform.position.y < -1000)
        {
            KillRequest();
        }

        // Non-NORMAL shapes run their action every frame; NORMAL shapes run it only while asleep.
        if (shape.type != PW_Shape.SHAPE_TYPE.NORMAL || sleeping) shape.DoAction();

        if (sleeping && awakeAlarm>0)
        {
            // Red is 1 - 5 × seconds remaining. With a 0.1 s delay it starts at 0.5 and rises to 1
            // when the alarm fires.
            GetComponent<Renderer>().material.color = new Color(1f-5*(awakeAlarm-Time.time), 0, 0, 1f);

            if (Time.time > awakeAlarm)
            {
                // The block wakes when the alarm passes: it turns white and gets a rigidbody.
                sleeping = false;
                GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 1f);
                AwakePhysic();
            }
            
        }
    }

    /// <summary>
    /// Only the first call acts. It plays a sound, unlinks the shape's game object, schedules
    /// destruction after timeToDeath (2 s by default), releases the shape from the level, and
    /// removes the collider so no further collisions arrive.
    /// </summary>
    public void KillRequest(float timeToDeath = 2f)
    {
        if (killed) return;

        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_09_COIN);

        this.shape.gameObject = null;

        killed = true;
        killedAlarm = Time.time+timeToDeath;

        level.ReleaseShapeRecon(this.shape);

        Destroy(GetComponent<Collider>());
    }

    /// <summary>
    /// Only the first contact is used. Shapes are checked before players, and a player also
    /// receives its own callback with the normal reversed.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        GameObject other = collision.collider.gameObject;

        if (collision.contacts.Length > 0)
        {
            Vector2 colPoint = collision.contacts[0].point;
            Vector2 colNormal = collision.contacts[0].normal;

            ShapeAction shapeAction = other.gameObject.GetComponent<ShapeAction>();
            if (shapeAction != null)
            {
                PW_OnShapeCollisionEnter(shapeAction, colPoint, colNormal);
                return ;
            }

            PlayerControl playerControl = other.gameObject.GetComponent<PlayerControl>();
            if (playerControl != null)
            {
                PW_OnPlayerCollisionEnter(playerControl, colPoint, colNormal);
                playerControl.PW_OnCollisionEnter(this, colPoint, -colNormal);
                return;
            }
        }
        
    }
    /// <summary>
    /// The 3D path routes the same way as the 2D path, casting points and normals to Vector2 so z
    /// is dropped.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        GameObject other = collision.collider.gameObject;

        if (collision.contacts.Length > 0)
        {
            Vector3 colPoint = collision.contacts[0].point;
            Vector3 colNormal = collision.contacts[0].normal;

            ShapeAction shapeAction = other.gameObject.GetComponent<ShapeAction>();
            if (shapeAction != null)
            {
                PW_OnShapeCollisionEnter(shapeAction, colPoint, colNormal);
                return;
            }

            PlayerControl playerControl = other.gameObject.GetComponent<PlayerControl>();
            if (playerControl != null)
            {
                PW_OnPlayerCollisionEnter(playerControl, colPoint, colNormal);
                playerControl.PW_OnCollisionEnter(this, (Vector2)colPoint, (Vector2)(-colNormal));
                return;
            }
        }
    }

    /// <summary>
    /// Does nothing if the block already has a rigidbody or a wake is pending. Otherwise it plays a
    /// sound and sets the alarm, and Update finishes the wake.
    /// </summary>
    private void AwakePhysic(float delay)
    {
        if (GetComponent<Rigidbody2D>() != null || GetComponent<Rigidbody>() != null || awakeAlarm > 0) return;

        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_11_ALIVE);

        this.awakeAlarm = Time.time + delay;
    }

    /// <summary>
    /// A block with a MeshCollider gets a 3D Rigidbody with z position and x/y rotation frozen,
    /// keeping it in the plane. Other blocks get a Rigidbody2D. Both bodies use continuous
    /// collision detection.
    /// </summary>
    private void AwakePhysic()
    {
        if (GetComponent<Rigidbody2D>() != null || GetComponent<Rigidbody>() != null) return;

        if(gameObject.GetComponent<MeshCollider>()!=null)
        {
            gameObject.AddComponent(typeof(Rigidbody));
            
            GetComponent<Rigidbody>().constraints =  RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
            GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.Continuous;
        }
        else
        {
            
            gameObject.AddComponent(typeof(Rigidbody2D));
            GetComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        }
        
        GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 1f);
    }



    public void PW_OnPlayerCollisionEnter(PlayerControl playerControl, Vector2 point, Vector2 normal)
    {
        if (this.killed) return ;
        if (playerControl == null) return ;
        if (this.shape == null) return ;


        // The table row is the block's shape type and the column is TOUCH_PLAYER.
        LevelConfig.TOUCH_ACTION touchAction = level.config.blocHitAction[(int)this.shape.type, (int)LevelConfig.TOUCH_TYPE.TOUCH_PLAYER];

        // A BLACKER player whose power is not ready turns a NORMAL block black and releases it
        // from the level, and no touch action runs.
        if(playerControl.playerPower == POWER_TYPE.BLACKER && !playerControl.IsPowerReady() && this.shape.type == PW_Shape.SHAPE_TYPE.NORMAL)
        {
            this.level.ReleaseShapeRecon(this.shape);
            this.shape.type = PW_Shape.SHAPE_TYPE.BLACK;
            this.shape.gameObject.GetComponent<Renderer>().material.color = new Color(0f, 0f, 0f);
            return;
        }
        else if (playerControl.playerPower == POWER_TYPE.BOUNCER && playerControl.powerUnlocked && this.shape.type == PW_Shape.SHAPE_TYPE.BLACK)
        {
            this.shape.type = PW_Shape.SHAPE_TYPE.GREEN;
            this.shape.gameObject.GetComponent<Renderer>().material.color = Color.green;
            touchAction = LevelConfig.TOUCH_ACTION.BOUNCE;
        }

        DoTouchAction( touchAction, point, normal);
    }
    private void PW_OnShapeCollisionEnter(ShapeAction shapeActionCollide, Vector2 point, Vector2 normal)
    {
        if (this.killed) return;
        if (shapeActionCollide == null) return ;

        // For shape-on-shape collisions, the table is indexed by both blocks' shape types.
        LevelConfig.TOUCH_ACTION touchAction = level.config.blocHitAction[(int)this.shape.type, (int)shapeActionCollide.shape.type];
        DoTouchAction( touchAction, point, normal);
    }

    /// <summary>
    /// The AWAKE cases schedule a wake only when there is no Rigidbody2D yet. BOUNCE and MOVE push
    /// only when a Rigidbody2D exists, so the first touch on a sleeping block only schedules its
    /// wake. AWAKE_THEN_EXPLODE_ONCE falls through to BOUNCE only while it is scheduling, so once
    /// the block has a body it does nothing. BOUNCE uses an impulse of 180 × normal × zoom, and
    /// MOVE uses normal × zoom.
    /// </summary>
    private void DoTouchAction(LevelConfig.TOUCH_ACTION touchAction, Vector2 point, Vector2 normal)
    {
        switch (touchAction)
        {
            case LevelConfig.TOUCH_ACTION.AWAKE_THEN_FALL:
                if (GetComponent<Rigidbody2D>() == null)
                {
                    AwakePhysic(0.1f);
                }
                break;
            case LevelConfig.TOUCH_ACTION.AWAKE_THEN_EXPLODE_ONCE:
                if (GetComponent<Rigidbody2D>() == null)
                {
                    AwakePhysic(0.2f);// Give time for the explosion
                    goto case LevelConfig.TOUCH_ACTION.BOUNCE;
                }
                break;
            case LevelConfig.TOUCH_ACTION.AWAKE_THEN_BOUNCE:
                if (GetComponent<Rigidbody2D>() == null)
                {
                    AwakePhysic(0.1f);
                }
                goto case LevelConfig.TOUCH_ACTION.BOUNCE;
            case LevelConfig.TOUCH_ACTION.AWAKE_THEN_MOVE:
                if (GetComponent<Rigidbody2D>() == null)
                {
                    AwakePhysic(0.1f);
                }
                goto case LevelConfig.TOUCH_ACTION.MOVE;
            case LevelConfig.TOUCH_ACTION.BOUNCE:
                if (GetComponent<Rigidbody2D>())
                {
                    float zoom = level.zoom;
                    GetComponent<Rigidbody2D>().AddForce(180f * normal * zoom, ForceMode2D.Impulse);
                }
                break;
            case LevelConfig.TOUCH_ACTION.MOVE:
                if (GetComponent<Rigidbody2D>())
                {
                    float zoom = level.zoom;
                    GetComponent<Rigidbody2D>().AddForce(normal * zoom, ForceMode2D.Impulse);
                }
                break;
            case LevelConfig.TOUCH_ACTION.KILL:
                KillRequest();
                break;
            default:
                break;
        }
    }
}
