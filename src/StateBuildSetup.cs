/*
 * Runs the editor screen where a built level is set up before it is played or published. Init
 * takes the level from the state's extra argument and fills in the author fields and a unique
 * default name. It also clones the current player as a start-position marker and frames the
 * camera. Each frame, Update animates the shape colours. When no popup is open, it turns touches
 * into a drag mode (start marker, page, or pan and zoom of the view) or into a raycast pick of
 * edit and close buttons, pages and shapes. FixedUpdate waits for mesh loading, eases the zoom and
 * slides the three Drawer panels. The dialogFunction field records which popup is open, and the
 * confirm, cancel and button handlers read it; leaving through play, publish, close or page
 * editing saves the level first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

/*
	Creation d'un niveau libre.
	Il faut définir les caractéristique du niveau.
	- Le nom du niveau
	- Le mode du niveau.
	- Le point de départ

	On ajout des pages.
*/
public class StateBuildSetup : StateProcess
{
	/// <summary>
	/// Gate for the editor's trace logging; with it false only errors and a few unconditional logs
	/// are written.
	/// </summary>
	private bool debug = false;
	/// <summary>
	/// A UI panel slid between two anchored positions. FixedUpdate adds pas to value each step,
	/// clamps it to 0..1 and lerps the panel from source to dest. The sign of pas is the direction:
	/// positive opens, negative closes. With pas 0.1 a full slide takes ten fixed steps.
	/// </summary>
	[Serializable]
	public class Drawer
	{
		public RectTransform	rectTransform;
		public float			value;
		public float			source;
		public float			dest;
		public float			pas = 0.1f;
		public Drawer()
		{

		}
		/// <summary>
		/// Forces the direction to opening while keeping the step size, so repeated calls never
		/// flip it, unlike the handlers that negate pas.
		/// </summary>
		public void Open()
		{
			pas = Mathf.Abs(pas);
		}
		public void Close()
		{
			pas = -Mathf.Abs(pas);
		}
	}

	private PW_Level level;
	/// <summary>
	/// Clone of the current player that marks level.startPosition; UpdateStartPosition recreates it
	/// and Exit destroys it.
	/// </summary>
	private GameObject	startingPoint;
	/// <summary>
	/// Unscaled x scale of the clone, kept so the marker can be rescaled as base times zoom without
	/// compounding earlier zooms.
	/// </summary>
	private float startingPointScale;
	/// <summary>
	/// Zoom the slider asks for; FixedUpdate eases level.zoom toward it.
	/// </summary>
	private float zoomDestination;
	/// <summary>
	/// Backscreen selector buttons built by InitBackScreenScroll, kept so a rebuild can destroy the
	/// previous set first.
	/// </summary>
	private	List<GameObject>	selectorList = new List<GameObject>();
	public Sprite[] spriteIconVoid;
	public GameObject addButton;
	public GameObject testButton;
	public GameObject backgroundButton;
	public GameObject image_Loading;

	public GameObject 	overlayClose;

	public GameObject messageBoxYesNo;
	public GameObject messageBoxEdit;

	public GameObject imageLockVibrate;
	public GameObject imageLockRotate;
	public GameObject imageLockTranslate;
	public GameObject imageLockDraw;
	public GameObject imageLockColor;

	public GameObject imageNewVibrate;
	public GameObject imageNewRotate;
	public GameObject imageNewTranslate;
	public GameObject imageNewDraw;
	public GameObject imageNewColor;
	
	/// <summary>
	/// UI panels whose screen rectangles are captured once in Init into gameObjects_excludeRect at
	/// the same index; Update ignores level input while the pointer is inside any active one.
	/// </summary>
	public RectTransform[] gameObjects_exclude;	
	private Rect[] gameObjects_excludeRect;

	public Image	imageTranslate;
	public Image	imageRotate;
	public Image	imageVibrate;
	public Image	imageStop;
	public Image	imageMove;

	public RectTransform backscreenScrollContent;
	public GameObject	backscreenPrefab;

	public GameObject mBox_SelectMode;
	public Image imageMode_Up;
	public Image imageDestroyTheBlue;

	public InputField	inputFieldTitle;
	public Text			inputFieldTitleDuplicated;

	public Text text_dialog;
	public Text text_dialogEdit;
	public Text text_destoyBlue;
	public Text text_escape;

	/// <summary>
	/// Page whose backscreen the selector and the colour picker change; set from selectedPage and
	/// cleared when the colour picker targets the level instead.
	/// </summary>
	private PW_Page pageBackscreen;

	public Slider	sliderRange;
	public Slider	sliderSpeed;
	public GameObject gameObjectRange;
	public GameObject gameObjectSpeed;
	public Text		textRange;
	public Text		textSpeed;

	public Slider colorPickerSliderR;
	public Slider colorPickerSliderG;
	public Slider colorPickerSliderB;
	public Image colorPickerImage;
	public GameObject colorPickerGameObject;

	public GameObject dialog_choiceShapeAction;

	/// <summary>
	/// Time.time when the shape action dialog was last closed; Update ignores shape picks for 0.5 s
	/// afterwards, so the closing tap does not reselect a shape.
	/// </summary>
	private float timeCloseAction = 0f;
	/// <summary>
	/// Which popup or overlay currently owns input; any value but NORMAL makes Update show
	/// overlayClose and skip all touch editing.
	/// </summary>
	public enum DIALOG_FUNCTION 
	{
		NORMAL,
		REMOVE_PAGE,
		ADD_PAGE,
		BACKSCREEN_PAGE,
		EDIT_PAGE,
		COLOR_PICKER,
		COLOR_PICKER_LEVEL,
		SELECT_MODE,
		ZOOM_MODE,
	};
	private STATE state = STATE.NORMAL;
	private DIALOG_FUNCTION dialogFunction = DIALOG_FUNCTION.NORMAL;
	/// <summary>
	/// Touch drag mode used by Update. Entered from NORMAL by what a tap hits, and dropped back to
	/// NORMAL when the touch count no longer fits the mode.
	/// </summary>
	public enum STATE 
	{
		NORMAL,
		MOVING_PLAYER,
		MOVING_PAGE,
		MOVING_BACKGROUND,
		EDIT_SHAPE,
	};
	public Drawer drawerSize;
	public Drawer drawerMenu;
	public Drawer drawerBack;

	private Camera mainCamera;

	public Slider	sliderZoom;
	public Text 	sliderText;

	/// <summary>
	/// Index into level.pages of the page last tapped or holding the selected shape; -1 when none,
	/// and users bound it by pages.Count before indexing.
	/// </summary>
	private int 	selectedPage = -1;
	/// <summary>
	/// Index of the page containing the start marker, from GetPlayerPage; dragging that page
	/// carries the marker along.
	/// </summary>
	private int 	playerInPage = -1;
	/// <summary>
	/// Shape whose action dialog is open; while set, every shape previews its action and all shapes
	/// but this one are dimmed.
	/// </summary>
	private PW_Shape selectedShape = null;

	public 	Text 	modeDestroyTxt;
	public 	Text 	modeLeaveTxt;
	

	/// <summary>
	/// Previous-frame gesture values for MOVING_BACKGROUND; a change of touch count or projection
	/// re-seeds them, so a new gesture does not jump.
	/// </summary>
	private int previousNbTouch = 0;
	private Vector2 previousMean = Vector2.zero;
	private bool previousOrthographic = true;
	private float previousDistance = -1f;

	/// <summary>
	/// Debug overlay state: whether the level dump is shown and how far it is scrolled.
	/// </summary>
	private bool showLabel = false;
	private float scroll = 0;

