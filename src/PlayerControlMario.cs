/*
 * Drives a player character in a 2D physics level. Update reads the on-screen touch zones and the
 * keyboard or gamepad into four flags, and FixedUpdate turns those flags into Rigidbody2D forces,
 * facing flips, an animation name and speech-bubble timing. Grounding is not raycast: collision
 * callbacks stamp groundTime, and IsGrounded counts the player as grounded for 0.1 s after that.
 * Powers fire from Update through PowerAction, and each one sets nextPowerCall as a cooldown.
 * Start and Init pass type to every skin, so UpdateType has to have set it beforehand.
 */
using UnityEngine;

public class PlayerControlMario : PlayerControl
{
	bool debug = false;
	/// <summary>
	/// When false, Update, FixedUpdate and OnGUI return at once; it is changed only through
	/// SetPlayMode.
	/// </summary>
	private bool playMode = true;
	[HideInInspector]
	public PLAYER_TYPE type;
	public string typeStr;
	public Sprite icon;
	public string name;
	public string title;
	public Skin[] skins;
	public Material material_DoubleMe;
	public PLAYER_SCOPE scope = PLAYER_SCOPE.ALL;
	/// <summary>
	/// Cleared by the first ground jump, which also hides the level's objective dialog that one
	/// time.
	/// </summary>
	private bool firstJump = true;
	/// <summary>
	/// Swaps which contact normals count as ground in OnCollisionStay2D; the gravity power toggles
	/// it together with Physics2D.gravity.
	/// </summary>
	private bool invertedGravity = false;
	private PowerDef powerDef;
	/// <summary>
	/// -1 means initLocalScale has not been captured yet; after that it cycles 0, 1, 2 in
	/// CHANGE_SIZE.
	/// </summary>
	private int scaleMode = -1;

	private Vector3 initLocalScale;
	public int scoreRequest;
	public float gravity = -25f;
	/// <summary>
	/// Overwritten in every FixedUpdate while a direction is held, so the inspector value only
	/// matters before the first move.
	/// </summary>
	public float runSpeed = 60f;
	public float groundDamping = 20;
	public float inAirDamping = 5;
	public float jumpHeight = 3;

	/// <summary>
	/// Last time the direction was not held; the gap to now gives the hold duration that ramps
	/// runSpeed.
	/// </summary>
	private float previousNotLeft = 0f;
	private float previousNotRight = 0f;

	/// <summary>
	/// Time at which the bubble expires, set 4 s ahead by ShowBulle.
	/// </summary>
	private float bulleRequestTime;
	public GameObject bulle;
	public GameObject bulleExit;
	public GameObject bulleKillBlue;
	public TextMesh bulleTextMesh;
	public Transform model;
	private BULLE_TYPE bulleType;
	private string bulleString;

	[HideInInspector]
	private float normalizedHorizontalSpeed = 0;

	private Animator _animator;
	private Animation _animation;
	public Animation runAnimation;

	private bool _right = false;
	private bool _left = false;
	private bool _up = false;
	private bool _power = false;

	public Texture2D jumpTextureButton;
	private Rect jumpRect;
	/// <summary>
	/// The *Invert rects are the hit zones tested for touches; the plain rects are only where OnGUI
	/// draws the buttons.
	/// </summary>
	private Rect jumpRectInvert;

	public Texture2D powerTextureButton;
	private Rect powerRect;
	private Rect powerRectIcon;
	private Rect powerRectInvert;

	public Texture2D leftTextureButton;
	private Rect leftRect;
	private Rect leftRectInvert;

	public Texture2D rightTextureButton;
	private Rect rightRect;
	private Rect rightRectInvert;

	string currentAnim = "Stand";

	/// <summary>
	/// Jump direction, reset on each jump press to the opposite of current gravity.
	/// </summary>
	Vector2 groundNormal = Vector2.up;
	/// <summary>
	/// Scales the jump impulse by the slope of the last ground contact, kept between 0.7 and 1.
	/// </summary>
	float groundForce = 1f;

	/// <summary>
	/// Lets FixedUpdate run Update itself when no frame Update has happened since the previous
	/// physics step.
	/// </summary>
	bool updateDone = false;

	[HideInInspector]
	public float groundTime;

