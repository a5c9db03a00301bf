/*
 * Keeps an area's light off until it gains focus, then fades it between zero and the intensity
 * Init records over 0.3 seconds; Init must run first or the fade target stays zero.
 */
using UnityEngine;
using System.Collections;

public class BatcaveArea : MonoBehaviour
{
	// Where the area's subscene comes from, stored in subsceneIndex: loaded from subsceneFile onto
	// this area, or the subsceneObject already standing in the scene.
	public enum SubsceneIndex
	{
		OnMe,
		Standalone
	}

	public Light areaLight;
	public Element2D element2D;
	public BatcaveMenuSystem.Screen screen;
	public string subsceneFile;
	public BatcaveSubscene subsceneObject;
	[HideInInspector]
	public int subsceneIndex;
	public bool unfocusOnMove;

	protected bool focused;
	protected float lightIntensity;

	public void Init()
	{
		lightIntensity = areaLight.intensity;
		areaLight.enabled = false;
		areaLight.intensity = 0;

		focused = false;
	}

	public void Focus()
	{
		if (!focused)
		{
			focused = true;
			areaLight.enabled = true;

			// Cancels any fade still running so two coroutines never write the intensity together.
			StopAllCoroutines();
			StartCoroutine(FadeLight(true, 0.3f));
		}
	}

	public void Unfocus()
	{
		if (focused)
		{
			focused = false;

			StopAllCoroutines();
			StartCoroutine(FadeLight(false, 0.3f));
		}
	}

	protected IEnumerator FadeLight(bool fadein, float fadeTime)
	{
		var fadeTimer = new Timer(fadeTime);
		
		while (!fadeTimer.expired)
		{
			// The endpoints are fixed rather than taken from the current intensity, so
			// interrupting a half-done fade restarts it from zero or full.
			areaLight.intensity = Mathf.Lerp(
				fadein ? 0 : lightIntensity,
				fadein ? lightIntensity : 0,
				fadeTimer.progress
				);

			yield return null;
		}
	}
}
