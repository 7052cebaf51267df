/*
 * Drives the final publish screen for a level that was handed over as the state's extra object.
 * Init prepares the level and resets the dialogs. FixedUpdate then redraws the screen every
 * physics tick from the uploadingLevel state. The button handlers move that state forward.
 * OnClickPublishYES leads to DoPublish, which sets PUBLISH_IN_PROGRESS and starts the upload.
 * OnSaveLevelOnParseResult turns the result into PUBLISH_OK or PUBLISH_FAILED. Leaving the screen
 * goes to the local level list or back to build setup.
 */
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

public class StateBuildPublish : StateProcess
{
    public enum State
	{
		READY_TO_PUBLISH,
		PUBLISH_IN_PROGRESS,
		PUBLISH_OK,
		PUBLISH_FAILED
	}
	/// <summary>
	/// Current step of the publish flow, read by FixedUpdate to choose which widgets are visible.
	/// </summary>
	public State uploadingLevel;
    public GameObject gameObject_publishDialog;
    public GameObject gameObject_shareDialog;
    public GameObject gameObject_greyed;
    public GameObject button_publish;
    public GameObject button_OK;
	public GameObject tips_needFinished;
    public GameObject gameObject_thumb;
    public Transform iconLoading;
    public RawImage rawImage_thumb;
    public Text text_Share;
    public Text text_Publish;
    public Text text_tip;
    public GameObject go_Bandeau;

    private PW_Level level;
    /// <summary>
    /// Keeps the share dialog to a single appearance per Init, because FixedUpdate re-enters the
    /// PUBLISH_OK case on every tick.
    /// </summary>
    private bool shareDialogShown;
    // Use this for initialization
    public override void Init()
    {
        // Any extra that is not a PW_Level becomes null here, and the state then falls back to the
        // main menu.
        level = extra as PW_Level;
        if (level == null)
        {
            Process.SetState(typeof(StateMainMenu));
            return;
        }
        level.ClearMeshes();
        level.LoadThumb(rawImage_thumb);
        foreach (var page in level.pages)
        {
            page.getLevelBackscreenData();
        }
        uploadingLevel = State.READY_TO_PUBLISH;
        gameObject_publishDialog.SetActive(false);
        gameObject_shareDialog.SetActive(false);
        gameObject_greyed.SetActive(false);
        shareDialogShown = false;
        // Resets the banner to full size first, so ScaleFrom animates from a flat (0,1,0) scale
        // back to full over one second.
        go_Bandeau.transform.localScale = Vector3.one;
        iTween.ScaleFrom(go_Bandeau, Vector3.up, 1f);
        text_Share.text = Local.Get("Share with my buddy");
        text_Publish.text = Local.Get("PUBLISH YOUR WORLD?");
    }

    public void FixedUpdate()
    {
        switch (uploadingLevel)
        {
            case State.READY_TO_PUBLISH:
                gameObject_thumb.SetActive(true);
                button_OK.gameObject.SetActive(true);
                // A level with zero runs has not been completed yet. The publish button is tinted
                // red and a tip is shown, and OnClickPublish will send the player to play it
                // first.
                if (level.runs <= 0)
                {
                    tips_needFinished.SetActive(true);
                    button_publish.GetComponent<Image>().color = Game.instance.PW_Red;
                    button_publish.GetComponentInChildren<Text>(true).color = Game.instance.PW_Red;
                }
                else
                {
                    tips_needFinished.SetActive(false);
                    button_publish.GetComponent<Image>().color = Game.instance.PW_Green;
                    button_publish.GetComponentInChildren<Text>(true).color = Game.instance.PW_Green;
                }
                // Publishing needs an authenticated account and at least one shape in the level.
                // Otherwise the button is hidden whatever its colour.
                button_publish.SetActive(AuthenticateInterface.status == AuthenticateInterface.STATUS.AUTHENTICATED && level.GetNumberOfShape(PW_Shape.SHAPE_TYPE.ALL) > 0);
                text_tip.text = Local.Get("PUBLISH YOUR WORLD?");
                iconLoading.gameObject.SetActive(false);
                gameObject_shareDialog.SetActive(false);
                break;
            case State.PUBLISH_IN_PROGRESS:
                gameObject_thumb.SetActive(true);
                text_tip.text = Local.Get("PUBLISH");
                button_OK.gameObject.SetActive(false);
                tips_needFinished.SetActive(false);
                button_publish.SetActive(false);
                iconLoading.gameObject.SetActive(true);
                // Spins the loading icon 2 degrees per physics tick, so its speed follows the
                // fixed timestep.
                iconLoading.Rotate(Vector3.forward, 2f);
                gameObject_shareDialog.SetActive(false);
                break;
            case State.PUBLISH_OK:
                gameObject_thumb.SetActive(false);
                text_tip.text = Local.Get("UPLOAD SUCCEDED!") + "\n\n" + Local.Get("Your world has been successfully uploaded to the servers.");
                button_OK.gameObject.SetActive(true);
                button_publish.SetActive(false);
                tips_needFinished.SetActive(false);
                iconLoading.gameObject.SetActive(false);
                // The share dialog only opens for SILVER_VERSION. Users without it are sent
                // straight to OnClickShareOK from the result handler.
                if (GameFlowService.instance.IsUnlocked(FLOW.SILVER_VERSION) && !shareDialogShown)
                {
                    shareDialogShown = true;
                    gameObject_shareDialog.SetActive(true);
                    gameObject_greyed.SetActive(true);
                }
                break;
            case State.PUBLISH_FAILED:
                gameObject_thumb.SetActive(true);
                text_tip.text = Local.Get("Upload Failed");
                button_OK.gameObject.SetActive(true);
                button_publish.SetActive(AuthenticateInterface.status == AuthenticateInterface.STATUS.AUTHENTICATED && level.GetNumberOfShape(PW_Shape.SHAPE_TYPE.ALL) > 0);
                iconLoading.gameObject.SetActive(false);
                break;
        }
    }

