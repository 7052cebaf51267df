/*
 * Drives the detail screen for one PW_Level passed in as the state's extra. Init loads the level
 * data if needed and fills the thumbnail, title, author, like heart, skip and help buttons and the
 * best-score or report area, then sets initOK. Update polls Cancel and Submit, shows the Play
 * button only when the first page has a data URL, and re-runs Refresh while the info dialog is
 * open. Likes are sent through a coroutine, and OnSaveLikeResult clears the waiting flag. The
 * close, play, skip and report handlers leave through Process.SetState, and Exit saves the game
 * data.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

public class StateDetailLevel:StateProcess {
	/// <summary>
	/// Set from extra in Init. Most handlers read it without a null check, so they depend on Init
	/// having got a level.
	/// </summary>
	private PW_Level level;
	public GameObject gameObject_dialogSelectBorder;
	public GameObject gameObject_dialogSelectMode;
	public GameObject gameObject_dialogSelectDifficulty;
	public GameObject gameObject_dialogPlayerRequest;
	public GameObject gameObject_dialogShare;
	public GameObject gameObject_dialogInfo;
	public GameObject gameObject_dialogReport;
	public GameObject gameObject_sosButton;
	public GameObject gameObject_sosLock;
	public GameObject gameObject_ButtonShare;
	public GameObject gameObject_ButtonHeart;
	public GameObject gameObject_ButtonPlay;
	public GameObject gameObject_ButtonReport;
	public GameObject gameObjectSkipButton;

	public RawImage rawImage_levelThumb;
	public Text text_Title;
	public Text text_Author;
	public Text text_Share;
	public Text text_playerRequest;
	public Text text_Infos;
	public Text text_SkipPrice;
	public Text text_Report;
	public Text text_ReportDialog;
	public Text text_BestScore;
	public Text text_ReportSex;
	public Text text_ReportViolent;
	public Text text_ReportUnplayable;

	public Sprite sprite_AddFavorites;
	public Sprite sprite_RemoveFavorites;
	public Image buttonFavorites;
	public Image imagePlayer;

	public RawImage rawImage_Flag;

	/// <summary>
	/// Campaign season that OnSaveLevelOnParseResult passes to the campaign list state. It starts
	/// at -1.
	/// </summary>
	private int season=-1;
	private PLAYER_TYPE currentCenterPlayerType=PLAYER_TYPE.DROID;

	/// <summary>
	/// While true, new like clicks are ignored and RefreshLike hides the heart. OnSaveLikeResult
	/// clears it.
	/// </summary>
	private bool waitingLike;
	/// <summary>
	/// Time.time before which another like click only shakes the heart. The starting -1 lets the
	/// first click through, because Time.time is never negative.
	/// </summary>
	private float like_time=-1;

	public GameObject go_Bandeau;

	/// <summary>
	/// Stays false when Init returns early on a null level. Update then calls OnClickClose on every
	/// frame it runs.
	/// </summary>
	private bool initOK=false;
	/// <summary>
	/// When true, the debug overlay in OnGUI hides its status labels. Init resets it and
	/// OnSaveLevelOnParseResult clears it.
	/// </summary>
	private bool setCampaign;

	public override void Init () {
		initOK=false;
		// An extra of another type makes this cast throw instead of giving null.
		level = (PW_Level)extra;
		if (level==null) {
			Debug.LogError("StateDetailLevel.Init: Null level extra");
			// level is null here, so OnClickClose sends the player to the main menu.
			OnClickClose ();
			return;
		}
		if (!level.IsLoaded())
			level.LoadData ();
		setCampaign = false;

		// Thumb
		PW_Page page = level.GetFirstPage();
		// Prefers the first page's background texture and falls back to level.thumb. If neither
		// exists, the RawImage keeps whatever texture it already had.
		if (page!=null && page.pageData!=null && page.pageData.textureBackground!=null)
			rawImage_levelThumb.texture = page.pageData.textureBackground;
		else if (level.thumb!=null)
			rawImage_levelThumb.texture = level.thumb;

		waitingLike = false;

		currentCenterPlayerType = Game.instance.gameData.playerType;

		// A negative count means it has not been read yet, so it is loaded from the persisted
		// "retry" key, defaulting to 0.
		if(StatePlayLevel.retryCount<0)
			StatePlayLevel.retryCount = PlayerPrefs.GetInt("retry", 0);

		// The skip button appears only when this is the latest unlocked level and the player has
		// retried five or more times.
		if(GameFlowService.instance.IsLatestUnlocked(level) && StatePlayLevel.retryCount>4)
			gameObjectSkipButton.SetActive(true);
		else
			gameObjectSkipButton.SetActive(false);
		
		gameObject_dialogSelectBorder.SetActive (false);
		gameObject_dialogSelectMode.SetActive (false);
		gameObject_dialogSelectDifficulty.SetActive (false);
		gameObject_dialogShare.SetActive (false);
		gameObject_dialogPlayerRequest.SetActive (false);
		gameObject_dialogReport.SetActive (false);
		gameObject_dialogShare.SetActive (false);
		gameObject_dialogInfo.SetActive (false);

		// Only published or untested levels can be shared.
		gameObject_ButtonShare.SetActive (level.status==PW_Level.STATUS.PUBLISHED || level.status==PW_Level.STATUS.UNTESTED);
		text_Share.text = Local.Get ("Share with my buddy");

		// Recomputed from the user's favorites by _id, so the heart follows the stored favorites
		// list rather than a cached flag.
		level.myLike = Game.instance.gameData.user.favorites.Contains (level._id);

		Refresh ();

		// The scale is reset first so the banner grows from (0,1,0) back to one over 1 second,
		// even when the state is entered again.
		go_Bandeau.transform.localScale = Vector3.one;
		iTween.ScaleFrom (go_Bandeau, Vector3.up, 1f);

		text_SkipPrice.text = Prices.Inflation (30).ToString ();


		// The help button needs a description starting with "youtube=" plus either a ready
		// rewarded video or debug mode. In debug mode the lock overlay is hidden.
		if (!string.IsNullOrEmpty(level.description) && level.description.StartsWith("youtube=") && (UnityAdsInterface.instance.IsInterstitialReady ("rewardedVideo") || Game.IsDebugMode)) {
			gameObject_sosButton.SetActive (true);
			gameObject_sosLock.SetActive (!Game.IsDebugMode);
		} else {
			gameObject_sosButton.SetActive (false);
		}


		text_ReportSex.text = Local.Get ("SEXUAL CONTENT");
		text_ReportViolent.text = Local.Get ("VIOLENT CONTENT");
		text_ReportUnplayable.text = Local.Get ("UNPLAYABLE");

		// Campaign levels hide the report button. They show the best score only above 0.2,
		// formatted with a literal "s", so 7.5 shows as "7.50s".
		if (level.type == LIST_LEVEL_TYPE.CAMPAIGN) {
			gameObject_ButtonReport.SetActive (false);
			if (level.myBestScore > 0.2f) {
				text_BestScore.gameObject.SetActive (true);
				text_BestScore.text = Local.Get ("Your best score") + ": " + level.myBestScore.ToString ("0.00s");
			} else {
				text_BestScore.gameObject.SetActive (false);
			}
		} else {
			text_BestScore.gameObject.SetActive (false);
			text_Report.text = Local.Get ("REPORT");
			text_ReportDialog.text = Local.Get ("Report inappropriate content?");
			gameObject_ButtonReport.SetActive (true);
		}



		initOK=true;

	}

	public void Update () {
		if (!initOK) {
			OnClickClose();
			return;
		}

		if (Input.GetButtonDown ("Cancel")) {
			OnClickClose ();
		}
		// The Play button's visibility is set further down, so Submit is tested against the
		// visibility from the previous frame.
		if (Input.GetButtonDown ("Submit") && gameObject_ButtonPlay.activeInHierarchy) {
			OnClickPlay ();
		}
		if (gameObject_dialogInfo.activeInHierarchy) {
			Refresh ();
		}
		// A missing first page or an empty dataUrl leaves nothing to load, so Play is hidden.
		if (level.GetFirstPage()==null || string.IsNullOrEmpty(level.GetFirstPage().dataUrl)) {
			gameObject_ButtonPlay.SetActive(false);
		} else {
			gameObject_ButtonPlay.SetActive(true);
		}
	}

	public override void Exit () {
		Game.instance.gameData.Save ();
	}

	/// <summary>
	/// Rebuilds the player icon, the heart, the title and the author line. text_Author.text is
	/// reassigned before the age is appended, so repeated calls from Update do not stack the
	/// suffix.
	/// </summary>
	public void Refresh () {
		imagePlayer.sprite = PlayerInterface.instance.FindPlayer (Game.instance.gameData.playerType).icon;
		RefreshLike ();
		text_Title.text = level.name;

		text_Author.text = level.author.name;
		// Country codes are lowercased into a Resources path, so "FR" loads "flags/fr".
		if (level.author.country!=null && level.author.country!=String.Empty) {
			rawImage_Flag.gameObject.SetActive(true);
			rawImage_Flag.texture = (Texture)Resources.Load ("flags/"+level.author.country.ToLower(), typeof(Texture));
		} else
			rawImage_Flag.gameObject.SetActive(false);
		// The age uses only the current year minus the birth year. A year ten below the current
		// one appends " (10 " plus the localized "yo" and ")".
		if (level.author.year > 0) {
			int age = DateTime.Now.Year - level.author.year;
			text_Author.text += " ("+age+" "+Local.Get("yo")+")";
		}
	}

	/// <summary>
	/// The heart shows only for published levels with no like in flight, and is hidden in debug
	/// mode. It shows the like count, in red when liked and grey otherwise.
	/// </summary>
	public void RefreshLike() {
		if (level.status == PW_Level.STATUS.PUBLISHED && !waitingLike) {
			gameObject_ButtonHeart.SetActive(!Game.IsDebugMode);
			if (level.myLike) {
				gameObject_ButtonHeart.GetComponentInChildren<Text> ().color = Game.instance.PW_Red;
				gameObject_ButtonHeart.GetComponentInChildren<Text> ().text = level.likes.ToString ();
				gameObject_ButtonHeart.GetComponentInChildren<Image>().color = Game.instance.PW_Red;
			} else {
				gameObject_ButtonHeart.GetComponentInChildren<Text> ().text = level.likes.ToString ();
				gameObject_ButtonHeart.GetComponentInChildren<Text> ().color = Color.grey;
				gameObject_ButtonHeart.GetComponentInChildren<Image> ().color = Color.grey;
			}
		} else
			gameObject_ButtonHeart.SetActive(false);
	}

	/// <summary>
	/// A click within five seconds of the last accepted one shakes the heart and shows a toast.
	/// Otherwise it opens a new five-second window and, for published levels, hides the heart and
	/// starts SetLike with the toggled like value.
	/// </summary>
	public void OnClickLike(){
		if(waitingLike)
			return;
			
		if (like_time > Time.time) {
			Game.Shake(gameObject_ButtonHeart);
			AndroidNativeFunctions.ShowToast("Need little time...");
		} else {
			waitingLike=true;
			like_time = Time.time + 5f;
			if (level.status == PW_Level.STATUS.PUBLISHED) {
				gameObject_ButtonHeart.SetActive(false);
				// The coroutine runs on Game.instance rather than on this state's object.
				Game.instance.StartCoroutine(GoogleCloudInterface.instance.SetLike(level, !level.myLike));
			}
		}
	}

	/// <summary>
	/// Clears the waiting flag whatever evt reports, saves the level, then redraws the heart.
	/// </summary>
	public void OnSaveLikeResult(PWEvent evt){
		waitingLike = false;
		level.SaveLevel();
		RefreshLike ();
	}

	/// <summary>
	/// Fills a list cell's author, date and star children, each looked up by name and skipped when
	/// absent. The date comes from level.createdAt, not from levelStat.
	/// </summary>
	private void FillCellule (GameObject cellule, LevelStat levelStat) {
		Transform t_author = cellule.transform.Find ("CrewPanel_Author");
		if (t_author != null) {
			Text text = t_author.GetComponent<Text> ();
			text.text = levelStat.userName;
		}
		
		Transform t_date = cellule.transform.Find ("CrewPanel_Date");
		if (t_date != null) {
			Text text = t_date.GetComponent<Text> ();
			text.text = level.createdAt.ToString("dd/MM/yyyy HH:mm");
		}
		
		Transform starPanel = cellule.transform.Find ("CrewPanel_Rating");
		if (starPanel != null) {
			if (levelStat.rating < 0f) {
				starPanel.gameObject.SetActive (false);
			} else {
				Image[] images=new Image[5];
				images [0] = starPanel.Find ("Star0").Find("ImageFull").GetComponent<Image> ();
				images [1] = starPanel.Find ("Star1").Find("ImageFull").GetComponent<Image> ();
				images [2] = starPanel.Find ("Star2").Find("ImageFull").GetComponent<Image> ();
				images [3] = starPanel.Find ("Star3").Find("ImageFull").GetComponent<Image> ();
				images [4] = starPanel.Find ("Star4").Find("ImageFull").GetComponent<Image> ();
				
				float rating = levelStat.rating;
				if (rating >= 0) {
					for(int i=0;i<5; i++) {
						// Each star's fill width is the clamped remaining rating times 38, and
						// rating drops by one per star. A rating of 3.4 gives widths 38, 38, 38,
						// 15.2 and 0.
						images[i].rectTransform.sizeDelta = new Vector2(Mathf.Clamp01(rating--)*38f,38f);
					}
				} else {
					starPanel.Find ("Star0").gameObject.SetActive (false);
					starPanel.Find ("Star1").gameObject.SetActive (false);
					starPanel.Find ("Star2").gameObject.SetActive (false);
					starPanel.Find ("Star3").gameObject.SetActive (false);
					starPanel.Find ("Star4").gameObject.SetActive (false);
				}
			}
		}
	}

	/// <summary>
	/// Returns to where the level most likely came from. Search results go back to the search list.
	/// Otherwise status decides: campaign goes to the season list derived from level.campaign,
	/// published or untested to the cloud list of level.type, local to the local list, and anything
	/// else to the main menu.
	/// </summary>
	public virtual void OnClickClose () {
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);

		if (level==null) {
			Process.SetState(typeof(StateMainMenu));
			return;
		}

		if (level.type == LIST_LEVEL_TYPE.SEARCH) {
			Process.SetState(typeof(StateListLevelsCloud), LIST_LEVEL_TYPE.SEARCH);
		} else {
			switch (level.status) {
			case PW_Level.STATUS.CAMPAIGN:
				Process.SetState(typeof(StateListLevelsCampaign), Campaign.GetSeason(level.campaign));
				break;
			case PW_Level.STATUS.PUBLISHED:
			case PW_Level.STATUS.UNTESTED:
				Process.SetState(typeof(StateListLevelsCloud), level.type);
				break;
			case PW_Level.STATUS.LOCAL:
				Process.SetState(typeof(StateListLevelsLocal));
				break;
			default:
				Process.SetState(typeof(StateMainMenu));
				break;
			}
		}
	}

	/// <summary>
	/// StateLoadLevel receives the bare level and wraps it in a PlayScenario itself.
	/// </summary>
	public virtual void OnClickPlay () {
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
		Process.SetState(typeof(StateLoadLevel), level);
	}
	
	public void OnValidateLevel_Result(PWEvent evt){
		if(evt.success)
			OnClickClose();
		else
			Debug.LogError("Failed to validate : ");
	}

	/// <summary>
	/// Goes to the untested cloud list without checking evt, as does OnRejectLevelResult.
	/// </summary>
	public void OnUnPublishResult(PWEvent evt){
		Process.SetState (typeof(StateListLevelsCloud), LIST_LEVEL_TYPE.UNTESTED);
	}

	public void OnRejectLevelResult(PWEvent evt){
		Process.SetState (typeof(StateListLevelsCloud), LIST_LEVEL_TYPE.UNTESTED);
	}

	/// <summary>
	/// Debug-only overlay, hidden while the info dialog is open. Labels are placed after yy is
	/// decremented, so they run upward from y 465 to 390 in steps of 15.
	/// </summary>
	private void OnGUI()
	{
		if (level==null)
			return;
		if (Game.IsDebugMode) {
			if(!gameObject_dialogInfo.activeInHierarchy) {
				GUIStyle style=new GUIStyle();
				style.normal.textColor=Color.black;
				if (!setCampaign) {
					int yy=480;
					GUI.Label (Game.MyRect (10,yy-=15,500,50),"status="+level.status,style);
					GUI.Label (Game.MyRect (10,yy-=15,500,50),"mode="+level.config.mode,style);
					GUI.Label (Game.MyRect (10,yy-=15,500,50),"difficulty="+level.difficulty,style);
					GUI.Label (Game.MyRect (10,yy-=15,500,50),"description="+level.description,style);
					GUI.Label (Game.MyRect (10,yy-=15,500,50),"progress="+level.progress,style);
					GUI.Label (Game.MyRect (10,yy-=15,500,50),"retryCount="+StatePlayLevel.retryCount,style);
				}

				// The else-if chain means that on a frame when Detail is pressed, the other
				// buttons are not drawn. SAVE only calls OnClickClose.
				if (GUI.Button(Game.MyRectP(0.02f,0.3f,0.15f,0.05f),"Detail")) {
					text_Infos.text = level.ToString();
					gameObject_dialogInfo.SetActive(true);
				} else if (level.status!=PW_Level.STATUS.CAMPAIGN) {
					if (GUI.Button(Game.MyRectP(0.02f,0.15f,0.1f,0.06f),"SAVE")) {
						OnClickClose();
					} else if (GUI.Button(Game.MyRectP(0.02f,0.5f,0.15f,0.05f),"Change Mode")) {
						OnClickChangeMode();
					} else if (GUI.Button(Game.MyRectP(0.02f,0.7f,0.15f,0.05f),"Change Difficulty")) {
						OnClickChangeDifficulty();
					}
				}
			}
		}
	}

	/// <summary>
	/// Nothing happens on failure. On success the screen moves to the campaign list for season.
	/// </summary>
	public void OnSaveLevelOnParseResult (PWEvent evt) {
		if (evt.success) {
			setCampaign=false;
			Process.SetState(typeof(StateListLevelsCampaign), season);
		}
	}

	public void OnClick_ReportSex(){
		OnClick_Report ("Sexual Content");
	}

	public void OnClick_ReportViolent(){
		OnClick_Report ("Violent Content");
	}

	/// <summary>
	/// Unplayable reports go through OnClick_ReportClose, which logs an analytics event and closes
	/// the dialog without opening mail.
	/// </summary>
	public void OnClick_ReportUnplayable(){
		OnClick_ReportClose ();
	}

	/// <summary>
	/// Toggles the mode dialog and plays a punch animation on it.
	/// </summary>
	public void OnClickChangeMode () {
		gameObject_dialogSelectMode.SetActive (!gameObject_dialogSelectMode.activeInHierarchy);
		Game.Punch (gameObject_dialogSelectMode);
	}
	public void OnClickSetModeEscape () {
		level.config.SetMode (LEVEL_MODE.MARIO_LEAVE_SHEET);
		gameObject_dialogSelectMode.SetActive (false);
	}
	public void OnClickSetModeDestroyBlue () {
		level.config.SetMode (LEVEL_MODE.MARIO_KILL_ALL_BLUE);
		gameObject_dialogSelectMode.SetActive (false);
	}
	
	/// <summary>
	/// Button colors are refreshed before the dialog is shown, so the current difficulty is
	/// highlighted when it opens.
	/// </summary>
	public void OnClickChangeDifficulty () {
		RefreshDifficulty ();
		gameObject_dialogSelectDifficulty.SetActive (!gameObject_dialogSelectDifficulty.activeInHierarchy);
	}
	public void OnClickSetDifficultyEasy () {
		level.difficulty = PW_Level.DIFFICULTY.EASY;
		gameObject_dialogSelectDifficulty.SetActive (false);
	}
	public void OnClickSetDifficultyNormal () {
		level.difficulty = PW_Level.DIFFICULTY.NORMAL;
		gameObject_dialogSelectDifficulty.SetActive (false);
	}
	public void OnClickSetDifficultyHard () {
		level.difficulty = PW_Level.DIFFICULTY.HARD;
		gameObject_dialogSelectDifficulty.SetActive (false);
	}

	public void OnClickSetDifficultyClose () {
		gameObject_dialogSelectDifficulty.SetActive (false);
	}


	/// <summary>
	/// Paints the button for the current difficulty red and the others white. NORMAL maps to the
	/// child named "Button_Medium".
	/// </summary>
	public void RefreshDifficulty () {
		Transform t = gameObject_dialogSelectDifficulty.transform.Find("Button_Easy");
		Button b = t.GetComponent<Button>();
		b.image.color = level.difficulty==PW_Level.DIFFICULTY.EASY? Color.red : Color.white;
		t = gameObject_dialogSelectDifficulty.transform.Find("Button_Medium");
		b = t.GetComponent<Button>();
		b.image.color = level.difficulty==PW_Level.DIFFICULTY.NORMAL? Color.red : Color.white;
		t = gameObject_dialogSelectDifficulty.transform.Find("Button_Hard");
		b = t.GetComponent<Button>();
		b.image.color = level.difficulty==PW_Level.DIFFICULTY.HARD? Color.red : Color.white;
	}

	/// <summary>
	/// Sends an invite for this level with the flag false, then closes the share dialog.
	/// </summary>
	public void OnClickShare () {
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
		PushInterface.instance.SendInvite (level, false);
		gameObject_dialogShare.SetActive (false);
	}

	public void OnClickHelp () {
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
		if (level.description.StartsWith ("youtube=")) {
			// Drops the 8-character "youtube=" prefix, so "youtube=abc" plays "abc".
			string id = level.description.Substring (8);
			YoutubeInterface.instance.Play (id);
		}
	}

	/// <summary>
	/// Only opens the unlock dialog for the next stage. DoSkip performs the skip.
	/// </summary>
	public void OnClickSkip () {
		GameFlowService.instance.OpenUnlockDialog (FLOW.NEXT_STAGE);
	}

	/// <summary>
	/// Sets progress to the campaign stage that follows this level, when there is one. It resets
	/// the retry counter both in memory and in PlayerPrefs so the skip button hides again, then
	/// returns to the campaign list.
	/// </summary>
	public void DoSkip () {
		PW_ListLevels catalog = Data.instance.LoadListLevels (LIST_LEVEL_TYPE.CAMPAIGN, false);
		string nextStage = catalog.NextStage(level.campaign);
		if(nextStage != null)
			GameFlowService.instance.SetProgress (Campaign.GetSeason (nextStage), Campaign.GetEpisode (nextStage));

		StatePlayLevel.retryCount=0;
		PlayerPrefs.SetInt("retry", StatePlayLevel.retryCount);
		Process.SetState(typeof(StateListLevelsCampaign));

	}

	public void OnClick_ReportOpen(){
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
		gameObject_dialogReport.SetActive (true);
		Game.Punch (gameObject_dialogReport);
	}

	public void OnClick_ReportClose(){
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
		GoogleAnalytics.LogEvent ("Report", "Unplayable", level._id, -33333d);
		gameObject_dialogReport.SetActive (false);
	}
	
	/// <summary>
	/// Returns true for fewer than 5 likes, for every tenth count below 100 and for every fiftieth
	/// from 100 on. So 3 and 40 give true, 45 gives false, 150 gives true and 175 gives false.
	/// </summary>
	public bool DoPush(int nbLikes) {
		if(nbLikes<5)
			return true;
		if(nbLikes<100)
			return (nbLikes%10)==0;
		return (nbLikes%50)==0;
	}

	/// <summary>
	/// Closes the dialog, logs the theme to analytics and opens the mail client on a mailto URL.
	/// </summary>
	public void OnClick_Report (string theme) {
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
		gameObject_dialogReport.SetActive (false);
		GoogleAnalytics.LogEvent ("Report", theme, level._id, -33333d);

		string email="contact@studio.example";
		string subject = "DYG Report " + theme;
		// The subject and level name are escaped with Uri.EscapeDataString. The body's line breaks
		// are written already encoded as %0A and %0D.
		string body = Game.instance.gameData.user.ID + "%0AlevelID=" + level._id + "%0AlevelName=" + Uri.EscapeDataString(level.name) + "%0D---%0D";
		Application.OpenURL("mailto:" + email + "?subject=" + Uri.EscapeDataString(subject) + "&body=" + body);
	}
}
