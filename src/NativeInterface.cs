/*
 * Bridges to the current Android activity through JNI. CheckJNIInit fetches
 * UnityPlayer.currentActivity once into static fields and returns false only in the Windows
 * editor; each bridge method then returns false, an empty string or nothing. PickImage and
 * TakePhoto store an OnCrop callback on the singleton, and the native side later reports back by
 * calling the public on... methods by name on the callback object registered here. Those methods
 * invoke that stored callback. Awake also reads the device's android_id through Settings.Secure.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NativeInterface : MonoBehaviour
{
    /// <summary>
    /// Receives the outcome of an image request; every failure path in this class passes false with
    /// a null path.
    /// </summary>
    public delegate void OnCrop(bool success, String filePath);

    public delegate void OnActionShare(bool success);

    private static NativeInterface _instance = null;

    private bool debug = false;
    public String androidID = String.Empty;

    private static AndroidJavaClass _activityClass;
    private static AndroidJavaObject _activityObject;

    /// <summary>
    /// Holds the callback from the latest PickImage or TakePhoto; the failure and permission
    /// callbacks invoke it directly, so it must be set before they arrive.
    /// </summary>
    OnCrop onCrop = null;
    OnActionShare onActionShare = null;

    /// <summary>
    /// Registers this singleton and names the receiving GameObject for native messages before
    /// reading android_id through the content resolver.
    /// </summary>
    public void Awake()
    {
        _instance = this;

        SetCallbackObject("~Scripts");

        if (CheckJNIInit() == false)
            return;

        AndroidJavaObject external = _activityObject.Call<AndroidJavaObject>("getContentResolver");

        if (external == null)
            return;

        AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");

        if (secure == null)
            return;

        androidID = secure.CallStatic<string>("getString", external, "android_id");
    }

    /// <summary>
    /// Returns the instance set in Awake; when none exists it logs an error, builds a fallback and
    /// registers the callback object again.
    /// </summary>
    public static NativeInterface instance
    {//Singleton global access
        get
        {
            if (_instance == null)
            {
                Debug.LogError("uninitialized instance");
                _instance = new NativeInterface();
                SetCallbackObject("~Scripts");
            }


            return _instance;
        }
    }


    #region JNI Functions

    private static void SetCallbackObject(string objectName)
    {
        if (CheckJNIInit() == false)
            return;

        _activityObject.Call("setCallbackObject", objectName);
    }

    /// <summary>
    /// After the first successful call the Java class and activity are cached, so later calls only
    /// repeat the platform check.
    /// </summary>
    private static bool CheckJNIInit()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            return false;
        }

        if (_activityClass == null)
        {
            _activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        }

        if (_activityObject == null)
        {
            _activityObject = _activityClass.GetStatic<AndroidJavaObject>("currentActivity");
        }

        return true;
    }

    #region Autorize funcs

    public bool AutorizePushPermissions(bool requestPermission)
    {
        if (CheckJNIInit() == false)
            return false;

        return _activityObject.Call<bool>("authorizePushPermission", requestPermission);
    }

    public bool AutorizeCameraPermissions(bool run)
    {
        if (CheckJNIInit() == false)
            return false;

        return _activityObject.Call<bool>("autorizeCameraPermissions", run);
    }

    public bool AutorizeStoragePermissions()
    {
        if (CheckJNIInit() == false)
            return false;

        return _activityObject.Call<bool>("autorizeStoragePermissions");
    }
    #endregion

    #region Check funcs

    public bool CheckCameraPermissions()
    {
        if (CheckJNIInit() == false)
            return false;

        return _activityObject.Call<bool>("checkCameraPermissions");
    }

    public bool CheckStoragePermissions()
    {
        if (CheckJNIInit() == false)
            return false;

        return _activityObject.Call<bool>("checkStoragePermissions");
    }
    #endregion
    #region Get action results Callbacks
    /// <summary>
    /// Stores the callback on the singleton before asking the activity to take a picture, so the
    /// native result finds it.
    /// </summary>
    [Obsolete("TakePhoto native is deprecated, please use StateBuildTakePicture")]
    public bool TakePhoto(OnCrop _onCrop)
    {
        if (CheckJNIInit() == false)
            return false;

        instance.onCrop = _onCrop;

        return _activityObject.Call<bool>("takePicture");
    }

    public String GetUrlScheme()
    {
        if (CheckJNIInit() == false)
            return string.Empty;

        return _activityObject.Call<String>("getUrlScheme");
    }

    public String GetAndroidID()
    {
        return androidID;
    }

    /// <summary>
    /// A null callback is only logged; the picker still opens.
    /// </summary>
    public bool PickImage(OnCrop _onCrop)
    {
        if (CheckJNIInit() == false)
            return false;

        instance.onCrop = _onCrop;
        if (_onCrop == null)
        {
            Debug.LogError("PickImage: _onCrop == null");
        }

        return _activityObject.Call<bool>("pickImage");
    }

    #endregion
    #region Log tools

    public static void JNILog(String tag, String message)
    {
        if (CheckJNIInit() == false)
            return;

        _activityObject.Call("log", tag, message);
    }

    #endregion
    #endregion

    #region Native Callback

    /// <summary>
    /// "C-OK" and "C-NOK" are accepted silently; any other string is logged as an error.
    /// </summary>
    public void onAuthorizePushPermissionResult(String success)
    {
        if (success == "C-OK")
        {
        }
        else if (success == "C-NOK")
        { }
        else
        {
            Debug.LogError("Failed onAuthorizePushPermissionResult " + success);
        }
    }

    /// <summary>
    /// "Camera" resumes the photo step only when the current process state is exactly
    /// StateBuildSelectSource; any other result shows a localized denial toast and reports failure
    /// to the stored crop callback.
    /// </summary>
    public void onPermission(String result)
    {
        switch (result)
        {
            case "Camera":
                // Comparing GetType with typeof matches that exact type only, not subclasses.
                if (Process.stateProcess.GetType() == typeof(StateBuildSelectSource))
                {
                    StateBuildSelectSource sb = Process.stateProcess as StateBuildSelectSource;

                    if (sb != null)
                        sb.OnClickPhotoUnity();
                }
                break;
            case "NO_CAM":
                AndroidNativeFunctions.ShowToast(Local.Get("Camera Permissions access denied"));
                instance.onCrop(false, null);
                break;
            case "NO_EXT":
                AndroidNativeFunctions.ShowToast(Local.Get("Storage Permissions access denied"));
                instance.onCrop(false, null);
                break;
            default:
                AndroidNativeFunctions.ShowToast(Local.Get("Permissions access denied"));
                instance.onCrop(false, null);
                break;
        }
    }

    public void onCropSucceed(String filePath)
    {
        if (debug)
        {
            Debug.Log("onCropSucceed: "+filePath);
        }

        // Success carries the path of the resulting image file.
        instance.onCrop(true, filePath);
    }

    public void onCropFailed()
    {
        Debug.Log("onCropFailed");
        instance.onCrop(false, null);
    }

    public void onTakePhotoFailed()
    {
        Debug.Log("onTakePhotoFailed: " );
        instance.onCrop(false, null);
    }

    public void onPickImageFailed()
    {
        Debug.Log("onPickImageFailed");

        instance.onCrop(false, null);
    }

    public void onActionShareSucceed()
    {
        Debug.Log("onActionShareSucceed");
    }

    public void onActionShareFailed()
    {
        Debug.Log("onActionShareFailed");
    }

    #endregion

    #region Notification

    /// <summary>
    /// The id identifies the alarm so removeAlarm with the same id can cancel it; the delay is
    /// passed to the activity unchanged.
    /// </summary>
    public void setAlarm(int id, string title, string msg, int delay)
    {
        if (debug == true)
        {
            AndroidNativeFunctions.ShowToast("Set Alarm " + id + " in " + delay);
        }

        if (CheckJNIInit() == false)
            return;

        _activityObject.Call("setAlarm", id, title, msg, delay);
    }

    public void removeAlarm(int id)
    {
        if (debug == true)
        {
            AndroidNativeFunctions.ShowToast("Remove Alarm");
        }

        if (CheckJNIInit() == false)
            return;

        _activityObject.Call("removeAlarm", id);
    }

    #endregion

    #region For debug

    /// <summary>
    /// Reports the message to analytics under the "Error" category with the "FileNotFound" action.
    /// </summary>
    public void setError(String errorMsg)
    {
        GoogleAnalytics.LogEvent("Error", "FileNotFound", errorMsg);
        Debug.Log(errorMsg);
    }
    #endregion
}
