/*
 * Credits screen. Init fills the localized texts and a version line that includes the session,
 * hides the mail, terms and thanks panels, and hides the game-flow stats. Button handlers log an
 * analytics click, then open a mail draft, the website or a chat invite, or toggle a panel; Cancel
 * closes the terms popup before it leaves the screen. Alternating taps on the icon handler and the
 * title handler count toward turning on debug mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class StateCredits : StateProcess
{
    /// <summary>
    /// Shared by the icon and title handlers: the icon advances it from even to odd, the title from
    /// odd to even, and a tap out of turn resets it to 0.
    /// </summary>
    private int debugTapCount = 0;

    public Text textVersion;
    public GameObject gameObject_iconLandador;
    public GameObject gameObject_mail;

    public GameObject TOS;

    public GameObject dialog_specialThanks;

    public Text textPresentation;
    public Text textThanks;
    public Text text_CGU;

    public override void Init()
    {
        gameObject_mail.SetActive(false);

        text_CGU.text = Local.Get("CGU_Desc");
        textPresentation.text = Local.Get("Presentation");
        textThanks.text = Local.Get("Thanks");

        TOS.SetActive(false);
        textVersion.text = "Version " + CurrentBundleVersion.version + "\n" + CurrentBundleVersion.compileTime + " (" + Game.instance.gameData.user.session + ") ";

        dialog_specialThanks.SetActive(false);

        GameFlowService.instance.HideStats();
    }

    /// <summary>
    /// Cancel closes the terms popup if it is open and otherwise returns to the main menu.
    /// </summary>
    public void Update()
    {
        // Return
        if (Input.GetButtonDown("Cancel") == true)
        {
            if (TOS.activeInHierarchy == true)
            {
                this.OnClickTOS();
            }
            else
            {
                OnClickClose();
            }
        }
    }

    public override void Exit()
    {
        
    }

    // ---------------------------------------
    public void OnGUI()
    {
    }



    
    public void OnClickClose()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);

        Process.SetState(typeof(StateMainMenu));
    }

    public void OnClickTOS()
    {
        GoogleAnalytics.LogEvent("Click", "TermsOfServices", String.Empty, -33333);
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_00_BOUNCE_ITEM);

        // Toggle popup
        TOS.SetActive(!TOS.activeInHierarchy);
        return;
    }

    public void OnClickMail()
    {
        GoogleAnalytics.LogEvent("Click", "Mail", String.Empty, -33333);
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);

        String mail = "message@pixelgame.example";
        String subject = "Draw Your Game";
        // The body carries the user ID and device model, escaped, then an encoded line break and
        // greeting.
        String body = Uri.EscapeDataString(Game.instance.gameData.user.ID + " (" + SystemInfo.deviceModel + ")") + "%0A" + "Hi%2C%0D";

        Application.OpenURL("mailto:" + mail + "?subject=" + Uri.EscapeDataString(subject) + "&body=" + body);
    }

    public void OnClickWebsite()
    {
        GoogleAnalytics.LogEvent("Click", "Website", String.Empty, -33333);
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
        Application.OpenURL("http://www.pixelgame.example/");
    }

    public void OnClickDiscord()
    {
        GoogleAnalytics.LogEvent("Click", "Discord", String.Empty, -33333);
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
        Application.OpenURL("https://discord.gg/example");
    }

    public void OnClickLandador()
    {
        GoogleAnalytics.LogEvent("Click", "Site Landador", String.Empty, -33333);
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
        iTween.ShakeScale(this.gameObject_iconLandador, 1 * Vector3.one, 1.0f);

        // Toggle panel
        dialog_specialThanks.SetActive(!dialog_specialThanks.activeInHierarchy);
        if (dialog_specialThanks.activeInHierarchy == true)
        {
            Game.Punch(dialog_specialThanks);
        }

        // Tapping the icon twice in a row resets the count.
        if (debugTapCount % 2 == 0)
        {
            debugTapCount++;
        }
        else
        {
            this.debugTapCount = 0;
        }
    }

    public void OnClickTitle()
    {
        if (debugTapCount % 2 == 1)
        {
            debugTapCount++;
        }
        else
        {
            this.debugTapCount = 0;
        }

        // Trace from 0: icon 1, title 2, and so on, until the sixth icon tap makes 11 and the
        // sixth title tap makes 12, which passes 10 and turns debug mode on.
        if (this.debugTapCount > 10)
        {
            this.debugTapCount = 0;

            AndroidNativeFunctions.ShowToast("Debug Mode");
            AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_10_DEAD);
            Game.instance.gameData.debugMode = true;
        }
    }
}
