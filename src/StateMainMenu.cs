/*
 * Runs the main menu state. Init localizes the dialog texts and aligns the guest or free user role
 * with the unlocked full version, then calls Refresh, which picks the promo button to show and
 * locks or unlocks the build entry. Update polls every frame for the Cancel and Submit keys, the
 * full-version banner, refresh requests from GameFlowService and a pending URL scheme invite. An
 * invite starts a level search whose result arrives in GetLevelSearchResult, and PlayInvite then
 * loads the level. Button handlers move to other states through Process.SetState.
 */
using UnityEngine;
using UnityEngine.UI;

public class StateMainMenu : StateProcess {
	bool debug = false;

	public Image image_Play;
	public Text text_ChooseYourName;
	public Text text_invite;
	public Text text_MessageBox;

	public GameObject gameObject_dym;
	public GameObject gameObject_wrlds;
	public Text text_dymDialog;
	public Text text_dymNoThanks;
	public Text text_dymOffer;

	public GameObject gameObject_MessageBoxName;
	public GameObject gameObject_MessageInvite;

	public GameObject gameObject_DialogQuit;
	public Text text_dialogQuitTitle;
	public Text text_dialogQuitYes;
	public Text text_dialogQuitNo;

	public GameObject playButton;
	public GameObject buildButton;

	public GameObject rectTransform_sourceDiamondSteam;
	public GameObject rectTransform_destDiamondSteam;
	public GameObject gameObject_particle;
	public GameObject gameObject_diamondSteam;
	public GameObject banderolle;

	public InputField inputField_Login;

	/// <summary>
	/// Set in Update from the invite URL: the next-to-last path segment is the level ID and the
	/// last is the inviter name; schemeSecondCall records that the single retry has been used.
	/// </summary>
	private string schemeInviteLevelID;
	private string schemeInviteName;
	private bool schemeSecondCall;

	// Flow Daddy Mommy
	public Image flowBuildImage0;
	public Image flowBuildImage1;
	public Text flowBuildText;
	public GameObject flowBuildLock;
	public Text flowBuildLockText;
	public GameObject flowBuildNew;

	/// <summary>
	/// Set only from a successful search result; PlayInvite loads it only when it is non-null.
	/// </summary>
	private PW_Level levelInvitation;

	public override void Init () {
		image_Play.color = Color.white;

		gameObject_MessageBoxName.SetActive (false);
		gameObject_MessageInvite.SetActive (false);

		text_ChooseYourName.text = Local.Get ("Choose your name");
		text_dialogQuitTitle.text = Local.Get ("QUIT?");
		text_dialogQuitYes.text = Local.Get ("YES");
		text_dialogQuitNo.text = Local.Get ("NO");

		// A waiting authentication is moved to READY once the menu has been shown.
		if (AuthenticateInterface.status == AuthenticateInterface.STATUS.WAITING) {
			AuthenticateInterface.status = AuthenticateInterface.STATUS.READY;
		}

		// Guests always get SILVER_VERSION unlocked; a free user who already has it is promoted to
		// USER, and the new type is saved by a coroutine run on Game.instance.
		if (Game.instance.gameData.user.role == USER_ROLE.GUEST) {
			if (GameFlowService.instance.IsUnlocked(FLOW.SILVER_VERSION) == false) {
				GameFlowService.instance.Unlock(FLOW.SILVER_VERSION);
			}
		} else
			if (Game.instance.gameData.user.role == USER_ROLE.USER_FREE) {
				if (GameFlowService.instance.IsUnlocked (FLOW.SILVER_VERSION)) {
					Game.instance.gameData.user.role = USER_ROLE.USER;
					Game.instance.StartCoroutine (GoogleCloudInterface.instance.SaveUserType ());
				}
			}

		text_dymDialog.text = Local.Get ("DYM");
		text_dymNoThanks.text = Local.Get ("NO THANKS");
		text_dymOffer.text = Local.Get("OFFER_DYM");
		Refresh ();
		System.GC.Collect ();
	}

