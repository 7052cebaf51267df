/*
 * Sways the object 50 units left and right, about every 126 seconds.
 */
using UnityEngine;

public class Background : MonoBehaviour
{

	void Start ()
	{

	}
	
	void Update ()
	{
		transform.localPosition = Vector3.left * 50 * Mathf.Sin (Time.time * 0.05f);
	}
}
