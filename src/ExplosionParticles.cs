/*
 * Switches on the attached light and fades its intensity from its starting value to zero over
 * flashDuration. A second coroutine stops particle emission after particleDuration.
 */
using UnityEngine;
using System.Collections;

public class ExplosionParticles : MonoBehaviour {
	public float particleDuration = 0.4f;
	public float flashDuration = 1.0f;
	
	IEnumerator Start () {
		light.enabled = true;
		StartCoroutine(StopParticles());
		
		float initialIntensity = light.intensity;
		
		float startTime = Time.time;
		while (Time.time-startTime < flashDuration)
		{
			light.intensity = Mathf.Lerp(initialIntensity,0,(Time.time-startTime)/flashDuration);
			yield return 1;
		}
		light.intensity = 0;
	}
	
	IEnumerator StopParticles () {
		yield return new WaitForSeconds (particleDuration);
		particleEmitter.emit = false;
	}
}
