/*
 * Marks a point on a prefab piece where it can join another piece's connector. A connector finds
 * the Connectable above it, that piece's first NavigationMesh, and the navigation edge nearest
 * itself. Weld and Break set or clear the two-way connectedTo link, and weld or unweld those edges
 * when both pieces have one.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class PrefabConnector : MonoBehaviour 
{
	public PrefabConnector connectedTo;
					
	NavigationMesh navigation
	{
		get 
		{
			Connectable c = parent;
			if(c!=null)
				return c.GetComponentInChildren<NavigationMesh>(); // return the first navigation mesh child in the connectable..
			return null;
		}
	}
		
	public Connectable parent	
	{
		get
		{
			return Utils.GetComponentInParents<Connectable>(transform);
		}
	}
	
	PolygonEdge closestEdge
	{		
		get
		{
			NavigationMesh m = navigation;
			if (m != null)
				return navigation.ClosestEdge(transform.position);
			return null;
		}
	}
	
	public bool connected
	{
		get
		{
			return connectedTo != null;
		}
	}
	
	void OnDrawGizmosSelected ()
	{
		PolygonEdge edge = closestEdge;
		if (navigation)
		{			
			UnityEngine.Gizmos.color = new Color(0,1,0,1);
			UnityEngine.Gizmos.DrawLine(edge.from.position + UnityEngine.Vector3.up * 0.1f,edge.to.position + UnityEngine.Vector3.up * 0.1f);
		}
				
		if (!connected)
		{
			UnityEngine.Gizmos.color = new Color(1,0,0,0.5f);
			UnityEngine.Gizmos.DrawSphere(transform.position,0.3f);

			UnityEngine.Gizmos.color = new Color(1,0,0,1);
			UnityEngine.Gizmos.DrawLine(transform.position,transform.position + transform.forward);
		}
	}
	
	public static void Weld (PrefabConnector a, PrefabConnector b)
	{
		a.connectedTo = b;
		b.connectedTo = a;
		 
		if(a.closestEdge != null && b.closestEdge != null)
		{
			// Recalculates all local links? :(
			try
			{
				// If welding in this order throws, the weld is retried with the edges swapped; an
				// exception from that second attempt is not caught here.
				NavigationPolygon.Weld(a.closestEdge,b.closestEdge);
			}
			catch (System.Exception e)
			{
				UnityEngine.Debug.Log("weld issue, trying to work around it. an exception may follow... (issue: "+e+")",a.gameObject);
				NavigationPolygon.Weld(b.closestEdge,a.closestEdge);
			}
		}		
	}
	
	public static void Break (PrefabConnector a, PrefabConnector b)
	{
		a.connectedTo = null;
		b.connectedTo = null;
		
		if(a.closestEdge != null && b.closestEdge != null)
		{
			NavigationPolygon.Unweld(a.closestEdge,b.closestEdge);
		}	
	}

	public static bool CanConnect (PrefabConnector a, PrefabConnector b)
	{
		// If either side has no navigation edge, there is nothing to weld and the pair may
		// connect. An edge already welded blocks it.
		if (a.closestEdge == null || b.closestEdge == null)		
			return true;
		if (a.closestEdge.connected || b.closestEdge.connected)
			return false;
		return NavigationPolygon.CheckWeld(a.closestEdge,b.closestEdge);
	}	
	
	public bool HasValidLinkTo (PrefabConnector b)
	{
		// This is true only when both pieces have an edge and each edge reports itself connected.
		if(closestEdge == null || b.closestEdge == null)
			return false;
		return closestEdge.connected && b.closestEdge.connected;
	}
}
