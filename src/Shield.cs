/*
 * Once a second, adds increasePerSecond to the CharacterStatus found under the root, clamped
 * between 0 and maxShield.
 */
using UnityEngine;

public class Shield : MonoBehaviour {
	// Use this for initialization
	CharacterStatus status;
	public float increasePerSecond = 5f;
	void Start () {
	
		status = transform.root.GetComponentInChildren<CharacterStatus>();
		InvokeRepeating("IncreaseShield", 1, 1);
		
	}
		
	void IncreaseShield() {
		status.shield = Mathf.Clamp(status.shield + increasePerSecond, 0, status.maxShield);
	}
}
