/*
 * Straight segment from origin to destination with a linear parameter, so time is already
 * proportional to arc length and reparameterising returns it unchanged.
 */
using UnityEngine;

public class Line : Curve
{
	public Vector3 origin, destination;
	private float len;

	public Line(Vector3 org, Vector3 dest)
	{
		origin = org;
		destination = dest;
		len = (dest - org).magnitude;
	}
	
	public float length
	{
		get { return len; }
	}
	
	public Vector3 Evaluate(float time)
	{
		return origin + (destination - origin) * time;
	}
	
	public Vector3 Derivative(float time)
	{
		return destination - origin;
	}
	
	public float Reparameterize(float s, int iterations)
	{
		return s;
	}
	
	public Vector3 ClosestPointOnCurve(Vector3 v, int iterations, out float distance, out float time)
	{
		// Projects v onto the line as a fraction of its length, and values outside 0..1 snap to
		// the nearer end. Example: origin 0, destination (2,0,0), v (3,1,0) gives 1.5, so
		// destination.
		time = - Vector3.Dot(origin - v, destination - origin) / (length * length);
		
		Vector3 closest;
		if(time < 0)
		{
			closest = origin;
		}
		else if(time > 1)
		{
			closest = destination;
		}
		else
		{
			closest = origin + (destination - origin) * time;
		}
		Vector3 delta = v - closest;
		distance = delta.magnitude;
		return closest;
	}
}
