/*
 * Runs one play session of a level. Init reads the PlayScenario passed in `extra`, builds the
 * level's 2D collision meshes, sets gravity for the level mode and spawns the player. On first
 * entry it shows the objective dialog; on a restart it restores the checkpoint held in
 * currentProfile instead. FixedUpdate finds the page under the player each physics step and uses
 * it to drive the camera, autosave on page change and escape victory. Update handles input, the
 * touch camera and the victory countdown, and OnGUI draws the HUD. RestartCheckPoint tears down
 * the player and meshes and re-enters this state with the same scenario.
 */
using UnityEngine;

using UnityEngine.UI;
using System.Collections.Generic;


public class StatePlayLevel : StateProcess
{
    /// <summary>
    /// Carries the arguments passed through `extra`: the state to return to on close, the restart
    /// counter and the level to play. restart 0 means first entry, which shows the objective dialog
    /// and starts the timer. The same object is passed back on every restart, so the counter keeps
    /// growing.
    /// </summary>
    public class PlayScenario
    {
        public System.Type fromProcess = null;
        public int restart = 0;
        public PW_Level level = null;
    }
    private bool debug = false;
    protected PW_Level level = null;
    private GameObject player = null;
    public float initialYScale = 1;

    /// <summary>
    /// setPhysics is the time after which Update activates page physics, and physics records that
    /// this was done so it happens once. Init sets setPhysics to 0, so activation happens on the
    /// first Update.
    /// </summary>
    float setPhysics = 0;
    bool physics = false;
    protected float startedTime = 0; // temps de départ, pour le chrono
	float deadTime = 0; // temps de fin du personnage
    protected PlayerControlMario playerControlScript = null;
    bool forceStickman;

	public Texture2D texture_button2D;
	public Texture2D texture_button3D;
	public Texture2D texture_button2D_s;
	public Texture2D texture_buttonNotFollow;
	public Texture2D texture_buttonFollow;
	public Texture2D texture_buttonSave;
	public Texture2D texture_buttonSave_s;
	
    public Texture2D timer_texture;
    public Texture2D nbBlue_texture;
    /// <summary>
    /// Static, so it is shared across all instances of this state. -1 means the "retry" PlayerPrefs
    /// value has not been read yet; Init loads it lazily before the first increment.
    /// </summary>
    static public int retryCount = -1;

	public GUIStyle labelType;
	public GUIStyle close_style;
	public GUIStyle redo_style;
	public GUIStyle button3D_style;
    Vector3 dialogObjectifPosition;

    /// <summary>
    /// Blue shape count at level start in kill-all mode. The HUD shows destroyed shapes as this
    /// total minus the current count.
    /// </summary>
    int nbTotalBlueRemaining = 0;
    /// <summary>
    /// Last blue count seen by OnGUI; a change starts the one-second counter animation that ends at
    /// timeNbTotalBlueRemaining.
    /// </summary>
    int previousNbTotalBlueRemaining = 0;
    float timeNbTotalBlueRemaining = 0;
	public Texture2D victory_texture;
    public GameObject tutoClimb;
    public Text tutuClimbText;

    GameObject startPoint = null;
    public GameObject startPointPrefab;
    float chrono = 0;
    protected SaveProfile currentProfile = null;
    PW_Page previousPage = null;
    float previousSaveTime = 0;
    /// <summary>
    /// Seconds that must pass between saves. Applies to autosave on page change, the Save input and
    /// the save button, which debug mode lets through early.
    /// </summary>
    const float SAVE_TIME = 3;// temps entre deux sauvegardes

    public GameObject dialogObjectif;
    public Image imageObjectif;
    public Text textObjectif;
    public GameObject buttonObjectif;

    PlayScenario playScenario;

