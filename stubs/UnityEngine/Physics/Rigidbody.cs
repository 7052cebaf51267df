// Stand-in for Unity's 3D Rigidbody: integrates gravity and velocity each fixed step (no collisions). Not the real engine.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Each fixed step adds gravity when enabled, zeroes frozen velocity axes, then moves the
	/// transform; unlike Unity, nothing collides.
	/// </summary>
	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public float mass { get; set; } = 1f;
		public bool useGravity { get; set; } = true;
		public RigidbodyConstraints constraints { get; set; }
		public CollisionDetectionMode collisionDetectionMode { get; set; }

		void FixedUpdate()
		{
			float dt = Time.fixedDeltaTime;
			Vector3 v = velocity;
			if (useGravity) v += Physics.gravity * dt;
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
			velocity = v;
			transform.position += v * dt;
		}
	}
}
