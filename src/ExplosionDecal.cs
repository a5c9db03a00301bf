/*
 * Fades a projector decal in by raising the alpha of a copied material from 0 to 1 over
 * fadeInTime, then puts back the original material. OnCyclicRespawn restores the size saved in
 * Awake and replays the fade.
 */
using UnityEngine;
using System.Collections;

public class ExplosionDecal : MonoBehaviour {
	Projector projector;
	float orthoSize;
	public float fadeInTime = 0.3f;
	
	void Awake () {
		projector = GetComponent<Projector>();
		orthoSize = projector.orthographicSize;
	}
	
	IEnumerator Start () {
		Material orgMat = projector.material;
		// The copy keeps alpha changes off the shared original material.
		projector.material = new Material(orgMat);
		
		float startTime = Time.time;
		Color c = projector.material.color;
		c.a = 0.0f;
		while (Time.time - startTime < fadeInTime)
		{
			c.a = (Time.time-startTime)/fadeInTime;
			projector.material.color = c;
			yield return 1;
		}
		projector.material = orgMat;
	}
	
	void OnCyclicRespawn()
	{
		projector.orthographicSize = orthoSize;
		StartCoroutine(Start());
	}
}
