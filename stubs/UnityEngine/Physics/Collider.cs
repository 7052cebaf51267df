// Stand-in for Unity's 3D colliders: world bounds from their shape data and transform (no contact solving). Not the real engine.
namespace UnityEngine
{
	public class Collider : Behaviour
	{
		internal virtual Bounds localBounds => new Bounds(Vector3.zero, Vector3.zero);
		public Bounds bounds => Physics.WorldBounds(transform, localBounds);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Bounds localBounds => new Bounds(center, size);
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		internal override Bounds localBounds => sharedMesh != null ? sharedMesh.bounds : base.localBounds;
	}
}