	// Use this for initialization
	public override void Init()
	{
		// Without a level, or further down without pages, the editor logs an error and returns
		// straight to the main menu.
		level = (PW_Level)extra;
		timeCloseAction = 0f;
		if(level == null)
		{
			Debug.LogError("NULL extra Level");
			Process.SetState(typeof(StateMainMenu));
			return;
		}
		if(debug)
			Debug.Log("Init()");

		Game.instance.waitView.SetActive(false);
		text_destoyBlue.text = @Local.Get( "DESTROY THE BLUE" );
		text_escape.text = @Local.Get( "ESCAPE" );
		Process.instance.	backgroundCadre.SetActive(true);
		Process.instance.	background.SetActive(false);
		Process.instance.	backgroundWhite.SetActive(false);
		colorPickerGameObject.SetActive(false);
		messageBoxYesNo.SetActive(false);
		messageBoxEdit.SetActive(false);
		mBox_SelectMode.SetActive(false);
		dialog_choiceShapeAction.SetActive(false);
		// The current user becomes the author on every entry, including when reopening an existing
		// level.
		level.author.ID = Game.instance.gameData.user.ID;
		level.author.name = Game.instance.gameData.user.name;
		level.author.country = Game.instance.gameData.user.country;
		level.author.year = Game.instance.gameData.user.year;

		// Rectangles are computed once here. A null entry leaves a default Rect at its index, so
		// indices stay aligned with gameObjects_exclude.
		gameObjects_excludeRect = new Rect[gameObjects_exclude.Length];
		{
			int i = 0;
			foreach( RectTransform rect in gameObjects_exclude )
			{
				if( rect == null)
				{
					i++;
					continue;
				}
				gameObjects_excludeRect[i++] = GetScreenRect(rect);
			}
		}

		// Only the first entry ever records the key and unlocks the achievement; later entries
		// skip both.
		if(!PlayerPrefs.HasKey( "OwnLevel" ))
		{
			PlayerPrefs.SetInt( "OwnLevel", 0 );
			AuthenticateInterface.instance.UnlockAchievment("ACHIEVEMENT_ID_PLACEHOLDER");
		}

		// An unnamed level gets "World <author> #n" with the smallest n from 1 not already in the
		// local list; if "#1" and "#2" exist it becomes "#3".
		if( level.name == null || level.name == string.Empty )
		{
			int n = 1;
			string name;
			PW_ListLevels list = Data.instance.LoadListLevels(LIST_LEVEL_TYPE.LOCAL);
			do
			{
				name = "World "+level.author.name+" #"+(n++);
			}while(list.FindLevelByName(name) != null);
			level.name = name;
		}
		if(level.pages.Count == 0)
		{
			Debug.LogError("Level not loaded");
			Process.SetState(typeof(StateMainMenu));
			return;
		}

		// A false result means meshes are still loading; FixedUpdate shows the spinner until
		// level.progress reaches 1 and then re-enters this state.
		if(!level.GenerateMeshes())
			Debug.Log("Loading in progress");

		mainCamera = Game.instance.mainCamera3D;
		// Seeding both zoomDestination and the slider with the saved zoom keeps FixedUpdate from
		// easing on entry.
		mainCamera.orthographic = true;
		mainCamera.backgroundColor = level.color.GetColor();
		zoomDestination = level.zoom;
		sliderZoom.value = level.zoom;

		// Must run after level.zoom is known, because the marker is scaled by it; it also computes
		// playerInPage.
		UpdateStartPosition();

		selectedPage = -1;
		selectedShape = null;
		CenterCamera(false);
		level.ColliderOnSreen();


		Refresh();

		CameraZoom.instance.lockOut = false;
		CameraZoom.instance.SetLevel(level);
		// Closed drawer positions are read from the layout at entry; Exit snaps the panels back to
		// these values.
		drawerMenu.source = drawerMenu.rectTransform.anchoredPosition.x;
		drawerSize.source = drawerSize.rectTransform.anchoredPosition.y;
		drawerBack.source = drawerBack.rectTransform.anchoredPosition.y;
		gameObjectRange.SetActive(false);
		gameObjectSpeed.SetActive(false);
		drawerMenu.rectTransform.gameObject.SetActive(true);

		// Re-show each page's edit button, which OnClickPlay hides before playing.
		foreach(PW_Page page in level.pages)
		{
			if(page.gameObject == null)
				continue;			
			Transform edit = page.gameObject.transform.Find("edit");
			if(edit != null)
			{
				edit.gameObject.SetActive(true);
			}
		}

		// A level with no blue shapes is forced to the leave mode, consistent with OnClickNextMode
		// and OnModeDestroy refusing the destroy mode then.
		if(level.GetNumberOfShape(PW_Shape.SHAPE_TYPE.BLUE) == 0)//No Enemy on this map
		{
			level.config = new LevelConfig( LEVEL_MODE.MARIO_LEAVE_SHEET );
		}

		// The marker's move handle is the raycast target that starts MOVING_PLAYER.
		Transform tMove = startingPoint.transform.Find("MoveButton");
		tMove.gameObject.SetActive(true);

		image_Loading.SetActive(false);
		inputFieldTitleDuplicated.text = level.name;
		inputFieldTitle.text = level.name;
		state = STATE.NORMAL;
		if(modeDestroyTxt != null)
		{
			modeDestroyTxt.text = @Local.Get( "DESTROY THE BLUE" );
		}
		if(modeLeaveTxt != null)
		{
			modeLeaveTxt.text = @Local.Get( "ESCAPE" );
		}

		// RefreshLock runs last because it also rebuilds the backscreen selector list.
		GameFlowService.instance.ShowStats();
		RefreshLock();
	}

	/// <summary>
	/// For each feature, GameFlowService decides locked or unlocked. When locked, the lock icon
	/// shows and the "new" badge hides. When unlocked, the badge shows until the feature's
	/// PlayerPrefs key exists; the action handlers write that key on first use, and only its
	/// presence is read here. The backscreen selector is rebuilt at the end so its badges update as
	/// well.
	/// </summary>
	private void RefreshLock()
	{
		if(GameFlowService.instance.IsUnlocked(FLOW.ROTATE))
		{
			imageNewRotate.SetActive( !PlayerPrefs.HasKey( FLOW.ROTATE.ToString() ) );
			imageLockRotate.SetActive(false);
		}
		else
		{
			imageNewRotate.gameObject.SetActive(false);
			imageLockRotate.SetActive(true);
		}
		if(GameFlowService.instance.IsUnlocked(FLOW.TRANSLATE))
		{
			imageNewTranslate.SetActive( !PlayerPrefs.HasKey( FLOW.TRANSLATE.ToString() ) );
			imageLockTranslate.SetActive(false);
		}
		else
		{
			imageNewTranslate.gameObject.SetActive(false);
			imageLockTranslate.SetActive(true);
		}
		if(GameFlowService.instance.IsUnlocked(FLOW.VIBRATE))
		{
			imageNewVibrate.SetActive( !PlayerPrefs.HasKey( FLOW.VIBRATE.ToString() ) );
			imageLockVibrate.SetActive(false);
		}
		else
		{
			imageNewVibrate.gameObject.SetActive(false);
			imageLockVibrate.SetActive(true);
		}
		if(GameFlowService.instance.IsUnlocked(FLOW.DRAW))
		{
			imageNewDraw.SetActive( !PlayerPrefs.HasKey( FLOW.DRAW.ToString() ) );
			imageLockDraw.SetActive(false);
		}
		else
		{
			imageNewDraw.gameObject.SetActive(false);
			imageLockDraw.SetActive(true);
		}
		if(GameFlowService.instance.IsUnlocked(FLOW.COLOR))
		{
			imageNewColor.SetActive( !PlayerPrefs.HasKey( FLOW.COLOR.ToString() ) );
			imageLockColor.SetActive(false);
		}
		else
		{
			imageNewColor.gameObject.SetActive(false);
			imageLockColor.SetActive(true);
		}
		InitBackScreenScroll();
	}

	/// <summary>
	/// With onPlayer, the camera is placed 190 units behind the start marker and set to level.zoom;
	/// otherwise CameraZoom frames the whole level.
	/// </summary>
	private void CenterCamera(bool onPlayer)
	{
		if(debug)
			Debug.Log("CenterCamera("+onPlayer+")");
		if(onPlayer)
		{
			if(startingPoint != null)
			{
				CameraZoom.instance.SetPosition( startingPoint.transform.position + Vector3.back * 190f );
			}
			CameraZoom.instance.SetDestZoom( level.zoom );
		}
		else
		{
			CameraZoom.instance.CenterCamera(level);
		}
	}

