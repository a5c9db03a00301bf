using UnityEngine;

/// <summary>
/// The weapon the unit is currently fighting with.
/// </summary>
[System.Flags]
public enum CombatMode {
	/// <summary>
	/// Flag values start at 2; value 1 is not used by any mode.
	/// </summary>
	idle = 0,
	gun = 2,
	rocket = 4,
	sword = 8
}
