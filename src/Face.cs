/*
 * Edge between two ground points, with a horizontal normal perpendicular to it; GetWaypoints
 * returns the points that lie dist beyond each end along the edge.
 */
using UnityEngine;


public class Face
{
	public Vector3	normal;
	
	Vector3	a;
	Vector3	b;
	
	Vector3	dir;
	
	public Face(Vector3 ptA, Vector3 ptB)
	{
		a	= ptA;
		b	= ptB;
		
		dir	= (ptB - ptA).normalized;
		
		normal	= Vector3.Cross(dir, Vector3.up).normalized;
	}
	
	public void GetWaypoints(out Vector3 waypointA, out Vector3 waypointB, float dist)
	{
		waypointB	= b + dir * dist;
		waypointA	= a - dir * dist;
	}
}
