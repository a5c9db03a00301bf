/// <summary>
/// The directions a unit is moving in.
/// </summary>
[System.Flags]
public enum MoveDirection {
	/// <summary>
	/// Flags combine, e.g. left | forwards = 5 for a forward-left move.
	/// </summary>
	none		= 0,
	left		= 1,
	right		= 2,
	forwards	= 4,
	backwards	= 8
}
