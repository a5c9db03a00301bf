using UnityEngine;

/// <summary>
/// Simple interface exposing the movement state of a unit.
/// </summary>
public interface MovementScript {
	/// <summary>
	/// Estimated current movement level of the parent logical unit.
	/// </summary>
	MovementMode movementMode { get; }
	
	/// <summary>
	/// Estimated current direction of the parent logical unit.
	/// </summary>
	MoveDirection moveDirection { get; }
}
