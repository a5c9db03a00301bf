/*
 * Declares OnEnable and OnDisable, the names of Unity's enable and disable messages.
 */
using UnityEngine;

public interface EnableCallbacks {
	void OnEnable();
	void OnDisable();
}
