/*
 * Logs analytics events to Firebase and, when FirebaseInterface.google_analytics is set, also
 * builds Google Analytics collect URLs and sends them over HTTP. One instance persists across
 * scenes, and Start prepares the URL fragments that every hit reuses: screen size, client ID,
 * version, language and installer. The static logging methods do nothing until that instance
 * exists, and nothing while Game.IsDebugMode is on. Hits wait in a queue capped at 20, FixedUpdate
 * sends at most one per fixed step, and a coroutine logs a warning for each failed response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
	private const string propertyID = "&tid=UA-XXXXXXX-X";

	public static GoogleAnalytics instance;

	private string bundleID = "com.obvimex.draw.your.game";

	/// <summary>
	/// Filled by Enqueue and drained by FixedUpdate in first-in, first-out order.
	/// </summary>
	private Queue<string> urlQueue = new Queue<string>();

	/// <summary>
	/// These fragments each start with '&amp;' and are already escaped, so the hit builders append
	/// them directly; until Start runs they are null and add nothing to a URL.
	/// </summary>
	private string appName;

	private string appVersion;

	private string screenRes;

	private string clientID;

	private string culture;

	private string installer;

	private string dataSource;

	private int experiment;

	private void Awake()
	{
		// A Unity object converts to false when it is null or destroyed, so a second copy, such as
		// one from a reloaded scene, destroys itself and the first copy stays.
		if (instance)
		{
			UnityEngine.Object.DestroyImmediate(base.gameObject);
			return;
		}
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		instance = this;
	}

	private void Start()
	{
		// For example, a 1920 by 1080 screen gives "&sr=1920x1080".
		screenRes = "&sr=" + UnityEngine.Screen.width + "x" + UnityEngine.Screen.height;
		clientID = "&cid=" + WWW.EscapeURL(NativeInterface.instance.GetAndroidID());
		appVersion = "&av=" + WWW.EscapeURL(CurrentBundleVersion.version);
		appName = "&an=" + WWW.EscapeURL("DrawYourGame");
		culture = "&ul=" + CultureInfo.CurrentCulture;
		bundleID = "&aid=com.obvimex.draw.your.game";
		installer = string.Empty;
		// Other platforms keep the .NET culture name and an empty installer.
		if (UnityEngine.Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		AndroidJavaClass localeClass = new AndroidJavaClass("java/util/Locale");
		if (localeClass != null)
		{
			AndroidJavaObject defaultLocale = localeClass.CallStatic<AndroidJavaObject>("getDefault", new object[0]);
			if (defaultLocale != null)
			{
				string localeName = defaultLocale.Call<string>("toString", new object[0]);
				// Only five-character locale names such as "en_US" are used, and they become
				// "en-US"; any other length keeps the .NET culture name.
				if (localeName != null && localeName.Length == 5)
				{
					culture = "&ul=" + localeName.Replace("_", "-");
				}
			}
		}
		AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		if (unityPlayerClass == null)
		{
			return;
		}
		AndroidJavaObject currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
		if (currentActivity == null)
		{
			return;
		}
		AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager", new object[0]);
		if (packageManager != null)
		{
			// If this returns null, installer stays null, adds nothing to the URLs, and
			// GetInstaller returns "undefined".
			installer = packageManager.Call<string>("getInstallerPackageName", new object[1] { "com.obvimex.draw.your.game" });
			if (installer != null && installer.Length > 0)
			{
				installer = "&aiid=" + installer;
			}
		}
	}

	public void SetExperiment(int expIndex)
	{
		// An index of 0 or less leaves the version unchanged, while an index of 2 appends "_2".
		// The change only affects hits built after this call.
		if (expIndex > 0)
		{
			appVersion = "&av=" + WWW.EscapeURL(CurrentBundleVersion.version) + "_" + expIndex;
		}
	}

	public static void LogScreen(string title)
	{
		if (instance && !Game.IsDebugMode)
		{
			// Firebase receives the event even when Google Analytics sending is off.
			Firebase.Analytics.FirebaseAnalytics.LogEvent("View", "page", title);
			if (FirebaseInterface.google_analytics)
			{
				title = "&cd=" + WWW.EscapeURL(title);
				string url = "https://www.google-analytics.com/collect?v=1" + instance.culture + "&t=appview" + instance.screenRes + instance.appName + "&a=448166238" + propertyID + instance.installer + instance.bundleID + instance.clientID + "&_u=.sB" + instance.appVersion + "&_v=ma1b3" + title;
				instance.Enqueue(url);
			}
		}
	}

	public string GetInstaller()
	{
		// Removes the six-character "&aiid=" prefix and returns the bare package name.
		if (!string.IsNullOrEmpty(installer) && installer.StartsWith("&aiid="))
		{
			return installer.Substring(6);
		}
		return "undefined";
	}

	public static void EarnVirtualCurrency(string action, double value)
	{
		if (instance && !Game.IsDebugMode)
		{
			// A null or empty action is sent as "default" to both services.
			if (string.IsNullOrEmpty(action))
			{
				action = "default";
			}
			Firebase.Analytics.Parameter[] parameters = new Firebase.Analytics.Parameter[2]
			{
				new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterVirtualCurrencyName, action),
				new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterValue, value)
			};
			Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventEarnVirtualCurrency, parameters);
			if (FirebaseInterface.google_analytics)
			{
				LogEventGA("VirtualCurrency", "Earn", action, value);
			}
		}
	}

	public static void SpendVirtualCurrency(string action, double value)
	{
		if (instance && !Game.IsDebugMode)
		{
			if (string.IsNullOrEmpty(action))
			{
				action = "default";
			}
			Firebase.Analytics.Parameter[] parameters = new Firebase.Analytics.Parameter[2]
			{
				new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterVirtualCurrencyName, action),
				new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterValue, value)
			};
			Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventSpendVirtualCurrency, parameters);
			if (FirebaseInterface.google_analytics)
			{
				LogEventGA("VirtualCurrency", "Spend", action, value);
			}
		}
	}

	/// <summary>
	/// The value -33333.0 means "no value", and LogEventGA leaves out the &amp;ev parameter when it
	/// sees it.
	/// </summary>
	public static void LogEvent(string titleCat, string titleAction, string label = "", double value = -33333.0)
	{
		if (instance && !Game.IsDebugMode)
		{
			Firebase.Analytics.FirebaseAnalytics.LogEvent(titleCat, titleAction, label);
			if (FirebaseInterface.google_analytics)
			{
				LogEventGA(titleCat, titleAction, label, value);
			}
		}
	}

	private static void LogEventGA(string titleCat, string titleAction, string label = "", double value = -33333.0)
	{
		if (instance && !Game.IsDebugMode)
		{
			titleCat = "&ec=" + WWW.EscapeURL(titleCat);
			titleAction = "&ea=" + WWW.EscapeURL(titleAction);
			string valueParam = string.Empty;
			// An empty label stays empty, so no &el parameter is added.
			if (label.Length > 0)
			{
				label = "&el=" + WWW.EscapeURL(label);
			}
			if (value != -33333.0)
			{
				// The invariant culture keeps '.' as the decimal separator on every device locale,
				// so 2.5 becomes "&ev=2.5".
				valueParam = "&ev=" + value.ToString(CultureInfo.InvariantCulture);
			}
			string url = "https://www.google-analytics.com/collect?v=1" + instance.culture + "&t=event" + instance.screenRes + instance.appName + "&a=448166238" + propertyID + instance.installer + instance.bundleID + instance.clientID + "&_u=.sB" + instance.appVersion + "&_v=ma1b3" + titleCat + titleAction + label + valueParam;
			instance.Enqueue(url);
		}
	}

	public static void LogTransaction(string transactionID, string productID, decimal revenue, string currency)
	{
		// Transactions go only to Google Analytics, never to Firebase.
		if (FirebaseInterface.google_analytics && (instance && !Game.IsDebugMode))
		{
			transactionID = "&ti=" + WWW.EscapeURL(transactionID);
			string hitType = "&t=transaction";
			string revenueParam = "&tr=" + revenue.ToString(CultureInfo.InvariantCulture);
			string currencyParam = "&cu=" + currency;
			string actionParam = "&pa=purchase";
			productID = "&pr1id=" + productID;
			string url = "https://www.google-analytics.com/collect?v=1" + hitType + transactionID + revenueParam + currencyParam + actionParam + productID + instance.screenRes + instance.appName + propertyID + instance.installer + instance.bundleID + instance.clientID + instance.appVersion;
			instance.Enqueue(url);
		}
	}

	private IEnumerator Process(WWW www)
	{
		// Suspends the coroutine until the request finishes or fails.
		yield return www;
		if (www.error == null)
		{
			// A response without a STATUS header is also reported as a failed send.
			if (www.responseHeaders.ContainsKey("STATUS"))
			{
				if (!(www.responseHeaders["STATUS"] == "HTTP/1.1 200 OK"))
				{
					UnityEngine.Debug.LogWarning(www.responseHeaders["STATUS"]);
				}
			}
			else
			{
				UnityEngine.Debug.LogWarning("Event failed to send to Google");
			}
		}
		else
		{
			UnityEngine.Debug.LogWarning(www.error.ToString());
		}
		// Releases the request once its outcome is logged.
		www.Dispose();
	}

	private void Enqueue(string url)
	{
		// When 20 hits are already waiting, the new hit is dropped and the older ones are kept.
		if (urlQueue.Count < 20)
		{
			urlQueue.Enqueue(url);
		}
	}

	private void FixedUpdate()
	{
		// Sending one request per fixed step ties the send rate to the physics timestep, so bursts
		// of hits spread over several steps.
		if (urlQueue.Count > 0)
		{
			string url = urlQueue.Dequeue();
			WWW www = new WWW(url);
			StartCoroutine(Process(www));
		}
	}
}
