// Stand-in for Unity Ads (UnityEngine.Advertisements), not the real service: no ad is ever ready, so showing one fails.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public enum DebugLevel { None, Error, Warning, Info, Debug }

		public static DebugLevel debugLevel;
		public static bool isSupported { get { return true; } }
		public static bool isInitialized { get; private set; }

		public static void Initialize(string gameId, bool testMode)
		{
			isInitialized = true;
		}

		public static bool IsReady(string placementId) { return false; }

		public static void Show(string placementId, ShowOptions options)
		{
			Runtime.Print("Ads: no ad ready for " + placementId);
			if (options != null && options.resultCallback != null)
				options.resultCallback(ShowResult.Failed);
		}
	}
}
