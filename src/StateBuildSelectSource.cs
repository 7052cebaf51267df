/*
 * Lets the user pick how a level page's image is obtained: camera, gallery or drawing. It either
 * starts a new Scenario or extends the one passed in as extra. Init sets the banner, lock state
 * and camera-error dialog. Update handles Cancel and refreshes the lock when GameFlowService
 * raises refreshRequest. Each source handler hands the scenario to the next state: taking a
 * picture, cropping or drawing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StateBuildSelectSource : StateProcess
{
    public GameObject go_Bandeau;
    public GameObject go_Locked;
    public GameObject go_Draw;
    public GameObject go_BlackOverlay;
    private Scenario scenario;
    public GameObject DialogWebcamError;
    public Text text_cameraError;
    
    public Text text_camera;
    public Text text_help;
    public Text text_bandeau;
    
    /// <summary>
    /// Scenario being built. It is passed unchanged to whichever source state comes next.
    /// </summary>
    private string[] filePaths;
    
    public override void Init()
    {
        // No extra means a new level is being created. An extra Scenario means a page is being
        // added to it.
        if (extra == null)
        {
            scenario = new Scenario();
            text_bandeau.text = Local.Get("CREATE LEVEL");
        }
        else
        {
            scenario = extra as Scenario;
            text_bandeau.text = Local.Get("ADD NEW PAGE");
        }

        go_Bandeau.transform.localScale = Vector3.one;
        iTween.ScaleFrom(go_Bandeau, Vector3.up, 1f);

        RefreshLock();

        go_BlackOverlay.SetActive(false);
        GameFlowService.instance.ShowStats(-1);
        // Runs only while the "money" key is absent, so it happens once per install: the dialog
        // opens and the key is set to 6.
        if (!PlayerPrefs.HasKey("money"))
        {
            YoutubeInterface.instance.OpenDialog(true);
            PlayerPrefs.SetInt("money", 6);
        }
        text_help.text = Local.Get("HELP");
        
        // A true bool in extra2 reopens this screen with the camera error already shown.
        if (extra2 != null && extra2 is bool && (bool) extra2)
        {
            text_cameraError.text = Local.Get("CAMERA_ERROR");
            DialogWebcamError.SetActive(true);
        }
        else
        {
            DialogWebcamError.SetActive(false);
        }
    }

    public void Update()
    {
        if (Input.GetButtonDown("Cancel"))
        {
            OnClickClose();
        }
        // The flag is cleared before refreshing, so each request from GameFlowService causes one
        // RefreshLock.
        if (GameFlowService.instance.refreshRequest)
        {
            GameFlowService.instance.refreshRequest = false;
            RefreshLock();
        }
    }

    void RefreshLock()
    {
        if (GameFlowService.instance.IsUnlocked(FLOW.DRAW))
        {
            go_Locked.SetActive(false);
        }
        else
        {
            go_Locked.SetActive(true);
        }
        // BACKSCREEN scenarios never offer drawing. Otherwise the draw option appears when DRAW is
        // unlocked or at least 3 diamonds are held, so it can be bought.
        if (scenario.status == Scenario.STATUS.BACKSCREEN)
        {
            go_Draw.SetActive(false);
        }
        else if (GameFlowService.instance.IsUnlocked(FLOW.DRAW) || GameFlowService.instance.GetDiamonds() > 2)
        {
            go_Draw.SetActive(true);
        }
        else
        {
            go_Draw.SetActive(false);
        }
    }

    public override void Exit()
    {
        go_BlackOverlay.SetActive(false);
    }

    /// <summary>
    /// Callback from PickImage. The overlay set in OnClickGalery is cleared whether or not an image
    /// came back, and only success moves on to the cropper.
    /// </summary>
    void OnGetImage(bool success, string filename)
    {
        if (success)
        {
            scenario.filename = filename;
            Process.SetState(typeof(StateBuildCropper), scenario);
        }
        go_BlackOverlay.SetActive(false);
    }

    public void OnClickClose()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
        // With no level yet, the back target depends on local levels: the list when any exist,
        // otherwise the main menu.
        if (scenario.level == null)
        {
            PW_ListLevels listLevels = Data.instance.LoadListLevels(LIST_LEVEL_TYPE.LOCAL, false);
            if (listLevels != null && listLevels.GetNumberOfLevels() > 0)
            {
                Process.SetState(typeof(StateListLevelsLocal),LIST_LEVEL_TYPE.LOCAL);
            }
            else
            {
                Process.SetState(typeof(StateMainMenu));
            }
        }
        else
        {
            Process.SetState(typeof(StateBuildSetup), scenario.level);
        }
    }

    public void OnClickPhotoUnity()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
        // An empty webcam device list shows the error dialog. A refused permission leaves the user
        // on this screen.
        if (WebCamTexture.devices.Length <= 0)
        {
            DialogWebcamError.SetActive(true);
            return;
        }
        if (NativeInterface.instance.AutorizeCameraPermissions(true))
        {
            Process.SetState(typeof(StateBuildTakePicture), scenario);
        }
    }

    public void OnClickDraw()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
        if (GameFlowService.instance.IsUnlocked(FLOW.DRAW))
            Process.SetState(typeof(StateDraw), scenario);
        else
            GameFlowService.instance.OpenUnlockDialog(FLOW.DRAW);
    }
    
    public void OnClickGalery()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_06_MENU_FORWARD);
        go_BlackOverlay.SetActive(true);
        NativeInterface.instance.PickImage(OnGetImage);
    }

    IEnumerator WaitLoad(string fileName)
    {
        WWW wwwTexture = new WWW("file://" + fileName);
        Debug.Log(wwwTexture.url);
        yield return wwwTexture;
    }
    public void OnCloseErrorClick()
    {
        DialogWebcamError.SetActive(false);
    }
}
