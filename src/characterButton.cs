/*
 * Animation preview screen. OnGUI draws a row of five buttons at the top left, and each one
 * cross-fades the frog's Animation to the clip of the same name. Update quits the application when
 * Escape is pressed.
 */
using UnityEngine;

public class characterButton : MonoBehaviour
{

	public GameObject frog;
	public GameObject[] gameObjArray = new GameObject[9];
	public AnimationClip[] AniList = new AnimationClip[4];
	private Rect FpsRect;
	private string frpString;
	private GameObject instanceObj;
	private float minimum = 2.0f;
	private float maximum = 50f;
	private float touchNum = 0;
	string touchDirection = "forward";
	private GameObject Villarger_A_Girl_prefab;

	void Start ()
	{

	}

	void OnGUI ()
	{
		if (GUI.Button (new Rect (20, 20, 70, 40), "Idle")) {
			// Loop is set before every cross-fade, so even Jump and Death repeat.
			frog.GetComponent<Animation> ().wrapMode = WrapMode.Loop;
			frog.GetComponent<Animation> ().CrossFade ("Idle");

		}
		// Buttons are 70 pixels wide and spaced 70 apart, so the row has no gaps.
		if (GUI.Button (new Rect (90, 20, 70, 40), "Run")) {
			frog.GetComponent<Animation> ().wrapMode = WrapMode.Loop;
			frog.GetComponent<Animation> ().CrossFade ("Run");

		}
		
		if (GUI.Button (new Rect (160, 20, 70, 40), "Walk")) {
			frog.GetComponent<Animation> ().wrapMode = WrapMode.Loop;
			frog.GetComponent<Animation> ().CrossFade ("Walk");
		}
		
		if (GUI.Button (new Rect (230, 20, 70, 40), "Jump")) {
			frog.GetComponent<Animation> ().wrapMode = WrapMode.Loop;
			frog.GetComponent<Animation> ().CrossFade ("Jump");
		}
		if (GUI.Button (new Rect (300, 20, 70, 40), "Death")) {
			frog.GetComponent<Animation> ().wrapMode = WrapMode.Loop;
			frog.GetComponent<Animation> ().CrossFade ("Death");
		}
		
		
	}

	void Update ()
	{
		// On Android the back button reports as Escape.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			Application.Quit ();
		}
	}
}
