// Stand-in for Unity's 2D colliders: their shape data (World2D makes the fixtures) and bounds from their points, size or radius and the transform. Not the real engine.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
		public bool isTrigger { get; set; }
		internal virtual Bounds localBounds => new Bounds(offset, Vector3.zero);
		public Bounds bounds => Physics.WorldBounds(transform, localBounds);

		internal Bounds PointsBounds(Vector2[] points)
		{
			if (points == null || points.Length == 0) return new Bounds(offset, Vector3.zero);
			Bounds b = new Bounds(points[0] + offset, Vector3.zero);
			foreach (Vector2 p in points) b.Encapsulate(p + offset);
			return b;
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points { get; set; } = new Vector2[0];
		internal override Bounds localBounds => PointsBounds(points);
	}

	public class EdgeCollider2D : Collider2D
	{
		public Vector2[] points { get; set; } = new Vector2[0];
		internal override Bounds localBounds => PointsBounds(points);
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		internal override Bounds localBounds => new Bounds(offset, new Vector3(2 * radius, 2 * radius, 0));
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		internal override Bounds localBounds => new Bounds(offset, size);
	}
}
