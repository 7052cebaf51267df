/*
 * Shows the player's stored levels as a scrolling list of cells and sends each cell's buttons to
 * playing, sharing, editing, unpublishing or deleting that level. Init loads the local list and
 * sends an empty list to a build screen. Otherwise it sorts the list and calls Refresh, which
 * rebuilds every cell from the crewPanel_GameObject template and lays them out inside the scroll
 * area. Delete and unpublish use a confirm dialog: OnClickUnpublishOrDeleteLevel stores the chosen
 * index, and DeleteLevel or CancelDeleteLevel then acts on it. Update and FixedUpdate run each
 * frame to keep the lock image current and to save the scroll position across rebuilds.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using UnityEngine.Events;



public class StateListLevelsLocal : StateProcess
{
	//
	// ATTRIBUTES
	//

	public GameObject		crewPanel_GameObject ;
	/// <summary>
	/// Parent of every cell; Refresh resizes its RectTransform to fit the cells and moves it to the
	/// saved scroll position.
	/// </summary>
	public GameObject		scrollableGameObject ;

	/// <summary>
	/// Confirm dialog, opened by OnClickUnpublishOrDeleteLevel and hidden again by DeleteLevel,
	/// CancelDeleteLevel, Refresh and Exit.
	/// </summary>
	public GameObject		areYouSurePrefab ;
	public Text		textAreYouSure ;
	public GameObject		image_Locked ;

	public GameObject		gameObject_dialogRejectReason ;
	public Text		text_RejectReason ;
	public Text		text_YES ;
	public Text		text_NO ;
	/// <summary>
	/// Level picked by the last edit click, kept so OnClickRejectLevelOK can open it after the
	/// reject-reason dialog closes.
	/// </summary>
	PW_Level        rejectedLevel;


	Image[] 		imageImg ;

	/// <summary>
	/// Cells built by Refresh; each one is destroyed at the start of the next Refresh and in Exit.
	/// </summary>
	List<GameObject> 		instanciatedCells		= new List<GameObject> ();
	PW_ListLevels localListLevels;
	
	/// <summary>
	/// Indexed by the integer value of level.config.mode in FillCellule; a mode at or past the
	/// array length logs an error and keeps the template's sprite.
	/// </summary>
	public Sprite[] 		spriteIcon ;
	/// <summary>
	/// Index 0 is the delete icon, used for LOCAL and REJECTED levels; index 1 is the unpublish
	/// icon, used for every other status.
	/// </summary>
	public Sprite[]			 spriteDeleteIcon ;

    /// <summary>
    /// Update switches to this state, passing levelToLoad, once that level reports it is loaded;
    /// Init resets both fields to null.
    /// </summary>
    System.Type stateRequest = null;
    PW_Level levelToLoad = null;
    /// <summary>
    /// -1 means no pending deletion; OnClickUnpublishOrDeleteLevel sets it and CancelDeleteLevel
    /// resets it.
    /// </summary>
    int levelToDeleteIndex = -1;

	//
	// OPERATIONS
	//

	public StateListLevelsLocal () { }

	//
	// FUNCTIONS
	//
	public override void Init ()
	{
		levelToLoad = null;
		stateRequest = null;
		localListLevels = Data.instance.LoadListLevels (LIST_LEVEL_TYPE.LOCAL, false) ;

		// Special case if no default level available
		if (localListLevels.GetNumberOfLevels () == 0) {
            // With no levels the list screen is skipped: a player without the seeTuto key goes to
            // the slides, others go straight to source selection. The cloud request below still
            // starts before the early return.
            if(!PlayerPrefs.HasKey("seeTuto"))
        		Process.SetState (typeof(StateBuildSlides), true, true);
            else
                Process.SetState(typeof(StateBuildSelectSource));
            Game.instance.StartCoroutine (GoogleCloudInterface.instance.GetListLevelsLocal ());
			return ;
		}
		areYouSurePrefab.SetActive (false);
		gameObject_dialogRejectReason.SetActive(false);

		// Sorting before Refresh makes the on-screen order and the indexes captured by the cell
		// buttons follow the sorted order.
		localListLevels.Sort (PW_ListLevels.SORT_BY.UPDATE_DATE);


		//Bandeau En tête
		go_Bandeau.transform.localScale = Vector3.one;
		// ScaleFrom animates from (0,1,0) back to the current scale over one second; resetting
		// localScale first means a second Init starts from full size rather than a half-shrunk
		// banner.
		iTween.ScaleFrom (go_Bandeau, Vector3.up, 1.0f);

		Refresh ();

		text_YES.text = Local.Get ("YES");
		text_NO.text = Local.Get ("NO");

		// Started after the first Refresh, so the stored list is on screen while the request runs.
		Game.instance.StartCoroutine (GoogleCloudInterface.instance.GetListLevelsLocal ());
    }

	public void Refresh ()
	{
		if (localListLevels == null)
			return ;
		if (localListLevels.GetNumberOfLevels () >= GameFlowService.instance.GetUnlockedCreateSlot ())
			image_Locked.SetActive (true);
		else
			image_Locked.SetActive (false);

		//	Delete cells
		foreach (GameObject cell in instanciatedCells)
			Destroy (cell) ;


		//	Update bounds
		RectTransform paddingRT	= crewPanel_GameObject.GetComponent<RectTransform> () ;
		RectTransform scrollRT	= scrollableGameObject.GetComponent<RectTransform> () ;

		float width				= scrollRT.rect.width ;
		// Cell height follows the scroll width. Example: scroll 800 wide, template 400 wide and
		// 100 high gives scaleFactor 2 and cellY 200.
		float scaleFactor		= width / paddingRT.rect.width ;
		float cellY				= paddingRT.rect.height * scaleFactor ;
		// With 10 levels and cellY 200, scrollHeight is 200 × 7.5 = 1500, split evenly above and
		// below by the two offsets that follow (−750 and +750).
		float	scrollHeight	= cellY * (localListLevels.GetNumberOfLevels () - 2.5f) ;

		scrollRT.offsetMin = new Vector2 (scrollRT.offsetMin.x, -scrollHeight / 2.0f) ;
		scrollRT.offsetMax = new Vector2 (scrollRT.offsetMax.x, scrollHeight / 2.0f) ;

		for (int levelIndex = 0 ; levelIndex < localListLevels.GetNumberOfLevels () ; levelIndex++) {
			GameObject obj		= crewPanel_GameObject ;
			PW_Level level		= localListLevels.GetLevel (levelIndex) ;
			if (level == null)
				continue ;

			// Clone the template for each level; position is zeroed before reparenting, and the
			// rect offsets set below place it.
			GameObject cell		= Instantiate (obj) ;
			cell.transform.localPosition = Vector3.zero ;
			instanciatedCells.Add (cell) ;

			// The cell's name is its index in the sorted list.
			cell.name			= levelIndex.ToString () ;
			cell.transform.SetParent (scrollableGameObject.transform) ;

			var editButton = cell.transform.Find("Button_Edit");

			RectTransform parentRT	= cell.GetComponent<RectTransform> () ;
			
			float x					= -scrollRT.rect.width / 2.0f ;
			// Bottom edge of the cell: half the scroll height minus (index + 1) cell heights.
			// Example: height 2000, cellY 200, index 0 gives 1000 − 200 = 800.
			float ypos				= (scrollRT.rect.height / 2.0f) - (cellY * (1 + levelIndex)) ;
			parentRT.offsetMin		= new Vector2 (x, ypos) ;

			// The top edge is one cell height above the bottom and the right edge is one scroll
			// width past the left; both are applied as offsetMax once the buttons are wired.
			ypos					= parentRT.offsetMin.y + cellY ;
			x						= parentRT.offsetMin.x + width ;
 
			Transform delete = cell.transform.Find("Button_Delete");
			Transform play = cell.transform.Find("Button_Play");
			Transform share = cell.transform.Find("Button_Share");
			// Sharing is offered only for PUBLISHED, SHARE_ONLY and UNTESTED levels.
			share.gameObject.SetActive(level.status == PW_Level.STATUS.PUBLISHED ||
                                       level.status == PW_Level.STATUS.SHARE_ONLY || 
										level.status == PW_Level.STATUS.UNTESTED);
            
            // Campaign levels can't be deleted or played from this list.
            delete.gameObject.SetActive(level.status != PW_Level.STATUS.CAMPAIGN);
            play.gameObject.SetActive(level.status != PW_Level.STATUS.CAMPAIGN);
 
			Button yourButtonDelete = delete.GetComponent<Button>();
			Button yourButtonPlay = play.GetComponent<Button>();
			Button yourButtonShare = share.GetComponent<Button>();
			Button yourButtonEdit = editButton.GetComponent<Button>();
 
			yourButtonDelete.onClick.RemoveAllListeners();
			yourButtonPlay.onClick.RemoveAllListeners();
			yourButtonShare.onClick.RemoveAllListeners();
			yourButtonEdit.onClick.RemoveAllListeners();
 
			if (delete != null)
			{
				Image img = delete.gameObject.GetComponent<Image>();
                if (level.status == PW_Level.STATUS.LOCAL || level.status == PW_Level.STATUS.REJECTED)
                {
                    img.sprite = spriteDeleteIcon[0]; //delete button
				}
				else
				{
					img.sprite = spriteDeleteIcon[1]; //unpublish button
				}
			}

			// A C# for-loop variable is shared by all iterations, so each lambda gets its own
			// copy; without it every button would receive the final index.
			int tempLevelIndex = levelIndex;
			yourButtonDelete.onClick.AddListener(() => OnClickUnpublishOrDeleteLevel(tempLevelIndex));
			yourButtonPlay.onClick.AddListener(() => OnClickPlayLevel(tempLevelIndex));
			yourButtonShare.onClick.AddListener(() => OnClickShareLevel(tempLevelIndex));

			// The edit button captures the level id instead of the index and looks the level up
			// when clicked.
			string tempLevelID = level._id;
			yourButtonEdit.onClick.AddListener(
            () => {
                AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
                // A REJECTED level whose description maps to a known reason shows the reason
                // dialog, and OnClickRejectLevelOK continues to setup. A rejected level with no
                // known reason goes straight to setup. UNTESTED and CAMPAIGN levels open in
                // StateLoadLevel; every other status opens StateBuildSetup.
                rejectedLevel = localListLevels.FindLevel(tempLevelID);
				if (rejectedLevel.status == PW_Level.STATUS.REJECTED)
				{
					text_RejectReason.text = GetRejectDescription( rejectedLevel.description);
					if(text_RejectReason.text != string.Empty)
						gameObject_dialogRejectReason.SetActive (true);
					else
                        Process.SetState(typeof(StateBuildSetup), rejectedLevel);
				}
                else if(rejectedLevel.status != PW_Level.STATUS.UNTESTED &&rejectedLevel.status != PW_Level.STATUS.CAMPAIGN)
                    Process.SetState(typeof(StateBuildSetup), rejectedLevel);
                else
                    Process.SetState(typeof(StateLoadLevel), rejectedLevel);
            });
			 
			parentRT.offsetMax		= new Vector2 (x, ypos) ;
			parentRT.localScale		= Vector3.one ;

			// The cell's contents are looked up under the edit button object, not under the cell
			// root.
			FillCellule (editButton.gameObject, level) ;
		}

		// Zero means no position has been saved yet, so the list starts at −sizeDelta.y / 2; a
		// sizeDelta.y of 1500 gives −750. Otherwise the position saved in FixedUpdate is restored
		// after the rebuild.
		if (scroll_ypos == 0.0f)
			scroll_ypos	= -scrollableGameObject.GetComponent<RectTransform> ().sizeDelta.y / 2.0f ;

		this.scrollableGameObject.transform.localPosition = Vector3.up * this.scroll_ypos ;

		areYouSurePrefab.SetActive (false) ;

		// Runs on every Refresh, so the achievement checks are repeated each time the list
		// changes.
		UnlockAchievements(localListLevels);
	}

	/// <summary>
	/// Vertical scroll position, saved every physics step so a rebuild keeps the player's place in
	/// the list.
	/// </summary>
	float scroll_ypos ;

	//
	// UPDATE
	//
    public GameObject go_Bandeau;
	public void Update () {

        // Changing state waits until the level reports it is loaded.
        if (levelToLoad != null && levelToLoad.IsLoaded())
        {
            Process.SetState(stateRequest, levelToLoad);
        }

        // The Cancel input does the same as the close button.
        if (Input.GetButtonDown("Cancel"))
        {
            OnClickClose();
        }

        // The lock image is kept up to date every frame as well as in Refresh; it shows when the
        // list is missing or all unlocked create slots are used.
        if(localListLevels == null || localListLevels.GetNumberOfLevels() >= GameFlowService.instance.GetUnlockedCreateSlot())
		{
			image_Locked.SetActive (true);
		}
		else
		{
			image_Locked.SetActive (false);
		}
	}
	
	public void FixedUpdate ()
	{
		scroll_ypos	= scrollableGameObject.transform.localPosition.y ;
	}
	
	public override void Exit () {
		//	Destroy all cells
		foreach (GameObject cell in instanciatedCells)
			Destroy (cell) ;
		areYouSurePrefab.SetActive (false) ;
	}
	
	/// <summary>
	/// Links the level to its cell through level.itemUI, then fills the cell's badges. The status,
	/// heart, page-count and icon children are skipped when absent, but the name text and thumbnail
	/// children must exist.
	/// </summary>
	void FillCellule (GameObject cellule, PW_Level level) {
		if (level == null)
			return ;

		level.itemUI = cellule;

		// STATUS
		Transform status = cellule.transform.Find ("CrewPanel_Status") ;
		if (status != null) {
			Text t = status.GetComponentInChildren <Text> () ;
			Image image = status.GetComponent <Image> () ;

			// A level with no pages shows a red warning badge whatever its status; LOCAL levels
			// show no badge.
			if (level.pages == null)
			{
				status.gameObject.SetActive (true) ;
				t.text = "No page detected!" ;
				image.color = Color.red ;
			}
			else if (level.status == PW_Level.STATUS.LOCAL)
			{
				status.gameObject.SetActive (false) ;
			}
			else
			{
				status.gameObject.SetActive (true) ;
				t.text = GetLabel (level.status).name ;
				image.color = GetLabel (level.status).color;
			}
		}
		
		// LIKE
		Transform like = cellule.transform.Find ("Heart") ;
		if (like != null) {
			// The heart and its count appear only when the level has at least one like.
			if (level.likes > 0) {
				like.gameObject.SetActive (true) ;
				Text t = like.GetComponentInChildren <Text> () ;
				t.text = level.likes.ToString() ;
			}
			else
				like.gameObject.SetActive (false) ;
		}
		
		// NUM PAGES
		Transform numPages = cellule.transform.Find ("NbPages") ;
		if (numPages != null)
		{
			// The page count appears only for levels with more than one page.
			if (level.GetNumberOfPages() > 1)
			{
				numPages.gameObject.SetActive (true) ;
				Text t = numPages.GetComponentInChildren <Text> () ;
				t.text = level.GetNumberOfPages ().ToString() ;
			}
			else
				numPages.gameObject.SetActive (false) ;
		}

		// ICON

		Transform iconify	= cellule.transform.Find ("Iconify") ;
		if (iconify != null) {
			Image img	= iconify.GetComponent <Image> () ;
			if ((int)level.config.mode < spriteIcon.Length)
				img.sprite	= spriteIcon [(int)level.config.mode] ;
			else
				Debug.LogError ("Invalid mode " + level.config.mode + "(" + level.name + ")") ;
		}
		
		//	LEVEL NAME
		Text levelname = cellule.GetComponentInChildren <Text>() ;
		// The name goes into the first Text found under the cell, searching the cell itself first
		// and then its children.
		levelname.text = level.name ;
		
		//	THUMBNAIL
		Transform thumb		= cellule.transform.Find ("CrewPanel_Screen");
		Image image_frame	= thumb.GetComponent <Image> () ;
		// The thumbnail frame takes the same status color as the badge.
		image_frame.color	= GetLabel (level.status).color;
		Transform thumb2	= thumb.Find ("ThumbImage") ;
		RawImage thumbImg	= thumb2.GetComponent <RawImage> () ;
		level.LoadThumb (thumbImg) ;
	}
	
	//////
	//
	//	EVENTS
	//
	#region Event handlers

	public void OnGetListLevelsCloudResult (PWEvent evt)
	{
		// Both cloud handlers redraw the list even after a failure, so the stored data stays on
		// screen.
		if (evt.success == false)
			Debug.LogError ("Error retrieving files from cloud") ;
		Refresh () ;
	}
	
	public void OnGetParseScoreListResult (PWEvent evt)
	{
		if (evt.success == false)
			Debug.LogError ("Error retrieving files from cloud") ;
		Refresh () ;
	}

	#endregion

	public void OnClickClose ()
	{
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
		Process.SetState (typeof(StateMainMenu)) ;
		
	}
	
	public void OnClickAddLevel ()
	{
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
        // When every unlocked create slot is used, the unlock dialog opens instead of the build
        // tutorial.
        if (localListLevels.GetNumberOfLevels() >= GameFlowService.instance.GetUnlockedCreateSlot() || localListLevels == null)
		{
			GameFlowService.instance.OpenUnlockDialog(FLOW.CREATE_SLOT);
			return;
		}
        Process.SetState(typeof(StateBuildTutorial));
    }

    public void OnClickTutorial ()
	{
        Process.SetState(typeof(StateBuildSlides));

    }
	
	public void OnClickOpenLevel (string level)
	{
		
	}

	public void OnClickPlayLevel (int levelIndex)
	{
		PW_Level level = localListLevels.GetLevel (levelIndex) ;
		if (level == null)
			return ;
		level.ClearData ();

		Process.SetState (typeof(StateLoadLevel), level) ;
	}

    public void OnClickShareLevel (int levelIndex)
	{
		PW_Level level = localListLevels.GetLevel (levelIndex) ;
		if (level == null)
			return ;

        PushInterface.instance.SendInvite(level, true);
    }

    public void OnClickUnpublishOrDeleteLevel (int levelIndex)
	{
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
		// The index is kept for DeleteLevel, which runs later from the confirm dialog.
		levelToDeleteIndex	= levelIndex ;
		PW_Level level = localListLevels.GetLevel (levelToDeleteIndex) ;
		if (level == null)
        {
            // An index with no level returns to the main menu rather than opening the dialog.
            Process.SetState(typeof(StateMainMenu));
			return ;
        }

		// PUBLISHED asks to unpublish; UNTESTED and SHARE_ONLY ask to cancel publishing; CAMPAIGN
		// keeps the previous prompt text; every other status, LOCAL and REJECTED included, asks to
		// delete. The dialog opens in all cases.
		switch (level.status)
		{
		    case PW_Level.STATUS.PUBLISHED:
		        textAreYouSure.text	= Local.Get ("Unpublish?") ;
		        break ;
		    case PW_Level.STATUS.UNTESTED:
		        textAreYouSure.text	= Local.Get ("Cancel publish?") ;
		        break ;
		    case PW_Level.STATUS.SHARE_ONLY:
		        textAreYouSure.text	= Local.Get ("Cancel publish?") ;
		        break ;
		    case PW_Level.STATUS.CAMPAIGN:
		        
		        break ;
		    default:
				textAreYouSure.text	= Local.Get ("Delete Level?") ;
				break ;
		}

		areYouSurePrefab.SetActive (true) ;
		Game.Punch (areYouSurePrefab) ;
	}

	public void DeleteLevel ()
	{
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
		areYouSurePrefab.SetActive (false) ;
		// LOCAL levels are erased, removed, saved and redrawn at once through Init. Online
		// statuses start a cloud unpublish, and the list changes only when an unpublish result
		// arrives.
		PW_Level level = localListLevels.GetLevel (levelToDeleteIndex) ;
		switch (level.status)
		{
			case PW_Level.STATUS.LOCAL:
				localListLevels.EraseLevelFiles (level._id) ;
				localListLevels.Remove (level._id) ;
				localListLevels.SaveFile () ;
				Init () ;
				break ;
		    case PW_Level.STATUS.PUBLISHED:
		    case PW_Level.STATUS.UNTESTED:
			case PW_Level.STATUS.REJECTED:
			case PW_Level.STATUS.SHARE_ONLY:
                Game.instance.StartCoroutine(GoogleCloudInterface.instance.UnpublishLevel(level));
                break ;
			default:
				Debug.LogError ("No way to be here") ;
				break ;
		}
	}

	public void CancelDeleteLevel ()
	{
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
        levelToDeleteIndex = - 1 ;
		areYouSurePrefab.SetActive (false) ;
	}

	/// <summary>
	/// On success the level named in evt.param1 is removed from disk and from the list, the local
	/// list is saved, and Init rebuilds the screen.
	/// </summary>
	public void UnpublishLevelThenDeleteResult (PWEvent evt)
	{
		if (evt.success)
		{
			PW_Level level	= (PW_Level) evt.param1 ;
			localListLevels.EraseLevelFiles (level._id) ;
			localListLevels.Remove (level._id) ;
			Data.instance.Save (LIST_LEVEL_TYPE.LOCAL) ;
			Init () ;
		}
		else
		{
			Debug.LogError ("UnpublishLevelThenDeleteResult Failed") ;
		}
	}
	
	/// <summary>
	/// Unlike the handler above, the level is kept and only returned to LOCAL status before the
	/// list is saved and rebuilt.
	/// </summary>
	public void UnpublishLevelResult (PWEvent evt)
	{
		if (evt.success)
		{
			PW_Level level = (PW_Level) evt.param1;
			level.status   = PW_Level.STATUS.LOCAL;
			Data.instance.Save (LIST_LEVEL_TYPE.LOCAL) ;
            Init();
		}
		else
		{
			Debug.LogError ("UnpublishLevelResult Failed") ;
		}
	}

	public void OnGetParseListLevelsResult (PWEvent evt)
	{
		if (evt.success)
		{
			Refresh () ;
		}
		else
		{
			Debug.LogError ("OnGetParseListLevelsResult Failed") ;
		}
	}
	
	/// <summary>
	/// The debug overlay shows the first level's name and version.
	/// </summary>
	public void OnGUI ()
	{
		if (Game.IsDebugMode)
		{
			GUI.Label (new Rect (10, 30, 600, 100), "First name = " + localListLevels.GetLevel(0).name) ;
			GUI.Label (new Rect (10, 60, 600, 100), "First level = " + localListLevels.GetLevel(0).version) ;
		}
	}

	struct LABEL
	{
		public string name ;
		public Color color ;
        public float size;
	}

	/// <summary>
	/// Maps a status to its badge text and color; a status not listed returns a default LABEL with
	/// a null name and a fully transparent black color.
	/// </summary>
	LABEL GetLabel (PW_Level.STATUS status) {
		LABEL label = new LABEL();
		switch (status) {
			case PW_Level.STATUS.LOCAL:
				label.name			= Local.Get ("LOCAL") ;
				label.color			= Color.grey ;
                label.size          = 150.0f;
				break ;
			case PW_Level.STATUS.CAMPAIGN:
				label.name			= Local.Get ("CAMPAIGN") ;
				label.color			= Color.red ;
				label.size          = 150.0f;
				break ;
			case PW_Level.STATUS.DELETED:
                label.name			= Local.Get ("DELETED") ;
                label.color         = Color.red ;
                label.size          = 150.0f;
                break;
			case PW_Level.STATUS.UNTESTED:
                label.name			= Local.Get ("IN REVIEW...") ;
                label.color         = new Color (0.8f, 0.5333f, 0.2f) ;
                label.size          = 150.0f;
                break;
			case PW_Level.STATUS.PUBLISHED:
                label.name			= Local.Get ("PUBLISHED") ;
                label.color         = Game.instance.PW_Green ;
                label.size          = 150.0f;
                break;
			case PW_Level.STATUS.REJECTED:
                label.name			= Local.Get ("REJECTED") ;
                label.color         = Game.instance.PW_Red;
                label.size          = 150.0f;
                break;
			case PW_Level.STATUS.SHARE_ONLY:
                label.name			= Local.Get ("ONLINE") ;
                label.color         = Game.instance.PW_Green ;
                label.size          = 150.0f;
				break ;
		}
		return label ;
	}
		
	/// <summary>
	/// Achievement 34 unlocks at one level or more, and 35 also unlocks at five or more.
	/// </summary>
	void UnlockAchievements (PW_ListLevels listLevels) {
		if (listLevels.GetNumberOfLevels () >= 1) {
			SteamInterface.Instance.UnlockAchievement (34) ;
			if (listLevels.GetNumberOfLevels () >= 5) {
				SteamInterface.Instance.UnlockAchievement (35) ;
			}
		}
	}

	/// <summary>
	/// Closing the reject-reason dialog continues to setup for the level the edit click stored.
	/// </summary>
	public void OnClickRejectLevelOK ()
	{
		gameObject_dialogRejectReason.SetActive (false);
        Process.SetState(typeof(StateBuildSetup), rejectedLevel);
    }

    /// <summary>
    /// Turns the rejection reason stored in the level's description into a localized message. It
    /// walks the REJECT_REASON values from INAPPROPRIATE_CONTENT to IMMEDIAT_WIN and compares each
    /// value's name to the text, exact case included, so the loop depends on those values being
    /// consecutive. An unmatched or null text returns an empty string, and the edit button then
    /// skips the dialog.
    /// </summary>
    string GetRejectDescription(string rejectStatus)
    {
        for (PW_Level.REJECT_REASON enumStatus = PW_Level.REJECT_REASON.INAPPROPRIATE_CONTENT;
                                                          enumStatus <= PW_Level.REJECT_REASON.IMMEDIAT_WIN; enumStatus++)
        {
            if( enumStatus.ToString() == rejectStatus)
            {
                switch(enumStatus)
                {
                    case PW_Level.REJECT_REASON.INAPPROPRIATE_CONTENT:
                        return Local.Get("Some elements are not appropriate for all audiences");
                    case PW_Level.REJECT_REASON.PERSONNAL_CONTENT:
                        return Local.Get("Some elements represent personal content");
                    case PW_Level.REJECT_REASON.COPYRIGHTED_CONTENT:
                        return Local.Get("Your world contains copyrighted material");
                    case PW_Level.REJECT_REASON.TOO_DIFFICULT:
                        return Local.Get("Your world is too hard to play");
                    case PW_Level.REJECT_REASON.TOO_EASY:
                        return Local.Get("Your world is too easy to play");
                    case PW_Level.REJECT_REASON.NOT_A_DRAWING:
                        return Local.Get("This is not really a drawing");
                    case PW_Level.REJECT_REASON.COLOR_TOO_DARK:
                        return Local.Get("Colors used to draw are too dark");
                    case PW_Level.REJECT_REASON.TOO_MUCH_BLUR:
                        return Local.Get("The picture is too blurry ");
                    case PW_Level.REJECT_REASON.LINES_TOO_THIN:
                        return Local.Get("Lines are too thin to be correclty detected");
                    case PW_Level.REJECT_REASON.IMMEDIAT_WIN:
                        return Local.Get("Please check the starting position of the character");
                }
            }
        }
        return string.Empty;
    }
}
