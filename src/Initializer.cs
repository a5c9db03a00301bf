using UnityEngine;

/// <summary>
/// The scene's start-up object; Instance is set once it has started.
/// </summary>
public class Initializer : MonoBehaviour
{
	private static Initializer instance;
	
	public static Initializer Instance
	{
		get { return instance; }
	}
	
	void Start()
	{
		instance = this;
	}
	
	void OnDestroy()
	{
		if (instance == this) instance = null;
	}
}