    int previousNbTouch = 0;
	/// <summary>
	/// Lowest collider bottom over all pages. In kill-all mode, a player more than 50 units below
	/// it is injured.
	/// </summary>
	float downestPoint = -1000;
	/// <summary>
	/// -1 means no victory. SetVictory sets it to 0, and Update adds 3 per second until it passes
	/// 1, about a third of a second. OnGUI also uses it to grow the victory texture.
	/// </summary>
	float victoryRequest = -1;// not victory
    /// <summary>
    /// Touch gesture state from the previous frame, in world units. It is reset whenever a gesture
    /// starts, the finger count changes or the projection toggles, so the first frame of a new
    /// gesture applies no jump.
    /// </summary>
    Vector2 previousMean = Vector2.zero;
    bool previousOrthographic = true;
    float previousDistance = -1;
    Vector2 initialBullePos = Vector2.zero;

    public override void Init()
    {
        // Without a scenario or a level there is nothing to play, so the state closes at once.
        playScenario = extra as PlayScenario;
        if (playScenario == null)
        {
            Debug.LogError("StatePlayLevel: No scenario!");
            OnClickClose();
            return;
        }
        level = playScenario.level;
        if(level == null)
        {
            Debug.LogError("Level.Generate: Null level extra");
            OnClickClose();
            return;
        }

		// Meshes must exist before GetDownestPoint and GetPlayerPage read the page colliders.
		if(level.GenerateMeshes(COLLISION_TYPE.COL_2D_POLYGON) == false)
		{
			Debug.LogError("StatePlayLevel.Start: Fail to generate level");
            OnClickClose();
			return;
		}
		CameraZoom.instance.SetLevel(level);
		setPhysics = 0;
		physics = false;

        Game.instance.mainCamera3D.orthographic = Game.instance.gameData.orthographicCamera;
        Game.instance.mainCamera3D.backgroundColor = level.color.GetColor();

        // Ball modes play with no gravity. Other modes scale gravity by zoom: zoom 0.5 gives (0,
        // -200).
        if (level.config.mode == LEVEL_MODE.BALL_ESCAPE || level.config.mode == LEVEL_MODE.BALL_TOUCH_ONE_BLUE)
        {
            Physics2D.gravity = new Vector2(0, 0);
        }
        else
        {
            Physics2D.gravity = new Vector2(0, -400 * level.zoom);
        }
		deadTime = -1;
		GetDownestPoint();

        if(level.config.mode == LEVEL_MODE.MARIO_KILL_ALL_BLUE)
        {
            nbTotalBlueRemaining = level.CountShapeRecon(PW_Shape.SHAPE_TYPE.BLUE);
            previousNbTotalBlueRemaining = nbTotalBlueRemaining;
        }
        Game.instance.background.SetActive(false);
		victoryRequest = -1;
        previousPage = null;
        previousSaveTime = Time.time;

        dialogObjectifPosition = dialogObjectif.transform.localPosition;

        // Levels entered from the publish screen always use the stickman, whatever player type is
        // chosen.
        forceStickman = playScenario.fromProcess == typeof(StateBuildPublish);
        player = PopNewPlayer(); // Player

		// First entry: show the objective dialog, centre the camera and start the timer. A restart
		// instead restores the saved checkpoint.
		if (playScenario.restart<1)
		{
            dialogObjectif.SetActive(true);
            dialogObjectif.transform.localScale = Vector3.one;
            iTween.ScaleFrom(dialogObjectif, Vector3.zero, 0.5f);
            // Per-mode PlayerPrefs counter. For the first four showings the objective button stays
            // visible, and while it is visible FixedUpdate does not auto-hide the dialog. Example:
            // stored 3 becomes 4 and the button is shown; next time 4 is read and the button is
            // hidden.
            int objectiveShownCount = PlayerPrefs.GetInt(level.mode.ToString(), 0);
            if(objectiveShownCount < 4)
            {
                PlayerPrefs.SetInt(level.mode.ToString(), objectiveShownCount + 1);
                buttonObjectif.SetActive(true);
            }
            else
            {
                buttonObjectif.SetActive(false);
            }
            CameraZoom.instance.resetTime = 0;
            CameraZoom.instance.CenterCamera(level);
            startedTime = Time.time;
			GoogleAnalytics.LogEvent("Play", level.status.ToString(), level.status == PW_Level.STATUS.CAMPAIGN ? level.campaign : level.name, -33333);
			Game.instance.StartCoroutine( GoogleCloudInterface.instance.IncrementRunOnLevel( level ));
		}
		else
        {
            // Does nothing when currentProfile is null, and the player then stays at the level
            // start.
            LoadProfile();
            dialogObjectif.SetActive(false);
        }
        // Read after PopNewPlayer has applied the level zoom to the scale.
        initialYScale = player.transform.localScale.y;

		// FPS camera state is kept only while the player actually has the FPS power.
		if(CameraZoom.instance.state != CameraZoom.STATUS.FPS || playerControlScript.playerPower != POWER_TYPE.FPS_VIEW)
		{
			CameraZoom.instance.state = CameraZoom.STATUS.NORMAL;
		}

        if (level.config.mode == LEVEL_MODE.MARIO_KILL_ALL_BLUE)
        {
            imageObjectif.sprite = Game.instance.sprite_Kill;
            textObjectif.text = Local.Get("DESTROY THE BLUE");
        }
        else
        {
            imageObjectif.sprite = Game.instance.sprite_Escape;
            textObjectif.text = Local.Get("ESCAPE");
        }
        if(level.name == "Simple Way")
        {
            tutuClimbText.text = Local.Get("TO CLIMB ON WALLS") + "\n" + Local.Get("KEEP LEFT AND JUMP BUTTONS PRESSED.");
            tutoClimb.SetActive(true);
        }

		// Only runs on the latest unlocked level count toward the stored retry total.
		if(GameFlowService.instance.IsLatestUnlocked(level))
		{
			// increment number of time played
			if(retryCount < 0)
			{
				retryCount = PlayerPrefs.GetInt("retry", 0);
			}
			retryCount++;
			PlayerPrefs.SetInt("retry", retryCount);
		}
		GameFlowService.instance.HideStats();
    }

