/*
 * Sets the global time scale to targetTimeScale when the object starts.
 */
using UnityEngine;

public class EnableTimeScale : MonoBehaviour {
	
	public float targetTimeScale = 1.0f;
	
	void Start () {
		
		Time.timeScale = targetTimeScale;
	
	}

}
