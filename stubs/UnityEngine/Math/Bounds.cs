// Stand-in of the engine's Bounds, written from its callers.
using System;

namespace UnityEngine
{
	public struct Bounds
	{
		Vector3 m_Center, m_Extents;

		public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

		public Vector3 center { get => m_Center; set => m_Center = value; }
		public Vector3 extents { get => m_Extents; set => m_Extents = value; }
		public Vector3 size { get => m_Extents * 2f; set => m_Extents = value * 0.5f; }
		public Vector3 min { get => m_Center - m_Extents; set => SetMinMax(value, max); }
		public Vector3 max { get => m_Center + m_Extents; set => SetMinMax(min, value); }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			m_Extents = (max - min) * 0.5f;
			m_Center = min + m_Extents;
		}

		public void Encapsulate(Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));

		public void Encapsulate(Bounds bounds)
		{
			Encapsulate(bounds.m_Center - bounds.m_Extents);
			Encapsulate(bounds.m_Center + bounds.m_Extents);
		}

		public void Expand(float amount) { amount *= 0.5f; m_Extents += new Vector3(amount, amount, amount); }
		public void Expand(Vector3 amount) { m_Extents += amount * 0.5f; }

		public bool Contains(Vector3 p)
		{
			Vector3 lo = min, hi = max;
			return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
		}

		public bool Intersects(Bounds b)
		{
			Vector3 lo = min, hi = max, blo = b.min, bhi = b.max;
			return lo.x <= bhi.x && hi.x >= blo.x && lo.y <= bhi.y && hi.y >= blo.y && lo.z <= bhi.z && hi.z >= blo.z;
		}

		public bool IntersectRay(Ray ray) => IntersectRay(ray, out _);

		// Slab test. distance is where the ray enters the box; negative when the origin is inside.
		public bool IntersectRay(Ray ray, out float distance)
		{
			Vector3 o = ray.origin, d = ray.direction, lo = min, hi = max;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) { distance = 0f; return false; }
					continue;
				}
				float inv = 1f / d[i];
				float t1 = (lo[i] - o[i]) * inv, t2 = (hi[i] - o[i]) * inv;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > tmin) tmin = t1;
				if (t2 < tmax) tmax = t2;
			}
			if (tmax < tmin || tmax < 0f) { distance = 0f; return false; }
			distance = tmin;
			return true;
		}

		public override string ToString() => "Center: " + m_Center + ", Extents: " + m_Extents;
	}
}