	public void Refresh () {
		// A non-empty wrlds link shows that button and hides dym; otherwise dym follows the remote
		// flag and wrlds stays hidden.
		if(!string.IsNullOrEmpty(FirebaseInterface.wrlds_button_link)){
			gameObject_wrlds.SetActive (true);
			gameObject_dym.SetActive (false);
		}else {
			gameObject_dym.SetActive (FirebaseInterface.dym_button_enable);
			gameObject_wrlds.SetActive (false);
		}

		// Flow Daddy Mommy management

		bool newFound = false;
		bool isUnlocked = false;

		// Build unlocks when the CREATE key exists or the season is above 1. When it unlocks
		// through the season alone the key is still missing, so the "new" badge shows until
		// OnClickBuild writes the key.
		if (PlayerPrefs.HasKey (FLOW.CREATE.ToString ()) == true || GameFlowService.instance.GetUnlockedSeason () > 1) {

			isUnlocked = true;

			if (PlayerPrefs.HasKey(FLOW.CREATE.ToString()) == false) newFound = true;

			flowBuildLock.SetActive (false);

		} else {

			flowBuildLock.SetActive (true);

			// While locked, the text shows the progress from PercentTo formatted as "0%", so 0.45
			// becomes "45%".
			float percent = GameFlowService.instance.PercentTo (2, 1, 1, 1);

			flowBuildLockText.text = percent.ToString("0%");

		}

		flowBuildImage0.color = isUnlocked ? Color.white : Game.instance.PW_Alpha;
		flowBuildImage1.color = isUnlocked ? Color.white : Game.instance.PW_Alpha;
		flowBuildText.color = isUnlocked ? Color.white : Game.instance.PW_Alpha;

		flowBuildNew.SetActive (newFound);

		GameFlowService.instance.ShowStats (-1);
	}

	void Update () {
		// Key input is handled before the null guard below, so Cancel quits and Submit acts as
		// Play even before the singletons exist.
		if (Input.GetButtonDown ("Cancel")) {
			OnClickClose();
		}
		if (Input.GetButtonDown ("Submit")) {
			OnClickPlay ();
		}

		if (Game.instance == null || Game.instance.gameData == null || GameFlowService.instance == null) {
			return;
		}

		// The banner text is set again every frame while the full version is unlocked; the banner
		// is hidden only if it is currently active.
		if (GameFlowService.instance.IsUnlocked (FLOW.SILVER_VERSION)) {
			banderolle.SetActive (true);
			Text txt = banderolle.GetComponentInChildren<Text> ();
			txt.text = Local.Get ("Full Version");
		} else if (banderolle.activeInHierarchy) {
			banderolle.SetActive (false);
		}

		// The flag is cleared here so each request causes one Refresh.
		if (GameFlowService.instance.refreshRequest) {
			GameFlowService.instance.refreshRequest = false;
			Refresh ();
		}

		// Check for invites

		if (PushInterface.urlScheme != string.Empty && AuthenticateInterface.status == AuthenticateInterface.STATUS.AUTHENTICATED) {

			// The shared scheme is cleared before parsing so it is handled once; invites wait
			// until authentication has completed.
			string urlScheme = PushInterface.urlScheme;
			PushInterface.urlScheme = string.Empty;

			if (urlScheme != string.Empty) {

				GoogleAnalytics.LogEvent ("Invites", "Received", string.Empty, -33333);

				// For "a/b/XYZ/Bob" the name is "Bob", the rest is "a/b/XYZ" and the level ID is
				// "XYZ". With no slash after index 0 nothing is shown; with only one slash the
				// level ID keeps its earlier value.
				int cp = urlScheme.LastIndexOf ('/');
				if (cp > 0) {
					schemeInviteName = urlScheme.Substring (cp + 1);
					urlScheme = urlScheme.Substring (0, cp);

					cp = urlScheme.LastIndexOf ('/');
					if (cp > 0) {
						schemeInviteLevelID = urlScheme.Substring (cp + 1);
					}

					text_invite.text = Local.Get ("Accept invitation of %s?", schemeInviteName);

					schemeSecondCall = false;
					// The dialog opens at once while the search runs; the result comes back
					// through GetLevelSearchResult.
					Game.instance.StartCoroutine (GoogleCloudInterface.instance.GetLevelSearch (schemeInviteLevelID));
					gameObject_MessageInvite.SetActive (true);
				}
				urlScheme = string.Empty;

			}
		}
	}

