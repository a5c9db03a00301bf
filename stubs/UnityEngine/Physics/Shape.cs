// Stand-in of the engine's collision geometry (UnityEngine, old 3.x/4.x API), written from its callers in src/:
// a collider's world shape is an oriented box or a capsule (a sphere when its two ends meet).
using System;

namespace UnityEngine
{
	struct Shape
	{
		public bool box;
		public Vector3 center;
		public Vector3 ax, ay, az;
		public Vector3 half;
		public Vector3 a, b;
		public float radius;

		// A box from its centre, its unit axes and its half extents along them.
		public static Shape Box(Vector3 center, Vector3 ax, Vector3 ay, Vector3 az, Vector3 half)
		{
			return new Shape { box = true, center = center, ax = ax, ay = ay, az = az, half = half };
		}

		public static Shape Capsule(Vector3 a, Vector3 b, float radius)
		{
			return new Shape { center = (a + b) * 0.5f, a = a, b = b, radius = radius };
		}

		public Shape Moved(Vector3 offset)
		{
			Shape s = this;
			s.center += offset;
			s.a += offset;
			s.b += offset;
			return s;
		}

		Vector3 Axis(int i) { return i == 0 ? ax : i == 1 ? ay : az; }
		Vector3 Spread(Vector3 n) { return new Vector3(Math.Abs(Vector3.Dot(ax, n)), Math.Abs(Vector3.Dot(ay, n)), Math.Abs(Vector3.Dot(az, n))); }
		Vector3 ToLocal(Vector3 v) { return new Vector3(Vector3.Dot(v, ax), Vector3.Dot(v, ay), Vector3.Dot(v, az)); }
		Vector3 ToWorld(Vector3 v) { return ax * v.x + ay * v.y + az * v.z; }
		Vector3 Local(Vector3 p) { return ToLocal(p - center); }

		public Bounds Bounds()
		{
			Bounds result = new Bounds();
			if (box)
			{
				result.center = center;
				result.extents = new Vector3(
					Math.Abs(ax.x) * half.x + Math.Abs(ay.x) * half.y + Math.Abs(az.x) * half.z,
					Math.Abs(ax.y) * half.x + Math.Abs(ay.y) * half.y + Math.Abs(az.y) * half.z,
					Math.Abs(ax.z) * half.x + Math.Abs(ay.z) * half.y + Math.Abs(az.z) * half.z);
			}
			else
			{
				Vector3 r = new Vector3(radius, radius, radius);
				result.SetMinMax(Vector3.Min(a, b) - r, Vector3.Max(a, b) + r);
			}
			return result;
		}

		// The smallest thickness of the shape.
		public float Thickness()
		{
			return box ? 2f * Math.Min(half.x, Math.Min(half.y, half.z)) : 2f * radius;
		}

		Vector3 OnSegment(Vector3 p)
		{
			Vector3 ab = b - a;
			float len2 = ab.sqrMagnitude;
			if (len2 < 1e-12f) return a;
			return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
		}

		// Distance from a point to the solid (0 inside).
		public float Distance(Vector3 p)
		{
			if (!box) return Math.Max(0f, (p - OnSegment(p)).magnitude - radius);
			Vector3 l = Local(p);
			float dx = Math.Max(Math.Abs(l.x) - half.x, 0f), dy = Math.Max(Math.Abs(l.y) - half.y, 0f), dz = Math.Max(Math.Abs(l.z) - half.z, 0f);
			return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
		}

