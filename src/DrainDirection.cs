/// <summary>
/// Direction a bar drains towards, shrinking from the opposite pivot.
/// </summary>
public enum DrainDirection {
	up,	// The pivot is bottom center
	down,	// The pivot is top center
	left,	// The pivot is right center
	right,	// The pivot is left center
}