	// Event receiver from GoogleCloudInterface
	public void GetLevelSearchResult(PWEvent evt) {
		// On success with a PW_Level, the level is marked liked and the like is sent. A non-level
		// result hides the dialog, and a null result leaves it open. On the first failure the
		// search is retried with the ID passed through PW_Level.ToHex; a second failure hides the
		// dialog.
		if (debug) Debug.Log ("GetLevelSearchResult > " + evt.success);
		if (evt.success) {
			if (evt.param1 != null) {
				levelInvitation = evt.param1 as PW_Level;
				if (levelInvitation != null) {
					levelInvitation.myLike = true;
					Game.instance.StartCoroutine (GoogleCloudInterface.instance.SetLike (levelInvitation, true));
				} else {
					gameObject_MessageInvite.SetActive (false);
				}
			}
		} else {
			if (!schemeSecondCall) { // Just once
				schemeSecondCall = true;
				schemeInviteLevelID = PW_Level.ToHex (schemeInviteLevelID);
				Game.instance.StartCoroutine (GoogleCloudInterface.instance.GetLevelSearch (schemeInviteLevelID));
			} else {
				gameObject_MessageInvite.SetActive (false);
			}
		}
	}

	/// <summary>
	/// With no level found, this only closes the dialog.
	/// </summary>
	public void PlayInvite () {
		gameObject_MessageInvite.SetActive (false);
		if (levelInvitation != null) {
			Process.SetState (typeof(StateLoadLevel), levelInvitation);
		}
	}

	public override void Exit () {
		GameFlowService.instance.ShowStats (-1);
	}

	public void OnClickUser () {
		// Outside debug mode, a failed authentication turns the click into a login retry and the
		// menu stays open; otherwise the config state opens.
		if (!Game.IsDebugMode) {
			AudioInterface.PlayAudio (AUDIO_TYPE.AUDIO_06_MENU_FORWARD);

			if (AuthenticateInterface.status == AuthenticateInterface.STATUS.FAILED) {
				AuthenticateInterface.status = AuthenticateInterface.STATUS.LOGIN_REQUEST;
				AndroidNativeFunctions.ShowToast ("Retry Login");
				return;
			}
		}

		Process.SetState (typeof(StateConfig));
	}

	public void OnClickPlay () {
		AudioInterface.PlayAudio (AUDIO_TYPE.AUDIO_06_MENU_FORWARD);

		// enough time to skip tutorial
		if (GameFlowService.instance.GetUnlockedSeason () > 1 || GameFlowService.instance.IsUnlocked(FLOW.EASY)) {
			// Players past season 1 or with EASY unlocked skip to the play menu; the rest go to
			// the campaign list.
			Process.SetState (typeof(StatePlayMenu));
		} else {
			Process.SetState (typeof(StateListLevelsCampaign));
		}
	}

	public void OnClickBuild () {
		AudioInterface.PlayAudio (AUDIO_TYPE.AUDIO_06_MENU_FORWARD);

		// The same lock rule as in Refresh, since season < 2 is the negation of > 1; a locked
		// click shakes the lock icon and opens the unlock dialog.
		if (PlayerPrefs.HasKey (FLOW.CREATE.ToString ()) == false && GameFlowService.instance.GetUnlockedSeason () < 2) {
			Game.Shake (flowBuildLock);
			GameFlowService.instance.OpenUnlockDialog (FLOW.CREATE);
			return;
		}

		if (AuthenticateInterface.status == AuthenticateInterface.STATUS.AUTHENTICATED) {
			// An authenticated user whose name is under three characters gets the name dialog,
			// prefilled; a null name becomes empty so the input field receives a string.
			if (string.IsNullOrEmpty (Game.instance.gameData.user.name) || Game.instance.gameData.user.name.Length < 3) {
				if (Game.instance.gameData.user.name == null) {
					Game.instance.gameData.user.name = string.Empty;
				}
				inputField_Login.text = Game.instance.gameData.user.name;
				gameObject_MessageBoxName.SetActive (true);
				Game.Punch (gameObject_MessageBoxName);
				return;
			}
		}

		// An empty ID returns without feedback; a null ID passes this check.
		if (Game.instance.gameData.user.ID == string.Empty) {
			return;
		}

		// Writing the CREATE key, with a value from 1 to 199, marks build as reached and clears
		// the "new" badge at the next Refresh.
		PlayerPrefs.SetInt (FLOW.CREATE.ToString (), Random.Range(1, 200));
		Process.SetState (typeof(StateListLevelsLocal), LIST_LEVEL_TYPE.LOCAL);
	}