	/// <summary>
	/// Replaces the marker with a fresh clone of the current player. The PlayerControl and both
	/// rigidbody kinds are removed, so the clone neither reacts to input nor simulates.
	/// </summary>
	private void UpdateStartPosition()
	{
		if(debug)
			Debug.Log("UpdateStartPosition()");
		Destroy(startingPoint);
		startingPoint = Instantiate(PlayerInterface.instance.FindCurrentPlayer().gameObject).gameObject;

		// The base scale is scaled by zoom; a base of 2 at zoom 0.5 gives 1. The z of -4 below
		// keeps the marker in front of pages placed at z 0.
		startingPointScale = startingPoint.transform.localScale.x;
		startingPoint.transform.localScale = Vector3.one*startingPointScale*level.zoom;
		
		PlayerControl player = startingPoint.GetComponent<PlayerControl>();
		if(player != null)
		{
			player.ShowBulle(BULLE_TYPE.NONE, String.Empty);
			Destroy(player);
		}
		if(startingPoint.GetComponent<Rigidbody2D>() != null)
			Destroy(startingPoint.GetComponent<Rigidbody2D>());
		if(startingPoint.GetComponent<Rigidbody>() != null)
			Destroy(startingPoint.GetComponent<Rigidbody>());
		startingPoint.transform.position = new Vector3(level.startPosition.x, level.startPosition.y, -4);
		playerInPage = GetPlayerPage();
	}

	public void Update()
	{
		// Cancel behaves like the close button, which saves the level before leaving.
		if(Input.GetButtonDown("Cancel"))
		{
			OnClickClose();
		}

		// Request flag from GameFlowService, consumed once here so lock icons refresh after an
		// unlock happens elsewhere.
		if(GameFlowService.instance.refreshRequest)
		{
			GameFlowService.instance.refreshRequest = false;
			RefreshLock();
		}

		foreach(PW_Page page in level.pages)
		{
			if(page == null || page.pageData == null)
				continue;
			// s pulses between 0 and 3 with a period of pi seconds. From s = 1 upward every
			// channel clamps to 1, so unselected shapes flash white for much of the cycle and show
			// their own colour only near s = 0.
			float s = (Mathf.Sin(2f*Time.time) +1f)*1.5f;
			foreach(PW_Shape shape in page.pageData.shapes)
			{
				if(shape != null)
				{
					// While a shape is selected, every shape plays its action so the author
					// previews the motion; otherwise each shape is reset to rest.
					if(selectedShape != null)
					{
						Debug.Log("shape.DoAction();");
						shape.DoAction();
					}
					else
						shape.ResetAction();

					if(selectedShape == null)
					{
						Color col = shape.GetColor();
						col.r = Mathf.Clamp01(col.r + s);
						col.g = Mathf.Clamp01(col.g + s);
						col.b = Mathf.Clamp01(col.b + s);
						
						if(shape.gameObject != null)
						{
							Renderer renderer = shape.gameObject.GetComponent<Renderer>();
							if(renderer != null)
							{
								// Writes straight to the renderer's material instead of through
								// SetColor, which is used only for the selected and dimmed cases
								// below.
								renderer.material.color = new Color(col.r, col.g, col.b, col.a);
							}
						}
					}
					else if(selectedShape == shape)
						shape.SetColor(Color.white);
					else
						shape.SetColor(new Color(0.2f,0.2f,0.2f));
				}
			}
		}

		// Any open popup suspends touch editing; the marker is hidden except in zoom mode, where
		// it stays visible while it scales.
		if(dialogFunction != DIALOG_FUNCTION.NORMAL)
		{
			overlayClose.SetActive(true);
			if(startingPoint != null && dialogFunction != DIALOG_FUNCTION.ZOOM_MODE)
				startingPoint.SetActive(false);
			return;
		}
		else
		{
			if(startingPoint != null)
				startingPoint.SetActive(true);
		}
		overlayClose.SetActive(false);

		// excludeMouse stays true only while the pointer lies outside every active excluded panel,
		// and only then do touches act on the level.
		bool excludeMouse = true;
		for(int i = 0; i < gameObjects_excludeRect.Length; i++)
		{	
			if(gameObjects_exclude[i] != null && gameObjects_exclude[i].gameObject.activeInHierarchy && gameObjects_excludeRect[i].Contains( InputInterface.position() ))
				excludeMouse = false;
		}
		if(excludeMouse)
		{
			switch(state)
			{
				case STATE.MOVING_PLAYER:
					// The marker moves by the world-space delta between the previous and current
					// pointer positions. Moving the start resets level.runs, and the containing
					// page is recomputed.
					if(InputInterface.touchCount() == 1)
					{
						Vector3 previousPosition = mainCamera.ScreenToWorldPoint( InputInterface.position() - InputInterface.deltaPosition() );
						Vector3 position = mainCamera.ScreenToWorldPoint( InputInterface.position() );
						Vector3 delta = previousPosition - position;

						startingPoint.transform.Translate(-delta);
						level.startPosition = new Vector2Serializer(startingPoint.transform.position.x, startingPoint.transform.position.y);
						level.runs = 0;
						playerInPage = GetPlayerPage();
					}
					else
					{
						state = STATE.NORMAL;
					}
				break;
				case STATE.MOVING_PAGE:
					// With one finger the selected page is dragged. A second finger turns the drag
					// into pan and zoom. Any other count ends it.
					if(InputInterface.touchCount() == 1)
					{
						PW_Page page = level.pages[selectedPage];
						if(page != null && page.gameObject != null)
						{
							// Setting z to the camera's distance makes ScreenToWorldPoint land on
							// the z 0 plane where pages sit. The marker moves with the page when
							// it lies in it, and runs and likes are reset.
							Vector3 previousPosition = InputInterface.position() - InputInterface.deltaPosition();
							Vector3 position = InputInterface.position();
							previousPosition.z = -mainCamera.transform.position.z;
							position.z = -mainCamera.transform.position.z;
							previousPosition = mainCamera.ScreenToWorldPoint( previousPosition );
							position = mainCamera.ScreenToWorldPoint( position );
							Vector2 delta = position - previousPosition;

							page.position.x += delta.x;
							page.position.y += delta.y;
							page.gameObject.transform.position = new Vector3(page.position.x, page.position.y , 0 );
							if(playerInPage == selectedPage)
							{
								startingPoint.transform.Translate(delta);
								level.startPosition = new Vector2Serializer(startingPoint.transform.position.x, startingPoint.transform.position.y);
							}

							level.runs = 0;
							level.likes = 0;
						}
					}
					else if(InputInterface.touchCount() == 2)
						state = STATE.MOVING_BACKGROUND;
					else
					{
						state = STATE.NORMAL;
					}
				break;
				case STATE.MOVING_BACKGROUND:
					// The first frame of a gesture only records the mean point and finger spread.
					// That frame is detected by CameraZoom not yet MOVING, or a changed touch
					// count or projection. Later frames pan by the mean's world movement and zoom
					// by the spread change: spreading from 100 to 120 gives d = 20, pushing the
					// camera 20 along z and changing zoom by -0.3.
					if(InputInterface.touchCount() >= 1)
					{
						Camera camera = CameraZoom.instance.GetComponent<Camera>();
						Vector3 mean = InputInterface.positionMean();
						mean.z = -CameraZoom.instance.transform.position.z;
						Vector2 pointMean = camera.ScreenToWorldPoint(mean);
						float distance = InputInterface.DistanceTwoPoints(camera);

						if(	CameraZoom.instance.state != CameraZoom.STATUS.MOVING ||
							previousNbTouch != InputInterface.touchCount() ||
							previousOrthographic != camera.orthographic)
						{
							//Init
							previousOrthographic = camera.orthographic;
							previousMean = pointMean;
							previousNbTouch = InputInterface.touchCount();
							previousDistance = distance;
						}
						else
						{
							// d stays 0 unless both distances are positive, so a single touch only
							// pans.
							float d = 0f;
							if(distance > 0f && previousDistance > 0f)
							{
								d = distance - previousDistance;
							}
							CameraZoom.instance.ForcedTranslate(new Vector3(previousMean.x-pointMean.x, previousMean.y-pointMean.y, d)); 
							CameraZoom.instance.ForceTranslateZoom(-d*0.015f);
							// Re-sampled after the camera moved, so the next delta is measured
							// against the new view.
							previousMean = camera.ScreenToWorldPoint(mean);
							previousDistance = InputInterface.DistanceTwoPoints(camera);
						}
						
						CameraZoom.instance.state = CameraZoom.STATUS.MOVING;
					}
					else
					{
						CameraZoom.instance.state = CameraZoom.STATUS.NORMAL;
						state = STATE.NORMAL;
					}
				break;
				case STATE.NORMAL:
					// In NORMAL with a MOVE-action shape selected, a one-finger drag shifts value1
					// and value2 by previous minus current world position. That is the opposite
					// sign to the page drag.
					if(InputInterface.touchCount() == 1)
					{
						if(selectedShape != null && selectedShape.action == PW_Shape.SHAPE_ACTION.MOVE)
						{
							Vector3 previousPosition = InputInterface.position() - InputInterface.deltaPosition();
							Vector3 position = InputInterface.position();
							previousPosition.z = -mainCamera.transform.position.z;
							position.z = -mainCamera.transform.position.z;
							previousPosition = mainCamera.ScreenToWorldPoint( previousPosition );
							position = mainCamera.ScreenToWorldPoint( position );
							Vector2 delta = previousPosition - position;

							selectedShape.value1 += delta.x;
							selectedShape.value2 += delta.y;
						}
						else
						{
							// Otherwise a ray up to 2000 units picks what was touched, tested in
							// order: edit button, close button, marker handle, page tag, then
							// shapes.
							RaycastHit hit;
							Ray ray = Camera.main.ScreenPointToRay(InputInterface.position());
							if (Physics.Raycast(ray, out hit, 2000))
							{
								
								if(hit.transform.name == "edit")
								{
									if(debug)
										Debug.Log("EDIT");
									AudioInterface.PlayAudio( AUDIO_TYPE.AUDIO_06_MENU_FORWARD );
									level.runs = 0;
									// Edit and close buttons are children of the page object, so
									// their parent identifies the page.
									selectedPage = FindPageIndex(hit.transform.parent.gameObject);
									dialogFunction = DIALOG_FUNCTION.EDIT_PAGE;
									text_dialogEdit.text = @Local.Get( "Edit this page?" );
									messageBoxEdit.SetActive(true);
									Game.Punch(messageBoxEdit);
								}
								else if(hit.transform.name == "close")
								{
									if(debug)
										Debug.Log("CLOSE");
									selectedPage = FindPageIndex(hit.transform.parent.gameObject);
									OnClickDelete();
								}
								else if(hit.transform.name == "MoveButton")
								{
									if(debug)
										Debug.Log("MOVE");
									level.runs = 0;
									state = STATE.MOVING_PLAYER;
								}
								else if(hit.transform.gameObject.tag == "page")
								{
									if(debug)
										Debug.Log("PAGE");
									// Pages can be dragged only when there is more than one. With
									// a single page, touching it pans the view, but only while the
									// size and back drawers are nearly closed (value below 0.2).
									if(level.pages.Count > 1)
									{
										selectedPage = FindPageIndex(hit.transform.gameObject);
										
										if(selectedPage >= 0 && selectedPage < level.pages.Count)
										{
											level.runs = 0;
											state = STATE.MOVING_PAGE;
										}
									}
									else if(drawerSize.value < 0.2f && drawerBack.value < 0.2f)
									{
										state = STATE.MOVING_BACKGROUND;
									}
								}
								else if(	selectedShape == null &&
									Time.time - timeCloseAction > 0.5f )
								{
									// Searches every page for the shape whose object or mask
									// object was hit; the first match becomes the selection and
									// stops both loops.
									if(debug)
										Debug.Log("HIT 2D detected");
									for(int pageIndex = 0; pageIndex < level.pages.Count; pageIndex++)
									{
										PW_Page page = level.pages[pageIndex];
										if(page == null || page.pageData == null)
											continue;
										foreach(PW_Shape shape in page.pageData.shapes)
										{
											if(shape.gameObject == hit.transform.gameObject || shape.maskGameObject == hit.transform.gameObject)
											{
												if(debug)
													Debug.Log("SHAPE "+shape.gameObject.name);
												selectedPage = pageIndex;
												selectedShape = shape;
												RefreshActionColor();
												break;
											}
										}
										if(selectedShape != null)
											break;
									}
								}
							}
							else if(drawerSize.pas < 0f)
							{
								// Touching nothing pans the view when the size drawer is closing,
								// but only in the middle three quarters of the width: on an
								// 800-pixel screen, x between 100 and 700.
								if(Screen.width/8 < InputInterface.position().x && Screen.width*7f/8f > InputInterface.position().x)
								{
									state = STATE.MOVING_BACKGROUND;
								}									
							}
						}
					}
				break;
			}
		}
		// The shape action dialog is shown and punched once when a selection appears, and hidden
		// again as soon as there is none.
		if(selectedShape != null && selectedShape.gameObject != null)
		{
			if(!dialog_choiceShapeAction.activeInHierarchy)
			{
				dialog_choiceShapeAction.SetActive(true);
				Game.Punch(dialog_choiceShapeAction);
				RefreshActionColor();
			}
		}
		else
		{
			dialog_choiceShapeAction.SetActive(false);
		}
	}

