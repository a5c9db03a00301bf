using UnityEngine;

/// <summary>
/// Simple interface exposing the status of a unit.
/// </summary>
public interface StatusScript {
	/// <summary>
	/// Estimated current status of the parent logical unit.
	/// </summary>
	StatusMode statusMode { get; }
}
