/*
 * Ranks NavigationPolygon objects by distance from their playerPosition to a point fixed at
 * construction, so an ascending sort puts the nearest first.
 */
using System.Collections.Generic;
using UnityEngine;

internal class NavPolySorter : IComparer<NavigationPolygon>
{
	Vector3 position;

    public NavPolySorter (Vector3 pos) { position = pos; }

    public int Compare(NavigationPolygon x, NavigationPolygon y)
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
