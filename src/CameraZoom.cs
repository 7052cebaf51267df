/*
 * Eases the camera toward a target position, rotation and zoom that other code sets, once per
 * fixed step. When a level is set and lockOut is on, targets are clamped to the combined bounds of
 * its page colliders. The field of view also widens with the player's speed. In the MOVING state
 * the camera holds still, and following resumes only 2.5 seconds after leaving that state.
 */
using UnityEngine;

public class CameraZoom : MonoBehaviour
{
	public bool lockOut = true;

	public static CameraZoom instance = null;
	/// <summary>
	/// SmoothDamp's running velocity for the field of view, carried between steps.
	/// </summary>
	float velocity = 0.0f;
	/// <summary>
	/// Union of all page collider bounds, rebuilt by SetLevel.
	/// </summary>
	Rect fullRect;
	public float cameraMinOnMove = 40;
	public float cameraMaxOnMove = 55;
	public float cameraSensibility = 20;

	float smoothTime = 0.9f;

	Vector3 destPosition = Vector3.back;

	Quaternion destRotation = Quaternion.identity;
	float destZoom = 1;
	float orthographicSize;
	float orthographicZoom;

	public enum STATUS
	{
		NORMAL,
		LOCKED,                    
		MOVING,
		FPS
	}

	public STATUS state;

	public float resetTime;

	void Start ()
	{
		if (instance != null) {
			Debug.LogError ("Not a null singleton!");
		}
		instance = this;
		// Base size cached once; every zoom value multiplies it, so zoom 1 reproduces the size at
		// Start.
		orthographicSize = GetComponent<Camera>().orthographicSize;
	}

	/// <summary>
	/// Used only as a switch for clamping; the bounds themselves live in fullRect.
	/// </summary>
	PW_Level level;

	public void SetDestPosition (Vector3 position)
	{
		if (level != null && lockOut) {
			Camera c = GetComponent<Camera>();
			// Corners of the current view on the plane at world z = 0, reached by passing the
			// camera's distance as screen depth.
			Vector3 leftDown = c.ScreenToWorldPoint (new Vector3 (0, 0, -transform.position.z));
			Vector3 rightUp = c.ScreenToWorldPoint (new Vector3 (Screen.width, Screen.height, -transform.position.z));
			// A tenth of the view height, which lets the target go that far past the top and
			// bottom bounds.
			float groundShift = (rightUp.y - leftDown.y) / 10;


			// Distance from the camera to the view's left edge, which is half the view width for a
			// centred view.
			float posxdelta = transform.position.x - leftDown.x;
			float posydelta = transform.position.y - leftDown.y;
			if (rightUp.x - leftDown.x < fullRect.width) {
				// Example: view width 40 gives posxdelta 20, so with bounds 0 to 100 the target x
				// is clamped to 20 to 80.
				position.x = Mathf.Clamp (position.x, fullRect.xMin + posxdelta, fullRect.xMax - posxdelta);
			} else {
				// A view wider than the level is centred on the level instead.
				position.x = fullRect.center.x;
			}
			if (rightUp.y - leftDown.y < fullRect.height) {
				position.y = Mathf.Clamp (position.y, fullRect.yMin + posydelta - groundShift, fullRect.yMax - posydelta + groundShift);
			} else {
				position.y = fullRect.center.y;
			}
		}

		destPosition = position;
	}

	/// <summary>
	/// Moves the camera and its target together, so the easing doesn't pull it back, and drops any
	/// rotation.
	/// </summary>
	public void ForcedTranslate (Vector3 position)
	{
		transform.position += position;
		destPosition = transform.position;
		destRotation = Quaternion.identity;
		transform.rotation = Quaternion.identity;		
	}

	/// <summary>
	/// Snaps straight to the pending target without waiting for the easing.
	/// </summary>
	public void ForcedTranslate ()
	{
		transform.position = destPosition;
	}

	public void SetPosition (Vector3 position)
	{
		Quaternion rotation = Quaternion.identity;
		// Any depth below -1000 is replaced by -999.
		if (position.z < -1000) {
			position.z = -999;
		}

		if (state == STATUS.FPS)
		{
			// FPS mode puts the camera 20 units out, 1.5 units behind the player's facing side,
			// and turns it 65 degrees toward the facing direction.
			position.z = -20;
			if (PlayerControl.instance != null) {
				position.x -= PlayerControl.instance.transform.localScale.x * 1.5f;
			}
			if (PlayerControl.instance != null && PlayerControl.instance.transform.localScale.x > 0) {
				rotation = Quaternion.Euler(0,65,0);
			} else {
				rotation = Quaternion.Euler(0,-65,0);
			}

		}
		
		SetDestPosition (position);
		destRotation = rotation;
	}

	public void SetZoom (float zoom)
	{
		orthographicZoom = zoom;
		destZoom = orthographicZoom;
		GetComponent<Camera>().orthographicSize = orthographicSize * zoom;
	}

