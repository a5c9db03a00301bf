using UnityEngine;

/// <summary>
/// Special aspect type that is used to configure the root node.  The entry points for this are:
/// scaleWithResolution, keepPixelSize, scaleHeight, scaleWidth, 
/// scaleHeightOnly and scaleWidthOnly.
/// </summary>
public enum AspectType {
	/// <summary>
	/// How the root node scales with the screen resolution.
	/// </summary>
	scaleWithResolution,
	keepPixelSize,
	scaleHeight,
	scaleWidth,
	scaleHeightOnly,
	scaleWidthOnly
}
