/*
 * Moves a child light's intensity back and forth between intensityMin and intensityMax, taking one
 * step every phase seconds and reversing once a bound is crossed.
 */
using UnityEngine;
using System.Collections;

public class FireFlicker : MonoBehaviour {
	
	public float intensityMin = 3f;
	public float intensityMax = 5f;
	public float intensityVar = 1f;
	public float intensityFactor = 1f;
	public float phase = 0.2f;

	private Light fireLight;
	private bool goingUp;

	void Awake()
	{
		fireLight = gameObject.GetComponentInChildren<Light>();
		StartCoroutine("Flicker");
	}

	IEnumerator Flicker()
	{
		while(true)
		{
			if(goingUp) {
				// Each step is deltaTime × intensityFactor / 2, so a 0.02 s frame with factor 1
				// gives 0.01, and the intensity can overshoot a bound by one step.
				fireLight.intensity += Time.deltaTime * intensityFactor/2;
				if (fireLight.intensity > intensityMax)
					goingUp = false;
			} 
			else 
			{
				fireLight.intensity -= Time.deltaTime * intensityFactor/2;
				if (fireLight.intensity < intensityMin)
					goingUp = true;
			}
			yield return new WaitForSeconds(phase);
		}
	}
}
