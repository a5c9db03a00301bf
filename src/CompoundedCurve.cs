/*
 * Chains curves end to end into one curve whose parameter 0..1 spans their summed length. Each
 * segment stores the running length at which it starts. Public calls clamp and scale the parameter
 * to that length, pick the segment that covers it, and pass the segment-local fraction down.
 */
using System.Collections.Generic;
using UnityEngine;

class CurveSegment
{
	public Curve curve;
	public float startTime;
	
	public CurveSegment(Curve c, float d)
	{
		this.curve = c;
		this.startTime = d;
	}

	// time relative to start of this chunk of curve
	public float InnerTime(float t)
	{
		return (t - startTime) / curve.length;
	}
	
	// time in context of compounded curve
	public float OuterTime(float t)
	{
		return startTime + t * curve.length;
	}
}

public class CompoundedCurve : Curve
{
	private List<CurveSegment> curves;
	private float len;
	
	public CompoundedCurve()
	{
		this.curves = new List<CurveSegment>();
		this.len = 0;
	}
	
	public float length
	{
		get { return len; }
	}

	public void Add(Curve c)
	{
		curves.Add(new CurveSegment(c, len));
		len += c.length;
	}
	
	/// <summary>
	/// Returns the first segment whose successor starts after time, or the last segment if none
	/// does. Example: segments of length 2 and 3 start at 0 and 2, so time 3 fails the only check
	/// and gets the second segment.
	/// </summary>
	private CurveSegment FindCurve(float time)
	{
		for(int i = 0; i < curves.Count - 1; ++i)
		{
			if(time < curves[i].startTime && i != 0)
			{
				continue;
			}
			if(time < curves[i + 1].startTime)
			{
				return curves[i];
			}
		}
		return curves[curves.Count - 1];
	}

	public Vector3 Evaluate(float time)
	{
		time = Mathf.Clamp01(time) * this.length;
		CurveSegment current = FindCurve(time);
		// In that example, InnerTime gives (3 - 2) / 3 ≈ 0.33 inside the second segment.
		return current.curve.Evaluate(current.InnerTime(time));
	}
	
	public Vector3 Derivative(float time)
	{
		time = Mathf.Clamp01(time) * this.length;
		CurveSegment current = FindCurve(time);
		return current.curve.Derivative(current.InnerTime(time));
	}
	
	public float Reparameterize(float time, int iterations)
	{
		time = Mathf.Clamp01(time) * this.length;
		CurveSegment current = FindCurve(time);
		float t = current.curve.Reparameterize(current.InnerTime(time), iterations);
		// Maps the segment's local result back to a fraction of the whole length.
		return (current.startTime + t * current.curve.length) / this.length;
	}
	
	public Vector3 ClosestPointOnCurve(Vector3 v, int iterations, out float distance, out float time)
	{
		Vector3 shortest = Vector3.zero;
		float shortestDistance = float.PositiveInfinity;
		float t = 0;
		time = 0;
		
		// Every segment is searched and the nearest point wins. On a tie the earlier segment is
		// kept, because the comparison is strict.
		foreach(CurveSegment cs in curves)
		{
			Vector3 res = cs.curve.ClosestPointOnCurve(v, iterations, out distance, out t);
			if(distance < shortestDistance)
			{
				time = cs.OuterTime(t) / this.length;
				shortest = res;
				shortestDistance = distance;
			}
		}
		
		distance = shortestDistance;
		return shortest;
	}
}