	void Awake()
	{
		// Looks for an Animator on this object, then on its children; only if none is found does
		// it fall back to a legacy Animation, which Play then uses.
		_animator = GetComponent<Animator>();
		if(_animator == null)
		{
			_animator = GetComponentInChildren<Animator>();
		}
		if(_animator == null)
		{
			_animation = GetComponentInChildren<Animation>();
		}
	}

	public void UpdateType()
	{
		// Retrieve type from info
		PLAYER_TYPE playerType = 0;
		// Steps through the enum values from 0 up to INVALID, comparing names with typeStr. If
		// nothing matches, the loop ends at INVALID, the error is logged, and type keeps its old
		// value.
		for(; playerType < PLAYER_TYPE.INVALID; playerType++)
		{
			if(playerType.ToString() == typeStr)
			{
				type = playerType;
				break;
			}
		}
		if(playerType == PLAYER_TYPE.INVALID)
		{
			Debug.LogError("INVALID prefab Player!!! " + typeStr);
		}
	}

	void Start ()
	{
		// Each button gets a drawn rect of size 100 and a larger 140 hit zone.
		jumpRect = Game.MyRectSq(680, 360, 100);
		jumpRectInvert = Game.MyRectSq(660, 0, 140);

		powerRect = Game.MyRectSq(680, 220, 100);
		powerRectIcon = Game.MyRectSq(705, 245, 50);
		powerRectInvert = Game.MyRectSq(660, 140, 140);

		leftRect = Game.MyRectSq(20, 360, 100);
		leftRectInvert = Game.MyRectSq(0, 0, 140);

		rightRect = Game.MyRectSq(160, 360, 100);
		rightRectInvert = Game.MyRectSq(140, 0, 140);

		base.Start();
		// Starting 0.2 s in the past keeps IsGrounded, with its 0.1 s window, false until a real
		// contact arrives.
		groundTime = Time.time - 0.2f;

		int idskin = 0;
		if(skins != null)
		{
			for(idskin=0; idskin<skins.Length; idskin++)
			{
				Skin skin = skins[idskin];
				skin.SetPlayerType(type);
				// Each skin is tagged with the player type, then gets its saved value applied
				// through SetSkin.
				int skinValue = Game.instance.gameData.GetSkinValue(skin);
				SetSkin(idskin, skinValue);
			}
		}

		if(playMode)
		{
			// powerDef is looked up only in play mode; otherwise it stays null, and the power icon
			// and the shield check below are skipped.
			powerDef = PlayerInterface.instance.FindPowerDef(playerPower);
			Init();
		}
		
		if(powerDef != null && powerDef.power == POWER_TYPE.SHIELD)
		{
			// Zeroes the timestamp that every power sets as Time.time plus a delay.
			nextPowerCall = 0f;
		}
	}

	void OnCollisionEnter2D(Collision2D collision)
    {
        // A first contact is handled like a continued one, so grounding registers on the landing
        // step.
        OnCollisionStay2D(collision);
    }

    void OnCollisionStay2D(Collision2D collision)
    {
        // Check if any of the normals are pointing up, recall that this is in 2D space...
		if(collision != null && collision.contacts.Length > 0)
		{
			ShapeAction shapeAction = collision.collider.gameObject.GetComponent<ShapeAction>();
			if(shapeAction != null)
			{
				// Only the first contact is tested. Under normal gravity, any normal with y above
				// -0.3 counts, so a wall with normal (1,0) also grounds the player, and its y of 0
				// is clamped to a groundForce of 0.7.
				if((invertedGravity && collision.contacts[0].normal.y < 0.3f) || 
					(collision.contacts[0].normal.y > -0.3f && !invertedGravity))
				{
					groundTime = Time.time;
			        groundForce = Mathf.Clamp(collision.contacts[0].normal.y, 0.7f, 1f);
				}
			}
			// With DOUBLE_ME, standing on another PlayerControlMario (such as a clone) also counts
			// as ground.
			if(playerPower == POWER_TYPE.DOUBLE_ME)
			{
				PlayerControlMario playerMario = collision.collider.gameObject.GetComponent<PlayerControlMario>();
				if(playerMario != null)
				{
					groundTime = Time.time;
			        groundForce = Mathf.Clamp(collision.contacts[0].normal.y, 0.7f, 1f);
				}
			}
		}
    }