    public override void Exit()
    {
    }

    public void OnSaveLevelOnParseResult(PWEvent evt)
    {
        // Success marks the level UNTESTED, saves the local list, and frees the level data before
        // showing PUBLISH_OK. Failure sets the status back to LOCAL so the user can retry from
        // PUBLISH_FAILED.
        if (evt.success)
        {
            level.status = PW_Level.STATUS.UNTESTED;
            Data.instance.Save(LIST_LEVEL_TYPE.LOCAL);
            level.ClearData();
            uploadingLevel = State.PUBLISH_OK;
            GoogleAnalytics.LogEvent("Level", "Publish", string.Empty, -33333);
            if (!GameFlowService.instance.IsUnlocked(FLOW.SILVER_VERSION))
            {
                // Without SILVER_VERSION the invite is sent and the state is left at once, so the
                // share dialog is never shown.
                OnClickShareOK();
            }
        }
        else
        {
            level.status = PW_Level.STATUS.LOCAL;
            uploadingLevel = State.PUBLISH_FAILED;
        }
    }

    //--------------------------------------------------
    // PUBLISH
    //--------------------------------------------------
    public void OnClickPublish()
    {
        // Only completed levels (runs > 0) get the confirm dialog. Otherwise the level is opened
        // in StatePlayLevel, with fromProcess pointing back to this state.
        if (level.runs > 0)
        {
            gameObject_greyed.SetActive(true);
            gameObject_publishDialog.SetActive(true);
            Game.Punch(gameObject_publishDialog);
        }
        else
        {
            StatePlayLevel.PlayScenario arg = new StatePlayLevel.PlayScenario();
            arg.level = level;
            arg.fromProcess = typeof(StateBuildPublish);
            Process.SetState(typeof(StatePlayLevel), arg);
        }
    }
    public void OnClickPublishYES()
    {
        // Publishing is gated behind SILVER_VERSION. When it is locked, the dialogs close and the
        // unlock dialog for PUBLISH opens.
        if (GameFlowService.instance.IsUnlocked(FLOW.SILVER_VERSION))
        {
            DoPublish();
        }
        else
        {
            gameObject_publishDialog.SetActive(false);
            gameObject_greyed.SetActive(false);
            GameFlowService.instance.OpenUnlockDialog(FLOW.PUBLISH);
        }

    }
    public void DoPublish()
    {
        gameObject_publishDialog.SetActive(false);
        // Guards against a second upload: only READY_TO_PUBLISH or PUBLISH_FAILED can start one,
        // and the state moves to PUBLISH_IN_PROGRESS before the coroutine begins.
        if (uploadingLevel == State.READY_TO_PUBLISH || uploadingLevel == State.PUBLISH_FAILED)
        {
            uploadingLevel = State.PUBLISH_IN_PROGRESS;
            // The coroutine runs on Game.instance rather than on this component, so its lifetime
            // is tied to that object.
            Game.instance.StartCoroutine(GoogleCloudInterface.instance.PublishLevel(level, true));
            gameObject_greyed.SetActive(false);
        }

    }

    public void OnClickPublishNO()
    {
        gameObject_publishDialog.SetActive(false);
        gameObject_greyed.SetActive(false);
    }

    /// <summary>
    /// The success flag is not read; every share result leads to the local level list.
    /// </summary>
    public void OnActionShareCallback(bool success)
    {
        Process.SetState(typeof(StateListLevelsLocal));
    }
    public void OnClickShareNO()
    {
        OnClickOK();
    }
    public void OnClickClose()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
        // Passes the level back so the setup screen can keep editing it.
        Process.SetState(typeof(StateBuildSetup), level);
    }
    public void OnClickOK()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
        level.ClearData();
        Process.SetState(typeof(StateListLevelsLocal));
    }
    public void OnClickShareOK()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
        PushInterface.instance.SendInvite(level, true);
        level.ClearData();
        GoogleAnalytics.LogEvent("Level", "Share", string.Empty, -33333);
        Process.SetState(typeof(StateListLevelsLocal));
    }
    /// <summary>
    /// Tapping the grey backdrop dismisses both dialogs without publishing.
    /// </summary>
    public void OnClickGreyed()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
        gameObject_publishDialog.SetActive(false);
        gameObject_shareDialog.SetActive(false);
        gameObject_greyed.SetActive(false);
    }
}
