/*
 * Gives anything moving through an A* graph a read-write integer travelLayers.
 */
using UnityEngine;

public interface AStarTraveller {
	int travelLayers { get; set; }
}