	/// <summary>
	/// Starts from float.MaxValue and lowers it to the bottom of each page collider's bounds. Pages
	/// with no game object or no collider are skipped.
	/// </summary>
	void GetDownestPoint()
	{
		downestPoint = float.MaxValue;
		foreach(PW_Page page in level.pages)
		{
			if(page.gameObject == null)
			{
				continue;
			}
			Collider collider = page.gameObject.GetComponent<Collider>();
			if(collider == null)
			{
				continue;
			}
			Bounds bounds = collider.bounds;
			downestPoint = Mathf.Min(downestPoint, bounds.min.y);
		}
	}
    /// <summary>
    /// Instantiates the player prefab from PlayerInterface at the level start at z -4. It links the
    /// control script to the level and scales the player by the zoom. The control script may be
    /// missing, so later code checks playerControlScript for null.
    /// </summary>
    GameObject PopNewPlayer()
    {
        if (debug)
        {
            Debug.Log("PopNewPlayer");
        }
        Vector3 startPosition = new Vector3(level.startPosition.x,
                                            level.startPosition.y,
                                            -4);

        Object objPlayer = null;
        PLAYER_TYPE playerType = Game.instance.gameData.playerType;
        if(forceStickman)
        {
            playerType = PLAYER_TYPE.STICKMAN;
        }

        objPlayer = PlayerInterface.instance.FindPlayer(playerType).gameObject;
        GameObject goPlayer = (GameObject)Instantiate(objPlayer, startPosition, Quaternion.identity);
		goPlayer.name = "Player";

        playerControlScript = goPlayer.GetComponent<PlayerControlMario>();
        if(playerControlScript != null)
        {
            playerControlScript.level = level;
            playerControlScript.Init();
        }
		goPlayer.transform.localScale *= level.zoom;
        return goPlayer;
    }

