using UnityEngine;

/// <summary>
/// What the state of the bounding unit is with respect to the health
/// of current unit.  Part of the CTC system.
/// </summary>
[System.Flags]
public enum StatusMode {
	/// <summary>
	/// Flags: hit and dead may be set together, with value 3.
	/// </summary>
	idle = 0,
	hit = 1,
	dead = 2
}
