/*
 * Starts coroutines on one shared component. On first use it finds that component in the scene or
 * creates an object to host it.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Starts coroutines globally
/// </summary>
public class Coroutines : MonoBehaviour
{
	private static Coroutines _instance;
	private static Coroutines instance
	{
		get 
		{
			if (_instance == null)
			{
				_instance = (Coroutines)FindObjectOfType(typeof(Coroutines));
				if (_instance == null)
				{
					GameObject go = new GameObject("Coroutine Runner");
					// Kept across scene loads so that the coroutines it runs keep going.
					DontDestroyOnLoad(go);
					_instance = (Coroutines)go.AddComponent(typeof(Coroutines));
				}
			}
			return _instance;
		}
	}
	
	public static Coroutine Run(IEnumerator function)
	{
		return instance.StartCoroutine(function);
	}
}