	/// <summary>
	/// Returns a screen rectangle from the top-left and bottom-right world corners (indices 1 and 3
	/// of GetWorldCorners). The canvas camera is used for camera or world space canvases, and null
	/// for overlay canvases.
	/// </summary>
	public static Rect GetScreenRect(RectTransform rectTransform)
	{
		Vector3[] fourCorners = new Vector3[4];
		Vector3[] twoSidesLocal = new Vector3[2];

		rectTransform.GetWorldCorners(fourCorners);
		// Convert To Screen-Local

		if(Game.instance.canvas.renderMode == RenderMode.ScreenSpaceCamera || Game.instance.canvas.renderMode == RenderMode.WorldSpace)
		{
			twoSidesLocal[0] = RectTransformUtility.WorldToScreenPoint(Game.instance.canvas.worldCamera, fourCorners[1]); // Left-Top
			twoSidesLocal[1] = RectTransformUtility.WorldToScreenPoint(Game.instance.canvas.worldCamera, fourCorners[3]); // Right-Bottom
		}
		else
		{
			twoSidesLocal[0] = RectTransformUtility.WorldToScreenPoint(null, fourCorners[1]); // Left-Top
			twoSidesLocal[1] = RectTransformUtility.WorldToScreenPoint(null, fourCorners[3]); // Right-Bottom
		}

		// The size from top-left to bottom-right has negative height, so the height is made
		// positive and y is moved down. Corners (10,200) and (110,50) give Rect(10, 50, 100, 150).
		Rect rect = new Rect(twoSidesLocal[0], twoSidesLocal[1] - twoSidesLocal[0]);
		rect.height = Mathf.Abs(rect.height);
		rect.y -= rect.height;
		return rect;
	}

	/// <summary>
	/// Only opens the confirmation; OnClickYes removes the page chosen through selectedPage.
	/// </summary>
	public void OnClickDelete()
	{
		level.runs = 0;
		AudioInterface.PlayAudio( AUDIO_TYPE.AUDIO_06_MENU_FORWARD );
		dialogFunction = DIALOG_FUNCTION.REMOVE_PAGE;
		text_dialog.text = @Local.Get( "Remove this page?" );
		messageBoxYesNo.SetActive(true);
		Game.Punch(messageBoxYesNo);
	}

	/// <summary>
	/// The active action is drawn orange and the others dark blue. Range and speed sliders appear
	/// only for translate, rotate and vibrate, and showing them hides the drawer menu until
	/// OnClickSetAction_Close restores it.
	/// </summary>
	private void RefreshActionColor()
	{
		if(debug)
			Debug.Log("RefreshActionColor()");
		if(selectedShape != null)
		{
			imageTranslate.color = (selectedShape.action == PW_Shape.SHAPE_ACTION.TRANSLATE) ? Game.instance.PW_Orange : Game.instance.PW_DarkBlue;
			imageRotate.color = (selectedShape.action == PW_Shape.SHAPE_ACTION.ROTATE) ? Game.instance.PW_Orange : Game.instance.PW_DarkBlue;
			imageVibrate.color = (selectedShape.action == PW_Shape.SHAPE_ACTION.VIBRATE) ? Game.instance.PW_Orange : Game.instance.PW_DarkBlue;
			imageStop.color = (selectedShape.action == PW_Shape.SHAPE_ACTION.NONE) ? Game.instance.PW_Orange : Game.instance.PW_DarkBlue;
			imageMove.color = (selectedShape.action == PW_Shape.SHAPE_ACTION.MOVE) ? Game.instance.PW_Orange : Game.instance.PW_DarkBlue;
			
			if(selectedShape.action == PW_Shape.SHAPE_ACTION.MOVE || selectedShape.action == PW_Shape.SHAPE_ACTION.NONE)
			{
				gameObjectRange.SetActive(false);
				gameObjectSpeed.SetActive(false);
			}
			else
			{
				gameObjectRange.SetActive(true);
				gameObjectSpeed.SetActive(true);
				drawerMenu.rectTransform.gameObject.SetActive(false);
				// Speed maps value1 in -10..10. Range shows the magnitude of value2, whose sign
				// OnSliderRangeChange keeps.
				sliderSpeed.maxValue = 10f;
				sliderSpeed.minValue = -10f;
				sliderSpeed.value = (selectedShape.value1);
				sliderRange.value = (Mathf.Abs(selectedShape.value2));
			}
		}
	}

