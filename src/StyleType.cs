using UnityEngine;

/// <summary>
/// The kind of GUIStyle an element uses.
/// </summary>
public enum StyleType {
	/// <summary>
	/// GUIStyle kind an element uses.
	/// </summary>
	image,
	button,
	toggle,
	textField,
	textArea,
	box,
	label,
	identifier,
	none
}
