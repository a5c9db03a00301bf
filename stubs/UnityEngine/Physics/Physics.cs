// Stand-in of the engine's Physics, RaycastHit, Collision and ContactPoint (UnityEngine, old 3.x/4.x API),
// written from their callers in src/. Queries and contacts go against the enabled colliders of active objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Vector3 hitPoint, hitNormal;
		internal float hitDistance;
		internal Collider hitCollider;

		public Vector3 point { get { return hitPoint; } }
		public Vector3 normal { get { return hitNormal; } }
		public float distance { get { return hitDistance; } }
		public Collider collider { get { return hitCollider; } }
		public Rigidbody rigidbody { get { return hitCollider != null ? hitCollider.attachedRigidbody : null; } }
		// The transform of the rigidbody hit, or of the collider when it has none.
		public Transform transform
		{
			get
			{
				Rigidbody rb = rigidbody;
				return rb != null ? rb.transform : hitCollider != null ? hitCollider.transform : null;
			}
		}
	}

	public struct ContactPoint
	{
		internal Vector3 contactPoint, contactNormal;
		public Vector3 point { get { return contactPoint; } }
		// Points from the other collider's surface toward the receiver.
		public Vector3 normal { get { return contactNormal; } }
	}

	// What a receiver of OnCollisionEnter / OnCollisionExit is told about the other collider.
	public class Collision
	{
		internal Collider other;
		internal Vector3 relative;
		internal ContactPoint[] points;

		public Collider collider { get { return other; } }
		public GameObject gameObject { get { return other.gameObject; } }
		public Rigidbody rigidbody { get { return other.attachedRigidbody; } }
		public Vector3 relativeVelocity { get { return relative; } }
		public ContactPoint[] contacts { get { return points; } }
	}

	public static class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);
		const int AllLayers = -1;
		// Colliders this close count as touching (a body at rest sits just above what holds it).
		const float contactSkin = 0.01f;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		static readonly HashSet<long> ignored = new HashSet<long>();
		static Dictionary<long, Touch> touching = new Dictionary<long, Touch>();

		// A collider as it stands at the moment: its world shape and bounds and its rigidbody.
		internal class Entry
		{
			public Collider collider;
			public Shape shape;
			public Bounds bounds;
			public Rigidbody body;
			public bool mover { get { return body != null || collider is CharacterController; } }

			public bool Refresh()
			{
				body = collider.attachedRigidbody;
				if (!collider.WorldShape(out shape)) return false;
				bounds = shape.Bounds();
				return true;
			}
		}

		internal struct Hit
		{
			public Collider collider;
			public Vector3 point, normal;
			public Shape shape;
		}

		class Touch
		{
			public Entry a, b;
			public bool trigger;
		}

		internal static void Reset()
		{
			ignored.Clear();
			touching.Clear();
			gravity = new Vector3(0f, -9.81f, 0f);
		}

		static long Key(Collider a, Collider b)
		{
			long x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2)
		{
			if (collider1 != null && collider2 != null) ignored.Add(Key(collider1, collider2));
		}

		// The enabled colliders of active objects in the layers of the mask.
		static IEnumerable<Collider> Live(int layerMask)
		{
			foreach (GameObject go in GameObject.all)
			{
				if (go.destroyed || ((1 << go.layer) & layerMask) == 0 || !go.activeInHierarchy) continue;
				foreach (Component c in go.components)
					if (c is Collider col && !col.destroyed && col.enabled) yield return col;
			}
		}

		internal static List<Entry> Snapshot()
		{
			List<Entry> list = new List<Entry>();
			foreach (Collider c in Live(AllLayers))
			{
				Entry e = new Entry { collider = c };
				if (e.Refresh()) list.Add(e);
			}
			return list;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero) return false;
			Ray ray = new Ray(origin, dir);
			float best = distance;
			bool any = false;
			foreach (Collider c in Live(layerMask))
			{
				if (!c.WorldShape(out Shape s) || !s.Bounds().IntersectRay(ray, out float enter) || enter > best) continue;
				if (!s.Raycast(origin, dir, out float t, out Vector3 n) || t > best) continue;
				best = t;
				any = true;
				hitInfo = new RaycastHit { hitPoint = origin + dir * t, hitNormal = n, hitDistance = t, hitCollider = c };
			}
			return any;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(origin, direction, out RaycastHit _, distance, layerMask);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(start, end - start, out RaycastHit _, (end - start).magnitude, layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			Shape sphere = Shape.Capsule(position, position, radius);
			Bounds reach = sphere.Bounds();
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Live(layerMask))
				if (c.WorldShape(out Shape s) && s.Bounds().Intersects(reach) && Shape.Overlap(sphere, s, 0f)) found.Add(c);
			return found.ToArray();
		}

		static bool IsUnder(Transform t, Transform root)
		{
			for (Transform x = t; (object)x != null; x = x.parentRef)
				if ((object)x == root) return true;
			return false;
		}

		// Whether a collider stops the mover: not a trigger, not moving along with it (its own
		// children, or a moving body it hangs from), not ignored.
		static bool Blocks(Entry e, Transform mover, List<Collider> moving)
		{
			if (e.collider.isTrigger || moving.Contains(e.collider)) return false;
			if (IsUnder(e.collider.transform, mover) || (e.mover && IsUnder(mover, e.collider.transform))) return false;
			foreach (Collider m in moving)
				if (ignored.Contains(Key(m, e.collider))) return false;
			return true;
		}

		static Entry FirstTouch(List<Shape> shapes, List<Bounds> bounds, Vector3 offset, List<Entry> blockers, out int index)
		{
			for (int i = 0; i < shapes.Count; i++)
			{
				Bounds b = bounds[i];
				b.center += offset;
				foreach (Entry e in blockers)
					if (e.bounds.Intersects(b) && Shape.Overlap(shapes[i].Moved(offset), e.shape, 0f)) { index = i; return e; }
			}
			index = -1;
			return null;
		}

		// Moves the mover (whose colliders are moving) by motion, stopping where it would enter a
		// collider and sliding the rest of the way along it; returns what it hit. Colliders it
		// already overlaps only keep it from going deeper. The motion is tried in steps no longer
		// than half the mover's thickness, so it cannot pass through a thin collider.
		internal static List<Hit> Sweep(Transform mover, List<Collider> moving, Vector3 motion, List<Entry> world)
		{
			List<Hit> hits = new List<Hit>();
			List<Shape> shapes = new List<Shape>();
			List<Bounds> bounds = new List<Bounds>();
			foreach (Collider c in moving)
				if (c.WorldShape(out Shape s)) { shapes.Add(s); bounds.Add(s.Bounds()); }
			if (shapes.Count == 0 || motion.sqrMagnitude < 1e-14f) { mover.position += motion; return hits; }
			Bounds reach = bounds[0];
			float step = float.MaxValue;
			for (int i = 0; i < shapes.Count; i++) { reach.Encapsulate(bounds[i]); step = Math.Min(step, shapes[i].Thickness()); }
			reach.Expand(2f * motion.magnitude);
			step = Math.Max(step * 0.5f, 0.01f);

			List<Entry> blockers = new List<Entry>();
			foreach (Entry e in world)
			{
				if (!e.bounds.Intersects(reach) || !Blocks(e, mover, moving)) continue;
				Entry inside = FirstTouch(shapes, bounds, Vector3.zero, new List<Entry> { e }, out int k);
				if (inside == null) { blockers.Add(e); continue; }
				Vector3 p = e.shape.SurfacePoint(shapes[k].center, out Vector3 n);
				float into = Vector3.Dot(motion, n);
				if (into >= 0f) continue;
				motion -= n * into;
				hits.Add(new Hit { collider = e.collider, point = p, normal = n, shape = shapes[k] });
			}

			Vector3 moved = Vector3.zero;
			for (int pass = 0; pass < 4 && motion.sqrMagnitude > 1e-14f; pass++)
			{
				int steps = Mathf.Clamp(Mathf.CeilToInt(motion.magnitude / step), 1, 256);
				float lo = 0f, hi = 1f;
				int k = -1;
				Entry blocker = null;
				for (int i = 1; i <= steps && blocker == null; i++)
				{
					blocker = FirstTouch(shapes, bounds, moved + motion * ((float)i / steps), blockers, out k);
					if (blocker != null) { lo = (float)(i - 1) / steps; hi = (float)i / steps; }
				}
				if (blocker == null) { moved += motion; break; }
				for (int i = 0; i < 20; i++)
				{
					float mid = (lo + hi) * 0.5f;
					Entry e = FirstTouch(shapes, bounds, moved + motion * mid, blockers, out int km);
					if (e != null) { hi = mid; blocker = e; k = km; } else lo = mid;
				}
				moved += motion * lo;
				Shape at = shapes[k].Moved(moved);
				Vector3 p = blocker.shape.SurfacePoint(at.center, out Vector3 n);
				hits.Add(new Hit { collider = blocker.collider, point = p, normal = n, shape = at });
				motion *= 1f - lo;
				float into = Vector3.Dot(motion, n);
				if (into < 0f) motion -= n * into;
			}
			mover.position += moved;
			return hits;
		}

		static int Depth(Transform t)
		{
			int d = 0;
			for (Transform x = t.parentRef; (object)x != null; x = x.parentRef) d++;
			return d;
		}

		// One fixed step: constant forces, then each rigidbody (parents first) moves, then the
		// trigger and collision messages of the pairs that began or stopped touching.
		internal static void Simulate(float dt)
		{
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (GameObject go in GameObject.all.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components)
				{
					if (c is Rigidbody rb && !rb.destroyed) bodies.Add(rb);
					if (c is ConstantForce cf && !cf.destroyed && cf.enabled)
					{
						Rigidbody target = go.GetComponent<Rigidbody>();
						Vector3 f = cf.force + cf.transform.rotation * cf.relativeForce;
						if (target != null && f != Vector3.zero) target.AddForce(f);
					}
				}
			}
			bodies = bodies.OrderBy(b => Depth(b.transform)).ToList();
			Vector3[] positions = bodies.Select(b => b.transform.position).ToArray();
			Quaternion[] rotations = bodies.Select(b => b.transform.rotation).ToArray();
			List<Entry> world = Snapshot();
			for (int i = 0; i < bodies.Count; i++)
			{
				bodies[i].Step(dt, world, positions[i], rotations[i]);
				foreach (Entry e in world)
					if (e.body == (object)bodies[i]) e.Refresh();
			}
			Contacts(world);
		}

		static bool Dynamic(Rigidbody body) { return body != null && !body.isKinematic; }

		static bool Live(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

		// Trigger pairs: a trigger and another collider, one of them with a rigidbody or a
		// character controller. Collision pairs: two solid colliders, one with a non-kinematic
		// rigidbody. Exits are not sent for a collider that was destroyed, disabled or deactivated.
		static void Contacts(List<Entry> world)
		{
			Dictionary<long, Touch> now = new Dictionary<long, Touch>();
			for (int i = 0; i < world.Count; i++)
			{
				Entry a = world[i];
				if (!a.mover) continue;
				for (int j = 0; j < world.Count; j++)
				{
					Entry b = world[j];
					if (i == j || (b.mover && j < i)) continue;
					if (a.body != null && a.body == (object)b.body) continue;
					bool trigger = a.collider.isTrigger || b.collider.isTrigger;
					if (!trigger && !Dynamic(a.body) && !Dynamic(b.body)) continue;
					long key = Key(a.collider, b.collider);
					if (ignored.Contains(key)) continue;
					float skin = trigger ? 0f : contactSkin;
					Bounds near = a.bounds;
					near.Expand(2f * skin);
					if (!near.Intersects(b.bounds) || !Shape.Overlap(a.shape, b.shape, skin)) continue;
					now[key] = new Touch { a = a, b = b, trigger = trigger };
				}
			}
			Dictionary<long, Touch> before = touching;
			touching = now;
			foreach (KeyValuePair<long, Touch> old in before)
			{
				if (now.TryGetValue(old.Key, out Touch t) && t.trigger == old.Value.trigger) continue;
				Collider a = old.Value.a.collider, b = old.Value.b.collider;
				if (!Live(a) || !Live(b)) continue;
				if (old.Value.trigger) { Send(a, "OnTriggerExit", b); Send(b, "OnTriggerExit", a); }
				else { Send(a, "OnCollisionExit", Describe(b, a, null)); Send(b, "OnCollisionExit", Describe(a, b, null)); }
			}
			foreach (KeyValuePair<long, Touch> pair in now.ToArray())
			{
				if (before.TryGetValue(pair.Key, out Touch t) && t.trigger == pair.Value.trigger) continue;
				Entry a = pair.Value.a, b = pair.Value.b;
				if (!Live(a.collider) || !Live(b.collider)) { now.Remove(pair.Key); continue; }
				if (pair.Value.trigger)
				{
					Send(a.collider, "OnTriggerEnter", b.collider);
					if (Live(b.collider) && Live(a.collider)) Send(b.collider, "OnTriggerEnter", a.collider);
				}
				else
				{
					Send(a.collider, "OnCollisionEnter", Describe(b.collider, a.collider, Contact(b, a)));
					if (Live(b.collider) && Live(a.collider)) Send(b.collider, "OnCollisionEnter", Describe(a.collider, b.collider, Contact(a, b)));
				}
			}
		}

		// Where the other collider touches the receiver: the other's surface point nearest the
		// receiver, its normal pointing at the receiver.
		static ContactPoint[] Contact(Entry other, Entry receiver)
		{
			Vector3 p = other.shape.SurfacePoint(receiver.shape.center, out Vector3 n);
			return new[] { new ContactPoint { contactPoint = p, contactNormal = n } };
		}

		static Vector3 VelocityOf(Collider c)
		{
			Rigidbody rb = c.attachedRigidbody;
			if (rb != null) return rb.impactVelocity;
			return c is CharacterController cc ? cc.velocity : Vector3.zero;
		}

		static Collision Describe(Collider other, Collider receiver, ContactPoint[] contacts)
		{
			return new Collision { other = other, relative = VelocityOf(other) - VelocityOf(receiver), points = contacts ?? new ContactPoint[0] };
		}

		// To the collider's object, and to its rigidbody's object when that is another one.
		static void Send(Collider receiver, string message, object value)
		{
			GameObject go = receiver.gameObject;
			Rigidbody rb = receiver.attachedRigidbody;
			Messages.Send(go, message, value, true, SendMessageOptions.DontRequireReceiver);
			if (rb != null && rb.gameObject != go && !rb.gameObject.destroyed)
				Messages.Send(rb.gameObject, message, value, true, SendMessageOptions.DontRequireReceiver);
		}
	}
}
