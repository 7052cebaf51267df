// Stand-in for Unity's Rigidbody2D: velocity, mass, constraints and forces of a dynamic body, simulated by World2D each fixed step. Not the real engine.
using System;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }
	public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }
	public enum ForceMode2D { Force = 0, Impulse = 1 }

	public sealed class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }		// degrees per second
		public float mass { get; set; } = 1f;
		public float gravityScale { get; set; } = 1f;
		public RigidbodyConstraints2D constraints { get; set; }
		public CollisionDetectionMode2D collisionDetectionMode { get; set; }

		public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);
		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
		}
	}
}
