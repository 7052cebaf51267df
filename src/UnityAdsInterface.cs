/*
 * Shows Unity Ads videos and keeps a minimum gap between ads in the "video" zone, timed from
 * previousCall. Start initializes the SDK with the Android game ID. IsInterstitialReady checks the
 * gap and the SDK's readiness. ShowInterstitial restarts the timer, logs to analytics and shows
 * the ad with HandleShowResult as its callback. That callback refreshes any StateVictory, logs the
 * outcome and grants the video reward only when the ad finished.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Wrapper autour de Unity advertisement (Publicités)
/// </summary>
public class UnityAdsInterface : MonoBehaviour
{
    private bool debug = false;
    private float unlockingDelay;

    public static UnityAdsInterface instance = null;
    /// <summary>
    /// Time of the last ShowInterstitial call, or of Awake before any ad; both TimeToWait and
    /// PreviousPubTime count from it.
    /// </summary>
    private DateTime previousCall;

    public GameObject imageDark;

    public GameObject buttonDestDiamond;

    [SerializeField] string iosGameId;
    [SerializeField] string androidGameId;
    [SerializeField] string windowsPhonedGameId;
    [SerializeField] string windowsGameId;

    [SerializeField] bool enableTestMode = false;

    public enum STATUS { READY, SHOWING };

    public static int skipVideoCost = 5;

    // Singleton
    private void Awake()
    {
        // Each new instance replaces the static reference without any check.
        instance = this;

        // Because the timer starts here, the first "video" ad also waits
        // FirebaseInterface.video_delay seconds after launch.
        previousCall = System.DateTime.Now;
    }

    // Init Ads
    void Start()
    {
        string gameId = null;

        // The Android ID is used on every platform; the other IDs are never read.
        gameId = androidGameId;

        Advertisement.debugLevel = Advertisement.DebugLevel.None;

        // Only the last branch calls Initialize; the others just log and leave the SDK as it is.
        if (String.IsNullOrEmpty(gameId))
        {
            Debug.LogError("Failed to initialize Unity Ads. Game ID is null or empty.");
        }
        else if (!Advertisement.isSupported)
        {
            Debug.LogWarning("Unable to initialize Unity Ads. Platform not supported.");
        }
        else if (Advertisement.isInitialized)
        {
            Debug.Log("Unity Ads is already initialized.");
        }
        else
        {
            Debug.Log("Initialize Unity Ads using Game ID " + gameId + " with Test Mode " + (enableTestMode ? "enabled." : "disabled."));
            Advertisement.Initialize(gameId, enableTestMode);
        }

        imageDark.SetActive(false);

    }

    // Renvoi le temps restant avant pouvoir afficher une vidéo
    public int TimeToWait()
    {
        TimeSpan delta = (System.DateTime.Now - previousCall);

        // With video_delay 30 and 12 s elapsed this returns 18; after 45 s it returns -15, and any
        // value of zero or less means the gap has passed.
        return FirebaseInterface.video_delay - (int)delta.TotalSeconds;
    }

    // Check si pub disponible
    public bool IsInterstitialReady(string zoneId)
    {
        bool checkAll = true;

        // Only the "video" zone has the delay; "rewardedVideo" and other zones go straight to the
        // SDK readiness check.
        if (zoneId == "video")
        {
            if (TimeToWait() > 0) // Delay entre 2 pubs
            {
                if (debug) Debug.Log("Delay not reach " + TimeToWait().ToString());
                checkAll = false;
            }
        }

        if (checkAll)
        {
            return Advertisement.IsReady(zoneId);
        }

        return false;
    }

    // Renvoi le temps depuis la dernière pub
    public int PreviousPubTime()
    {
        TimeSpan delta = (System.DateTime.Now - previousCall);

        return (int)delta.TotalSeconds;
    }

    // Afficher la publicité
    public void ShowInterstitial(string zoneId)
    {
        GoogleAnalytics.LogEvent("Pub", "Video", string.Empty, -33333);

        // The timer restarts before the show, so the gap counts from the request even if the ad is
        // skipped or fails.
        previousCall = System.DateTime.Now;

        if (debug) Debug.Log("Show interstitiel now");

        ShowOptions o = new ShowOptions();
        o.resultCallback = HandleShowResult;

        Advertisement.Show(zoneId, o);

        imageDark.SetActive(false);
    }

    // Action en fonctionn du résultat de la pub
    void HandleShowResult(ShowResult result)
    {
        StateVictory state = Process.GetProcess<StateVictory>();
        // Runs for every outcome, before the switch.
        if (state != null) state.Refresh();

        switch (result)
        {
            case ShowResult.Finished:
                GoogleAnalytics.LogEvent("Pub", "VideoAds completed", string.Empty, -33333);

                // The reward is granted only on Finished; Skipped and Failed are only logged.
                IAPInterface.instance.CheckVideoToWin();

                if (debug) Debug.Log("Video completed");

                break;
            case ShowResult.Skipped:

                GoogleAnalytics.LogEvent("Pub", "VideoAds was skipped", string.Empty, -33333);

                if (debug) Debug.Log("Video was skipped.");
                break;
            case ShowResult.Failed:

                GoogleAnalytics.LogEvent("Pub", "VideoAds failed to show", string.Empty, -33333);

                if (debug) Debug.Log("Video failed to show.");
                break;
        }
    }
}