	/// <summary>
	/// While level.progress is below 1 only the spinner turns. On the first step after loading, the
	/// spinner is still active, so the state is re-entered with the same level and Init runs with
	/// meshes ready.
	/// </summary>
	void FixedUpdate()
	{
		if( level.progress < 1f)
		{
			Debug.Log("level.progress="+level.progress);
			image_Loading.SetActive(true);
			image_Loading.transform.Rotate(Vector3.forward, 2f);
			return;
		}
		else if(image_Loading.activeInHierarchy)
		{
			Process.SetState(typeof(StateBuildSetup), level );
			return;
		}
		if(level != null && Mathf.Abs(zoomDestination-level.zoom) > 0.05f)
		{
			// Each step closes 1/50 of the remaining gap and stops within 0.05. Easing from 1
			// toward 2 gives 1.02, then about 1.0396.
			level.zoom = (zoomDestination+level.zoom*49f) / 50f;
			CameraZoom.instance.SetDestZoom( level.zoom );
		}
		// Advance each drawer one step in its current direction, then place it by lerping between
		// its two positions.
		drawerMenu.value = Mathf.Clamp01(drawerMenu.value + drawerMenu.pas);
		drawerSize.value = Mathf.Clamp01(drawerSize.value + drawerSize.pas);
		drawerBack.value = Mathf.Clamp01(drawerBack.value + drawerBack.pas);
		drawerMenu.rectTransform.anchoredPosition = new Vector2( 
			Mathf.Lerp(drawerMenu.source, drawerMenu.dest, drawerMenu.value),
			drawerMenu.rectTransform.anchoredPosition.y );
		drawerSize.rectTransform.anchoredPosition = new Vector2( 
			drawerSize.rectTransform.anchoredPosition.x,
			Mathf.Lerp(drawerSize.source, drawerSize.dest, drawerSize.value) );
		drawerBack.rectTransform.anchoredPosition = new Vector2( 
			drawerBack.rectTransform.anchoredPosition.x,
			Mathf.Lerp(drawerBack.source, drawerBack.dest, drawerBack.value) );
	}

	/// <summary>
	/// Restores the global backgrounds and snaps drawers to their entry positions with a closing
	/// direction. It also destroys the marker, disables page colliders and detaches the level from
	/// CameraZoom.
	/// </summary>
	public override void Exit()
	{
		inputFieldTitle.text = string.Empty;
		if(dialogFunction == DIALOG_FUNCTION.COLOR_PICKER)
		{
			colorPickerGameObject.SetActive(false);
		}
		if(	dialogFunction == DIALOG_FUNCTION.REMOVE_PAGE ||
			dialogFunction == DIALOG_FUNCTION.EDIT_PAGE )
		{
			OnClickNo();
		}
		Process.instance.backgroundCadre.SetActive(false);
		Process.instance.background.SetActive(true);
		
		drawerMenu.rectTransform.anchoredPosition = new Vector2( 
			drawerMenu.source,
			drawerMenu.rectTransform.anchoredPosition.y );
		drawerSize.rectTransform.anchoredPosition = new Vector2( 
			drawerSize.rectTransform.anchoredPosition.x,
			drawerSize.source );
		drawerBack.rectTransform.anchoredPosition = new Vector2( 
			drawerBack.rectTransform.anchoredPosition.x,
			drawerBack.source );
		drawerMenu.Close();
		drawerSize.Close();
		drawerBack.Close();
		if(	startingPoint != null )
			Destroy(startingPoint);
		if(level != null )
		{
			foreach(PW_Page page in level.pages)
			{
				if(page.gameObject != null)
					page.gameObject.GetComponent<Collider>().enabled = false;
			}
		}
		CameraZoom.instance.SetLevel(null);
		CameraZoom.instance.lockOut = true;
		GameFlowService.instance.ShowStats(-1);
		 
		// Reset last, so the checks above still see which popup was open.
		dialogFunction = DIALOG_FUNCTION.NORMAL;
	}

	/// <summary>
	/// Mode icon index 1 is used for kill-all-blue and index 0 for leave; any other mode leaves the
	/// sprite as it is.
	/// </summary>
	public void Refresh()
	{
		switch(level.config.mode)
		{
			case LEVEL_MODE.MARIO_KILL_ALL_BLUE :
				imageMode_Up.sprite = spriteIconVoid[1];
			break;
			case LEVEL_MODE.MARIO_LEAVE_SHEET :
				imageMode_Up.sprite = spriteIconVoid[0];
			break;
		}
	}

	/// <summary>
	/// Saves first, then hides the close and edit buttons on every page before handing over. The
	/// scenario names this state as the one to return to.
	/// </summary>
	public void OnClickPlay()
	{
		level.SaveAll();
		AudioInterface.PlayAudio( AUDIO_TYPE.AUDIO_06_MENU_FORWARD );
		foreach(PW_Page page in level.pages)
		{
			if(page.gameObject == null)
				continue;

			Transform close = page.gameObject.transform.Find("close");
			if(close != null)
			{
				close.gameObject.SetActive(false);
			}
			
			Transform edit = page.gameObject.transform.Find("edit");
			if(edit != null)
			{
				edit.gameObject.SetActive(false);
			}
		}
		StatePlayLevel.PlayScenario scenario = new StatePlayLevel.PlayScenario();
		scenario.level = level;
		scenario.fromProcess = typeof(StateBuildSetup);
		Process.SetState(typeof(StatePlayLevel), scenario);
	}

	/// <summary>
	/// Does nothing if the mode is unchanged. Otherwise the config is replaced with a fresh
	/// LevelConfig for the mode, runs are reset, and the level is saved and its icon refreshed.
	/// </summary>
	private void SetMode(LEVEL_MODE levelMode)
	{
		if(level.config.mode != levelMode)
		{
			level.config = new LevelConfig( levelMode );
			level.runs = 0;
			level.SaveLevel();
			Refresh();
		}
	}

	/// <summary>
	/// Toggles the mode box. Without blue shapes, the destroy option is drawn at 40% alpha and the
	/// mode is forced to leave before the box opens.
	/// </summary>
	public void OnClickNextMode()
	{
		AudioInterface.PlayAudio( AUDIO_TYPE.AUDIO_06_MENU_FORWARD );
		if(level.GetNumberOfShape(PW_Shape.SHAPE_TYPE.BLUE) == 0)//No Enemy on this map
		{
			text_destoyBlue.color = new Color(1f,1f,1f,0.4f);
			imageDestroyTheBlue.color = new Color(1f,1f,1f,0.4f);
				
			SetMode(LEVEL_MODE.MARIO_LEAVE_SHEET);
		}
		else
		{
			text_destoyBlue.color = new Color(1f,1f,1f,1f);
			imageDestroyTheBlue.color = new Color(1f,1f,1f,1f);
		}

		if(mBox_SelectMode.activeInHierarchy)
		{
			mBox_SelectMode.SetActive(false);
			dialogFunction = DIALOG_FUNCTION.NORMAL;
		}
		else
		{
			dialogFunction = DIALOG_FUNCTION.SELECT_MODE;
			mBox_SelectMode.SetActive(true);
			Game.Punch(mBox_SelectMode);
		}
	}

	/// <summary>
	/// With no blue shapes the tap changes nothing and the box stays open.
	/// </summary>
	public void OnModeDestroy()
	{
		AudioInterface.PlayAudio( AUDIO_TYPE.AUDIO_06_MENU_FORWARD );
		if(level.GetNumberOfShape(PW_Shape.SHAPE_TYPE.BLUE) != 0)
		{
			SetMode(LEVEL_MODE.MARIO_KILL_ALL_BLUE);
			dialogFunction = DIALOG_FUNCTION.NORMAL;
			mBox_SelectMode.SetActive(false);
		}
	}

	public void OnModeLeave()
	{
		AudioInterface.PlayAudio( AUDIO_TYPE.AUDIO_06_MENU_FORWARD );
		SetMode(LEVEL_MODE.MARIO_LEAVE_SHEET);
		dialogFunction = DIALOG_FUNCTION.NORMAL;
		mBox_SelectMode.SetActive(false);
	}

