/*
 * Runs a screen that serves one unrated level at a time, previews it, lets the player play it and
 * then records a difficulty vote or a rejection. Init either takes a level passed in through extra
 * or starts a coroutine that fetches a random unrated level. The methods taking a PWEvent receive
 * the outcomes of those requests. A shared loading flag is set when a request starts and cleared
 * when its result arrives; while it is set, FixedUpdate spins the indicator and hides the Next
 * button. Every vote goes through SetVote, and its result leads to OnClickNext, which drops the
 * current level and fetches another.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// =======================================================
/// This class represents the state where unrated levels are tested and voted on.
/// =======================================================
public class StateUnratedLevel : StateProcess
{
	/// <summary>
	/// Static, so the first-visit dialog appears only once per run of the app, even if the state is
	/// entered again.
	/// </summary>
	private static bool firstDialogToSeen = true;
	// the pw_level of the current level playing (or test)
	private PW_Level level;
	/// <summary>
	/// -1 means the count is unknown or its request failed.
	/// </summary>
	private int nbUntested = -1;
	/// <summary>
	/// Starts true so the spinner turns and the Next button stays hidden until the first result
	/// arrives.
	/// </summary>
	private bool loading = true;

	public GameObject gameObject_Thumbnail;
	public GameObject gameObject_dialogSelectDifficulty;
	public GameObject gameObject_dialogRejectValidation;
	public GameObject gameObject_dialogSelectRejectReason;
	public GameObject gameObject_dialogFirst;
	public GameObject gameObject_dialogNoLevelToTest;
	public GameObject gameObject_ButtonNext;
	public GameObject gameObject_Loading;
	public RawImage rawImage_levelThumb;
	public Text text_Title;
	public Text text_Author;
	public Text text_Easy;
	public Text text_Medium;
	public Text text_Hard;
	public Text text_Unplayable;
	public Text text_Loading;
	public Text text_FirstDialog;
	public Text text_rejectionExp;
	public Text text_rejectionQuestion;
	public Text text_Remaining;
	public Text text_dialog_NoLevelText;
	/// <summary>
	/// Static queue holding the id of each level voted on in SetVote; it outlives this state.
	/// </summary>
	public static Queue<string> listTestedLevels = new Queue<string>();

	override public void Init()
	{
		/* TRANSLATE */
		text_Easy.text = Local.Get("EASY");
		text_Medium.text = Local.Get("MEDIUM");
		text_Hard.text = Local.Get("HARD");
		text_Unplayable.text = Local.Get("UNPLAYABLE");
		text_FirstDialog.text = Local.Get("FIRST_DIALOG");

		text_Remaining.text = string.Empty;
		text_rejectionExp.text = Local.Get("REJECTION_EXP");
		text_rejectionQuestion.text = Local.Get("REJECTION_QUESTION");
		
		gameObject_Thumbnail.SetActive(false);
		gameObject_dialogSelectDifficulty.SetActive(false);
		gameObject_dialogRejectValidation.SetActive(false);
		gameObject_dialogSelectRejectReason.SetActive(false);
		gameObject_dialogNoLevelToTest.SetActive(false);
		text_dialog_NoLevelText.text = Local.Get("NO MORE LEVEL TO TEST");

		if (firstDialogToSeen)
		{
			gameObject_dialogFirst.SetActive(true);
			Game.Punch(gameObject_dialogFirst);
			firstDialogToSeen = false;
		}
		// Init time
		if (extra != null)
		{
			level = (extra as PW_Level);
			Refresh();
			if (extra2 != null && (bool) extra2)
			{
				loading = false;
				gameObject_dialogSelectDifficulty.SetActive(true);
				Game.Punch(gameObject_dialogSelectDifficulty);
			}
		}
		else
		{
			loading = true;
			// The coroutine runs on Game.instance, and its outcome comes back later through
			// GetRandomLevelUnratedResult.
			Game.instance.StartCoroutine(GoogleCloudInterface.instance.GetRandomLevelUnrated());
		}
	}

	public void CountUnratedLevelResult(PWEvent evt)
	{
		if (evt.success)
		{
			// param1 holds the boxed count, so 12 shows "12 levels remaining".
			nbUntested = (int) evt.param1;
			text_Remaining.text = nbUntested.ToString()+ " levels remaining";
		}
		else
		{
			text_Remaining.text = string.Empty;
			nbUntested = -1;
		}
		loading = false;
	}
	public void GetRandomLevelUnratedResult(PWEvent evt)
	{
		if (evt.success)
		{// It's okay here is a level to evaluate
			level = evt.param1 as PW_Level;
			// Marks the fetched level as unrated and resets its run count before the preview is
			// built.
			level.type = LIST_LEVEL_TYPE.UNRATED;
			level.runs = 0;
			Refresh();
		}
		else
		{//No more level
			// With no level left, the first-visit dialog is hidden so it does not cover this one;
			// DialogNoLevelOK then leaves the state.
			gameObject_dialogNoLevelToTest.SetActive(true);
			gameObject_dialogFirst.SetActive(false);
			level = null;
		}
		loading = false;
	}

	public void DialogNoLevelOK()
	{
		OnClickClose();
	}

	public void Refresh()
	{
		// A null level sends the player back to the catalog instead of building the preview.
		if (level == null)
		{
			Debug.LogError("StateDetailLevel.Init: Null level extra");
			// Close state
			OnClickClose();
			return;
		}

		// Load thumb
		gameObject_Thumbnail.SetActive(true);		
		// Data is loaded first because the thumbnail prefers the background texture of the first
		// page.
		if (!level.IsLoaded())
		{
			level.LoadData();
		}
		PW_Page page = level.GetFirstPage();

		// Fallback order is the first page background, then the cached thumb, then a LoadThumb
		// call into the raw image.
		if( page != null && page.pageData != null && page.pageData.textureBackground != null )
		{
			rawImage_levelThumb.texture = page.pageData.textureBackground;
		}
		else if( level.thumb != null)
		{
			rawImage_levelThumb.texture = level.thumb;
		}
		else
		{
			level.LoadThumb(rawImage_levelThumb);
		}
		// Load gui
		text_Title.text = level.name;
		text_Author.text = level.author.name;

		// A year of 0 or less counts as unknown, so the age suffix is left off.
		if (level.author.year > 0)
		{
			int age = System.DateTime.Now.Year - level.author.year;
			text_Author.text += " (" + age + " " + Local.Get("yo")+ ")";
		}
	}

	public void Update()
	{ // Escape
			if (Input.GetButtonDown("Cancel"))
			{
				OnClickClose();
			}	
	}

	public void FixedUpdate()
	{
		if (loading)
		{
			// Turns the indicator 7.2 degrees (1.2 × 6) on each fixed step.
			gameObject_Loading.transform.Rotate(Vector3.forward, 1.2f * 6 );
		}

		// Display loading
		if (level != null)
		{
			// The "0%" format turns a progress of 0.45 into "45%".
			text_Loading.text = level.progress.ToString("0%");			
		}
		else
		{
			text_Loading.text = string.Empty;
		}
		// Next is hidden while a request is pending, so a second fetch cannot start on top of it.
		gameObject_ButtonNext.SetActive(!loading);
	}

	override public void Exit()
	{
	}

	void FillCellule(GameObject cellule, LevelStat levelStat)
	{
		Transform crewPanelAuthor = cellule.transform.Find("CrewPanel_Author");
		if (crewPanelAuthor != null)
		{
			Text crewPanelAuthorText = crewPanelAuthor.GetComponent<Text>();
			crewPanelAuthorText.text = levelStat.userName;
		}
		Transform crewPanelDate = cellule.transform.Find("CrewPanel_Date");
		if (crewPanelDate != null)
		{
			Text crewPanelDateText = crewPanelDate.GetComponent<Text>();
			crewPanelDateText.text = level.createdAt.ToString("dd/MM/yyyy HH:mm");
		}
	}

	// ===========================================================================
	// Event mouse
	// ===========================================================================
	/// -----------------------------------------------------------
	/// Close state
	// -----------------------------------------------------------
	public virtual void OnClickClose()
	{
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
		Process.SetState(typeof(StatePlayCatalog));
	}

	public virtual void OnClickPlay()
	{
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
		Process.SetState(typeof(StateLoadLevel), level);
	}
	public virtual void OnClickRefuse()
	{
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
		// Moderators pick a rejection reason; other users reject at once without giving one.
		if( Game.instance.gameData.user.IsModerator())
		{
			OnClickRefuseModerator();		
		}
		else
		{
			OnClickRefuseYES();
		}
	}
	public virtual void OnClickRefuseModerator()
	{
		AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
		gameObject_dialogSelectRejectReason.SetActive(true);
		Game.Punch(gameObject_dialogSelectRejectReason);

	}
	public void OnClickRejectModeratorClose()
	{
		gameObject_dialogSelectRejectReason.SetActive(false);
	}

	public void OnClickRejectReason(string reason)
	{
		loading = true;
		// The reason is stored in the level's description before the rejected vote is sent with
		// it.
		level.description = reason;

		gameObject_dialogRejectValidation.SetActive(false);
		gameObject_dialogSelectDifficulty.SetActive(false);
		gameObject_dialogSelectRejectReason.SetActive(false);
		SetVote(PW_Level.DIFFICULTY.REJECTED);
	}
	public void OnRejectLevelResult(PWEvent evt)
	{
		OnClickNext();
	}


	public void OnValidateLevel_Result(PWEvent evt)
	{
		OnClickNext();
	}

	public void OnClickSetDifficultyEasy()
	{
		// Each difficulty button stores its choice on the level and then sends it as the vote.
		level.difficulty = PW_Level.DIFFICULTY.EASY;
		SetVote(level.difficulty);
	}
	public void OnClickSetDifficultyNormal()
	{
		level.difficulty = PW_Level.DIFFICULTY.NORMAL;
		SetVote(level.difficulty);
	}
	public void OnClickSetDifficultyHard()
	{
		level.difficulty = PW_Level.DIFFICULTY.HARD;
		SetVote(level.difficulty);
	}
	public void OnClickSetDifficultyClose()
	{
		gameObject_dialogSelectDifficulty.SetActive(false);
	}

	public void OnClickNext()
	{
		gameObject_Thumbnail.SetActive(false);
		gameObject_dialogRejectValidation.SetActive(false);
		gameObject_dialogSelectDifficulty.SetActive(false);
		gameObject_dialogSelectRejectReason.SetActive(false);
		// ClearData releases the loaded level data before the reference is dropped.
		if (level != null)
			level.ClearData();		
		level = null;
		loading = true;
		Game.instance.StartCoroutine(GoogleCloudInterface.instance.GetRandomLevelUnrated());
	}

	public void OnClickRefuseYES()
	{
		if (level != null)
		{
			SetVote(PW_Level.DIFFICULTY.REJECTED);
		}
		gameObject_dialogRejectValidation.SetActive(false);
	}
	public void OnClickRefuseNO()
	{
		gameObject_dialogRejectValidation.SetActive(false);
	}

	private void SetVote(PW_Level.DIFFICULTY difficulty)
	{
		//Record success only once
		if (!PlayerPrefs.HasKey("ValidateLevel"))
		{
			PlayerPrefs.SetInt("ValidateLevel", 0);
			AuthenticateInterface.instance.UnlockAchievment("YOUR_ACHIEVEMENT_ID");
		}

		if (level != null)
		{
			// The id is queued before the vote request starts.
			listTestedLevels.Enqueue(level._id);
			GoogleAnalytics.LogEvent("Vote", difficulty.ToString(), string.Empty, -33333d);

			// The request runs asynchronously; its outcome is handled in SetVoteResult, which
			// moves on to the next level.
			Game.instance.StartCoroutine(GoogleCloudInterface.instance.SetVote(level, difficulty));
			loading = true;
			gameObject_Thumbnail.SetActive(false);
			gameObject_dialogSelectDifficulty.SetActive(false);
			gameObject_dialogRejectValidation.SetActive(false);
		}
	}

	public void SetVoteResult(PWEvent evt)
	{
		// Success and failure both move on to a new level.
		OnClickNext();
	}

	public void OnClickFirstDialogOK()
	{
		gameObject_dialogFirst.SetActive(false);
	}
}
