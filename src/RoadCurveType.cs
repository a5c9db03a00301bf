/// <summary>
/// Special road type indicator that informs the road switchover and isolated node handler
/// how to process the geometry.  This handles the straight-away case, curved or roundabout
/// geometry.
/// </summary>
public enum RoadCurveType
{
	/// <summary>
	/// Road geometry kind for node processing.
	/// </summary>
	curved,
	straight,
	roundabout
}