	/// <summary>
	/// The title comes from the input field, and the level is added to the local list before
	/// SaveAll writes it.
	/// </summary>
	private void Save()
	{
		//Init level
		level.name = inputFieldTitle.text;
		// Both timestamps are set to now on every save, so createdAt moves forward each time too.
		level.createdAt = DateTime.Now;
		level.updatedAt = DateTime.Now;

		Data.instance.AddNewLevel( level, LIST_LEVEL_TYPE.LOCAL );
		level.SaveAll();
	}

	/// <summary>
	/// Meshes are cleared before saving, then the publish state receives the level.
	/// </summary>
	public void OnClickPublish()
	{
		AudioInterface.PlayAudio( AUDIO_TYPE.AUDIO_06_MENU_FORWARD );
		level.ClearMeshes();
		Save();
		Process.SetState(typeof(StateBuildPublish), level);
	}

	public void OnClickClose()
	{
		AudioInterface.PlayAudio( AUDIO_TYPE.AUDIO_05_MENU_BACKWARD );
		level.ClearMeshes();
		Save();
		Process.SetState(typeof(StateListLevelsLocal), LIST_LEVEL_TYPE.LOCAL);
	}

	/// <summary>
	/// Any real change resets runs. The marker rescales at once, while level.zoom follows gradually
	/// in FixedUpdate.
	/// </summary>
	public void OnSliderChange()
	{
		if(zoomDestination != sliderZoom.value)
			level.runs = 0;
		// The label truncates, so 0.756 shows as "75%".
		sliderText.text = ((int)(sliderZoom.value*100f))+"%";
		zoomDestination = sliderZoom.value;
		if(startingPoint != null)
		{
			startingPoint.transform.localScale = Vector3.one*startingPointScale*sliderZoom.value;
		}
		CenterCamera(true);
	}

	/// <summary>
	/// Only asks for confirmation; the ADD_PAGE branch of OnClickYes calls AddPage.
	/// </summary>
	public void OnClickAddPage()
	{
		level.runs = 0;
		AudioInterface.PlayAudio( AUDIO_TYPE.AUDIO_06_MENU_FORWARD );
		dialogFunction = DIALOG_FUNCTION.ADD_PAGE;
		text_dialog.text = @Local.Get( "Add new page?" );
		messageBoxYesNo.SetActive(true);
		Game.Punch(messageBoxYesNo);
	}

	/// <summary>
	/// Saves, clears the level's data and hands the level to the source selection state to create
	/// the new page.
	/// </summary>
	private void AddPage()
	{
		AudioInterface.PlayAudio( AUDIO_TYPE.AUDIO_06_MENU_FORWARD );
		level.ClearMeshes();
		Save();
		level.runs = 0;
		level.ClearData();
		Scenario scenario = new Scenario();
		scenario.level = level;
		Process.SetState(typeof(StateBuildSelectSource), scenario);
	}

	/// <summary>
	/// An out-of-range index only resets runs. Otherwise the page goes, the selection clears, and
	/// with one page left the on-screen colliders are restored; CameraZoom then receives the level
	/// again.
	/// </summary>
	public void RemovePage(int pageIndex)
	{
		level.runs = 0;
		if(pageIndex >= 0 && pageIndex < level.GetNumberOfPages() )
		{
			level.RemovePage(pageIndex);

			selectedPage = -1;
			if(level.GetNumberOfPages() <= 1)
				level.ColliderOnSreen(); 
			CameraZoom.instance.SetLevel(level);
		}
	}

	/// <summary>
	/// Flips the menu drawer's direction, and closes the size drawer if it was opening.
	/// </summary>
	public void OnClickDrawerMenu()
	{
		AudioInterface.PlayAudio( AUDIO_TYPE.AUDIO_02_JUMP_1 );
		drawerMenu.pas = -drawerMenu.pas;
		if(drawerSize.pas > 0f)
			drawerSize.pas = -drawerSize.pas;
	}

	/// <summary>
	/// Enters ZOOM_MODE and toggles the size drawer only while the back drawer is closing.
	/// </summary>
	public void OnClickDrawerSize()
	{
		AudioInterface.PlayAudio( AUDIO_TYPE.AUDIO_02_JUMP_1 );
		dialogFunction = DIALOG_FUNCTION.ZOOM_MODE;
		if(drawerBack.pas < 0f)
			drawerSize.pas = -drawerSize.pas;
	}

	/// <summary>
	/// Returns the first page whose collider bounds strictly contain the marker's x and y, or -1
	/// with no marker or no such page. A point exactly on an edge counts as outside.
	/// </summary>
	private int GetPlayerPage()
	{
		if( startingPoint == null )
			return -1;
		Vector2 position = (Vector2)startingPoint.transform.position;
		for(int pageIndex = 0; pageIndex < level.GetNumberOfPages(); pageIndex++)
		{
			PW_Page page = level.pages[pageIndex];
			if(page.gameObject == null)
				continue;
			// Each collider is enabled before its bounds are read; Exit disables them.
			Collider collider = page.gameObject.GetComponent<Collider>();
			if(collider != null)
			{
				collider.enabled = true;
			}
			Bounds screen = page.gameObject.GetComponent<Collider>().bounds;
			if(screen.min.x < position.x)
			{
				if(screen.max.x > position.x)
				{
					if(screen.min.y < position.y)
					{
						if(screen.max.y > position.y)
						{
							return pageIndex;
						}
					}
				}
			}
		}
		return -1;
	}
	/// <summary>
	/// Matches page objects by reference; returns -1 when the object belongs to no page.
	/// </summary>
	private int FindPageIndex(GameObject _gameObject)
	{
		for(int pageIndex = 0; pageIndex < level.GetNumberOfPages(); pageIndex++)
		{
			PW_Page page = level.pages[pageIndex];
			if(page.gameObject == _gameObject)
			{
				return pageIndex;
			}
		}
		return -1;
	}

	/// <summary>
	/// Debug overlay. Detail toggles a dump of level.ToString(), and + and - scroll it by 20 with a
	/// floor of 0; each button returns at once so the click takes effect next frame.
	/// </summary>
	private void OnGUI() {
		if(Game.IsDebugMode)
		{
			GUI.Label(Game.MyRectP(0,0.35f,0.15f, 0.05f), "selectedPage="+selectedPage);
			if (GUI.Button(Game.MyRectP(0f,0.3f,0.15f, 0.05f), "Detail"))
			{	
				showLabel = !showLabel;
				return;
			}
			if(showLabel)
			{
				// "+" raises scroll, which moves the label's top up by 20 and shows later text.
				if (GUI.Button(Game.MyRectP(0,0.2f,0.15f, 0.05f), "+"))
				{	
					scroll += 20;
					return;
				}
				if (GUI.Button(Game.MyRectP(0,0.25f,0.15f, 0.05f), "-"))
				{	
					scroll -= 20;
					return;
				}
				if(scroll < 0)
					scroll = 0;
				GUI.contentColor = Color.black;
				GUI.DrawTexture(Game.MyRect(40,5,755,470),Game.instance.textureWhite);
				GUI.Label(Game.MyRect(42,10-scroll,750,1000),level.ToString());
			}
		}
	}

	/// <summary>
	/// Acts on whichever confirmation is open, then closes every popup and returns to NORMAL.
	/// </summary>
	public void OnClickYes()
	{
		AudioInterface.PlayAudio( AUDIO_TYPE.AUDIO_06_MENU_FORWARD );
		switch(dialogFunction)
		{
			case DIALOG_FUNCTION.REMOVE_PAGE:
			{
				if(selectedPage >= 0 && selectedPage < level.pages.Count)
				{
					RemovePage(selectedPage);
					level.GenerateThumb(false);
					Save();
					// With a single page left, its close button is hidden, so the last page cannot
					// be removed.
					if(level.GetNumberOfPages() == 1)
					{
						PW_Page page = level.GetFirstPage();
						if(page.gameObject != null)
						{
							Transform close = page.gameObject.transform.Find("close");
							if(close != null)
							{
								close.gameObject.SetActive(false);
							}
						}
					}
				}
			}
			break;
			case DIALOG_FUNCTION.ADD_PAGE:
			{
				// Leaves this state for source selection; the cleanup below still runs first.
				AddPage();
			}
			break;
		}
		messageBoxYesNo.SetActive(false);
		messageBoxEdit.SetActive(false);
		colorPickerGameObject.SetActive(false);
		dialogFunction = DIALOG_FUNCTION.NORMAL;
	}

