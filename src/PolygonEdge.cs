using UnityEngine;

/// <summary>
/// One side of a navigation polygon, from one corner to the next. polygon is the polygon across
/// it: a neighbour in the same mesh, the polygon of a welded edge of another mesh, or null on the
/// mesh's outline.
/// </summary>
public class PolygonEdge
{
	public NavigationVertex from, to;
	public NavigationPolygon owner;
	public NavigationPolygon polygon;
	public PolygonEdge weld;
	
	private float winding;
	
	// Points out of the owner on the XZ plane, turning with its corners; its length is the edge's.
	internal Vector3 outward
	{
		get { Vector3 d = to.position - from.position; return new Vector3(d.z, 0, -d.x) * winding; }
	}

	public PolygonEdge(NavigationPolygon own, NavigationVertex a, NavigationVertex b, float winding)
	{
		owner = own;
		from = a;
		to = b;
		this.winding = winding;
	}
	
	/// <summary>
	/// Welded to an edge of another mesh.
	/// </summary>
	public bool connected
	{
		get { return weld != null; }
	}
	
	/// <summary>
	/// Where the line crosses this edge on the XZ plane, as a fraction from 'from' (0) to 'to' (1),
	/// not clamped. A line parallel to the edge gives the fraction of its destination's projection.
	/// </summary>
	public float GetEdgeIntersect(Line line)
	{
		Vector3 e = to.position - from.position;
		Vector3 l = line.destination - line.origin;
		Vector3 w = line.origin - from.position;
		float denominator = e.x * l.z - e.z * l.x;
		if (Mathf.Abs(denominator) < 1e-6f * (e.x * e.x + e.z * e.z + l.x * l.x + l.z * l.z))
		{
			Vector3 p = line.destination - from.position;
			return (p.x * e.x + p.z * e.z) / (e.x * e.x + e.z * e.z);
		}
		return (w.x * l.z - w.z * l.x) / denominator;
	}
	
	/// <summary>
	/// The distance from v to the nearest point of the edge.
	/// </summary>
	public float DistanceTo(Vector3 v)
	{
		Vector3 e = to.position - from.position;
		float u = Mathf.Clamp01(Vector3.Dot(v - from.position, e) / e.sqrMagnitude);
		return (from.position + e * u - v).magnitude;
	}
}
