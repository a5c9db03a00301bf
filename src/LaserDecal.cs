/*
 * Fades a decal's material in from black over fadeInTime while shrinking its projector from 0.65
 * to 0.25 orthographic size. The fade replays whenever the cyclic spawner reuses the decal.
 */
using UnityEngine;
using System.Collections;

public class LaserDecal : MonoBehaviour {
	
	CyclicPrefabSpawner spawner;
	Projector myProjector;

	public float fadeInTime = 0.3f;
	
	IEnumerator Start () {
		myProjector = GetComponent<Projector>();
		Color initialColor = Color.black;
		Material mat = GetComponent<Renderer>().material;
		float t = Random.value * Mathf.PI * 2.0f;
		Timer timer = new Timer(fadeInTime);
		while (timer.time < fadeInTime) {
			float ratio = timer.time / fadeInTime;
			// Lerping from black toward a grey of the same ratio makes brightness grow as ratio
			// squared, so at ratio 0.5 the color is 0.25 grey.
			GetComponent<Renderer>().material.color = Color.Lerp(initialColor, new Color(ratio, ratio, ratio), ratio);
			if (myProjector) {
				myProjector.orthographicSize = Mathf.Lerp(0.65f, 0.25f, ratio);
			}
			yield return null;
		}
	}
	
	void OnCyclicRespawn() {
		// Re-running Start restarts the fade when the spawner sends its respawn message for a
		// reused instance.
		StartCoroutine(Start());
	}
}
