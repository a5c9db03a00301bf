using UnityEngine;

/// <summary>
/// A Catmull-Rom spline through four points: t runs from 0 at p0 to 1 at p3, a third of it for
/// each span between neighbouring points, and the end points stand in for their missing outer
/// neighbours.
/// </summary>
public static class Catmullrom
{
	/// <summary>
	/// The spline parameter for elapsed seconds of a duration-long run, clamped to 0..1.
	/// </summary>
	public static float time(float duration, float elapsed)
	{
		return Mathf.Clamp01(elapsed / duration);
	}

	public static Vector3 Interpolate(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
	{
		Vector3[] points = { p0, p0, p1, p2, p3, p3 };
		float span = Mathf.Clamp01(t) * 3f;
		int i = Mathf.Min((int)span, 2);
		return Segment(span - i, points[i], points[i + 1], points[i + 2], points[i + 3]);
	}

	// The span from b to c, with a and d giving the tangents there.
	static Vector3 Segment(float u, Vector3 a, Vector3 b, Vector3 c, Vector3 d)
	{
		return 0.5f * (2f * b + (c - a) * u + (2f * a - 5f * b + 4f * c - d) * (u * u) + (3f * b - a - 3f * c + d) * (u * u * u));
	}
}
