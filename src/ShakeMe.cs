using UnityEngine;

public class ShakeMe : MonoBehaviour {

	// The initial object rotation
	Quaternion initialRotation;

	// Customize the speed of the rotation
	public float speed = 25f;

	// Customize the amplitude of the rotation
	public float amplitude = 5f;

	// Use this for initialization
	void Start () {
		initialRotation = transform.localRotation;
	}
	
	// Update is called once per frame
	void Update () {
		// Rotate the object from its initial rotation in Z by the amplitude, 
		// using a cosine wave controlled by a frequency "speed".
		transform.localRotation = initialRotation *  
			Quaternion.Euler(0f, 0f, amplitude * Mathf.Cos(speed * Time.time));
	}
}
