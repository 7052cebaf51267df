/*
 * Player for 2D levels: it draws jump, left and right buttons with OnGUI, pushes the rigidbody
 * sideways when the inverted left or right rects report a click, and shows a speech bubble for
 * four seconds. ShowBulle sets the bubble kind, text and deadline; FixedUpdate hides the bubble
 * once the deadline passes, mirrors it to match the player's facing, and blinks its icon or text
 * until then. FixedUpdate also calls Update whenever updateDone is false and resets the flag
 * afterwards, and it plays the Dead animation once the base class marks the player dead.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;


public class PlayerControl2D : PlayerControl
{
    public GameObject bulle;
    public GameObject bulleExit;
    public GameObject bulleKillBlue;
    public TextMesh bulleTextMesh;



    public Texture2D jumpTextureButton;
    Rect jumpRect;
    public Texture2D leftTextureButton;
    Rect leftRect;
    Rect leftRectInvert;
    public Texture2D rightTextureButton;
    Rect rightRect;
    Rect rightRectInvert;



    BULLE_TYPE bulleType;
    string bulleString;

    /// <summary>
    /// Time after which FixedUpdate hides the bubble; ShowBulle sets it 4 s ahead.
    /// </summary>
    float bulleRequestTime;   // Dernière demande d'affichage d'une bulle


    private void Awake()
    {
    }

    void Start()
    {
        // The drawn left and right rects sit at y 360, while input is read from the inverted
        // copies at y 20.
        jumpRect  = Game.MyRectSq(680, 360, 100);
        leftRect  = Game.MyRectSq(20, 360, 100);
        leftRectInvert = Game.MyRectSq(20, 20, 100);
        rightRect = Game.MyRectSq(140, 360, 100);
        rightRectInvert = Game.MyRectSq(140, 20, 100);

        // Unity calls this Start instead of the base one, so base.Start must run here to set the
        // instance, start position and alive state.
        base.Start();

        _animator = GetComponent<Animator>();
    }

    void OnCollisionStay2D(Collision2D collision)
    {
    }


    void onTriggerEnterEvent(Collider2D col)
    {
        // Keep for debug
    }

    void onTriggerExitEvent(Collider2D col)
    {
        Debug.Log("onTriggerExitEvent: " + col.gameObject.name);

    }

    public override void Update()
    {
        base.Update();
        // Fetched every frame because Injured destroys the rigidbody on death; without it there is
        // nothing to push.
        _rigidbody2D = GetComponent<Rigidbody2D>();
        if (_rigidbody2D == null) // dead: no more body to push
        {
            return;
        }
        if (InputInterface.Clic(rightRectInvert))
        {
            // Force is 90 times the level zoom, applied on each Update where Clic returns true.
            _rigidbody2D.AddForce(Vector3.right * 90 * level.zoom);
        }

        if (InputInterface.Clic(leftRectInvert))
        {
            _rigidbody2D.AddForce(Vector3.left * 90 * level.zoom);
        }

        InputInterface.Clic(rightRectInvert);
    }


    void OnGUI()
    {
        GUI.DrawTexture(jumpRect, jumpTextureButton);
        GUI.DrawTexture(leftRect, leftTextureButton);
        GUI.DrawTexture(rightRect, rightTextureButton);
    }

    Animator _animator;
    Rigidbody2D _rigidbody2D;
    bool updateDone = false;

    bool IsGrounded()
    {
        return false;
    }

    void FixedUpdate()
    {
        if (!updateDone)
        {
            Update();
        }
        updateDone = false;

        if (Time.time > bulleRequestTime)
        {
            if (bulle.activeInHierarchy)
            {
                bulle.SetActive(false);
            }
        }
        else
        {
            // A negative product means the player and bubble scales differ in sign, so the
            // bubble's x is flipped back into line.
            if (transform.localScale.x * bulle.transform.localScale.x < 0)
            {
                bulle.transform.localScale = new Vector3(-bulle.transform.localScale.x, bulle.transform.localScale.y, bulle.transform.localScale.z);
            }

            // Example: with 2.5 s left, 2.5 % 1 = 0.5 > 0.3, so the icon shows; with 2.2 s left,
            // 0.2 hides it, giving 0.7 s on per second.
            bool animate = ((bulleRequestTime - Time.time) % 1.0f) > 0.3f;
            bulleExit.SetActive((bulleType == BULLE_TYPE.ESCAPE) && animate);
            bulleKillBlue.SetActive((bulleType == BULLE_TYPE.KILL_BLUE) && animate);
            if (bulleType == BULLE_TYPE.STRING)
            {
                bulleTextMesh.gameObject.SetActive(animate);
            }
            else
            {
                bulleTextMesh.gameObject.SetActive(false);
            }
        }

        


        if (dead)
        {
            // Replays the Dead state on every FixedUpdate while dead.
            _animator.Play(Animator.StringToHash("Dead"));
            return;
        }
    }

    public override void Restart()
    {
        base.Restart();

        // No velocity to clear once the rigidbody has been destroyed on death.
        if (GetComponent<Rigidbody2D>() != null)
        {
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        }
    }

    public override void ShowBulle(BULLE_TYPE _bulleType, string _bulleString)
    {
        // Players used in menus have no level and never show a bubble.
        if (level == null) // Références utilisé pour les menus
        {
            return;
        }
        bulleType = _bulleType;
        bulleString = _bulleString;
        // NONE hides the bubble without changing the deadline; any other type restarts the 4 s
        // timer.
        if (_bulleType == BULLE_TYPE.NONE)
        {
            bulle.SetActive(false);
        }
        else
        {
            bulleRequestTime = Time.time + 4.0f;
            bulle.SetActive(true);
        }
        // Icons and text are set at once so they show before FixedUpdate's blinking takes over.
        bulleExit.SetActive(bulleType == BULLE_TYPE.ESCAPE);
        bulleKillBlue.SetActive(bulleType == BULLE_TYPE.KILL_BLUE);
        if (bulleType == BULLE_TYPE.STRING)
        {
            bulleTextMesh.gameObject.SetActive(true);
            bulleTextMesh.text = bulleString;
        }
        else
        {
            bulleTextMesh.gameObject.SetActive(false);
        }
    }
}
