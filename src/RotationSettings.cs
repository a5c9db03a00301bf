using UnityEngine;

/// <summary>
/// Parameterization class for the rotation operation.
/// </summary>
[System.Serializable]
public class RotationSettings
{
	/// <summary>
	/// The alignment type for the operation.
	/// </summary>
	public PivotType type = PivotType.fixedAlign;

	/// <summary>
	/// The absolute angle of rotation in the operation.
	/// </summary>
	public float angle = 0f;

	/// <summary>
	/// The absolute pivot point in freeAlign mode.
	/// </summary>
	public Vector2 pivot = new Vector2();
}
