// Stand-in for Unity's 2D physics simulation, handed on to Aether.Physics2D: one world for the running scene, stepped each fixed step,
// with a body per Rigidbody2D (dynamic) or per Collider2D without one (static, following its transform), fixtures from the colliders,
// and the contact and trigger messages sent to the scripts of both objects. Not the real engine.
using System;
using System.Collections.Generic;
using System.Linq;
using nkast.Aether.Physics2D.Collision;
using nkast.Aether.Physics2D.Common;
using nkast.Aether.Physics2D.Common.Decomposition;
using nkast.Aether.Physics2D.Dynamics;
using nkast.Aether.Physics2D.Dynamics.Contacts;
using AVector2 = nkast.Aether.Physics2D.Common.Vector2;
using ATransform = nkast.Aether.Physics2D.Common.Transform;
using AetherCollision = nkast.Aether.Physics2D.Collision.Collision;

namespace UnityEngine
{
	internal static class World2D
	{
		// game units per Aether metre: Aether moves a body at most 2 m a step, and a page is about 195 units
		const float Scale = 10f;
		const float Friction = 0.4f;

		class Part { public float[] signature; public object points; public List<Fixture> fixtures = new List<Fixture>(); }
		class Entry
		{
			public Body body;
			public Rigidbody2D rb;
			public Transform transform;
			public Vector3 position;
			public float angle;
			public Dictionary<Collider2D, Part> parts = new Dictionary<Collider2D, Part>();
		}

		static World world = new World(AVector2.Zero);
		static Dictionary<Component, Entry> entries = new Dictionary<Component, Entry>();
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
		static HashSet<(Collider2D, Collider2D)> overlapping = new HashSet<(Collider2D, Collider2D)>();

		internal static void Reset()
		{
			world = new World(AVector2.Zero);
			entries.Clear(); touching.Clear(); overlapping.Clear();
		}

		internal static void Step(float dt)
		{
			Sync();
			foreach (Entry e in entries.Values.Where(e => e.rb != null))
			{
				Rigidbody2D rb = e.rb;
				Vector2 v = rb.velocity + Physics2D.gravity * rb.gravityScale * dt;
				if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0;
				if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0;
				e.body.FixedRotation = (rb.constraints & RigidbodyConstraints2D.FreezeRotation) != 0;
				if (e.body.Mass != rb.mass && rb.mass > 0) e.body.Mass = rb.mass;	// fixtures added reset it from their area
				e.body.LinearVelocity = new AVector2(v.x / Scale, v.y / Scale);
				e.body.AngularVelocity = e.body.FixedRotation ? 0 : rb.angularVelocity * Mathf.Deg2Rad;
			}
			world.Step(dt);
			foreach (Entry e in entries.Values.Where(e => e.rb != null)) WriteBack(e);
			Contacts();
			Triggers();
		}

		// ---------------------------------------------------------------- bodies and fixtures from the scene

		static void Sync()
		{
			Dictionary<Component, List<Collider2D>> live = new Dictionary<Component, List<Collider2D>>();
			foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>()) live[rb] = new List<Collider2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
			{
				if (!c.enabled) continue;
				Rigidbody2D rb = c.GetComponentInParent<Rigidbody2D>();
				Component key = rb != null && live.ContainsKey(rb) ? rb : c;
				if (!live.TryGetValue(key, out List<Collider2D> list)) live[key] = list = new List<Collider2D>();
				list.Add(c);
			}
			foreach (Component gone in entries.Keys.Where(k => !live.ContainsKey(k)).ToList())
			{
				world.Remove(entries[gone].body);
				entries.Remove(gone);
			}
			foreach (var kv in live)
			{
				Transform t = kv.Key.transform;
				if (!entries.TryGetValue(kv.Key, out Entry e))
				{
					e = new Entry { rb = kv.Key as Rigidbody2D, transform = t };
					e.body = world.CreateBody(AVector2.Zero, 0, e.rb != null ? BodyType.Dynamic : BodyType.Static);
					// Bodies stay awake for good here, while Unity lets a resting Rigidbody2D fall
					// asleep until something wakes it.
					e.body.SleepingAllowed = false;
					e.body.Tag = e;
					e.position = new Vector3(float.NaN, 0, 0);	// placed below
					entries[kv.Key] = e;
				}
				Vector3 p = t.position;
				float angle = Angle(t);
				// A transform moved by at most 0.001 units in x and y, and turned by at most
				// 0.0001 radians, leaves the body where it was here, while Unity follows any
				// change of the transform.
				if (!(Vector2.Distance(p, e.position) <= 1e-3f) || Math.Abs(angle - e.angle) > 1e-4f)
				{
					e.body.SetTransform(new AVector2(p.x / Scale, p.y / Scale), angle);
					e.position = p; e.angle = angle;
				}
				foreach (Collider2D c in e.parts.Keys.Where(c => !kv.Value.Contains(c)).ToList())
				{
					foreach (Fixture f in e.parts[c].fixtures) e.body.Remove(f);
					e.parts.Remove(c);
				}
				foreach (Collider2D c in kv.Value) Fixtures(e, c);
			}
		}

