using UnityEngine;

/// <summary>
/// Simple interface exposing the current combat mode of a unit.
/// </summary>
public interface CombatScript {
	/// <summary>
	/// The weapon mode the unit is currently using.
	/// </summary>
	CombatMode combatMode { get; }
}
