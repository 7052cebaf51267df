/*
 * Static touch-input helpers that read Unity's Input touches directly, covering single taps, taps
 * inside a screen rectangle, two-finger distance and a pinch delta. The pinch state is static and
 * updated only as molette is called, so that method must be called once per frame to give
 * per-frame deltas. The per-frame drag delta is kept in static fields that only this component's
 * Update fills, so deltaPosition returns zero unless an instance is active in the scene.
 */
using UnityEngine;

public class InputInterface : MonoBehaviour
{
  /// <summary>
  /// Finger spacing from the last two-finger molette call; 0 means no baseline yet.
  /// </summary>
  static float _previousPinch = 0;
  /// <summary>
  /// Screen position of the first touch in the previous frame, or null when no finger was down.
  /// </summary>
  static private Vector3? _previousPosition;
  /// <summary>
  /// First-touch movement since the previous frame, or null when there is no touch.
  /// </summary>
  static private Vector3? _deltaPosition;
  
  /**
   * TOUCH COUNT
   */
  static public int touchCount() { return Input.touchCount; }

  /**
   * POSITION
   */
  static public Vector3 position() { if (Input.touchCount > 0) return Input.touches[0].position; return Vector3.zero; }
  /// <summary>
  /// Midpoint of the first two touches; with one touch it is that touch, with none it is zero.
  /// </summary>
  static public Vector3 positionMean()
  {
    if (Input.touchCount > 1) return (Input.touches[0].position + Input.touches[1].position) / 2f;
    if (Input.touchCount > 0) return Input.touches[0].position;
    return Vector3.zero;
  }

  /**
   * CLIC
   */
  static public bool ClicDown() { if (Input.touchCount == 1) return Input.touches[0].phase == TouchPhase.Began; return false; }
  /// <summary>
  /// Both tap checks require exactly one touch, so a second finger on screen suppresses them.
  /// </summary>
  static public bool ClicUp() { if (Input.touchCount == 1) return Input.touches[0].phase == TouchPhase.Ended; return false; }
  /// <summary>
  /// Unlike ClicDown(), this checks every touch, so any finger starting inside zone counts.
  /// </summary>
  static public bool ClicDown(Rect zone)
  {
    for (int i_touch = 0; i_touch < Input.touchCount; i_touch++)
    {
      if (Input.touches[i_touch].phase == TouchPhase.Began && zone.Contains(Input.touches[i_touch].position)) return true;
    }
    return false;
  }
  /// <summary>
  /// True while any finger that is beginning, moving or holding still lies inside zone; ended or
  /// cancelled touches are ignored.
  /// </summary>
  static public bool Clic(Rect zone)
  {
    for (int i_touch = 0; i_touch < Input.touchCount; i_touch++)
    {
      if (Input.touches[i_touch].phase == TouchPhase.Moved || Input.touches[i_touch].phase == TouchPhase.Stationary || Input.touches[i_touch].phase == TouchPhase.Began)
        if (zone.Contains(Input.touches[i_touch].position)) return true;
    }
    return false;
  }
  static public bool Clic()
  {
    for (int i_touch = 0; i_touch < Input.touchCount; i_touch++)
    {
      if (Input.touches[i_touch].phase == TouchPhase.Moved || Input.touches[i_touch].phase == TouchPhase.Stationary || Input.touches[i_touch].phase == TouchPhase.Began) return true;
    }
    return false;
  }
  
  /**
   * TWO POINTS
   */
  static public bool HasTwoPoints()
  {
    // Both fingers must be moving or stationary; a finger that has just begun or ended
    // disqualifies the pair.
    if (Input.touchCount == 2)
    {
      if (Input.touches[0].phase == TouchPhase.Moved || Input.touches[0].phase == TouchPhase.Stationary)
      {
        if (Input.touches[1].phase == TouchPhase.Moved || Input.touches[1].phase == TouchPhase.Stationary)
        {
          return true;
        }
      }
    }
    return false;
  }
  
  /**
   * DISTANCE
   */
  static public float DistanceTwoPoints(Camera camera = null)
  {
    // Returns -1 when the two-finger condition fails, so callers can tell that case apart from a
    // real distance.
    if (Input.touchCount == 2)
    {
      if (Input.touches[0].phase == TouchPhase.Moved || Input.touches[0].phase == TouchPhase.Stationary)
      {
        if (Input.touches[1].phase == TouchPhase.Moved || Input.touches[1].phase == TouchPhase.Stationary)
        {
          // Without a camera the distance is in screen pixels.
          if (camera == null)
          {
            Vector2 touch0 = new Vector2(Input.touches[0].position.x, Input.touches[0].position.y);
            Vector2 touch1 = new Vector2(Input.touches[1].position.x, Input.touches[1].position.y);
            return Vector2.Distance(touch0, touch1);
          }
          else
          {
            // The depth passed is minus the camera's z, which is the distance to the world plane z
            // = 0 for a camera at negative z looking along +z, so the result is in world units on
            // that plane.
            Vector3 touch0 = camera.ScreenToWorldPoint(new Vector3(Input.touches[0].position.x, Input.touches[0].position.y, -camera.transform.position.z));
            Vector3 touch1 = camera.ScreenToWorldPoint(new Vector3(Input.touches[1].position.x, Input.touches[1].position.y, -camera.transform.position.z));
            return Vector3.Distance(touch0, touch1);
          }
        }
      }
    }
    return -1;
  }
  
  /**
   * MOLETTE
   */
  static public float molette()
  {
    // Returns a scaled pinch change per call: positive when the fingers spread apart and negative
    // when they close together.
    if (Input.touchCount == 2)
    {
      if (Input.touches[0].phase == TouchPhase.Moved || Input.touches[0].phase == TouchPhase.Stationary)
      {
        if (Input.touches[1].phase == TouchPhase.Moved || Input.touches[1].phase == TouchPhase.Stationary)
        {
          float pinchAmount = 0;

          Vector2 touch0 = Input.touches[0].position;
          Vector2 touch1 = Input.touches[1].position;
          // Current spacing between the two fingers in pixels.
          float currentPinch = (touch0 - touch1).magnitude;
          // The first qualifying frame only records a baseline and returns 0.
          if (_previousPinch > 0f)
            pinchAmount = currentPinch - _previousPinch;
          _previousPinch = currentPinch;

          // Example: previous spacing 100, current 110 gives 10 * 0.2 = 2.
          return pinchAmount * 0.2f;
        }
      }
      // Clears the baseline when two fingers are down but not both moving or stationary; with any
      // other touch count the stored spacing is kept.
      _previousPinch = 0f;
    }
    return 0;
  }
  
  /// <summary>
  /// Zero on the first frame of a touch and when no finger is down.
  /// </summary>
  static public Vector3 deltaPosition()
  {
    if (_deltaPosition != null)
      return (Vector3)_deltaPosition;
    return Vector3.zero;
  }

  void Start()
  {
  
  }

  /// <summary>
  /// Recomputes the first-touch delta once per frame; on the first frame of a touch only the
  /// previous position is recorded.
  /// </summary>
  void Update()
  {
    if (Input.touchCount > 0)
    {
      Vector3 position = Input.touches[0].position;
      if (_previousPosition != null)
        _deltaPosition = position - (Vector3)_previousPosition;
      _previousPosition = position;
    }

    else
    {
      // Clearing both fields makes the next touch start fresh instead of jumping from the old
      // position.
      _deltaPosition = null;
      _previousPosition = null;
    }
  }
}
