using UnityEngine;

/// <summary>
/// A cubic Bezier curve from p0 to p1 pulled toward the control points c0 and c1. As with Line the
/// parameter runs from 0 to 1; it is the Bezier's own parameter, which Reparameterize turns a
/// fraction of the length into.
/// </summary>
public class Bezier : Curve
{
	// Chords used to measure lengths and to start the closest point search.
	private const int samples = 32;
	
	public Vector3 p0, c0, c1, p1;
	private float len;
	
	public Bezier(Vector3 start, Vector3 startControl, Vector3 endControl, Vector3 end)
	{
		p0 = start;
		c0 = startControl;
		c1 = endControl;
		p1 = end;
		len = LengthTo(1);
	}
	
	public float length
	{
		get { return len; }
	}
	
	public Vector3 Evaluate(float time)
	{
		float u = 1 - time;
		return p0 * (u * u * u) + c0 * (3 * u * u * time) + c1 * (3 * u * time * time) + p1 * (time * time * time);
	}
	
	public Vector3 Derivative(float time)
	{
		float u = 1 - time;
		return (c0 - p0) * (3 * u * u) + (c1 - c0) * (6 * u * time) + (p1 - c1) * (3 * time * time);
	}
	
	/// <summary>
	/// The length of the curve from 0 to time, summed over chords.
	/// </summary>
	private float LengthTo(float time)
	{
		float sum = 0;
		Vector3 previous = p0;
		for (int i = 1; i <= samples; ++i)
		{
			Vector3 next = Evaluate(time * i / samples);
			sum += (next - previous).magnitude;
			previous = next;
		}
		return sum;
	}
	
	/// <summary>
	/// Takes s as a fraction of the length and returns the parameter that far along. Each
	/// iteration is a Newton step: the error in length divided by the speed (the derivative's
	/// length) at the current guess. Example: a curve with its controls at the thirds of a
	/// straight line is uniform, so s comes back unchanged.
	/// </summary>
	public float Reparameterize(float s, int iterations)
	{
		float t = s;
		for (int i = 0; i < iterations; ++i)
		{
			float speed = Derivative(t).magnitude;
			// The curve stands still where a control point sits on its end point.
			if (speed == 0) break;
			t = Mathf.Clamp01(t - (LengthTo(t) - s * len) / speed);
		}
		return t;
	}
	
	/// <summary>
	/// Samples the curve, then each iteration looks half the previous step to either side of the
	/// best parameter so far.
	/// </summary>
	public Vector3 ClosestPointOnCurve(Vector3 v, int iterations, out float distance, out float time)
	{
		time = 0;
		distance = (p0 - v).magnitude;
		for (int i = 1; i <= samples; ++i)
		{
			float t = (float)i / samples;
			float d = (Evaluate(t) - v).magnitude;
			if (d < distance)
			{
				distance = d;
				time = t;
			}
		}
		
		float step = 1.0f / samples;
		for (int i = 0; i < iterations; ++i)
		{
			step *= 0.5f;
			float best = time;
			for (int side = -1; side <= 1; side += 2)
			{
				float t = Mathf.Clamp01(best + side * step);
				float d = (Evaluate(t) - v).magnitude;
				if (d < distance)
				{
					distance = d;
					time = t;
				}
			}
		}
		return Evaluate(time);
	}
}