		// The point of the surface nearest p, and the outward surface normal there.
		public Vector3 SurfacePoint(Vector3 p, out Vector3 normal)
		{
			if (!box)
			{
				Vector3 s = OnSegment(p);
				Vector3 d = p - s;
				if (d.sqrMagnitude < 1e-12f)
				{
					Vector3 axis = b - a;
					d = axis.sqrMagnitude < 1e-12f ? Vector3.up : Vector3.Cross(axis, Math.Abs(axis.y) < 0.9f * axis.magnitude ? Vector3.up : Vector3.right);
				}
				normal = d / d.magnitude;
				return s + normal * radius;
			}
			Vector3 l = Local(p);
			Vector3 c = new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z));
			Vector3 n = l - c;
			if (n.sqrMagnitude > 1e-14f) n = n / n.magnitude;
			else
			{
				int face = 0;
				float least = float.MaxValue;
				for (int i = 0; i < 3; i++)
					if (half[i] - Math.Abs(l[i]) < least) { least = half[i] - Math.Abs(l[i]); face = i; }
				float sign = l[face] < 0f ? -1f : 1f;
				c[face] = sign * half[face];
				n = Vector3.zero;
				n[face] = sign;
			}
			normal = ToWorld(n);
			return center + ToWorld(c);
		}

		// Where a ray (unit direction) enters the shape; a ray starting inside does not hit it.
		public bool Raycast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			if (box)
			{
				Vector3 o = Local(origin), d = ToLocal(direction);
				float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
				int face = 0;
				for (int i = 0; i < 3; i++)
				{
					if (Math.Abs(d[i]) < 1e-9f)
					{
						if (o[i] < -half[i] || o[i] > half[i]) return false;
						continue;
					}
					float t1 = (-half[i] - o[i]) / d[i], t2 = (half[i] - o[i]) / d[i];
					if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
					if (t1 > tmin) { tmin = t1; face = i; }
					if (t2 < tmax) tmax = t2;
				}
				if (tmax < tmin || tmin < 0f) return false;
				Vector3 n = Vector3.zero;
				n[face] = d[face] > 0f ? -1f : 1f;
				distance = tmin;
				normal = ToWorld(n);
				return true;
			}
			if (Distance(origin) <= 0f) return false;
			float best = float.PositiveInfinity;
			SphereHit(origin, direction, a, ref best);
			SphereHit(origin, direction, b, ref best);
			Vector3 axis = b - a;
			float length = axis.magnitude;
			if (length > 1e-6f)
			{
				Vector3 u = axis / length, oa = origin - a;
				Vector3 dp = direction - u * Vector3.Dot(direction, u), op = oa - u * Vector3.Dot(oa, u);
				float qa = Vector3.Dot(dp, dp), qb = Vector3.Dot(op, dp), qc = Vector3.Dot(op, op) - radius * radius;
				float disc = qb * qb - qa * qc;
				if (qa > 1e-12f && disc >= 0f)
				{
					float t = (-qb - (float)Math.Sqrt(disc)) / qa;
					float s = Vector3.Dot(oa + direction * t, u);
					if (t >= 0f && s >= 0f && s <= length && t < best) best = t;
				}
			}
			if (float.IsPositiveInfinity(best)) return false;
			distance = best;
			Vector3 p = origin + direction * best;
			SurfacePoint(p, out normal);
			return true;
		}

		void SphereHit(Vector3 origin, Vector3 direction, Vector3 c, ref float best)
		{
			Vector3 oc = origin - c;
			float hb = Vector3.Dot(oc, direction), hc = oc.sqrMagnitude - radius * radius;
			float disc = hb * hb - hc;
			if (disc < 0f) return;
			float t = -hb - (float)Math.Sqrt(disc);
			if (t >= 0f && t < best) best = t;
		}

		// Least distance from the segment p-q to the solid (distance to a convex solid is convex
		// along the segment, so a ternary search finds it).
		float SegmentDistance(Vector3 p, Vector3 q)
		{
			if ((q - p).sqrMagnitude < 1e-12f) return Distance(p);
			float lo = 0f, hi = 1f;
			for (int i = 0; i < 40; i++)
			{
				float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
				if (Distance(p + (q - p) * m1) <= Distance(p + (q - p) * m2)) hi = m2; else lo = m1;
			}
			return Math.Min(Distance(p + (q - p) * lo), Math.Min(Distance(p), Distance(q)));
		}

		// Whether two shapes overlap, or come within skin of each other.
		public static bool Overlap(Shape s, Shape t, float skin)
		{
			if (!s.box) return t.SegmentDistance(s.a, s.b) <= s.radius + skin;
			if (!t.box) return s.SegmentDistance(t.a, t.b) <= t.radius + skin;
			// Two boxes: separating axis test over the 15 axes.
			Vector3 between = t.center - s.center;
			for (int i = 0; i < 15; i++)
			{
				Vector3 l = i < 3 ? s.Axis(i) : i < 6 ? t.Axis(i - 3) : Vector3.Cross(s.Axis((i - 6) / 3), t.Axis((i - 6) % 3));
				float len = l.magnitude;
				if (len < 1e-5f) continue;
				Vector3 n = l / len;
				float reach = skin + Vector3.Dot(s.half, s.Spread(n)) + Vector3.Dot(t.half, t.Spread(n));
				if (Math.Abs(Vector3.Dot(between, n)) > reach) return false;
			}
			return true;
		}
	}
}
