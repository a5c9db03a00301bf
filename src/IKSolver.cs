using UnityEngine;

// By default solver must accept bone Transforms in topology order and a target position in world space. Leave to fill requirement structs if you want.
public abstract class IKSolver {

	/// <summary>
	/// IKSimple overwrites this on every Solve call from the chain length.
	/// </summary>
	public float positionAccuracy = 0.001f; // The lower the number the more accurate IK results (read the docs, messing with this might actually be... you know...)

	// Solve IK in preferred way
	public abstract void Solve(Transform[] bones, Vector3 target);
}
