// Stand-in for the banner ads plugin (AdvertisementHandler), not its code: it prints its setup and shows nothing.
using UnityEngine;

public static class AdvertisementHandler
{
	public enum AdvSize { BANNER }
	public enum AdvOrientation { HORIZONTAL, VERTICAL }
	public enum Position { TOP, BOTTOM, CENTER_HORIZONTAL, CENTER_VERTICAL, LEFT, RIGHT }
	public enum AnimationInType { SLIDE_IN_LEFT }
	public enum AnimationOutType { FADE_OUT }
	public enum LevelOfDebug { NONE, LOW, HIGH }

	public static void Instantiate(string appId, AdvSize size, AdvOrientation orientation, Position vertical, Position horizontal, bool testMode, AnimationInType animationIn, AnimationOutType animationOut, LevelOfDebug debug)
	{
		Runtime.Print("Banner ads: " + size + " " + orientation + " at " + vertical + "/" + horizontal + " for " + appId);
	}

	public static void EnableAds()
	{
		Runtime.Print("Banner ads enabled (no banner on this device)");
	}
}
