/*
 * Cover point registered with the static navigation mesh. At Start it raycasts on the Obstacle
 * layer toward its parent Obstacle's origin and stores the normal of the surface it hits. If
 * nothing is hit within that distance, Start throws an exception that names both objects.
 */
using UnityEngine;


public class CoverSpot : NavigatorBase
{
	protected NavigationMesh	navigationMesh;
	
	Obstacle	obstacle;
	
	[HideInInspector]
	public Vector3	normal;
	
	[HideInInspector]
	public bool	reserved;

	void Start()
	{
		navigationMesh	= NavigationMesh.RegisterStatic(this);
		
		obstacle	= Utils.GetComponentInParents<Obstacle>(transform);
		Vector3	dir	= obstacle.transform.position - transform.position;
		
		RaycastHit	info;
		if (!Physics.Raycast(transform.position, dir, out info, dir.magnitude, Utils.GetLayer("Obstacle")))
		{
			throw new System.Exception("Cannot find obstacle for CoverSpot: "+ name +" (shooting at "+ obstacle.name +")");
		}
		
		normal	= info.normal;
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color	= new Color(0f, 0.8f, 0f, 0.6f);
		Gizmos.DrawSphere(transform.position, 1f);
	}
}
