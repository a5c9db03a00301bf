/// <summary>
/// Special road type indicator that informs the road merge process how to connect the two
/// roads.  Either one way or double way.
/// </summary>
public enum RoadConnectivity
{
	/// <summary>
	/// Whether merged roads connect both ways or one way.
	/// </summary>
	fullConnect,
	oneWay
}
