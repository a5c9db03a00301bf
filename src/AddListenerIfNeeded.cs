/*
 * Adds an AudioListener to this object at start if the scene has none.
 */
using UnityEngine;

public class AddListenerIfNeeded : MonoBehaviour {

	void Start () {
		if(FindObjectOfType(typeof(AudioListener)) == null)
		{
			gameObject.AddComponent<AudioListener>();
		}
	}
}
