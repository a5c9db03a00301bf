/*
 * An A* graph node: its neighbours, a per-traveller move check and step cost, and a goal estimate
 * used as the heuristic.
 */
using UnityEngine;
using System.Collections.Generic;

public interface AStarNode {
	List<AStarNode> neighbours { get; }
	
	bool CanMoveTo(AStarNode neighbour, AStarTraveller traveller);
	
	/// <summary>
	/// comingFrom lets the step cost depend on the node the path arrived from.
	/// </summary>
	float DistanceTo(AStarNode neighbour, AStarNode comingFrom, AStarTraveller traveller);

	float EstimatedDistanceTo(AStarNode goal);
}