	/// <summary>
	/// Floor of 0.1 here, while ChangeZoom keeps zoom between 0.3 and 10.
	/// </summary>
	public void ForceTranslateZoom (float zoomOffset)
	{
		orthographicZoom += zoomOffset;
		if (orthographicZoom < 0.1f) {
			orthographicZoom = 0.1f;
		}
		destZoom = orthographicZoom;
		GetComponent<Camera>().orthographicSize = orthographicSize * orthographicZoom;
	}

	/// <summary>
	/// Only the target changes; FixedUpdate eases toward it.
	/// </summary>
	public void SetDestZoom (float zoom)
	{
		destZoom = zoom;
	}

	public void SetColor (Color color)
	{
		GetComponent<Camera>().backgroundColor = color;
	}

	public void ChangeZoom (float zoomDelta)
	{
		orthographicZoom += zoomDelta;
		if (orthographicZoom < 0.3f) {
			orthographicZoom = 0.3f;
		}
		if (orthographicZoom > 10) {
			orthographicZoom = 10;
		}
		GetComponent<Camera>().orthographicSize = orthographicSize * orthographicZoom;
		destZoom = orthographicZoom;
	}

	public void SetForcedPosition (Vector3 position)
	{
		destPosition = position;
		transform.position = position;
		destRotation = Quaternion.identity;
		transform.rotation = Quaternion.identity;			
	}

	public void FixedUpdate ()
	{
		if (state == STATUS.MOVING) {
			// Kept current while MOVING, so the 2.5 second wait below counts from the end of that
			// state.
			resetTime = Time.time;
			return;
		}

		if (PlayerControl.instance == null) {
			return;
		}
		
		if (Time.time - resetTime < 2.5f) {
			return;
		}

		// Covers 1/15 of the remaining distance in x and y and 1/30 in depth per step; with target
		// x 30 and camera x 0, x becomes 2.
		transform.position = new Vector3 ((destPosition.x + transform.position.x * 14) / 15,
			(destPosition.y + transform.position.y * 14) / 15,
			(destPosition.z + transform.position.z * 29) / 30);
        
		transform.rotation = Quaternion.Lerp (transform.rotation, destRotation, 0.1f);
		orthographicZoom = (destZoom + orthographicZoom * 29) / 30;
		SetZoom (orthographicZoom);


		// Without a player rigidbody or followCamera, speed 1000 saturates the lerp and the field
		// of view heads for 70.
		float rigidVelocity = 1000;
		float maxFOV = 70;
		if (PlayerControl.instance != null &&
		    PlayerControl.instance.GetComponent<Rigidbody> () != null &&
		    Game.instance.gameData.followCamera) {
			rigidVelocity = PlayerControl.instance.GetComponent<Rigidbody> ().velocity.magnitude;
			maxFOV = cameraMaxOnMove;
		}
		// With followCamera, speeds from 0 to 20 map 40 to 55 degrees; speed 10 targets 47.5.
		GetComponent<Camera>().fieldOfView = Mathf.SmoothDamp (GetComponent<Camera>().fieldOfView, 
			Mathf.Lerp (cameraMinOnMove, maxFOV, rigidVelocity / cameraSensibility), ref velocity, smoothTime);
	}

	public void SetLevel (PW_Level _level)
	{
		level = _level;
		if (level == null) {
			return;
		}
		// Zero width marks the first collider found, which seeds the rect; later ones widen it.
		fullRect = new Rect ();
		foreach (PW_Page p in level.pages) {
			Collider c = p.GetCollider ();
			if (c != null) {
				// Enabled first because a disabled collider reports empty bounds.
				c.enabled = true;
				Bounds b = c.bounds;
				if (fullRect.width == 0) {
					fullRect = new Rect (b.min.x, b.min.y, b.size.x, b.size.y);
				} else {
					fullRect.xMin = Mathf.Min (fullRect.x, b.min.x);
					fullRect.yMin = Mathf.Min (fullRect.y, b.min.y);
					fullRect.xMax = Mathf.Max (fullRect.xMax, b.max.x);
					fullRect.yMax = Mathf.Max (fullRect.yMax, b.max.y);
				}

			}
		}
	}

	public void CenterCamera (PW_Level level)
	{
		PW_Page first = level.GetFirstPage ();
		if (first != null) {
			Rect rect = new Rect (first.position.x, first.position.y, 0, 0);
			for (int i = 1; i < level.GetNumberOfPages (); i++) {
				PW_Page p = level.GetPage (i);
				rect.xMin = Mathf.Min (rect.xMin, p.position.x);
				rect.xMax = Mathf.Max (rect.xMax, p.position.x);
				rect.yMin = Mathf.Min (rect.yMin, p.position.y);
				rect.yMax = Mathf.Max (rect.yMax, p.position.y);
			}
			// Depth grows with the diagonal of the page spread, with a minimum of 120; a 160 by
			// 120 spread gives 200, camera z -200 and zoom about 2.86.
			float z = Mathf.Max (120, Mathf.Sqrt (rect.width * rect.width + rect.height * rect.height));
			SetForcedPosition (new Vector3 (rect.center.x, rect.center.y + 5, -z));
			SetZoom (z / 70);
		}
	}

}
