/*
 * Loads tunable settings from Firebase Remote Config into static fields that the rest of the game
 * reads. The fields' initial values act as defaults until a fetch succeeds. Start checks the
 * Firebase dependencies and tries to fix them if they are missing. InitializeFirebase registers
 * the current field values as Remote Config defaults, then FetchData requests fresh values.
 * FetchComplete activates them, StoreValues copies them into the fields and refreshes the main
 * menu, and status records progress or failure.
 */
using UnityEngine;
using System.Threading.Tasks;
using System.Collections.Generic;                           // Used to initialize default values.
using Firebase;                                             // Used to start up Firebase, and retrieve data.
using Firebase.RemoteConfig;                                // Used to retrieve settings from the cloud.

public class FirebaseInterface : MonoBehaviour
{
    private bool debug = false;                                              // Debugging?

    public enum STATUS
    {
        WAITING,            // Waiting for Firebase to be ready.
        INITIALIZING,       // In the process of initializing.
        READY,              // State machines are ready to use.
        FAILED,             // Cannot be used, failed to initialize.
    };
    /// <summary>
    /// Starts as unavailable until Start checks it.
    /// </summary>
    private Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;
    public static STATUS status;
    public static FirebaseInterface instance;

    /// <summary>
    /// These initial values are also registered as Remote Config defaults, so a key with no remote
    /// value keeps its value here.
    /// </summary>
    public static bool fullversion_enable = true;
    public static bool stickers_enable = true;
    public static bool reduce_calls = false;
    public static bool google_analytics = true;
    public static bool video_reward_enable = true;
    public static bool key_button_enable = true;
    public static bool dym_button_enable = false;               //Obsolète
    public static string wrlds_button_link = "";
    public static int reward_value = 2;
    public static int cache_delay = 10; //en seconde
    public static int video_delay = 260; //en seconde
    public static float monetary_inflation = 1.5f;
    public static int publish_price = 10;

    //----------------------------------------------------------

    private void Start()
    {
        if (debug) Debug.Log("FirebaseInterface.Start");
        instance = this;
        // When this script is started, begin initializing Firebase.
        status = STATUS.INITIALIZING;

        dependencyStatus = FirebaseApp.CheckDependencies();
        if (dependencyStatus != DependencyStatus.Available)
        {
            // The fix runs asynchronously; the check is repeated in the continuation, and only a
            // full pass goes on to initialize.
            FirebaseApp.FixDependenciesAsync().ContinueWith(
                (Task task) =>
                {
                    dependencyStatus = FirebaseApp.CheckDependencies();
                    if (dependencyStatus == DependencyStatus.Available)
                    {
                        InitializeFirebase();
                    }
                    else
                    {
                        status = STATUS.FAILED;
                        Debug.LogError("Could not resolve all Firebase dependencies: " +
                                       dependencyStatus);
                    }
                });
        }
        else
        {
            InitializeFirebase();
        }
    }

    //----------------------------------------------------------
    // set up remote config and tell it what parameters we're looking for
    void InitializeFirebase()
    {
        if (debug) Debug.Log("FirebaseInterface.InitializeFirebase");
        // The key names must match those read in StoreValues.
        Dictionary<string, object> defaults = new Dictionary<string, object>();
        defaults.Add("fullversion_enable", FirebaseInterface.fullversion_enable);
        defaults.Add("stickers_enable", FirebaseInterface.stickers_enable);
        defaults.Add("reduce_calls", FirebaseInterface.reduce_calls);
        defaults.Add("google_analytics", FirebaseInterface.google_analytics);
        defaults.Add("video_reward_enable", FirebaseInterface.video_reward_enable);
        defaults.Add("dym_button_enable", FirebaseInterface.dym_button_enable);
        defaults.Add("key_button_enable", FirebaseInterface.key_button_enable);
        defaults.Add("wrlds_button_link", FirebaseInterface.wrlds_button_link);
        defaults.Add("reward_value", FirebaseInterface.reward_value);
        defaults.Add("video_delay", FirebaseInterface.video_delay);
        defaults.Add("cache_delay", FirebaseInterface.cache_delay);
        defaults.Add("monetary_inflation", FirebaseInterface.monetary_inflation);
        defaults.Add("publish_price", FirebaseInterface.publish_price);

        FirebaseRemoteConfig.SetDefaults(defaults);

        if (debug) Debug.Log("RemoteConfig configured and ready!");

        FetchData();
    }