	public int GetScoreRequest()
	{
		return scoreRequest;
	}

	public void Init()
	{
		int idskin = 0;
		if(skins != null)
		{
			for(idskin = 0; idskin < skins.Length; idskin++)
			{
				Skin skin = skins[idskin];
				skin.SetPlayerType(type);
			}
		}

		// The power stays locked whenever GameFlowService has no instance.
		if(GameFlowService.instance != null && GameFlowService.instance.IsUnlocked(playerPower))
		{
			powerUnlocked = true;
		}
		else
		{
			powerUnlocked = false;
		}
	}

	public override void Update()
	{
		base.Update();
		if(!playMode) 
		{
			return;
		}
		updateDone = true;

		// Touch zones are read first, then OR'd with buttons, keys and axes, so either source sets
		// a flag.
		_up = InputInterface.Clic(jumpRectInvert);
		_power = InputInterface.Clic(powerRectInvert);
		_left = InputInterface.Clic(leftRectInvert);
		_right = InputInterface.Clic(rightRectInvert);

		// Axis values within ±0.1 are ignored as a dead zone.
		float axisThreshold = 0.1f;
		_up = _up || Input.GetButton("Jump") || Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow);
		_power = _power || Input.GetButton("Power") || Input.GetKey(KeyCode.P);
		_left = _left || Input.GetAxis("Horizontal") < -axisThreshold || Input.GetKey("left") || Input.GetKey(KeyCode.A);
		_right = _right || Input.GetAxis("Horizontal") > axisThreshold || Input.GetKey("right") || Input.GetKey(KeyCode.D);

		// Refreshed every frame the key is up, so while it is held the value stays at the press
		// time.
		if(!_left)
			previousNotLeft = Time.time;
		if(!_right)
			previousNotRight = Time.time;