	/// <summary>
	/// A locked feature opens the unlock dialog instead. When unlocked, the key marks it as used,
	/// and only with a valid selectedPage is the level saved and the page opened in StateDraw.
	/// </summary>
	public void OnClickDraw()
	{
		AudioInterface.PlayAudio( AUDIO_TYPE.AUDIO_06_MENU_FORWARD );
		if(!GameFlowService.instance.IsUnlocked(FLOW.DRAW))
		{
			GameFlowService.instance.OpenUnlockDialog(FLOW.DRAW);
			return;
		}
		PlayerPrefs.SetInt( FLOW.DRAW.ToString(), 123 );
		if(selectedPage >= 0 && selectedPage < level.pages.Count)
		{
			level.runs = 0;
			Save();
			level.ClearData();
			Scenario scenario = new Scenario();
			scenario.level = level;
			scenario.page = level.GetPage(selectedPage);
			Process.SetState(typeof(StateDraw),scenario);
		}
		messageBoxYesNo.SetActive(false);
		messageBoxEdit.SetActive(false);
	}

	/// <summary>
	/// Targets the selected page's backscreen, toggles the back drawer and closes the size drawer
	/// if it was opening.
	/// </summary>
	public void OnClickBacksreen()
	{
		AudioInterface.PlayAudio( AUDIO_TYPE.AUDIO_06_MENU_FORWARD );
		if(selectedPage >= 0 && selectedPage < level.pages.Count)
		{
			pageBackscreen = level.GetPage(selectedPage);
		}
		dialogFunction = DIALOG_FUNCTION.BACKSCREEN_PAGE;
		drawerBack.pas = -drawerBack.pas;
		if(drawerSize.pas > 0f)
			drawerSize.pas = -drawerSize.pas;
		messageBoxEdit.SetActive(false);
	}

	/// <summary>
	/// Cancels any confirmation or colour picker and returns input to NORMAL without changing the
	/// level.
	/// </summary>
	public void OnClickNo()
	{
		AudioInterface.PlayAudio( AUDIO_TYPE.AUDIO_05_MENU_BACKWARD );
		dialogFunction = DIALOG_FUNCTION.NORMAL;
		messageBoxYesNo.SetActive(false);
		messageBoxEdit.SetActive(false);
		colorPickerGameObject.SetActive(false);
	}
	
	/// <summary>
	/// Mirrors the title into its duplicate label while typing.
	/// </summary>
	public void OnTitleChange()
	{
		inputFieldTitleDuplicated.text = inputFieldTitle.text;
	}
	
	/// <summary>
	/// Applies the title to the level when editing is confirmed; Save also reads the field
	/// directly.
	/// </summary>
	public void OnTitleValide()
	{
		level.name = inputFieldTitle.text;
	}
	
	/// <summary>
	/// When unlocked, records first use so the "new" badge clears, refreshes the badges and applies
	/// the action; when locked, opens the unlock dialog.
	/// </summary>
	public void OnClickSetAction_Rotate()
	{
		if(debug)
			Debug.Log("StateBuildSetup.OnClickSetAction_Rotate()");
		if(GameFlowService.instance.IsUnlocked(FLOW.ROTATE))
		{
			PlayerPrefs.SetInt( FLOW.ROTATE.ToString(), 123 );
			RefreshLock();
			SetShapeAction(PW_Shape.SHAPE_ACTION.ROTATE);
		}
		else
		{
			GameFlowService.instance.OpenUnlockDialog(FLOW.ROTATE);
		}
	}

	public void OnClickSetAction_Translate()
	{
		if(debug)
			Debug.Log("StateBuildSetup.OnClickSetAction_Translate()");
		if(GameFlowService.instance.IsUnlocked(FLOW.TRANSLATE))
		{
			PlayerPrefs.SetInt( FLOW.TRANSLATE.ToString(), 123 );
			RefreshLock();
			SetShapeAction(PW_Shape.SHAPE_ACTION.TRANSLATE);
		}
		else
		{
			GameFlowService.instance.OpenUnlockDialog(FLOW.TRANSLATE);
		}
	}

	public void OnClickSetAction_Vibrate()
	{
		if(GameFlowService.instance.IsUnlocked(FLOW.VIBRATE))
		{
			PlayerPrefs.SetInt( FLOW.VIBRATE.ToString(), 123 );
			RefreshLock();
			SetShapeAction(PW_Shape.SHAPE_ACTION.VIBRATE);
		}
		else
		{
			GameFlowService.instance.OpenUnlockDialog(FLOW.VIBRATE);
		}
	}

	public void OnClickSetAction_None()
	{
		SetShapeAction(PW_Shape.SHAPE_ACTION.NONE);		
	}


	public void OnClickSetAction_Move()
	{
		SetShapeAction(PW_Shape.SHAPE_ACTION.MOVE);		
	}

