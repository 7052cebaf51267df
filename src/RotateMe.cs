/*
 * Spins the object about its local z axis; 180 gives half a turn per second.
 */
using UnityEngine;


public class RotateMe : MonoBehaviour
{
	public	float speed = 180.0f;
	// Use this for initialization

	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		transform.Rotate (Vector3.forward, speed * Time.deltaTime);
	}
}