    void FixedUpdate()
	{
        // Auto-hides the objective dialog 2 seconds after start, but only when its button is
        // hidden.
        if (dialogObjectif.activeInHierarchy && Time.time - startedTime > 2f && !buttonObjectif.activeInHierarchy)
        {
            dialogObjectif.SetActive(false);
        }
		// PLAYER

		if(player == null || level.IsMeshesLoaded()==false)
		{
			return;
		}
		// The follow camera sits 8 units above the player and 100*zoom back. It is skipped while
		// the user drags the camera (MOVING).
		if(Game.instance.gameData.followCamera && CameraZoom.instance.state != CameraZoom.STATUS.MOVING)
		{
			Vector3 pos = PlayerControl.instance.transform.position;
			if(level.config.mode == LEVEL_MODE.BALL_ESCAPE)
			{
				pos = new Vector3(pos.x, pos.y, 0);
			}
			CameraZoom.instance.SetPosition(pos + Vector3.up*8 + Vector3.back*100*level.zoom);
			CameraZoom.instance.SetDestZoom(level.zoom);
		}

        // Off every page: in kill-all mode only a fall below downestPoint matters. In other modes,
        // leaving all pages while alive counts as escaping, which is a victory.
        PW_Page page = GetPlayerPage();
		if(page == null)// not on a page
		{
			if(level.config.mode == LEVEL_MODE.MARIO_KILL_ALL_BLUE)
			{
				if(PlayerControl.instance.transform.position.y < downestPoint - 50)
				{
					// fall
					PlayerControl.instance.Injured();
				}
			}
			else if(playerControlScript != null && playerControlScript.dead == false)		
			{
				SetVictory();
			}
		}
		else // the page where I am
		{
			// Autosaves when the player crosses into another page, throttled by SAVE_TIME.
			if(previousPage != null && page != previousPage)
			{
				// save profile at page changement
				if(Time.time - previousSaveTime > SAVE_TIME)
				{
					SaveProfile();
				}
			}
			previousPage = page;
			// Without follow, the camera snaps to the centre of the current page at zoom 1.1.
			if(Game.instance.gameData.followCamera == false)
			{
				CameraZoom.instance.SetPosition(new Vector3(page.position.x, page.position.y, 0) + Vector3.back*100);
				CameraZoom.instance.SetDestZoom(1.1f);
			}
		}
    }
	public void Update()
	{
        // Submit first dismisses the objective dialog; only when the dialog is closed does it
        // toggle the projection.
        if (Input.GetButtonDown("Submit"))
        {
            if (dialogObjectif.activeInHierarchy)
            {
                dialogObjectif.SetActive(false);
            }
            else
            {
                OnClickCamera();
            }
        }
		if(Input.GetButtonDown("Cancel"))
		{
			OnClickClose();
		}
        
        if(level == null || player == null || playerControlScript==null)
		{
			return;
		}
		if(Input.GetButtonDown("Restart"))
		{
			playerControlScript.Restart();
		}
		if(Input.GetButtonDown("Save"))
		{
			// check time
			if(Time.time - previousSaveTime > SAVE_TIME || Game.IsDebugMode)
			{
				SaveProfile();
			}
		}
        // multi touch on panel
        bool cameraMoving = false;
		// Touch drags only count inside a band: mean y between 25% and 85% of the screen height
		// and x left of 82% of the width. On an 800x480 screen that is y 120 to 408 and x under
		// 656. Once a drag is MOVING it continues anywhere on screen.
		if(CameraZoom.instance.state != CameraZoom.STATUS.FPS && InputInterface.touchCount() >= 1)
		{
			if( (InputInterface.positionMean().y > Screen.height*0.25f && InputInterface.positionMean().y < Screen.height*0.85f && InputInterface.positionMean().x < Screen.width*0.82f) || CameraZoom.instance.state == CameraZoom.STATUS.MOVING)
			{
				Camera cam =  CameraZoom.instance.GetComponent<Camera>();
				Vector3 mean = InputInterface.positionMean();
				// Sets depth to the camera's distance from z = 0, so ScreenToWorldPoint lands on
				// the level plane.
				mean.z = -CameraZoom.instance.transform.position.z;
				Vector2 meanWorld = (Vector2)cam.ScreenToWorldPoint(mean);

				float distance = InputInterface.DistanceTwoPoints(cam);

				// New gesture, changed finger count or changed projection: only record a baseline
				// and move nothing this frame.
				if(CameraZoom.instance.state != CameraZoom.STATUS.MOVING || previousNbTouch != InputInterface.touchCount() || previousOrthographic != cam.orthographic)
				{
					previousOrthographic = cam.orthographic;
					previousMean = meanWorld;
					previousNbTouch = InputInterface.touchCount();
					previousDistance = distance;
				}
				else
				{
					// Pan is how far the world point under the fingers moved since the last frame.
					// Zoom is the change in the two-finger distance, used only when both distances
					// are positive.
					float deltaZoom = 0;
					if(distance > 0 && previousDistance > 0)
					{
						deltaZoom = (distance - previousDistance)*1; // 100%
					}
					CameraZoom.instance.ForcedTranslate(new Vector3( previousMean.x - meanWorld.x, previousMean.y - meanWorld.y, deltaZoom));
					CameraZoom.instance.ForceTranslateZoom(-deltaZoom*0.015f);
					
					// Re-sampled after the camera moved, so the next frame measures against the
					// new camera position.
					previousMean = (Vector2)cam.ScreenToWorldPoint(mean);
					previousDistance = InputInterface.DistanceTwoPoints(cam);
				}
				CameraZoom.instance.state = CameraZoom.STATUS.MOVING;
				cameraMoving = true;
			}
		}
		// Lifting the fingers returns the camera to NORMAL.
		if(!cameraMoving && CameraZoom.instance.state == CameraZoom.STATUS.MOVING)
		{
			CameraZoom.instance.state = CameraZoom.STATUS.NORMAL;
		}
        // player
		if(playerControlScript.dead)
		{
			return;
		}

		// Victory countdown: the exit runs once the value passes 1.
		if(victoryRequest >= 0)
		{
			victoryRequest += 3*Time.deltaTime;
			if(victoryRequest > 1)
			{
				// end detected
				// go to next level or go to previous selected page
				if(level != null)
				{
                    currentProfile = null;
					if(level.type == LIST_LEVEL_TYPE.LOCAL)
					{
                        // On local levels a run counts only when no power is active or the power
                        // is not unlocked.
                        if (playerControlScript.playerPower == POWER_TYPE.NONE || !playerControlScript.powerUnlocked)
						{
                            level.runs++;
						}

						OnClickClose();
					}
					else if(level.type == LIST_LEVEL_TYPE.UNTESTED)
					{
						level.ClearData();
						Process.SetState(typeof(StateDetailLevel), level);
					}
					else if(level.type == LIST_LEVEL_TYPE.UNRATED)
					{
						level.ClearData();
						Process.SetState(typeof(StateUnratedLevel), level, true);
					}
					else
					{
						// Other level types go to the victory screen with the chrono captured in
						// SetVictory.
						Process.SetState(typeof(StateVictory), level, chrono);
					}
				}
				else
				{
					OnClickClose();
				}
				return;
			}
		}
		// Activates physics on every page once.
		if(physics == false  && setPhysics < Time.time)
		{
			physics = true;
			foreach(PW_Page page in level.pages)
			{
				page.pageData.ActivatePhysics(level);
			}
		}

		if(player != null && playerControlScript!=null && playerControlScript.dead == true)
		{
			return;
		}

		// In ball-touch mode the player wins when the last shape it touched is blue.
		if(level.config.mode == LEVEL_MODE.BALL_TOUCH_ONE_BLUE 
			&& player != null && playerControlScript!=null 
			&& playerControlScript.previousTouch == PW_Shape.SHAPE_TYPE.BLUE)
		{
			SetVictory();
		}
	}
    #region Victory and Defeat
    /// <summary>
    /// Idempotent: only the first call captures the chrono and starts the countdown, so callers may
    /// call it every frame.
    /// </summary>
    protected virtual void SetVictory()
	{
		if(victoryRequest >= 0)
		{
			return;
		}

		if(debug)
		{
			Debug.Log("SetVictory");
		}
		chrono = Time.time - startedTime;
		victoryRequest = 0;
	}
    #endregion
    public override void Exit()
    {
        // Restores the dialog's local position recorded in Init.
        dialogObjectif.transform.localPosition = dialogObjectifPosition;
        if (player != null)
        {
            // PlayerControl.instance is cleared before the player is destroyed.
            PlayerControl.instance = null;
            Destroy(player);
        }
        if (startPoint != null)
        {
            Destroy(startPoint);
            startPoint = null;
        }
		
		if(level != null)
		{
			level.ClearMeshes();
			// We keep the campaign level in memory
			if(level.type != LIST_LEVEL_TYPE.LOCAL)
			{
				level = null;
				CameraZoom.instance.SetLevel(null);
			}
		}

        Game.instance.mainCamera3D.orthographic = true;
        Game.instance.background.SetActive(true);

		GameFlowService.instance.ShowStats(-1);
    }
	public bool HasProfile()
	{
		return (currentProfile != null );
	}
    public virtual void Restart()
    {
        // Clearing the profile makes the restart go back to the level start with a fresh timer.
        currentProfile = null;
        RestartCheckPoint();
    }
    /// <summary>
    /// Destroys every child of the fireball container, then the player and the level meshes. It
    /// then re-enters StatePlayLevel with the restart counter raised, so Init takes the LoadProfile
    /// path. The timer is reset only when no checkpoint exists.
    /// </summary>
    public virtual void RestartCheckPoint()
    {
        if (PlayerControl.fireBalls != null)
        {
            for (int i = 0; i < PlayerControl.fireBalls.transform.childCount; i++)
            {
                Transform t = PlayerControl.fireBalls.transform.GetChild(i);
                Destroy(t.gameObject);
            }
        }
        if (currentProfile == null)// no profile-> restart at the begining
        {
            startedTime = Time.time;
        }
        playerControlScript = null;
        if (player != null)
        {
            PlayerControl.instance = null;
            Destroy(player);
        }

        level.ClearMeshes();

        playScenario.restart++;
        Process.SetState(typeof(StatePlayLevel), playScenario);
    }
	
