/*
 * Ranks NavigationMesh objects by distance from their playerPosition to a point fixed at
 * construction, so an ascending sort puts the nearest first.
 */
using System.Collections.Generic;
using UnityEngine;

internal class NavMeshSorter : IComparer<NavigationMesh>
{
	Vector3 position;

    public NavMeshSorter (Vector3 pos) { position = pos; }

    public int Compare(NavigationMesh x, NavigationMesh y)
	{
        if ( x != null && y !=null ) 
		{
			float dstX = Vector3.Distance(x.playerPosition, position);
			float dstY = Vector3.Distance(y.playerPosition, position);
			return dstX.CompareTo(dstY);
		}
		
		// A null on either side compares as equal.
		return 0;
    }
}
