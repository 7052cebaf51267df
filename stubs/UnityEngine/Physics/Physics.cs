// Stand-in for Unity's Physics and Physics2D queries and settings, hit and collision records, physic material. Raycasts test collider bounds. Not the real engine.
namespace UnityEngine
{
	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		// Nearest enabled collider of an active object whose world bounds the ray crosses within maxDistance
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || !c.bounds.IntersectRay(ray, out float d) || d > maxDistance) continue;
				if (found && d >= hitInfo.distance) continue;
				hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
				found = true;
			}
			return found;
		}

		// Axis-aligned world box around a local box moved by the transform
		internal static Bounds WorldBounds(Transform t, Bounds local)
		{
			Matrix4x4 m = t.localToWorldMatrix;
			Vector3 mn = local.min, mx = local.max;
			Bounds b = new Bounds(m.MultiplyPoint3x4(mn), Vector3.zero);
			for (int i = 1; i < 8; i++)
				b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z)));
			return b;
		}
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Transform transform => collider != null ? collider.transform : null;
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
	}

	public struct ContactPoint2D
	{
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject => collider != null ? collider.gameObject : null;
		public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public GameObject gameObject => collider != null ? collider.gameObject : null;
		public ContactPoint2D[] contacts { get; internal set; } = new ContactPoint2D[0];
	}

	public class PhysicMaterial : Object { }
}
