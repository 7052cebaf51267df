/*
 * Startup state that loads the campaign level list, pops the play and manual-connect buttons in
 * with a scale animation, hides the stats display and then moves straight on to the main menu.
 * OnClickManualConnect and OnClickPlayConnect set googlePlay to false or true before going to the
 * same menu. Update also leaves for the main menu once the authentication status reads
 * AUTHENTICATED, and Cancel quits the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class StateInit : StateProcess
{
    public GameObject manualButton;
    public GameObject playButton;

    // Use this for initialization
    public override void Init()
    {
        Data.instance.LoadListLevels(LIST_LEVEL_TYPE.CAMPAIGN, false);

        // Scale is reset to one first so ScaleFrom always animates from zero up to full size; each
        // button gets its own random duration between 0.2 and 1.5 seconds, so the two pop in out
        // of step.
        playButton.transform.localScale = Vector3.one;
        iTween.ScaleFrom(playButton, Vector3.zero, Random.Range(0.2f, 1.5f));
        manualButton.transform.localScale = Vector3.one;
        iTween.ScaleFrom(manualButton, Vector3.zero, Random.Range(0.2f, 1.5f));

        GameFlowService.instance.HideStats();

        // Both branches enter the main menu; only a player with no stored userID has googlePlay
        // forced to false first.
        if (PlayerPrefs.HasKey("userID"))
        {
            Process.SetState(typeof(StateMainMenu));
        }
        else
        {
            AuthenticateInterface.instance.googlePlay = false;
            Process.SetState(typeof(StateMainMenu));
        }
    }

    public void OnClickManualConnect()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
        AuthenticateInterface.instance.googlePlay = false;
        Process.SetState(typeof(StateMainMenu));
    }

    public void OnClickPlayConnect()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
        AuthenticateInterface.instance.googlePlay = true;
        Process.SetState(typeof(StateMainMenu));
    }

    // Update is called once per frame
    public void Update()
    {
        if (Input.GetButtonDown("Cancel"))
        {
            OnClickClose();
        }

        if (AuthenticateInterface.status == AuthenticateInterface.STATUS.AUTHENTICATED)
        {
            Process.SetState(typeof(StateMainMenu));
        }
    }

    public void FixedUpdate()
    {
        if (ResizeSpriteToScreen.instance != null)
        {
            ResizeSpriteToScreen.instance.ResizeSprite();
        }
    }


    public override void Exit()
    {
    }

    public void OnClickClose()
    {
        Application.Quit();
    }

}
