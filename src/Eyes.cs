using UnityEngine;

/// <summary>
/// Simple interface to an observer in the visibility system.
/// </summary>
public interface Eyes {
	/// <summary>
	/// Gets the position of the eye world space.  If you need relative coordinates do it yourself.
	/// </summary>
	Vector3 position { get; }
	
	/// <summary>
	/// Gets the forward direction of the eye in world space.  If you need relative coordinates do it yourself.
	/// </summary>
	Vector3 forward { get; }
	
	/// <summary>
	/// Gets the viewing distance of the eyes.
	/// </summary>
	float viewRange { get; }
	
	/// <summary>
	/// Gets the viewing angle of the eyes.
	/// </summary>
	float viewAngle { get; }
	
	/// <summary>
	/// Layers of this eye, ignored by the line of sight test.
	/// </summary>
	LayerMask layerMask { get; }
	
	/// <summary>
	/// Read write value that indicates whether the eye takes part in the visibility checks.
	/// </summary>
	bool isActive { get; set; }
	
	/// <summary>
	/// The root of the GameObject heirarchy this eye belongs to.
	/// </summary>
	GameObject objectRoot { get; }
	
	/// <summary>
	/// Called when another eye comes into view.
	/// </summary>
	void OnEnterView(Eyes other);
	
	/// <summary>
	/// Called when another eye leaves the view.
	/// </summary>
	void OnExitView(Eyes other);
}
