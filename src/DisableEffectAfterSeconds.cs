/*
 * When cleanUp is set, waits secondsToRemoval after waking, then calls DisableEffect on every
 * FireSmokeEffect on objectToDisable and its children.
 */
using UnityEngine;
using System.Collections;


// Disables an effect after n seconds
public class DisableEffectAfterSeconds : MonoBehaviour {

	public GameObject objectToDisable;
	/// <summary>
	/// Checked only in Awake, so changing it later has no effect.
	/// </summary>
	public bool cleanUp = true;
	
	public float secondsToRemoval = 10f;
	
	
	void Awake () {
		if(cleanUp) {
			StartCoroutine("Countdown");
		}
	}
	
	
	IEnumerator Countdown() {
	
		yield return new WaitForSeconds(secondsToRemoval);		
		
		FireSmokeEffect [] fireSmokeEffects = objectToDisable.GetComponentsInChildren<FireSmokeEffect>();
		
		foreach (var effect in fireSmokeEffects) {
			effect.DisableEffect();
		}
	}
}