	public void OnClickChangePseudo () {
		// Names need at least three characters and are cut to 16. A changed name is saved remotely
		// and locally, then OnClickBuild runs again and passes the name check. An unchanged name
		// only closes the dialog, and shorter input leaves it open.
		if (inputField_Login.text.Length > 2) {
			if (Game.instance.gameData.user.name != inputField_Login.text) {
				Game.instance.gameData.user.name = inputField_Login.text;
				if (Game.instance.gameData.user.name.Length > 16) Game.instance.gameData.user.name = Game.instance.gameData.user.name.Substring (0, 16);
				Game.instance.StartCoroutine (GoogleCloudInterface.instance.SaveUser ());
				Game.instance.gameData.Save ();
				OnClickBuild ();
			}
			gameObject_MessageBoxName.SetActive (false);
		}
	}

	public void OnClickSkipTutorial () {
		// A CREATE key with value 2 unlocks build, and Init then reapplies the menu setup and
		// refreshes it.
		PlayerPrefs.SetInt (FLOW.CREATE.ToString (), 2);

		Init ();

	}

	public void OnClickSkipTutorialOK () {
		Process.SetState (typeof (StateListLevelsCampaign));
	}

	public void OnClickClose () {
		AudioInterface.PlayAudio (AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
		Application.Quit ();
	}

	public void OnClickCredits () {
		AudioInterface.PlayAudio (AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
		Process.SetState (typeof (StateCredits));
	}

	public void OnClickScore () {
		AudioInterface.PlayAudio (AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
		Process.SetState (typeof (StateGameFlow));
	}

	/// <summary>
	/// Opens the store page; the first click, or any click in debug mode, grants 10 diamonds with
	/// an animation, and the "dym" key prevents repeat grants.
	/// </summary>
	public void OnClick_Steam () {

		GoogleAnalytics.LogEvent ("Open", "DYM", string.Empty, -33333);

		AudioInterface.PlayAudio (AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.companionapp");

		if(!PlayerPrefs.HasKey("dym") || Game.IsDebugMode){
			PlayerPrefs.SetInt ("dym", 1);
			GameFlowService.instance.AddDiamonds (10, "dym");
			AnimateDiamond ();
		}
	}

	/// <summary>
	/// Opens the remote wrlds link, with the same one-time reward of 10 diamonds guarded by the
	/// "wrlds" key.
	/// </summary>
	public void OnClick_Wrlds () {

		GoogleAnalytics.LogEvent ("Open", "wrlds", string.Empty, -33333);

		AudioInterface.PlayAudio (AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
		Application.OpenURL(FirebaseInterface.wrlds_button_link);

		if(!PlayerPrefs.HasKey("wrlds") || Game.IsDebugMode){
			PlayerPrefs.SetInt ("wrlds", 1);
			GameFlowService.instance.AddDiamonds (10, "wrlds");
			AnimateDiamond ();
		}
	}


	/// <summary>
	/// Clones the source diamond one unit toward the camera and parents it under the background's
	/// parent. It tweens to the destination over 2.5 seconds and is destroyed after the same 2.5
	/// seconds, taking its particle child with it.
	/// </summary>
	void AnimateDiamond () {
		GameObject diamond1 = Instantiate (rectTransform_sourceDiamondSteam, rectTransform_sourceDiamondSteam.transform.position + Vector3.back, rectTransform_sourceDiamondSteam.transform.rotation);
		diamond1.transform.SetParent (Game.instance.background.transform.parent);
		diamond1.transform.localScale = Vector3.one;
		iTween.MoveTo (diamond1, rectTransform_destDiamondSteam.transform.position, 2.5f);

		GameObject particle = Instantiate (gameObject_particle);
		particle.transform.SetParent (diamond1.transform);
		particle.transform.localPosition = Vector3.back;
		particle.transform.localRotation = Quaternion.identity;
		particle.transform.localScale = Vector3.one;
		Destroy (diamond1, 2.5f);
	}

	private void OnGUI () {
	}
}
