/*
 * Sends page and event hits to the analytics service by building a tracking-pixel GET request to
 * its __utm.gif endpoint. The request is fired without waiting for the reply. Settings must be
 * called first with a non-empty domain; until then every log call only prints a debug message and
 * returns. LogPage is LogEvent with empty category, action and label, so it sends a plain page
 * hit. All calls share one static parameter table that is cleared and refilled for each hit, so
 * two hits built at the same time would overwrite each other's parameters.
 */
using System;
using System.Collections;

using UnityEngine;


public sealed class GoogleAnalyticsHelper : MonoBehaviour {
	
	static string domain							= string.Empty;
	static string accountid							= "";
	private static Hashtable requestParams          = new Hashtable();
	

	
	//singleton class
	public static GoogleAnalyticsHelper instance    = null;
	/// <summary>
	/// Each Awake overwrites the static reference, so the last component to wake becomes the one
	/// returned by Instance.
	/// </summary>
	public void Awake ()
	{
		instance = this;
	}
	/// <summary>
    /// Gets the current Singleton
    /// </summary>
	public static GoogleAnalyticsHelper Instance {
		get {
			return instance;
		}
	}

	
	public static void Settings( string p_accountid , string p_domain ) {
		domain			= p_domain;
		accountid		= p_accountid;
	}
	
	public static void LogPage( string page ) {
		LogEvent( page , string.Empty , string.Empty , string.Empty , 0 );
	}
	
	public static void LogEvent( string page , string category, string action , string opt_label , int opt_value) {
		if( domain.Length == 0 ) {
			Debug.Log( "GoogleAnalytics settings not set!" );
			return;
		}
		
		// Range with int bounds excludes the upper bound, so random has eight digits and rand lies
		// in [1000000000, 2000000000).
		long random				= UnityEngine.Random.Range(10000000,99999999);
		long rand				= UnityEngine.Random.Range (1000000000,2000000000);
		long time				= GetEpochTime( );
		
	    string equal					= "%3D";	        // URL-Encoded "="
	    string pipe						= "%7C";	        // URL-Encoded "|"
	    string semicolon				= WWW.EscapeURL(";");	// URL-encoded ";"
	    string plus						= WWW.EscapeURL("+");	// URL-encoded "+"
		
	    // The cookie value uses the same timestamp for all three time slots.
	    string utmcc					= "" + random + "." + rand + "." + time + "." 
		                                + time + "." + time + ".2" + semicolon + plus;
	    string utmcsr					= "utmcsr"   + equal + "(direct)" + pipe
		                                + "utmccn"   + equal + "(direct)" + pipe
		                                + "utmcmd"   + equal + "(none)"   + semicolon;
		
		
	    string utmz						= random + "." + time + ".2.2.2." + utmcsr;
		
		// An empty page falls back to the loaded scene's name, so LogPage("") reports the current
		// level.
		if( page.Length == 0 ) {
			page						 = Application.loadedLevelName;
		}
		
		requestParams.Clear();
		requestParams.Add( "utmwv"       , "4.6.5" );
		requestParams.Add( "utmn"        , rand.ToString() );
		requestParams.Add( "utmhn"       , WWW.EscapeURL(domain) );
		requestParams.Add( "utmcs"       , "ISO-8859-1" );
		requestParams.Add( "utmsr"       , Screen.currentResolution.width.ToString() + "x" + Screen.currentResolution.height.ToString() );
		requestParams.Add( "utmsc"       , "24-bit" );
		requestParams.Add( "utmul"       , "nl" );
		requestParams.Add( "utmje"       , "0" );
		requestParams.Add( "utmfl"       , "-" );
		requestParams.Add( "utmdt"       , WWW.EscapeURL(page) );
		requestParams.Add( "utmhid"      , rand.ToString() );
		requestParams.Add( "utmr"        , "-");
		requestParams.Add( "utmp"        , WWW.EscapeURL(page));
		requestParams.Add( "utmac"       , accountid );
		requestParams.Add( "utmcc"       , "__utma" + equal + utmcc + "__utmz" + equal + utmz );
		
		
		// Event fields are added only when category and action are both set. For example, "Click",
		// "Play", "Menu" and 3 give "5(Click*Play*Menu)(3)". With an empty label the result is
		// "5(Click*Play)", and opt_value is dropped.
		if(category.Length > 0 && action.Length > 0) {
			string utme                  = "5(" + category + "*" + action;
			if (opt_label.Length > 0) {
				utme                    += "*" + opt_label + ")(" + opt_value.ToString()+ ")";
			} else {
				utme                    += ")";
			}
			requestParams.Add( "utme", utme );
			requestParams.Add( "utmt", "event");
		}
		
		ArrayList paramList            = new ArrayList();
			
		// Hashtable enumeration order is not defined, so the order of the query parameters may
		// differ between hits.
		foreach (string key in requestParams.Keys) {
			paramList.Add(key + "=" + requestParams[key]);
		}
		
		string url                     = "https://www.google-analytics.com/__utm.gif?" + string.Join("&", (string[])paramList.ToArray(typeof( string )));
		
		// Constructing the WWW object starts the request, and its result is never read.
		new WWW(url);
		
	}
	
	
	IEnumerator CallWWWCoroutine(string url) {
		WWW www                        = new WWW(url);
		yield return www;
	}
	
	
	/// <summary>
	/// Counts whole seconds from midnight of 1970-01-01, using the local clock. For example, a span
	/// of 1 day, 2 h, 3 min and 4 s gives ((1*24+2)*60+3)*60+4 = 93784.
	/// </summary>
	static long GetEpochTime( ) {
		DateTime now                   = System.DateTime.Now;
		DateTime theEpoch              = System.Convert.ToDateTime("1/1/1970 0:00:00 AM");
		TimeSpan timeSinceStart        = now.Subtract(theEpoch);
		return ((((timeSinceStart.Days*24)+timeSinceStart.Hours)*60+timeSinceStart.Minutes)*60+timeSinceStart.Seconds);
	}
}
