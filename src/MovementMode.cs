using UnityEngine;

/// <summary>
/// What the bounding unit is actually doing with motion.
/// </summary>
[System.Flags]
public enum MovementMode {
	/// <summary>
	/// Value 8 is skipped; turning is 16.
	/// </summary>
	idle 		= 0,
	walking 	= 1,
	running 	= 2,
	strafing	= 4,
	turning 	= 16,
	jumping		= 32,
	falling		= 64
}
