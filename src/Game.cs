/*
 * Acts as the scene's single root object and holds shared references, colours and layout helpers.
 * Awake registers the singleton, loads GameData and copies the bundled campaign file into
 * persistent storage when it is missing. Start scales GUI fonts, asks for camera permission on
 * first launch and enters the initial process state. The camera answer raises a flag, and Update
 * then asks for storage permission. Update also opens requested dialogs, spins the loading icon
 * while cloud work is running and, after each idle period, caches one campaign level at a time
 * until all unlocked levels are cached.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;


public class Game : MonoBehaviour {

	/// <summary>
	/// Set by the first Awake and used by every static accessor, so it stays null until that Awake
	/// runs.
	/// </summary>
	public static Game instance = null;
	public const string version = "0.1";
	public const int API = 1;
	public const bool activateShare = false;
	public const int BALL_SIZE = 64;

	public PW_Level lvl; 
	public const string storeURL = "https://play.google.com/store/apps/details?id=com.obvimex.draw.your.game";
	public const string bundleID = "com.obvimex.draw.your.game";
	bool cameraChecked = false;


	public bool online = true;

	public string forcedLanguage = null; // nomer une langue a appliquer pour tester les traudction


	public UnityEngine.Object meshX;
	public GameObject ecran;
	public Camera mainCamera3D;
	public Camera mainCameraGUI;
	public Canvas canvas;
	public GameObject player;
	public GUIStyle playGUIStyle;
	public GUIStyle playGUIStyleBump;
	public GUIStyle stylePourcentage;
	public GameObject background;
	public GameObject imageLoading;
	public Sprite sprite_Escape;
	public Sprite sprite_Kill;
	public GameObject dialog_GlobalMessage;
	public bool openDialog_GlobalMessageRequired;
	public Text text_GlobalMessage;
	
	
	public GameObject dialog_UpdateRequired;
	public bool openDialog_UpdateRequired;
	
	public GAME_TYPE game_type;


	public Color	PW_Blue;
	public Color	PW_Red;
	public Color	PW_Green;
	public Color	PW_Orange;
	public Color	PW_DarkBlue;
	public Color	PW_Grey;
	public Color	PW_Alpha;

	/// <summary>
	/// The background cache check runs only after 10 s with no cloud work. Starting the timer at -1
	/// lets the first idle frame check at once, and workInBackground turns off for good once all
	/// levels are cached.
	/// </summary>
	private const float delayTimerLoadInBackground = 10.0f;
	private float timerLoadInBackground = -1f;
	private bool workInBackground = true;

	public PhysicMaterial blueObjectPhysicMat;
	
	// texture 2048 x 2048 : ne peut pas etre passe via resolutions
	public Sprite[] backscreenList;
	
	public UnityEngine.Object[] blocList;
	
	public static float adHeight;
	
	// variable QA
	public string path;

	public Material whiteMat;

	public Texture2D textureRed;
	public Texture2D textureWhite;


	public GameData gameData;

	 
	public GameObject waitView;



	/// <summary>
	/// Compares the string with each enum name from USER up to MAX, excluding MAX. Unknown or null
	/// strings give USER_FREE.
	/// </summary>
	public static USER_ROLE GetUserRole(string roleStr)
	{
		for(USER_ROLE ur = USER_ROLE.USER; ur<USER_ROLE.COUNT; ur++)
		{
			if(roleStr == ur.ToString())
				return ur;
		}
		return USER_ROLE.USER_FREE;
	}

	/// <summary>
	/// Returns false before Awake has run or while no GameData exists.
	/// </summary>
	public static  bool IsDebugMode{
		get
		{
			if(instance != null  &&  instance.gameData != null)
				return instance.gameData.debugMode;
			else
				return false;
		}
	}


	
	/// <summary>
	/// A second Game logs an error and returns, so it skips all setup below.
	/// </summary>
	void Awake () {
		if (instance == null)
			instance = this;
		else
		{
			Debug.LogError("Cannot instantiate Game twice!");
			return;
		}

			

		// UI setup
		openDialog_UpdateRequired = false;
		openDialog_GlobalMessageRequired = false;
		dialog_GlobalMessage.SetActive(false);


		Screen.sleepTimeout = 5 * 60;  // set interaction de 10 a 5 minutes sans interaction

		// Data restore
		if (instance.gameData == null) {
			instance.gameData = new GameData ();
			instance.gameData.Load ();
		}

		// Init : android only
		path = Application.persistentDataPath;
		// A trailing slash is added so the "CAMPAIGN/" paths below concatenate correctly.
		if(!path.EndsWith("/"))
			path = path + '/';
		
		Debug.Log("persistentDataPath = " + path);
		if (!Directory.Exists(path+"CAMPAIGN/")) { 
			Directory.CreateDirectory(path+"CAMPAIGN/");
		}

		// The bundled CAMPAIGN resource is written only when the file is absent, so an existing
		// local copy is never overwritten.
		if(!File.Exists(path+"CAMPAIGN/CAMPAIGN.llv"))
		{
			TextAsset campaignAsset = Resources.Load("CAMPAIGN", typeof(TextAsset)) as TextAsset;  
			File.WriteAllBytes (path+"CAMPAIGN/CAMPAIGN.llv" , campaignAsset.bytes);
		}
	}
	
	// Use this for initialization
	void Start() {

		// AJUSTEMENT RESOLUTION DES TEXTES POUR HD readHD
		float coefResolution = DisplayMetricsUtil.GetResolutionCoef();
		
		playGUIStyle.fontSize = (int)(coefResolution*playGUIStyle.fontSize);
		playGUIStyleBump.fontSize = (int)(coefResolution*playGUIStyleBump.fontSize);

		// The "cp" key marks that the first launch has passed, so the permission prompts run only
		// once per install.
		if( !PlayerPrefs.HasKey( "cp" ) )
		{
			PlayerPrefs.SetInt( "cp" , 7 );
			CheckCameraPermissions();
		}

		Process.SetState(typeof(StateInit));
	}



	// return true si pas dentro cache => recommencer
	bool LoadFirstLevelNotInCache ()
	{
		// load from google cloud
		PW_ListLevels levelList = Data.instance.FindListLevels(LIST_LEVEL_TYPE.CAMPAIGN);
		// Returning true means "try again later". Here the campaign list is missing, so a local
		// load and a cloud fetch are started.
		if (levelList == null || levelList.GetNumberOfLevels() == 0) {
			Data.instance.LoadListLevels(LIST_LEVEL_TYPE.CAMPAIGN, false);
			StartCoroutine (GoogleCloudInterface.instance.GetListLevelsCampaign (false));
			return true;
		}

		// wait for authentification
		if(AuthenticateInterface.status != AuthenticateInterface.STATUS.AUTHENTICATED)
			return true;
		
		// Sorting in campaign order lets the season check below stop at the first level that is
		// out of reach.
		levelList.Sort(PW_ListLevels.SORT_BY.CAMPAIGN);

		int unlockedSeason = GameFlowService.instance.GetUnlockedSeason();
		int index;
		for (index=0; index<levelList.GetNumberOfLevels(); index++) {
			PW_Level l = levelList.GetLevel(index);
			if (l != null) {
				if (Campaign.GetSeason(l.campaign) > unlockedSeason) {
					break; // au dela c'est pas dispo
				}

				// At most one uncached level is requested per call, so caching advances by one
				// level each idle period.
				if (!l.IsInCache()) {
					l.LoadData();
					return true;
				}
			}
		}

		// This is reached only when every level up to the unlocked season is cached, and it stops
		// background work.
		return false;
	}

	// Update is called once per frame
	void Update () {
		if( cameraChecked ) {
			cameraChecked = false;
			CheckStoragePermissions();
		}
		
		if (openDialog_UpdateRequired == true) {
			Punch (dialog_UpdateRequired);
			dialog_UpdateRequired.SetActive (true);
			openDialog_UpdateRequired = false;
		}
		
		if (openDialog_GlobalMessageRequired == true) {
			dialog_GlobalMessage.SetActive (true);
			openDialog_GlobalMessageRequired = false;
		}

		if (workInBackground) {
			if(GoogleCloudInterface.working > 0) {
				// While cloud work is running, the deadline keeps being pushed 10 s ahead, so a
				// check runs only after 10 s of idleness.
				timerLoadInBackground = Time.time + delayTimerLoadInBackground;
			} else {
				if(timerLoadInBackground < Time.time) {
					timerLoadInBackground = Time.time + delayTimerLoadInBackground;
					if(!LoadFirstLevelNotInCache()) {
						workInBackground = false;
					}
				}
			}
		}

		// Click Acquisition en boucle
		if(GoogleCloudInterface.working>0)
		{
			imageLoading.SetActive(true);
			// Rotates the loading icon at one full turn per second.
			imageLoading.transform.Rotate(Vector3.forward, 360 * Time.deltaTime);
		}
		else
			imageLoading.SetActive(false);
		
	}
	
	public void OnClick_UpdateRequired()
	{
		AudioInterface.PlayAudio (AUDIO_TYPE.AUDIO_00_BOUNCE_ITEM);
		GoogleAnalytics.LogEvent ("Click", "UpdateRequired", string.Empty, -33333);
		Application.OpenURL (storeURL);
	}
	
	
	public Sprite GetBackscreenSprite(PW_Page.BACKSCREEN_TYPE backscreenType)
	{
		// The enum's int value indexes the sprite list, and values past its end give null.
		if((int)backscreenType < backscreenList.Length)
			return backscreenList[(int)backscreenType];
		else
			return null;
	}

	// Advice : handle all GUI display here
	void OnGUI () {
		
		
		
	}
	
	public static Rect MyRect ( float x , float y , float size_x , float size_y )
	{
		// Maps an 800 by (480 + adHeight) virtual layout onto the screen. On a 1600x1000 screen
		// with adHeight 20, x = 100 maps to 200 and y = 50 maps to 50*1000/500 = 100.
		return new Rect((x)*Screen.width/800, (y)*Screen.height/(480 + adHeight), size_x*Screen.width/800, size_y*Screen.height/(480 + adHeight));
	}
	
	// return square q to the original texture size
	public static Rect MyRectSq ( float x , float y , float size_x)
	{
		// Both sides use the horizontal scale, so the rectangle stays square whatever the aspect
		// ratio.
		return new Rect((x)*Screen.width/800, (y)*Screen.height/(480 + adHeight), size_x*Screen.width/800, size_x*Screen.width/800);
	}
	
	public static Rect MyRectP ( float x , float y , float size_x , float size_y )
	{
		// The inputs are fractions of the screen, so 0.5 means half the width or height.
		return new Rect((x)*Screen.width, (y)*Screen.height, size_x*Screen.width, size_y*Screen.height);
	}
	
	public static void Punch ( GameObject item ) {
		iTween.PunchPosition (item, Vector3.up, 0.5f);
	}
	
	public static void Shake (GameObject item) {
		iTween.ShakeScale (item, 0.1f*Vector3.one, 1.0f);
		
	}

	void ActionDialogCamera(DialogInterface val)
	{
		if(val == DialogInterface.Positive)
			NativeInterface.instance.AutorizeCameraPermissions(false);

		// Set whatever the answer, so the next Update goes on to the storage check.
		cameraChecked = true;
	}

	void CheckCameraPermissions()
	{
		if(!NativeInterface.instance.CheckCameraPermissions())
		{
			// popup pour demander 
			AndroidNativeFunctions.ShowAlert(Local.Get("Without Camera permission"), "Camera permission", Local.Get("Authorize Now"), Local.Get("No thanks"), null, ActionDialogCamera);
		}
		else
			cameraChecked = true;
	}


	void ActionDialogStorage(DialogInterface val)
	{
		if(val == DialogInterface.Positive)
			NativeInterface.instance.AutorizeStoragePermissions();
	}
	
	void CheckStoragePermissions()
	{
		// Unlike the camera check, there is no follow-up step here, and refusing simply ends the
		// prompts.
		if(!NativeInterface.instance.CheckStoragePermissions())
		{
			// popup pour demander 
			AndroidNativeFunctions.ShowAlert(Local.Get("Without Storage permission"), "Storage permission", Local.Get("Authorize Now"), Local.Get("No thanks"), null, ActionDialogStorage);
		}
	}
}
