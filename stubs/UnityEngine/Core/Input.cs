// Stand-in for Unity's Input (buttons, axes, keys, touches, mouse), fed by the host's commands. Not the real engine.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, A = 97, D = 100, P = 112, S = 115, W = 119, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public static class Input
	{
		static HashSet<string> held = new HashSet<string>(), heldBefore = new HashSet<string>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static Touch? touch;
		static bool touchChanged;

		internal static void Reset() { held.Clear(); heldBefore.Clear(); axes.Clear(); touch = null; }

		/// <summary>Host: holds or releases a button ("Jump"), a key ("left", "A", "Escape") or an axis direction ("Horizontal+").</summary>
		public static void SetHeld(string name, bool down)
		{
			if (name.EndsWith("+") || name.EndsWith("-"))
			{
				axes[name.Substring(0, name.Length - 1)] = down ? (name.EndsWith("+") ? 1f : -1f) : 0f;
				return;
			}
			if (down) held.Add(name.ToLowerInvariant()); else held.Remove(name.ToLowerInvariant());
		}

		/// <summary>Host: one finger at a screen position, or lifted (null).</summary>
		public static void SetTouch(Vector2? position)
		{
			if (position == null)
			{
				if (touch != null) { Touch t = touch.Value; t.phase = TouchPhase.Ended; t.deltaPosition = Vector2.zero; touch = t; }
			}
			else if (touch == null || touch.Value.phase == TouchPhase.Ended)
				touch = new Touch { position = position.Value, phase = TouchPhase.Began, tapCount = 1 };
			else
			{
				Touch t = touch.Value;
				t.deltaPosition = position.Value - t.position;
				t.phase = t.deltaPosition == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
				t.position = position.Value;
				touch = t;
			}
			touchChanged = true;
		}

		internal static void BeginFrame()
		{
			// a touch that ended was seen for one frame; one that did not move since is stationary
			if (!touchChanged && touch != null)
			{
				if (touch.Value.phase == TouchPhase.Ended) touch = null;
				else { Touch t = touch.Value; t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; touch = t; }
			}
			touchChanged = false;
		}

		/// <summary>Host: called after a frame so that "Down" lasts one frame.</summary>
		public static void EndFrame() { heldBefore.Clear(); heldBefore.UnionWith(held); }

		static string Key(KeyCode k) => k == KeyCode.LeftArrow ? "left" : k == KeyCode.RightArrow ? "right" : k == KeyCode.UpArrow ? "up" : k == KeyCode.DownArrow ? "down" : k.ToString().ToLowerInvariant();
		/// <summary>
		/// A button or key name that is not known just reads as not held; Unity throws for a button
		/// name that is not set up in its input settings.
		/// </summary>
		public static bool GetButton(string name) => held.Contains(name.ToLowerInvariant());
		public static bool GetButtonDown(string name) => GetButton(name) && !heldBefore.Contains(name.ToLowerInvariant());
		public static bool GetButtonUp(string name) => !GetButton(name) && heldBefore.Contains(name.ToLowerInvariant());
		public static bool GetKey(string name) => GetButton(name);
		public static bool GetKey(KeyCode k) => GetButton(Key(k));
		public static bool GetKeyDown(KeyCode k) => GetButtonDown(Key(k));
		public static bool GetKeyDown(string name) => GetButtonDown(name);
		public static bool GetKeyUp(KeyCode k) => GetButtonUp(Key(k));
		/// <summary>
		/// The value jumps straight to -1, 0 or 1 with no easing, so GetAxis matches GetAxisRaw;
		/// Unity's GetAxis moves toward the pressed value over time by the axis's sensitivity and
		/// gravity settings.
		/// </summary>
		public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;
		public static float GetAxisRaw(string name) => GetAxis(name);

		public static int touchCount => touch == null ? 0 : 1;
		public static Touch[] touches => touch == null ? new Touch[0] : new[] { touch.Value };
		public static Touch GetTouch(int i) => touches[i];
		public static bool multiTouchEnabled { get; set; }
		public static Vector3 mousePosition => touch == null ? Vector3.zero : (Vector3)touch.Value.position;
		public static bool GetMouseButton(int b) => b == 0 && touch != null && touch.Value.phase != TouchPhase.Ended;
		public static bool GetMouseButtonDown(int b) => b == 0 && touch != null && touch.Value.phase == TouchPhase.Began;
		public static bool GetMouseButtonUp(int b) => b == 0 && touch != null && touch.Value.phase == TouchPhase.Ended;
		/// <summary>
		/// A fixed value, as if the device were upright and still; Unity reports the device's
		/// accelerometer.
		/// </summary>
		public static Vector3 acceleration => new Vector3(0, -1, 0);
	}
}
