// Stand-in for Unity's Camera (screen/world conversions for orthographic and perspective cameras), not the real engine.
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f, farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = Color.black;
		public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
		public Rect rect = new Rect(0, 0, 1, 1);

		public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
		/// <summary>
		/// The rect field is not used, so this is always the full screen width, and pixelHeight the
		/// full height. Unity gives the size in pixels of the camera's viewport rect.
		/// </summary>
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		public float aspect => (float)Screen.width / Screen.height;

		float HalfHeightAt(float depthAlongView) => orthographic ? orthographicSize : depthAlongView * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float h = HalfHeightAt(p.z);
			float vx = (p.x / Screen.width * 2f - 1f) * h * aspect;
			float vy = (p.y / Screen.height * 2f - 1f) * h;
			return transform.position + transform.rotation * new Vector3(vx, vy, p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			float h = HalfHeightAt(v.z);
			if (h == 0) h = 1e-6f;
			return new Vector3((v.x / (h * aspect) + 1f) * 0.5f * Screen.width, (v.y / h + 1f) * 0.5f * Screen.height, v.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z));
		public Vector3 WorldToViewportPoint(Vector3 w) { Vector3 s = WorldToScreenPoint(w); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }

		public Ray ScreenPointToRay(Vector3 p)
		{
			if (orthographic)
				return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
			Vector3 far = ScreenToWorldPoint(new Vector3(p.x, p.y, 1f));
			return new Ray(transform.position, far - transform.position);
		}
	}
}