	/// <summary>
	/// The large close button is ignored while the action is MOVE, so only the small button ends a
	/// move edit. The close time feeds the 0.5 s reselect guard in Update.
	/// </summary>
	public void OnClickSetAction_Close(bool smallButton)
	{
		if(debug)
			Debug.Log("StateBuildSetup.OnClickSetAction_Close("+smallButton+")");
		if(selectedShape != null)
		{
			if(smallButton == false && selectedShape.action == PW_Shape.SHAPE_ACTION.MOVE)
				return;
			timeCloseAction = Time.time;
			if(selectedShape.gameObject != null)
				selectedShape.ResetAction();
			selectedShape = null;
			gameObjectRange.SetActive(false);
			gameObjectSpeed.SetActive(false);
			drawerMenu.rectTransform.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Reads the selected page again so the shape knows whether its page has a backscreen.
	/// </summary>
	public void SetShapeAction(PW_Shape.SHAPE_ACTION shapeAction)
	{
		if(debug)
			Debug.Log("StateBuildSetup.SetShapeAction("+shapeAction+")");
		if(selectedShape != null)
		{
			if(selectedPage >= 0 && selectedPage < level.pages.Count)
			{
				pageBackscreen = level.GetPage(selectedPage);
			}
			// The flag is true when the page is unknown or has backscreen type NONE.
			selectedShape.SetAction(shapeAction,(pageBackscreen == null || pageBackscreen.backscreenType == PW_Page.BACKSCREEN_TYPE.NONE) ? true : false );
			RefreshActionColor();
			switch(shapeAction)
			{
				// Icons mirror the direction sign: the translate icon turns 90 degrees and the
				// rotate icon flips horizontally when value1 is not positive.
				case PW_Shape.SHAPE_ACTION.TRANSLATE:
					if(selectedShape.value1 > 0)
						imageTranslate.transform.rotation = Quaternion.identity;
					else
						imageTranslate.transform.rotation = Quaternion.Euler(Vector3.forward*90f);
				break;
				case PW_Shape.SHAPE_ACTION.ROTATE:
					if(selectedShape.value1 > 0)
						imageRotate.transform.localScale = Vector3.one;
					else
						imageRotate.transform.localScale = new Vector3(-1f,1f,1f);
				break;
			}
		}
	}


	/// <summary>
	/// Tapping the overlay closes every popup and both lower drawers and returns input to NORMAL.
	/// </summary>
	public void OnClickOverlayClose()
	{
		AudioInterface.PlayAudio( AUDIO_TYPE.AUDIO_06_MENU_FORWARD );
		dialogFunction = DIALOG_FUNCTION.NORMAL;
		if(drawerSize.pas > 0f)
			drawerSize.pas = -drawerSize.pas;
		if(drawerBack.pas > 0f)
			drawerBack.pas = -drawerBack.pas;
		messageBoxEdit.SetActive(false);
		messageBoxYesNo.SetActive(false);
		mBox_SelectMode.SetActive(false);
		colorPickerGameObject.SetActive(false);
	}
	
	/// <summary>
	/// Builds one button per Game.instance.backscreenList sprite. Index i is cast to
	/// BACKSCREEN_TYPE, so the list order must follow the enum order.
	/// </summary>
	private void InitBackScreenScroll()
	{
		foreach( GameObject obj in selectorList )
		{
			Destroy(obj);
		}
		selectorList.Clear();
		
		// Content width leaves one spare 300-unit slot. Buttons sit at x = 200 + 300 * i, so i = 2
		// lands at 800.
		backscreenScrollContent.sizeDelta = new Vector2((Game.instance.backscreenList.Length+1)*300,backscreenScrollContent.sizeDelta.y);
		for(int i = 0; i < Game.instance.backscreenList.Length; i++)
		{
			GameObject obj = Instantiate(backscreenPrefab);
			obj.transform.SetParent(backscreenScrollContent.transform);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;

			selectorList.Add(obj);

			Transform lockSelector = obj.transform.Find("ImageBSLock");
			Transform new_ = obj.transform.Find("ImageBSNew");
			// A per-iteration local, so each click handler keeps its own type.
			PW_Page.BACKSCREEN_TYPE backscreenType = (PW_Page.BACKSCREEN_TYPE)i;
			
			if(backscreenType == PW_Page.BACKSCREEN_TYPE.NONE)
			{
				lockSelector.gameObject.SetActive(false);
				new_.gameObject.SetActive(false);
			}
			else if(GameFlowService.instance.IsUnlocked(GameFlowService.GetFlow(backscreenType)))
			{
				lockSelector.gameObject.SetActive(false);
				if(PlayerPrefs.HasKey(backscreenType.ToString()))
					new_.gameObject.SetActive(false);
				else
					new_.gameObject.SetActive(true);
			}
			else
			{
				new_.gameObject.SetActive(false);
				lockSelector.gameObject.SetActive(true);
			}
			
			RectTransform rect = obj.GetComponent<RectTransform>();
			rect.anchoredPosition = new Vector3(200+300*i,0);
			Image imageButton = obj.GetComponent<Image>();
			imageButton.sprite = Game.instance.backscreenList[i];
			Button myButton = obj.GetComponent<Button>();

			myButton.onClick.RemoveAllListeners();
			// A click expects pageBackscreen set by OnClickBacksreen. NONE restores the page's own
			// background texture, _CUSTOM opens source selection in backscreen mode, and _UNI
			// opens the page colour picker. Other types apply the button's sprite texture. Locked
			// types open the unlock dialog.
			myButton.onClick.AddListener(() => {
				if(backscreenType == PW_Page.BACKSCREEN_TYPE.NONE || GameFlowService.instance.IsUnlocked(GameFlowService.GetFlow(backscreenType)))
				{
					PlayerPrefs.SetInt( backscreenType.ToString(), 34 );
					RefreshLock();
					if(backscreenType == PW_Page.BACKSCREEN_TYPE.NONE)
					{
						pageBackscreen.backscreenType = PW_Page.BACKSCREEN_TYPE.NONE;
						pageBackscreen.pageData.textureBackscreen = null;
						pageBackscreen.backscreenColor = PW_Color.white;
						pageBackscreen.screen.GetComponent<Renderer>().material.mainTexture = pageBackscreen.pageData.textureBackground;//NONE
						pageBackscreen.screen.GetComponent<Renderer>().material.color = Color.white;
					}
					else if(backscreenType == PW_Page.BACKSCREEN_TYPE._CUSTOM)
					{
						Scenario scenario = new Scenario();
						scenario.level = level;
						scenario.page = level.GetPage(selectedPage);
						scenario.status = Scenario.STATUS.BACKSCREEN;
						Process.SetState(typeof(StateBuildSelectSource), scenario);
					}
					else if(backscreenType == PW_Page.BACKSCREEN_TYPE._UNI)
					{
						OnClickColorPicker(false);
					}
					else if(pageBackscreen != null && imageButton.sprite != null)
					{
						pageBackscreen.backscreenType = backscreenType;
						pageBackscreen.pageData.textureBackscreen = null;
						pageBackscreen.backscreenColor = PW_Color.white;
						pageBackscreen.screen.GetComponent<Renderer>().material.mainTexture = imageButton.sprite.texture;
						pageBackscreen.screen.GetComponent<Renderer>().material.color = Color.white;
					}
				}
				else
				{
					GameFlowService.instance.OpenUnlockDialog(GameFlowService.GetFlow(backscreenType));
				}
		    });
		}
	}

	/// <summary>
	/// Ignores a failed pick and logs an empty filename; otherwise the image goes to the cropper
	/// state.
	/// </summary>
	private void OnGetImage(bool success, string filename)
	{
		if(!success)
			return;
		if(string.IsNullOrEmpty(filename))
		{
			Debug.LogError( "Empty filename" );
			return;
		}
		Process.SetState(typeof(StateBuildCropper), filename);
	}

	/// <summary>
	/// onLevel chooses between the level colour (COLOR feature) and the page backscreen colour
	/// (BS_UNI feature). A second call while the page picker is open closes it.
	/// </summary>
	public void OnClickColorPicker(bool onLevel)
	{
		AudioInterface.PlayAudio( AUDIO_TYPE.AUDIO_06_MENU_FORWARD );
		FLOW flow;
		if(onLevel)
			flow = FLOW.COLOR;
		else
			flow = FLOW.BS_UNI;
		if(!GameFlowService.instance.IsUnlocked(flow))
		{
			GameFlowService.instance.OpenUnlockDialog(flow);
			return;
		}
		PlayerPrefs.SetInt( flow.ToString(), 111 );
		RefreshLock();
		if(dialogFunction == DIALOG_FUNCTION.COLOR_PICKER)
		{
			colorPickerGameObject.SetActive(false);
			dialogFunction = DIALOG_FUNCTION.NORMAL;
			return;
		}
		// For the level, pageBackscreen is cleared so slider changes go to the level and camera
		// instead of a page.
		if(onLevel)
		{
			dialogFunction = DIALOG_FUNCTION.COLOR_PICKER_LEVEL;
			pageBackscreen = null;
		}
		else
		{
			dialogFunction = DIALOG_FUNCTION.COLOR_PICKER;
		}
		Color col;
		// For a page, the backscreen switches to flat colour immediately, using the colour it
		// already stores. The sliders are then seeded with that colour.
		if(pageBackscreen != null)
		{
			col = pageBackscreen.backscreenColor.GetColor();
			pageBackscreen.backscreenType = PW_Page.BACKSCREEN_TYPE._UNI;
			pageBackscreen.pageData.textureBackscreen = null;
			pageBackscreen.screen.GetComponent<Renderer>().material.mainTexture = null;//UNI
			pageBackscreen.screen.GetComponent<Renderer>().material.color = col;
		}
		else
		{
			col = level.color.GetColor();
		}
		colorPickerSliderR.value = col.r;
		colorPickerSliderG.value = col.g;
		colorPickerSliderB.value = col.b;
		colorPickerImage.color = col;
		colorPickerGameObject.SetActive(true);
		messageBoxEdit.SetActive(false);
		messageBoxYesNo.SetActive(false);
		mBox_SelectMode.SetActive(false);
		drawerBack.Close();
	}
	
	/// <summary>
	/// Applies the slider colour live either to the level and camera background or to the target
	/// page's backscreen.
	/// </summary>
	public void OnSliderColorChange()
	{
		colorPickerImage.color = new Color(colorPickerSliderR.value,colorPickerSliderG.value,colorPickerSliderB.value);
		if(dialogFunction == DIALOG_FUNCTION.COLOR_PICKER_LEVEL)
		{
			level.color.Set(colorPickerImage.color);
			mainCamera.backgroundColor = colorPickerImage.color;
		}
		else if(pageBackscreen != null)
		{
			pageBackscreen.screen.GetComponent<Renderer>().material.color = colorPickerImage.color;
			pageBackscreen.backscreenColor = new PW_Color(colorPickerImage.color);
		}
	}

	/// <summary>
	/// Speed is written straight into value1 and shown with two decimals.
	/// </summary>
	public void OnSliderSpeedChange()
	{
		if(selectedShape == null)
			return;
		selectedShape.value1 = sliderSpeed.value;
		textSpeed.text = selectedShape.value1.ToString("0.00");
	}
	public void OnSliderRangeChange()
	{
		if(selectedShape == null)
			return;
		// Keeps the existing sign of value2: -2 with a slider value of 3 becomes -3. Mathf.Sign(0)
		// is 1, so zero becomes positive.
		selectedShape.value2 = Mathf.Abs(sliderRange.value) * Mathf.Sign(selectedShape.value2);
		textRange.text = Mathf.Abs(selectedShape.value2).ToString("0.00");
	}

	/// <summary>
	/// Adds a KILL block to the first page.
	/// </summary>
	public void AddBlocTest()
	{
		if(debug)
			Debug.Log("StateBuildSetup.AddBlocTest()");
		level.GetFirstPage().AddBloc(PW_Bloc.TYPE.KILL);
	}
}
