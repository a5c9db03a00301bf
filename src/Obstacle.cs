/*
 * Builds four Faces at Start from the BoxCollider's local box corners, projected into world space
 * at y = 0. The corners are walked in order, so each Face normal is the horizontal perpendicular
 * of one side. GetFace returns the first face that matches a hit normal, or null, and selecting
 * the object draws each face's end waypoints.
 */
using UnityEngine;
using System.Collections.Generic;


public class Obstacle : MonoBehaviour
{
	public float	minimumAngle		= 0.8f;
	public float	distanceToFaces	= 2.5f;
	
	List<Face>	faces;
	
	
	
	void Start()
	{
		faces	= new List<Face>(4);
		
		BoxCollider	col	= (BoxCollider)collider;
		Bounds		b		= new Bounds(col.center, col.size);
		
		Face	f	= new Face
		(
			GetProjection(b.max.x, b.max.z),
			GetProjection(b.max.x, b.min.z)
		);
		
		faces.Add(f);
		
		f	= new Face
		(
			GetProjection(b.max.x, b.min.z),
			GetProjection(b.min.x, b.min.z)
		);
		
		faces.Add(f);
		
		f	= new Face
		(
			GetProjection(b.min.x, b.min.z),
			GetProjection(b.min.x, b.max.z)
		);
		
		faces.Add(f);
		
		f	= new Face
		(
			GetProjection(b.min.x, b.max.z),
			GetProjection(b.max.x, b.max.z)
		);
		
		faces.Add(f);
	}
	
	
	
	Vector3 GetProjection(float x, float z)
	{
		Vector3	p	= new Vector3(x, 0,z);
		p			= transform.TransformPoint(p);
		p.y			= 0;
		
		return p;
	}
	
	
	
	public Face GetFace(Vector3 hitNormal)
	{
		hitNormal.y	= 0;
		
		foreach(Face f in faces)
		{
			// With minimumAngle 0.8, a flattened unit normal must lie within about 37 degrees of a
			// face normal. Flattening without renormalising shortens tilted normals and makes them
			// harder to match.
			if (Vector3.Dot(hitNormal, f.normal) > minimumAngle)	return f;
		}
		
		return null;
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color	= Color.red * 0.9f;
		Gizmos.DrawSphere(transform.position, 0.5f);
	}
	
	void OnDrawGizmosSelected()
	{
		if (faces != null)
		{
			foreach (Face f in faces)
			{
				Vector3	a, b;
				f.GetWaypoints(out a, out b, distanceToFaces);
				
				Gizmos.DrawSphere(a, 0.3f);
				Gizmos.DrawSphere(b, 0.3f);
			}
		}
	}
}