    //----------------------------------------------------------
    // download values from the cloud
    public void FetchData()
    {
        if (debug) Debug.Log("Fetching data...");
        // A zero cache expiration asks for new values on every call instead of reusing recently
        // cached ones; throttling is reported in FetchComplete.
        Task fetchTask = FirebaseRemoteConfig.FetchAsync(System.TimeSpan.Zero);
        fetchTask.ContinueWith(FetchComplete);
    }

    //----------------------------------------------------------
    // when the download is complete, activate and store the fetched values
    void FetchComplete(Task fetchTask)
    {
        // The task state only logs and sets FAILED. The result is still taken from
        // Info.LastFetchStatus below.
        if (fetchTask.IsCanceled)
        {
            status = STATUS.FAILED;
            if (debug) Debug.Log("Fetch canceled.");
        }
        else if (fetchTask.IsFaulted)
        {
            status = STATUS.FAILED;
            if (debug) Debug.Log("Fetch encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
            if (debug) Debug.Log("Fetch completed successfully!");
        }

        var info = FirebaseRemoteConfig.Info;
        switch (info.LastFetchStatus)
        {
            case LastFetchStatus.Success:
                // Activation must come before StoreValues, or GetValue would still return the old
                // values.
                FirebaseRemoteConfig.ActivateFetched();
                StoreValues();
                status = STATUS.READY;
                if (debug) Debug.Log(string.Format("Remote data loaded and ready (last fetch time {0}).",
                                                   info.FetchTime));
                break;
            // On failure or pending, the static fields and status are left as they are.
            case LastFetchStatus.Failure:
                switch (info.LastFetchFailureReason)
                {
                    case FetchFailureReason.Error:
                        if (debug) Debug.Log("Fetch failed for unknown reason");
                        break;
                    case FetchFailureReason.Throttled:
                        if (debug) Debug.Log("Fetch throttled until " + info.ThrottledEndTime);
                        break;
                }
                break;
            case LastFetchStatus.Pending:
                if (debug) Debug.Log("Latest Fetch call still pending.");
                break;
        }
    }


    //----------------------------------------------------------

    private void StoreValues()
    {
        fullversion_enable = FirebaseRemoteConfig.GetValue("fullversion_enable").BooleanValue;
        stickers_enable = FirebaseRemoteConfig.GetValue("stickers_enable").BooleanValue;
        reduce_calls = FirebaseRemoteConfig.GetValue("reduce_calls").BooleanValue;
        google_analytics = FirebaseRemoteConfig.GetValue("google_analytics").BooleanValue;
        video_reward_enable = FirebaseRemoteConfig.GetValue("video_reward_enable").BooleanValue;
        dym_button_enable = FirebaseRemoteConfig.GetValue("dym_button_enable").BooleanValue;
        key_button_enable = FirebaseRemoteConfig.GetValue("key_button_enable").BooleanValue;
        wrlds_button_link = FirebaseRemoteConfig.GetValue("wrlds_button_link").StringValue;
        // The cast to int is unchecked, so a remote value outside the int range wraps instead of
        // failing.
        reward_value = (int)FirebaseRemoteConfig.GetValue("reward_value").LongValue;
        video_delay = (int)FirebaseRemoteConfig.GetValue("video_delay").LongValue;
        cache_delay = (int)FirebaseRemoteConfig.GetValue("cache_delay").LongValue;
        monetary_inflation = (float)FirebaseRemoteConfig.GetValue("monetary_inflation").DoubleValue;
        publish_price = (int)FirebaseRemoteConfig.GetValue("publish_price").LongValue;

        if (debug) Debug.Log("fullversion_enable=" + fullversion_enable);
        if (debug) Debug.Log("stickers_enable=" + stickers_enable);
        if (debug) Debug.Log("reduce_calls=" + reduce_calls);
        if (debug) Debug.Log("video_delay=" + video_delay);
        if (debug) Debug.Log("cache_delay=" + cache_delay);
        if (debug) Debug.Log("monetary_inflation=" + monetary_inflation);
        if (debug) Debug.Log("publish_price=" + publish_price);

        // The main menu is refreshed only when it is the active process, so new flags show there
        // at once.
        StateMainMenu process = Process.GetProcess<StateMainMenu>();
        if (process != null)
            process.Refresh();
    }

    //----------------------------------------------------------

    public void Debugging()
    {
        Debug.Log("Current Keys:");

        // Logs every known key with its value as a string.
        IEnumerable<string> keys = FirebaseRemoteConfig.Keys;
        foreach (string key in keys)
        {
            Debug.Log("    " + key + " = " + FirebaseRemoteConfig.GetValue(key).StringValue);
        }
    }
}
