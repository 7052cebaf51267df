/*
 * Base behaviour for the player object: it records the start position, turns collisions with level
 * shapes into actions, and handles death, the shield and double-life powers, and respawn. A
 * collision enters through PW_OnCollisionEnter, which notifies the shape, looks up the action in
 * row TOUCH_PLAYER of level.config.blocHitAction at the shape's type, and hands it to DoAction.
 * KILL goes through Injured, which either absorbs the hit or marks the player dead and removes its
 * rigidbody. Update then waits 0.6 s after death before destroying a clone or asking
 * StatePlayLevel to restart at the checkpoint.
 */
using System;
using UnityEngine;

public abstract class PlayerControl : MonoBehaviour
{
    /// <summary>
    /// Captured in Start and restored by Restart.
    /// </summary>
    protected Vector3 startPosition = new Vector3();

    [HideInInspector]
    public PW_Level level;

    [HideInInspector]
    public PW_Shape.SHAPE_TYPE previousTouch;

    public static GameObject fireBalls;

    public POWER_TYPE playerPower = POWER_TYPE.NONE;

    /// <summary>
    /// Set by each non-clone in Start, so it points at the last one started; every player destroys
    /// itself while it is null.
    /// </summary>
    public static PlayerControl instance = null;


    public bool powerUnlocked = false;     // Unlocked by Hero Editor
    /// <summary>
    /// Static, so shared by every player; the shield absorbs hits while Time.time has not passed
    /// it.
    /// </summary>
    protected static float nextPowerCall = 0;
    // Temps d'attente pour appeler un SHIELD.
    protected const float SHIELD_DELAY = 4.0f;
    protected const float SHIELD_RECHARGE = 20.0f;

    /// <summary>
    /// Hits the DOUBLE_LIFE power can absorb; with 1, the first KILL is absorbed and a later one
    /// kills.
    /// </summary>
    [HideInInspector]
    public int life = 1;

    protected bool clone = false;

    protected float _upTime;
    public bool dead { get; private set; }
    /// <summary>
    /// -1 means alive; Injured sets it once, and from then on Injured always returns true.
    /// </summary>
    float deadTime = -1;
    /// <summary>
    /// End of the 0.5 s grace period after a double-life hit.
    /// </summary>
    float injuredTime = -1;

    public bool IsPowerReady()
    {
        return nextPowerCall < Time.time;
    }

    public void Start()
    {
        // Clones do not take over the static instance.
        if (!clone)
        {
            instance = this;
        }

        startPosition = transform.position;
        dead = false;
        previousTouch = PW_Shape.SHAPE_TYPE.INVALID;

		if (level != null) // Pas des references pour les menus, à ne pas supprimer
		{
		}
    }

    public void PW_OnCollisionEnter(ShapeAction shapeActionCollide, Vector2 point, Vector2 normal)
    {
        // level must be set before collisions arrive, because the lookup below reads level.config.
        if (shapeActionCollide == null)
        {
            return;
        }

        // BLACK shapes are not notified but still go through the touch table.
        if (shapeActionCollide.shape.type != PW_Shape.SHAPE_TYPE.BLACK)
        {
            shapeActionCollide.PW_OnPlayerCollisionEnter(this, point, normal);
        }

        previousTouch = shapeActionCollide.shape.type;
        // Example: in the default table a shape whose type casts to 2 gives cell [4,2], BOUNCE.
        LevelConfig.TOUCH_ACTION action = level.config.blocHitAction[(int)LevelConfig.TOUCH_TYPE.TOUCH_PLAYER, (int)shapeActionCollide.shape.type];
        DoAction(action, point, normal.normalized);
    }


