/*
 * Runs the help and tutorial video dialog. OpenDialog(true) loads the tutorial video and shows a
 * play button, while OpenDialog(false) shows an unlock button. OnClick_Unlock clears the lock and
 * shows a rewarded ad. Play reopens the unlock dialog while the lock icon is active. Otherwise it
 * spawns a HighQualityPlayback prefab for the stored video and switches music off while the video
 * plays.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Interface Youtube (Utilise un plugin Youtube)
/// </summary>
public class YoutubeInterface : MonoBehaviour
{
    public GameObject dialogVideoYoutube;
    public Text Text_title;
    public Text Text_no;
    public Text Text_help;

    public GameObject Button_unlockYoutube;
    public GameObject Button_playYoutube;

    public GameObject lockedIcon;

    public GameObject dialogChoosePlayer;

    public HighQualityPlayback youtubePrefab;

    /// <summary>
    /// Kept between calls, so Play without an argument reuses the last video set.
    /// </summary>
    private string videoUrl;
    private const string VIDEO_URL_CREATE = "kNY5aWl-FkE";
    public static YoutubeInterface instance;

    private bool musicEnable = true;

    public int videoSize = 360;

    // Singleton
    private void Awake()
    {        
        instance = this;
    }

    void Start()
    {
        // Reads the saved size, defaulting to 360.
        videoSize = PlayerPrefs.GetInt("videoSize", 360);
    }

    // Ouvre le dialog pour afficher la partie "Tutorial"
    public void OpenDialog(bool create)
    {
        if (create)
        {
            videoUrl = VIDEO_URL_CREATE;
            this.Text_title.text = Local.Get("WATCH TUTORIAL");
        }
        else
        {
            // The unlock path leaves videoUrl unchanged.
            this.Text_title.text = Local.Get("UNLOCK HELP");
        }

        Text_help.text = Local.Get("HELP");

        // Exactly one of the two buttons is visible.
        Button_unlockYoutube.SetActive(!create);
        Button_playYoutube.SetActive( create);

        dialogVideoYoutube.SetActive(true);


        Text_no.text = Local.Get("NO");

        Game.Punch(dialogVideoYoutube);
    }


    // Quand click sur le bouton outube (Uniquement sur la Partie "Unlock")
    public void OnClick_Unlock()
    {
        // The lock clears before the ad runs, so later Play calls proceed whatever the ad's
        // outcome.
        lockedIcon.SetActive(false);
        dialogVideoYoutube.SetActive(false);

        UnityAdsInterface.instance.ShowInterstitial("rewardedVideo");
    }

    // Demarage de la video (url = null => Look partie "Tutorial")
    public void Play(string url = null)
    {
        // A null or empty url keeps the stored video.
        if(!string.IsNullOrEmpty(url))
        {
            this.videoUrl = url;
        }

        // activeInHierarchy is also false when a parent is inactive, and in that case the video
        // plays.
        if (lockedIcon.activeInHierarchy)
        {
            OpenDialog(false);
        }
        else
        {
            AndroidNativeFunctions.ShowToast("Loading video... Please wait.");

            dialogVideoYoutube.SetActive(false);

            dialogChoosePlayer.SetActive(false);

            GoogleAnalytics.LogEvent("Video", videoUrl, string.Empty, -33333);

            HighQualityPlayback playback = Instantiate(youtubePrefab);
            playback.unityVideoPlayer.targetCamera = Game.instance.mainCameraGUI;
            // The player gets the music state before the switch below changes it.
            playback.musicEnable = AudioInterface.instance.musicEnable;
            playback.PlayYoutubeVideo(videoUrl);

            if (AudioInterface.instance.musicEnable)
            {
                // Called only when music was on.
                AudioInterface.instance.SwitchMusic();
            }
        }
    }

    // Stop la video
    public void Stop()
    {
        // Only hides the dialog; a spawned playback is not touched.
        dialogVideoYoutube.SetActive(false);
    }
}
