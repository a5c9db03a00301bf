using UnityEngine;

/// <summary>
/// The alignment type of a pivot: none, fixedAlign or freeAlign.  In freeAlign mode an
/// absolute point is used.
/// </summary>
public enum PivotType
{
	/// <summary>
	/// Pivot alignment mode; freeAlign uses an absolute point.
	/// </summary>
	none,
	fixedAlign,
	freeAlign
}