		// Tried on every frame the power is held; the cooldown inside PowerAction limits repeats.
		if(_power)
		{
			if(powerUnlocked)
			{
				PowerAction(playerPower);
			}
		}
	}

	void OnGUI()
	{
		// Draw Inputs
		if(!playMode) 
		{
			return;
		}
		Color buttonColor = new Color(1f * 0.457f, 1f * 0.617f, 1f * 0.684f);
		GUI.color = _up ? buttonColor : Color.white;
		GUI.DrawTexture(jumpRect, jumpTextureButton);
		GUI.color = _left ? buttonColor : Color.white;
		GUI.DrawTexture(leftRect, leftTextureButton);
		GUI.color = _right ? buttonColor : Color.white;
		GUI.DrawTexture(rightRect, rightTextureButton);
		// Power Button
		if(playerPower != POWER_TYPE.NONE && powerDef != null)
		{
			if(powerUnlocked)
			{
				// An actionable power shows its button only when ready; otherwise the icon is
				// tinted red.
				if(powerDef.actionnable)
				{
					GUI.color = _power ? buttonColor : Color.white;
					if(IsPowerReady())
					{
						GUI.DrawTexture(powerRect, powerTextureButton);
						GUI.color = Color.white;
					}
					else
					{
						GUI.color = Game.instance.PW_Red;
					}
				}
				else if(powerDef.power == POWER_TYPE.DOUBLE_LIFE)
				{
					// doublelife skull
					if(life < 1) {
						GUI.color = Color.black;
					} else {	
						GUI.color = Game.instance.PW_Red;
					}
				}
				else
				{
					GUI.color = Game.instance.PW_Red;
				}
				// The icon is drawn last, with whichever tint the branches above chose.
				GUI.DrawTexture(powerRectIcon, powerDef.icon.texture);
			}
		}
	}

	bool IsGrounded()
	{
		// Contacts stop on separation, so there is a 0.1 s grace period: a contact at t=2.00 keeps
		// the player grounded until 2.10.
		if(Time.time - groundTime < 0.1f)
		{
			return true;
		}
		return false;
	}

 	void FixedUpdate()
    {
		if(!playMode) 
		{
			return;
		}
		// Keeps the input fresh when physics steps outrun frames; resetting updateDone makes the
		// next step check again.
		if(!updateDone)
		{
			Update();
		}
		updateDone = false;
		Play();

		// Bulle Update
		if(Time.time > bulleRequestTime)
		{
			if(bulle.activeInHierarchy)
			{
				// Hide if too late
				bulle.SetActive(false);
			}
		}
		else
		{
			// Auto set scale
			if(transform.localScale.x * bulle.transform.localScale.x < 0f) 
			{
				bulle.transform.localScale = new Vector3(-bulle.transform.localScale.x, bulle.transform.localScale.y, bulle.transform.localScale.z);
			}
			// Blink
			bool visible = ((bulleRequestTime - Time.time) % 1f) > 0.3f;
			bulleExit.SetActive(bulleType == BULLE_TYPE.ESCAPE && visible);
			bulleKillBlue.SetActive(bulleType == BULLE_TYPE.KILL_BLUE && visible);
			if(bulleType == BULLE_TYPE.STRING)
			{
				bulleTextMesh.gameObject.SetActive(visible);
			}
			else
			{
				bulleTextMesh.gameObject.SetActive(false);
			}
		}

		// Mort
		if(dead)
		{
			// While dead, the model spins 30° per physics step and all movement below is skipped.
			currentAnim = "Dead";
			if(model != null)
			{
				model.transform.Rotate(Vector3.up, 30f);
			}
			return;
		}


		// The body is destroyed by SetPlayMode; without it there is nothing to move.
		Rigidbody2D rb = GetComponent<Rigidbody2D>();
		if(rb == null)
		{
			return;
		}

		// Direction
		if(_right)
		{
			normalizedHorizontalSpeed = 1;
			// Facing is the sign of the x scale, negated when the move goes the other way.
			if(transform.localScale.x < 0f)
			{
				transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
			}

			if(IsGrounded())
			{
				currentAnim = "Run";	
			}
			else
			{
				currentAnim = "Jump";
			}

			// Direction Changed in air
			if(rb.velocity.x < 0f)
			{
				rb.velocity = new Vector2(0f, rb.velocity.y);
			}
		}
		else if(_left)
		{
			normalizedHorizontalSpeed = -1;
			if(transform.localScale.x > 0f)
			{
				transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
			}

			if(IsGrounded())
			{
				currentAnim = "Run";
			}
			else
			{
				currentAnim = "Jump";
			}

			// Direction Changed in air
			if(rb.velocity.x > 0f)
			{
				rb.velocity = new Vector2(0f, rb.velocity.y);
			}
		}
		else
		{
			normalizedHorizontalSpeed = 0;
			if(IsGrounded())
			{
				currentAnim = "Stand";
			}
			else
			{
				currentAnim = "Jump";
			}

			// friction
			rb.velocity = new Vector2(rb.velocity.x * 0.9f, rb.velocity.y);
		}
		
		// Jump
		if(_up)
		{
			float forcePowerJumpFactor = 1f;

			// Jumping against the current gravity makes the jump work when gravity is inverted
			// too.
			groundNormal = -Physics2D.gravity.normalized;
			// A ground jump needs contact within 0.1 s and 0.4 s since the last jump. The impulse
			// is 90 × zoom × groundForce, times 1.5 with an unlocked BIG_JUMP.
			if(IsGrounded() && Time.time - _upTime > 0.4f)
			{
				if(playerPower == POWER_TYPE.BIG_JUMP)
				{
					if(powerUnlocked)
					{
						forcePowerJumpFactor = 1.5f;
					}
				}
				AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_02_JUMP_1);
				rb.AddForce(forcePowerJumpFactor * groundNormal * 90f * level.zoom * groundForce, ForceMode2D.Impulse);

				_upTime = Time.time;

				if(firstJump)
				{
					firstJump = false;
					StatePlayLevel playLevelState = Process.GetProcess<StatePlayLevel>();
					if(playLevelState != null)
					{
						playLevelState.dialogObjectif.SetActive(false);
					}
				}
			}
			else // fly
			{
				if(playerPower == POWER_TYPE.BIG_JUMP)
				{
					if(powerUnlocked)
					{
						forcePowerJumpFactor = 1.05f;
					}
				}
				if(playerPower == POWER_TYPE.FLY && powerUnlocked)
				{
					if(rb.velocity.y < 0f)
						forcePowerJumpFactor = 5f;
				}
				rb.AddForce(forcePowerJumpFactor * groundNormal * 295f * level.zoom / (0.5f + 3f * (Time.time - _upTime)));
			}
		}

		// Velocity
		float maximumFactor = Mathf.Clamp(100f - Mathf.Abs(rb.velocity.x), 0f, 100f) * level.zoom / 14;
		// inertia turn
		if(normalizedHorizontalSpeed > 0f)
		{
			// Ramps from 20 to 65 over 0.5 s of holding; 0.25 s held gives 42.5.
			runSpeed = Mathf.Lerp(20f, 65f, 2f*(Time.time - previousNotRight));
		}
		else if(normalizedHorizontalSpeed < 0f)
		{
			runSpeed = Mathf.Lerp(20f, 65f, 2f*(Time.time - previousNotLeft));
		}

		// Reaches full strength at zoom 1/3 or more.
		float expand = Mathf.Clamp01(level.zoom * 3f);
		
		rb.AddForce(Vector2.right * normalizedHorizontalSpeed * runSpeed * expand * maximumFactor * 0.03f, ForceMode2D.Impulse);

		// User release, player is a bit high
		if(_left || _right)
		{
			// Holding a direction while almost still (squared speed below 1) adds an upward force
			// of 800 × zoom.
			if(rb.velocity.sqrMagnitude < 1f)
			{
				rb.AddForce(Vector2.up * level.zoom * 800f);
			}
		}
		// Keep Speed safe
		if(rb.velocity.sqrMagnitude > 30000f * level.zoom)
		{
			// Scales velocity down to squared speed 30000 × zoom; at zoom 1 the top speed is about
			// 173.2.
			rb.velocity *= Mathf.Sqrt(30000f * level.zoom / rb.velocity.sqrMagnitude);
		}
	}

	public override void Restart()
	{
		base.Restart();
		// Clears any leftover velocity so the restart begins at rest.
		if(GetComponent<Rigidbody2D>() != null)
		{
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		}
	}

	public override void ShowBulle(BULLE_TYPE _bulleType, string _bulleString)
	{
		// Requests are ignored until a level is assigned.
		if(level == null)
		{
			return;
		}
		bulleType = _bulleType;
		bulleString = _bulleString;

		// NONE hides the bubble at once; any other type shows it for 4 s, and FixedUpdate handles
		// blinking and expiry.
		if(_bulleType == BULLE_TYPE.NONE)
		{
			bulle.SetActive(false);
		}
		else
		{
			bulleRequestTime = Time.time + 4f;
			bulle.SetActive(true);
		}
		bulleExit.SetActive(bulleType == BULLE_TYPE.ESCAPE);
		bulleKillBlue.SetActive(bulleType == BULLE_TYPE.KILL_BLUE);
		if(bulleType == BULLE_TYPE.STRING)
		{
			bulleTextMesh.gameObject.SetActive(true);
			bulleTextMesh.text = bulleString;
		}
		else
		{
			bulleTextMesh.gameObject.SetActive(false);
		}
	}

	public bool IsNew()
	{
		// A player counts as new when PlayerPrefs has no key named after its type.
		return !PlayerPrefs.HasKey(type.ToString());
	}

	void Play()
	{
		// The Animator plays the state by name. Otherwise the model is lowered to -1 while jumping
		// and -0.46 the rest of the time, and the legacy clip of the same name is played.
		if(_animator != null)
		{
			_animator.Play(currentAnim);
		}
		else
		{
			// Human
			if(currentAnim == "Jump")
			{
				model.transform.localPosition = new Vector3(model.transform.localPosition.x, -1f, model.transform.localPosition.z);
			}
			else
			{
				model.transform.localPosition = new Vector3(model.transform.localPosition.x, -0.46f, model.transform.localPosition.z);
			}
			// For ALICE, the Dead clip is not played.
			if((type == PLAYER_TYPE.ALICE) && (currentAnim == "Dead"))
			{
				// Alice skull specific
			}
			else
			{
				_animation.Play(currentAnim);
			}
		}
	}

	public void SetPlayMode(bool enable)
	{
		playMode = enable;
		if(!playMode)
		{
			ShowBulle(BULLE_TYPE.NONE, string.Empty);
			Destroy(this.GetComponent<Rigidbody2D>());
		}
	}

	public void SetSkin(int skinIndex, int skinValue)
	{
		if(debug) {
			Debug.Log("SetSkin(" + skinIndex + ", " + skinValue + ")");
		}
		// Out-of-range indices are logged and ignored.
		if(skinIndex < 0 || skinIndex >= skins.Length)
		{
			Debug.LogError("skinIndex out of range");
			return;
		}
		Skin skin = skins[skinIndex];
		skin.Apply(skinValue);
	}

	public void SetClone()
	{
		clone = true;
		Rigidbody2D rigidBody2D = GetComponent<Rigidbody2D>();
		if(rigidBody2D != null)
		{
			// Gives each copy a slightly different mass between 0.9 and 1.1.
			rigidBody2D.mass = UnityEngine.Random.Range(0.9f, 1.1f);
		}
		else 
		{
			Debug.LogError("NULL Rigidbody2D");	
		}
		// Model Skin
		SkinnedMeshRenderer renderer = model.GetComponentInChildren<SkinnedMeshRenderer>();
		if(renderer == null)
		{
			Debug.LogError("NULL renderer");
			return;
		}
		// Replaces the main texture of every material on the first skinned mesh under the model.
		for(int idmat = 0; idmat < renderer.materials.Length; idmat++) 
		{
			renderer.materials[idmat].mainTexture = PlayerInterface.instance.texture_double;
		}
	}

	private void PowerAction(POWER_TYPE playerPower)
	{
		// Each case runs only when IsPowerReady, then sets nextPowerCall to Time.time plus its own
		// cooldown.
		switch(playerPower)
		{
			case POWER_TYPE.ADD_BLUE:
			if(IsPowerReady())
			{
				nextPowerCall = Time.time + 0.3f;
				// Blue block spawn
				GameObject blueElement = Instantiate(PlayerInterface.instance.gameObject_BlueElement);
				// The block spawns one x-scale unit ahead in the facing direction and is parented
				// under the first page's screen parent.
				blueElement.transform.position = this.transform.position + Vector3.right * this.transform.localScale.x;
				blueElement.transform.rotation = this.transform.rotation;
				blueElement.transform.localScale = this.transform.localScale;

				ShapeAction shapeAction = blueElement.GetComponent<ShapeAction>();
				shapeAction.level = this.level;
				shapeAction.isBlueBlox = true;

				PW_Shape shape = new PW_Shape(PW_Shape.SHAPE_TYPE.BLUE);
				shape.gameObject = blueElement;
				blueElement.transform.SetParent(level.GetFirstPage().screen.transform.parent);
			}
			break;
			case POWER_TYPE.DOUBLE_ME:
			if(IsPowerReady())
			{
				nextPowerCall = Time.time + 0.3f;
				// Copies this whole object into the same parent, offset by -1 to 1 in x and 0 to 1
				// in y.
				PlayerControlMario playerBis = Instantiate(this, transform.parent);
				playerBis.transform.position = this.transform.position + new Vector3(Random.Range(-1f, 1f), Random.value*1f, 0f);
				playerBis.transform.rotation = this.transform.rotation;
				// perso uniquement
				playerBis.level = this.level;

				playerBis.SetClone();
			}
			break;
			case POWER_TYPE.BLACKER:
			if(IsPowerReady())
			{
				// BLACKER only starts a 5 s cooldown here.
				nextPowerCall = Time.time + 5f;
			}
			break;
			case POWER_TYPE.CHANGE_SIZE:
			// Change Size
			if(IsPowerReady())
			{
				nextPowerCall = Time.time + 0.3f;
				if(scaleMode == -1) // init
				{
					initLocalScale = this.transform.localScale;
					scaleMode = 0;
				}
				// Back and forth
				scaleMode = (++scaleMode) % 3;
				switch(scaleMode)
				{
					case 0:
					this.transform.localScale = initLocalScale;
					GetComponent<Rigidbody2D>().mass = 1f;
					break;
					case 1:
					this.transform.localScale = initLocalScale * 1.6f;
					GetComponent<Rigidbody2D>().mass = 1.2f;
					break;
					case 2:
					this.transform.localScale = initLocalScale * 0.7f;
					GetComponent<Rigidbody2D>().mass = 0.9f;
					break;
				}
			}
			break;
			case POWER_TYPE.GRAVITY_CHANGE:
			// Change g
			if(IsPowerReady())
			{
				nextPowerCall = Time.time + 0.3f;
				invertedGravity = !invertedGravity;
				// Physics2D.gravity is global, so the flip affects every body; the y scales of the
				// player and the bubble are flipped to match.
				Physics2D.gravity = -Physics2D.gravity;
				this.transform.localScale = new Vector3(this.transform.localScale.x, -this.transform.localScale.y, this.transform.localScale.z);
				bulle.transform.localScale = new Vector3(bulle.transform.localScale.x, -bulle.transform.localScale.y, bulle.transform.localScale.z);
			}
			break;
			case POWER_TYPE.FPS_VIEW:
			if(IsPowerReady())
			{
				nextPowerCall = Time.time + 0.3f;
				// Entering FPS forces a perspective, following camera; leaving restores both
				// settings from PlayerPrefs, with defaults orthographic off and follow on.
				if(CameraZoom.instance.state != CameraZoom.STATUS.FPS)
				{
					Game.instance.gameData.orthographicCamera = false;
					Game.instance.mainCamera3D.orthographic = Game.instance.gameData.orthographicCamera;
					Game.instance.gameData.followCamera = true;
					CameraZoom.instance.state = CameraZoom.STATUS.FPS;
				}
				else
				{
					Game.instance.gameData.orthographicCamera = PlayerPrefs.GetInt("orthographicCamera", 0) != 0;
					Game.instance.gameData.followCamera = PlayerPrefs.GetInt("followCamera", 1) != 0;
					Game.instance.mainCamera3D.orthographic = Game.instance.gameData.orthographicCamera;
					CameraZoom.instance.state = CameraZoom.STATUS.NORMAL;
				}
			}
			break;
			case POWER_TYPE.SHIELD:
			if(IsPowerReady())
			{
				if(debug) {
					Debug.Log("Open Shield");
				}
				nextPowerCall = Time.time + SHIELD_RECHARGE;
				// The shield is a child of the player and is destroyed after 4 s.
				GameObject shield = Instantiate(PlayerInterface.instance.gameObject_Shield, this.transform);
				shield.transform.localPosition = Vector3.zero;
				Destroy(shield, 4f);
			}
			break;
			case POWER_TYPE.FIRE_BLUE:
			if(IsPowerReady())
			{
				if(debug) {
					Debug.Log("Fire Ball");
				}
				nextPowerCall = Time.time + 0.2f;
				// The fireBalls container is created on the first shot; both fire powers use the
				// same prefab, told apart by SetMode, and face 0° or 180° about y depending on
				// facing.
				if(fireBalls == null)
				{
					fireBalls = new GameObject();
				}
				FireBall fireball = Instantiate(PlayerInterface.instance.prefab_FireBallBlue, fireBalls.transform);
				fireball.SetMode(POWER_TYPE.FIRE_BLUE);
				fireball.transform.position = this.transform.position;
				fireball.transform.rotation = Quaternion.Euler(0f, this.transform.localScale.x > 0 ? 0 : 180f, 0f);
				fireball.transform.localScale = this.transform.localScale;
				Destroy(fireball.gameObject, 10f);
			}
			break;
			case POWER_TYPE.FIRE_RED:
			if(IsPowerReady())
			{
				if(debug) {
					Debug.Log("Fire Ball Red");
				}
				nextPowerCall = Time.time + 0.2f;
				if(fireBalls == null)
				{
					fireBalls = new GameObject();
				}
				FireBall fireball = Instantiate(PlayerInterface.instance.prefab_FireBallBlue, fireBalls.transform);
				fireball.SetMode(POWER_TYPE.FIRE_RED);
				fireball.transform.position = this.transform.position;
				fireball.transform.rotation = Quaternion.Euler(0f, this.transform.localScale.x > 0 ? 0 : 180f, 0f);
				fireball.transform.localScale = this.transform.localScale;
				Destroy(fireball.gameObject, 10f);
			}
			break;
		}

	}
}
