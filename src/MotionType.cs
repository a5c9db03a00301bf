using System;

/// <summary>
/// The broad type of motion that a particular bipedal unit would be currently performing.
/// This does not actually check or set the players orientation in the game-space or with
/// any motor systems.
/// </summary>
[Serializable]
public enum MotionType {
	/// <summary>
	/// The bipedal unit would likely be walking or running.
	/// </summary>
	WalkCycle = 0,

	/// <summary>
	/// The bipedal unit would likely be standing on the ground.
	/// </summary>
	Grounded = 1,
}
