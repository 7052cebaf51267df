/*
 * Blinks a red Image, fading from clear to opaque every half second.
 */
using UnityEngine;
using UnityEngine.UI;

public class Clignote : MonoBehaviour
{

	Image image;

	void Start ()
	{
		image = GetComponent<Image> ();
	}
	
	void Update ()
	{
		image.color = new Color (1, 0, 0, 2 * (Time.time % 0.5f));
	}
}
