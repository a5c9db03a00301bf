// Stand-in of the engine's Collider, BoxCollider, CapsuleCollider, MeshCollider, CharacterController,
// PhysicMaterial and CollisionFlags (UnityEngine, old 3.x/4.x API), written from their callers in src/.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class PhysicMaterial : Object { }

	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public PhysicMaterial material { get; set; }

		// The rigidbody on this object or the nearest parent that has one.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		public Bounds bounds
		{
			get { return WorldShape(out Shape s) ? s.Bounds() : new Bounds(transform.position, Vector3.zero); }
		}

		internal virtual bool WorldShape(out Shape shape) { shape = default(Shape); return false; }

		// The transform's world frame: a local point's world position, the world unit directions of
		// the local axes and the world lengths of the local unit axes.
		internal Vector3 Frame(Vector3 localPoint, out Vector3 ax, out Vector3 ay, out Vector3 az, out Vector3 scale)
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			ax = new Vector3(m.m00, m.m10, m.m20);
			ay = new Vector3(m.m01, m.m11, m.m21);
			az = new Vector3(m.m02, m.m12, m.m22);
			scale = new Vector3(ax.magnitude, ay.magnitude, az.magnitude);
			if (scale.x < 1e-6f || scale.y < 1e-6f || scale.z < 1e-6f)
			{
				Quaternion r = transform.rotation;
				ax = r * Vector3.right;
				ay = r * Vector3.up;
				az = r * Vector3.forward;
			}
			else
			{
				ax /= scale.x;
				ay /= scale.y;
				az /= scale.z;
			}
			return m.MultiplyPoint3x4(localPoint);
		}

		internal Shape BoxShape(Vector3 localCenter, Vector3 localSize)
		{
			Vector3 c = Frame(localCenter, out Vector3 ax, out Vector3 ay, out Vector3 az, out Vector3 scale);
			Vector3 half = Vector3.Scale(localSize * 0.5f, scale);
			return Shape.Box(c, ax, ay, az, new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z)));
		}

		// A capsule along local axis direction (0 x, 1 y, 2 z; upright: the world y axis), its
		// radius scaled by the larger of the two other axes, its height (never below the diameter)
		// by its own axis.
		internal Shape CapsuleShape(Vector3 center, float radius, float height, int direction, bool upright)
		{
			Vector3 c = Frame(center, out Vector3 ax, out Vector3 ay, out Vector3 az, out Vector3 scale);
			float r = Math.Abs(radius) * Math.Max(scale[(direction + 1) % 3], scale[(direction + 2) % 3]);
			float halfHeight = Math.Max(Math.Abs(height) * scale[direction] * 0.5f, r);
			Vector3 axis = upright ? Vector3.up : direction == 0 ? ax : direction == 1 ? ay : az;
			return Shape.Capsule(c - axis * (halfHeight - r), c + axis * (halfHeight - r), r);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override bool WorldShape(out Shape shape)
		{
			shape = BoxShape(center, size);
			return true;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		internal override bool WorldShape(out Shape shape)
		{
			shape = CapsuleShape(center, radius, height, direction, false);
			return true;
		}
	}

	// Collides as the box of its mesh's bounds.
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		public bool smoothSphereCollisions;

		internal override bool WorldShape(out Shape shape)
		{
			shape = default(Shape);
			if (sharedMesh == null) return false;
			Bounds b = sharedMesh.bounds;
			shape = BoxShape(b.center, b.size);
			return true;
		}
	}

	// An upright capsule moved by Move, which stops at the colliders it would enter and slides
	// along them.
	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		[NonSerialized] Vector3 lastVelocity;

		public Vector3 velocity { get { return lastVelocity; } }

		internal override bool WorldShape(out Shape shape)
		{
			shape = CapsuleShape(center, radius, height, 1, true);
			return true;
		}

		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 start = transform.position;
			CollisionFlags flags = CollisionFlags.None;
			foreach (Physics.Hit hit in Physics.Sweep(transform, new List<Collider> { this }, motion, Physics.Snapshot()))
			{
				if (hit.point.y < hit.shape.a.y - 1e-4f) flags |= CollisionFlags.Below;
				else if (hit.point.y > hit.shape.b.y + 1e-4f) flags |= CollisionFlags.Above;
				else flags |= CollisionFlags.Sides;
			}
			lastVelocity = Time.deltaTime > 0f ? (transform.position - start) / Time.deltaTime : Vector3.zero;
			return flags;
		}
	}
}
