using UnityEngine;

/// <summary>
/// The type of fade to perform, square root, cubic or a
/// standard 1:1 mapping.
/// </summary>
public enum FadeType {
	/// <summary>
	/// Curve used to map fade progress.
	/// </summary>
	sqrt,
	cubic,
	linear
}
