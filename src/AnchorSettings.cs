using UnityEngine;

/// <summary>
/// Parameterization class for the anchoring operation.
/// </summary>
[System.Serializable]
public class AnchorSettings
{
	/// <summary>
	/// The alignment type for the operation.
	/// </summary>
	public PivotType anchorType = PivotType.fixedAlign;

	/// <summary>
	/// The absolute point of anchorage in freeAlign mode.
	/// </summary>
	public Vector2 anchorPoint = new Vector2();
}
