/*
 * Starts a banner ad when the scene starts: one Instantiate call sets the ad's app ID, size,
 * orientation, bottom-centre position, slide-in and fade-out animations and low debug level, then
 * ads are enabled.
 */
using UnityEngine;

public class AdvertisementManager : MonoBehaviour {


	private void OnGUI () {
 
 
 		
	}
	// Use this for initialization
	void Start () {
		Debug.Log ("Unity Calling Start");
		// Instantiate receives the whole ad setup in one call, and this runs before EnableAds.
		AdvertisementHandler.Instantiate ("YOUR_AD_APP_ID",AdvertisementHandler.AdvSize.BANNER,AdvertisementHandler.AdvOrientation.HORIZONTAL,AdvertisementHandler.Position.BOTTOM,AdvertisementHandler.Position.CENTER_HORIZONTAL,false,AdvertisementHandler.AnimationInType.SLIDE_IN_LEFT,AdvertisementHandler.AnimationOutType.FADE_OUT,AdvertisementHandler.LevelOfDebug.LOW);
		AdvertisementHandler.EnableAds ();
 	}
 	
 	// Update is called once per frame
	void Update () {
 	}
 }