		// angle of the transform's x axis in the plane, radians
		static float Angle(Transform t) { Vector3 r = t.rotation * Vector3.right; return Mathf.Atan2(r.y, r.x); }

		// (re)builds the fixtures of a collider when its shape or its place on the body changed
		static void Fixtures(Entry e, Collider2D c)
		{
			// the collider's local plane in the body's frame: x axis, y axis, origin
			Matrix4x4 m = c.transform.localToWorldMatrix;
			float cos = Mathf.Cos(-e.angle), sin = Mathf.Sin(-e.angle);
			Vector2 R(float x, float y) => new Vector2(cos * x - sin * y, sin * x + cos * y);
			Vector2 ax = R(m.m00, m.m10), ay = R(m.m01, m.m11), o = R(m.m03 - e.position.x, m.m13 - e.position.y);
			Vector2 Local(Vector2 p) { p += c.offset; return o + ax * p.x + ay * p.y; }

			float[] signature;
			object points = null;
			switch (c)
			{
				case CircleCollider2D circle:
					Vector2 center = Local(Vector2.zero);
					signature = new[] { center.x, center.y, circle.radius * Mathf.Max(ax.magnitude, ay.magnitude), 0 };
					break;
				case BoxCollider2D box: signature = new[] { ax.x, ax.y, ay.x, ay.y, o.x, o.y, c.offset.x, c.offset.y, box.size.x, box.size.y, 1 }; break;
				case PolygonCollider2D poly: points = poly.points; signature = new[] { ax.x, ax.y, ay.x, ay.y, o.x, o.y, c.offset.x, c.offset.y, 2 }; break;
				case EdgeCollider2D edge: points = edge.points; signature = new[] { ax.x, ax.y, ay.x, ay.y, o.x, o.y, c.offset.x, c.offset.y, 3 }; break;
				default: return;
			}
			signature = signature.Append(c.isTrigger ? 1 : 0).ToArray();
			if (e.parts.TryGetValue(c, out Part part) && part.points == points && Same(part.signature, signature)) return;

			if (part != null) foreach (Fixture f in part.fixtures) e.body.Remove(f);
			part = e.parts[c] = new Part { signature = signature, points = points };
			Vertices Outline(IEnumerable<Vector2> pts) => new Vertices(pts.Select(p => { Vector2 l = Local(p) / Scale; return new AVector2(l.x, l.y); }));
			switch (c)
			{
				case CircleCollider2D _:
					if (signature[2] > 0) part.fixtures.Add(e.body.CreateCircle(signature[2] / Scale, 1f, new AVector2(signature[0] / Scale, signature[1] / Scale)));
					break;
				case BoxCollider2D box:
					Vector2 h = box.size / 2;
					part.fixtures.AddRange(Convex(e.body, Outline(new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) })));
					break;
				case PolygonCollider2D poly:
					part.fixtures.AddRange(Convex(e.body, Outline(poly.points)));
					break;
				case EdgeCollider2D edge:
					Vertices chain = new Vertices();
					foreach (AVector2 p in Outline(edge.points))
						if (chain.Count == 0 || (chain[chain.Count - 1] - p).Length() > nkast.Aether.Physics2D.Settings.LinearSlop) chain.Add(p);
					if (chain.Count >= 2) part.fixtures.Add(e.body.CreateChainShape(chain));
					break;
			}
			foreach (Fixture f in part.fixtures) { f.Tag = c; f.Friction = Friction; f.IsSensor = c.isTrigger; }
		}

		static bool Same(float[] a, float[] b) => a.Length == b.Length && a.Zip(b, (x, y) => Math.Abs(x - y) <= 1e-4f * (1 + Math.Abs(x))).All(s => s);

		// a polygon as convex pieces the world accepts (drawn outlines are often concave)
		static IEnumerable<Fixture> Convex(Body body, Vertices outline)
		{
			if (outline.Count < 3 || outline.GetArea() < 1e-5f) return Enumerable.Empty<Fixture>();
			outline.ForceCounterClockWise();
			List<Vertices> pieces = outline.Count <= nkast.Aether.Physics2D.Settings.MaxPolygonVertices && outline.IsConvex()
				? new List<Vertices> { outline }
				: Triangulate.ConvexPartition(outline, TriangulationAlgorithm.Bayazit, true, 0.001f);
			pieces = pieces.Where(v => v.Count >= 3 && v.GetArea() > 1e-5f).ToList();
			return pieces.Count > 0 ? body.CreateCompoundPolygon(pieces, 1f) : Enumerable.Empty<Fixture>();
		}

		static void WriteBack(Entry e)
		{
			Rigidbody2D rb = e.rb;
			Transform t = e.transform;
			Vector3 p = t.position;
			if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) == 0) p.x = e.body.Position.X * Scale;
			if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) == 0) p.y = e.body.Position.Y * Scale;
			t.position = p;
			if (!e.body.FixedRotation && Math.Abs(e.body.Rotation - e.angle) > 1e-6f)
				t.rotation = Quaternion.AngleAxis((e.body.Rotation - e.angle) * Mathf.Rad2Deg, Vector3.forward) * t.rotation;
			e.position = t.position;
			e.angle = Angle(t);
			Vector2 v = new Vector2(e.body.LinearVelocity.X, e.body.LinearVelocity.Y) * Scale;
			if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0;
			if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0;
			rb.velocity = v;
			rb.angularVelocity = e.body.AngularVelocity * Mathf.Rad2Deg;
		}

		// ---------------------------------------------------------------- messages

		static (Collider2D, Collider2D) Pair(Collider2D a, Collider2D b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

		// Enter on the first step of a contact, Stay on the next ones, Exit when it ends; the normal points toward the receiver
		static void Contacts()
		{
			Dictionary<(Collider2D, Collider2D), (Vector2 point, Vector2 normal)> now = new Dictionary<(Collider2D, Collider2D), (Vector2, Vector2)>();
			foreach (Contact ct in world.ContactList)
			{
				if (!ct.IsTouching || !ct.Enabled || ct.FixtureA.IsSensor || ct.FixtureB.IsSensor) continue;
				Collider2D a = (Collider2D)ct.FixtureA.Tag, b = (Collider2D)ct.FixtureB.Tag;
				if (a == b) continue;
				ct.GetWorldManifold(out AVector2 n, out FixedArray2<AVector2> points);
				// Only the manifold's first point is passed on, so each message carries one
				// ContactPoint2D, where Unity's Collision2D lists every point of the contact.
				Vector2 normal = new Vector2(n.X, n.Y), point = new Vector2(points[0].X, points[0].Y) * Scale;
				var key = Pair(a, b);
				if (!now.ContainsKey(key)) now[key] = (point, key.Item1 == a ? normal : -normal);
			}
			foreach (var kv in now)
			{
				string message = touching.Contains(kv.Key) ? "OnCollisionStay2D" : "OnCollisionEnter2D";
				(Collider2D a, Collider2D b) = kv.Key;
				Send(a, message, new Collision2D { collider = b, contacts = new[] { new ContactPoint2D { point = kv.Value.point, normal = -kv.Value.normal } } });
				Send(b, message, new Collision2D { collider = a, contacts = new[] { new ContactPoint2D { point = kv.Value.point, normal = kv.Value.normal } } });
			}
			foreach (var (a, b) in touching.Where(k => !now.ContainsKey(k)).ToList())
			{
				Send(a, "OnCollisionExit2D", new Collision2D { collider = b });
				Send(b, "OnCollisionExit2D", new Collision2D { collider = a });
			}
			touching = new HashSet<(Collider2D, Collider2D)>(now.Keys);
		}

		// a trigger collider overlapping another collider: OnTriggerEnter2D(other) on both objects, once per overlap
		static void Triggers()
		{
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			foreach (Fixture f in entries.Values.SelectMany(e => e.parts.Values).SelectMany(p => p.fixtures).Where(f => f.IsSensor))
			{
				f.Body.GetTransform(out ATransform xfA);
				for (int i = 0; i < f.ProxyCount; i++)
				{
					f.GetAABB(out AABB box, i);
					world.QueryAABB(g =>
					{
						// Two colliders with no Rigidbody2D between them still make a trigger pair
						// here; Unity sends no trigger message when neither object has a
						// Rigidbody2D.
						if (g.Body == f.Body || g.Tag == f.Tag) return true;
						g.Body.GetTransform(out ATransform xfB);
						for (int j = 0; j < g.ProxyCount; j++)
							if (AetherCollision.TestOverlap(f.Shape, i, g.Shape, j, ref xfA, ref xfB)) { now.Add(Pair((Collider2D)f.Tag, (Collider2D)g.Tag)); break; }
						return true;
					}, ref box);
				}
			}
			foreach (var (a, b) in now.Where(k => !overlapping.Contains(k)).ToList())
			{
				Send(a, "OnTriggerEnter2D", b);
				Send(b, "OnTriggerEnter2D", a);
			}
			// An overlap that goes on or ends sends nothing here, unlike Unity, which also calls
			// OnTriggerStay2D on each step and OnTriggerExit2D when the overlap ends.
			overlapping = now;
		}

		// to every script of the collider's object (and of its body's object), enabled or not, as the engine does
		static void Send(Collider2D c, string message, object value)
		{
			if (c.destroyed || c.gameObject == null || !c.gameObject.activeInHierarchy) return;
			List<GameObject> targets = new List<GameObject> { c.gameObject };
			Rigidbody2D rb = c.GetComponentInParent<Rigidbody2D>();
			if (rb != null && rb.gameObject != c.gameObject) targets.Add(rb.gameObject);
			foreach (GameObject g in targets)
				foreach (MonoBehaviour mb in g.GetComponents<MonoBehaviour>())
					if (!mb.destroyed) Runtime.Send(mb, message, value);
		}
	}
}
