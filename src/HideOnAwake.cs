using UnityEngine;

public class HideOnAwake : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		// Needs a renderer on the same object; it is hidden but left in place.
		Renderer r = gameObject.GetComponent<Renderer>();
		r.enabled = false;
	}
}