    void DoAction(LevelConfig.TOUCH_ACTION action, Vector2 point, Vector2 normal)
    {
        // The AWAKE_* actions are not expected in the player row and only log an error; NONE and
        // AWAKE_THEN_EXPLODE_ONCE have no case and do nothing.
        switch (action)
        {
            case LevelConfig.TOUCH_ACTION.AWAKE_THEN_FALL:
                UnityEngine.Debug.LogError("Never pass here");
                break;

            case LevelConfig.TOUCH_ACTION.AWAKE_THEN_BOUNCE:
                UnityEngine.Debug.LogError("Never pass here");
                break;

            case LevelConfig.TOUCH_ACTION.AWAKE_THEN_MOVE:
                UnityEngine.Debug.LogError("Never pass here");
                break;

            case LevelConfig.TOUCH_ACTION.BOUNCE:
                    AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_00_BOUNCE_ITEM);
                if (GetComponent<Rigidbody2D>() != null)
                {
                    _upTime = Time.time;
                    // The normal arrives normalized, so the impulse is 200 times the level zoom
                    // along it.
                    GetComponent<Rigidbody2D>().AddForce((200.0f * normal * level.zoom), ForceMode2D.Impulse);
                }

                break;

            case LevelConfig.TOUCH_ACTION.MOVE:
                if (GetComponent<Rigidbody2D>() != null)
                {
                    GetComponent<Rigidbody2D>().AddForce((normal * level.zoom), ForceMode2D.Impulse);
                }
                break;

            case LevelConfig.TOUCH_ACTION.KILL:
                // Injured returns true only when the player is dead; otherwise, with DOUBLE_LIFE,
                // the player cries out and is knocked back even during the grace period. A
                // shield-absorbed hit without DOUBLE_LIFE has no effect.
                if (Injured())
                {
                    if (GetComponent<Rigidbody2D>() != null)
                    {
                        GameObject.Destroy(GetComponent<Rigidbody2D>());
                    }
                }
                else if (powerUnlocked && playerPower == POWER_TYPE.DOUBLE_LIFE)
                {
                    Jai_mal();
                    AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_10_DEAD);
                    if (GetComponent<Rigidbody2D>() != null)
                    {
                        _upTime = Time.time;
                        GetComponent<Rigidbody2D>().AddForce((200.0f * normal * level.zoom), ForceMode2D.Impulse);
                    }
                }               
                break;
        }

    }


    /// <summary>
    /// Trace with DOUBLE_LIFE and life 1: a hit at t=10 drops life to 0 and sets the grace end to
    /// 10.5; a hit at 10.2 is ignored; a hit at 11 falls through and kills. An active shield is
    /// checked first and absorbs hits without using life.
    /// </summary>
    public bool Injured()
    {
        if (deadTime < 0)
        {
            if (powerUnlocked && playerPower == POWER_TYPE.SHIELD)
            {
                if (!IsPowerReady())
                {
                    // Protected by shield. Do not increment deadTime.
                    return false;
                }
            }

            if (powerUnlocked && playerPower == POWER_TYPE.DOUBLE_LIFE)
            {
                if (injuredTime > Time.time)
                {
                    return false;
                }
                if (life > 0)
                {
                    --life;
                    injuredTime = Time.time + 0.5f;
                    return false;
                }
            }

            dead = true;
            deadTime = Time.time;

            if (GetComponent<Rigidbody2D>() != null)
            {
                GameObject.Destroy(GetComponent<Rigidbody2D>());
            }

            return true;
        }

        return true;
    }

    public void Jai_mal()
    {
        // Range with int bounds excludes the upper value, so each of the 11 words can be picked.
        string[] exclamations = new string[11] { "Aie!", "Ouch!", "Au!", "Ai!", "Jay!", "Aray!", "Itai!", "Aya!", "Ai yo!", "Au!", "Ach" };
        string mot = exclamations[UnityEngine.Random.Range(0, exclamations.Length)];
        ShowBulle(BULLE_TYPE.STRING, mot);
    }




    public virtual void Push(Vector2 direction)
    {
    }

    public virtual void Restart()
    {
        // Only the position is reset here; subclasses add more.
        transform.position = startPosition;
    }




    public virtual void Update()
    {
        if (instance == null)
        {
            GameObject.Destroy(gameObject);
        }

        // This branch runs on every Update once 0.6 s have passed, as long as dead stays true.
        if (dead && Time.time - deadTime > 0.6f)
        {
            if (clone)
            {
                GameObject.Destroy(gameObject);
            }
            else
            {
                StatePlayLevel playLevelProcess = Process.GetProcess<StatePlayLevel>();
                if (playLevelProcess != null)
                {
                    playLevelProcess.RestartCheckPoint();
                }
            }
        }
    }

    private void OnGUI()
    {
    }

    public virtual void ShowBulle(BULLE_TYPE bulleType, string bulleString)
    {
    }
}
