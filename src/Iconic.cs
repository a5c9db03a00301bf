using UnityEngine;
/// <summary>
/// Interface for getting a GUI icon representation for an object.  
/// </summary>
public interface Iconic {
	/// <summary>
	/// Supplies an icon texture for GUI display.
	/// </summary>
	Texture icon { get; }
}