    /// <summary>
    /// Returns the first page whose collider bounds strictly contain the player's x and y; z is
    /// ignored. Each collider it checks is re-enabled. Pages with no game object or no collider are
    /// skipped.
    /// </summary>
    PW_Page GetPlayerPage()
    {
        if (player == null)
        {
            return null;
        }
        Vector2 position = (Vector2)player.transform.position;
        foreach (PW_Page page in level.pages)
        {
            if (page.gameObject == null)
            {
                continue;
            }
            Collider collider = page.gameObject.GetComponent<Collider>();
            if (collider != null) // this bug is due to the meshes unloaded because the application had minimized
            {
                collider.enabled = true;
            }
            else
            {
                continue;
            }
            Bounds bounds = collider.bounds;

            if (bounds.min.x < position.x && bounds.max.x > position.x && bounds.min.y < position.y && bounds.max.y > position.y)
            {
                return page;
            }
        }

        return null;
    }

	#region TOPS

    public void OnClickRedo()
    {
        Restart();
    }
	public virtual void OnClickCamera()
	{
		AudioInterface.PlayAudio( AUDIO_TYPE.AUDIO_06_MENU_FORWARD );

		// The projection choice is stored in PlayerPrefs as 1 or 0 and applied to the 3D camera at
		// once.
		Game.instance.gameData.orthographicCamera = !Game.instance.gameData.orthographicCamera;
		PlayerPrefs.SetInt( "orthographicCamera", Game.instance.gameData.orthographicCamera ? 1 : 0 );
        Game.instance.mainCamera3D.orthographic = Game.instance.gameData.orthographicCamera;
	}
	public virtual void OnClickFollowCamera()
	{
		AudioInterface.PlayAudio( AUDIO_TYPE.AUDIO_06_MENU_FORWARD );

		// The follow choice is stored as 1 or 0 and read by FixedUpdate on the next step.
		Game.instance.gameData.followCamera = !Game.instance.gameData.followCamera;
		PlayerPrefs.SetInt( "followCamera", Game.instance.gameData.followCamera ? 1 : 0 );
	}
	public virtual void OnClickClose()
	{
		AudioInterface.PlayAudio( AUDIO_TYPE.AUDIO_05_MENU_BACKWARD );
        currentProfile = null;
        // Local levels, or no level at all, return to the calling state if one is known, otherwise
        // to the local list. Other levels clear their data and go to their detail or unrated
        // screens.
        if (level == null || level.type == LIST_LEVEL_TYPE.LOCAL)
        {
            if(playScenario != null && playScenario.fromProcess != null)
            {
                Process.SetState(playScenario.fromProcess, level);
            }
            else
            {
                if(level != null)
                {
                    level.ClearData();
                }
                Process.SetState(typeof(StateListLevelsLocal));
            }
        }
		else
		{
            if (level != null)
            {
                level.ClearData();
            }
            
			if(level.type == LIST_LEVEL_TYPE.UNTESTED)
			{
				Process.SetState(typeof(StateDetailLevel), level);
			}
			else if(level.type == LIST_LEVEL_TYPE.UNRATED)
			{
				Process.SetState(typeof(StateUnratedLevel), level, true);
			}
			else
			{
				Process.SetState(typeof(StateDetailLevel), level);
			}
		}
	}
    public void OnGUI()
    {
        if (level == null)
        {
            return;
        }

        if (Game.IsDebugMode)
        {
            if (GUI.Button(Game.MyRectSq(210, 20, 50), "VICT"))
            {
                SetVictory();
            }
        }
        if (GUI.Button(Game.MyRectSq(20, 20, 50), string.Empty, close_style))
        {
            OnClickClose();
        }
        if (GUI.Button(Game.MyRectSq(80, 20, 50), string.Empty, redo_style))
        {
            OnClickRedo();
        }
        // Elapsed time shown as mm:ss: 125 seconds gives 2 minutes and 5 seconds, "02:05".
        int timeSec = (int)(Time.time - startedTime);
        int seconds = timeSec % 60;
        int timeMin = timeSec / 60;
        GUI.Label(Game.MyRect(330, 20, 140, 40), timeMin.ToString("00") + ":" + seconds.ToString("00"), Game.instance.playGUIStyle);

        if (level != null && level.config.mode == LEVEL_MODE.MARIO_KILL_ALL_BLUE)
        {
            int nb = level.CountShapeRecon(PW_Shape.SHAPE_TYPE.BLUE);
            // On a count change, a bubble over the player shows the new score, and a copy flies to
            // the HUD for one second. Its start point is taken 20 units above the player and
            // flipped to GUI coordinates, where y grows downward.
            if(previousNbTotalBlueRemaining != nb)
            {
                timeNbTotalBlueRemaining = Time.time + 1;
                previousNbTotalBlueRemaining = nb;
                playerControlScript.ShowBulle(BULLE_TYPE.STRING, (nbTotalBlueRemaining - nb).ToString() + "/" + nbTotalBlueRemaining);
                initialBullePos = CameraZoom.instance.GetComponent<Camera>().WorldToScreenPoint(playerControlScript.transform.position - Vector3.down * 20);
                initialBullePos.y = Screen.height - initialBullePos.y;
            }
            // Called every frame once no blue remains; SetVictory ignores the repeats.
            if(nb == 0)
            {
                SetVictory();
            }

            if(timeNbTotalBlueRemaining - Time.time > 0)
            {
                Vector2 pos = Game.MyRect(540, 20, 100, 40).position;

                // delta goes from 0 to 1 over the second, moving the label and raising its alpha
                // as delta^0.3. Until it lands, the fixed label shows one less: with total 5 and 3
                // left, "2/5" flies while "1/5" stays.
                float delta = 1 - (timeNbTotalBlueRemaining - Time.time);
                pos = Vector2.Lerp(initialBullePos, pos, delta);
                Rect pos2 = Game.MyRect(0, 0, 100, 40);
                pos2.position = pos;
                Game.instance.playGUIStyleBump.normal.textColor = new Color(0.2f, 0.6f, 0.8f, Mathf.Pow(delta, 0.3f));
                GUI.Label(pos2, (nbTotalBlueRemaining - nb).ToString() + "/" + nbTotalBlueRemaining, Game.instance.playGUIStyleBump);
                GUI.Label(Game.MyRect(520, 20, 100, 40), (nbTotalBlueRemaining - nb - 1).ToString() + "/" + nbTotalBlueRemaining, Game.instance.playGUIStyle);
            }
            else
            {
                GUI.Label(Game.MyRect(520, 20, 100, 40), (nbTotalBlueRemaining - nb).ToString() + "/" + nbTotalBlueRemaining, Game.instance.playGUIStyle);
            }
        }

		// The projection and follow buttons are hidden in FPS view.
		if(CameraZoom.instance.state != CameraZoom.STATUS.FPS)
		{
			button3D_style.normal.background = Game.instance.gameData.orthographicCamera ? texture_button2D : texture_button3D;
			button3D_style.active.background = texture_button2D_s;
			if (GUI.Button(Game.MyRectSq(730, 20, 50), string.Empty, button3D_style))
			{
				OnClickCamera();
			}
			button3D_style.normal.background = Game.instance.gameData.followCamera ? texture_buttonFollow : texture_buttonNotFollow;
			button3D_style.active.background = null;
			if (GUI.Button(Game.MyRectSq(670, 20, 50), string.Empty, button3D_style))
			{
				OnClickFollowCamera();
			}
		}

        button3D_style.normal.background = texture_buttonSave;
        button3D_style.active.background = texture_buttonSave_s;
        // The save button is only drawn once SAVE_TIME has passed since the last save, or in debug
        // mode.
        if (Time.time - previousSaveTime > SAVE_TIME || Game.IsDebugMode)
        {
            if (GUI.Button(Game.MyRectSq(610, 20, 50), string.Empty, button3D_style))
            {
                SaveProfile();
            }
        }
		if(victoryRequest >= 0)
		{
			// Draws a square of size 1000*victoryRequest centred in the 800x480 layout: at 0.5 it
			// is 500 wide at (150, -10).
			float h = 1000*victoryRequest;
			GUI.DrawTexture(Game.MyRectSq((800 - h)*0.5f, (480 - h)*0.5f, h), victory_texture);
		}
        GUI.Label(Game.MyRect(170, 18, 120, 50), textObjectif.text, labelType);
    }
    /// <summary>
    /// Snapshots the player and every blue shape that still has a game object into a new profile.
    /// The start-point marker moves to the player's position. The save time is updated first, so
    /// every save path restarts the throttle.
    /// </summary>
    public void SaveProfile()
    {
        previousSaveTime = Time.time;
        currentProfile = new SaveProfile();
        if (player != null)
        {
            currentProfile.playerProfile.Save(player);// player
            playerControlScript.ShowBulle(BULLE_TYPE.STRING, "SAVE");
            if (startPoint != null)
            {
                Destroy(startPoint);
            }
            startPoint = Instantiate(startPointPrefab, player.transform.position, Quaternion.identity);
        }

        currentProfile.listShapesProfile = new List<SaveProfile.GameObjectProfile>();
        int nb = level.CountShapeRecon(PW_Shape.SHAPE_TYPE.BLUE);
        for (int i = 0; i < nb; i++)
        {
            PW_Shape shape = level.GetShapeRecon(PW_Shape.SHAPE_TYPE.BLUE, i);
            if (shape == null || shape.gameObject == null)
            {
                continue;
            }
            SaveProfile.GameObjectProfile goProfile = new SaveProfile.GameObjectProfile();
            goProfile.Save(shape.gameObject);
            currentProfile.listShapesProfile.Add(goProfile);
        }
    }
    /// <summary>
    /// Restores the player and moves the marker to it. Blue shapes whose profile load returns true
    /// are released. Indices are walked from last to first, so if a release removes a shape from
    /// the list, the indices still to be visited do not shift.
    /// </summary>
    void LoadProfile()
    {
        if (currentProfile == null)
        {
            return;
        }
        if (player != null)
        {
            currentProfile.playerProfile.LoadPlayer(player);
            if (startPoint != null)
            {
                Destroy(startPoint);
            }
            startPoint = Instantiate(startPointPrefab, player.transform.position, Quaternion.identity);
        }

        for (int i = level.CountShapeRecon(PW_Shape.SHAPE_TYPE.BLUE) - 1; i >= 0; i--)
        {
            PW_Shape shape = level.GetShapeRecon(PW_Shape.SHAPE_TYPE.BLUE, i);
            if (shape == null)
            {
                continue;
            }
            if (currentProfile.Load(shape, level))
            {// destroy
                level.ReleaseShapeRecon(shape);
            }
        }
    }
	#endregion
}
