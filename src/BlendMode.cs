using UnityEngine;

/// <summary>
/// Blending modes for color combiners.
/// Copy, Multiply, MultiplyDouble, Add, AddSmoooth and Blend with alpha.
/// </summary>
public enum BlendMode {
	/// <summary>
	/// The order of these values follows their integer positions.
	/// </summary>
	Copy, Multiply, MultiplyDouble, Add, AddSmoooth, Blend
}
