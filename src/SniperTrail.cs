/*
 * Draws a sniper shot as a mesh stretched between shooter and target. It then fades the outline
 * and background while brightening a green foreground, and afterwards wiggles texture offsets in a
 * loop with no end of its own. Create places it at the midpoint facing the target, with its up
 * vector toward the main camera. It also sets distance before Start reads it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SniperTrail : MonoBehaviour
{
	public float texturePerMeter = 0.2f;
	public float trailDuration = 1f;
	public float trailSpeed = 0.1f;
	public float trailSize = 0.6f;
	public int frames = 8;
	private float distance;
	private Renderer ren;
	private void Start()
	{
		ren = renderer;
		Bounds b = GetComponent<MeshFilter>().sharedMesh.bounds;
		ren.material.SetTextureScale("_Background", new Vector2(1f / frames, distance * texturePerMeter));
		ren.material.SetTextureScale("_Foreground", new Vector2(1f / frames, distance * texturePerMeter));
		// Scaling z by distance over the mesh's own z size makes the mesh span the shot. A 30 m
		// shot with a 2 m mesh gives a z scale of 15.
		transform.localScale = new Vector3(trailSize, trailSize, distance / b.size.z);
		StartCoroutine(FadeOut(trailDuration));
	}
	public static void Create(GameObject prefab, Vector3 src, Vector3 aimAt)
	{
		float distance = Vector3.Distance(src, aimAt);
		Vector3 pos = (src + aimAt) / 2.0f;
		GameObject trail = (GameObject)Instantiate(prefab, pos, Quaternion.identity);
		trail.transform.LookAt(aimAt, Camera.main.transform.position - pos);
		trail.GetComponent<SniperTrail>().distance = distance;
	}
	private IEnumerator FadeOut(float duration)
	{
		// The fade lasts three quarters of the duration, so a trailDuration of 1 s gives 0.75 s.
		Timer fadeTimer = new Timer(duration * 3 / 4);
		
		while (!fadeTimer.expired)
		{
			ren.material.SetColor("_OutlineColor", new Color(1f, 1f, 1f, (1f - fadeTimer.progress) * 0.125f));
			ren.material.SetColor("_BackgroundColor", new Color(1f, 1f, 1f, (1f - fadeTimer.progress) * 0.05f));
			ren.material.SetColor("_ForegroundColor", new Color(0f, 1f, 0f, fadeTimer.progress * 0.125f));
			ren.material.SetFloat("_OutlineSize", 1f - fadeTimer.progress);
			yield return null;
		}
		
		// After the fade, the outline is held invisible and the background stays at alpha 0.05.
		ren.material.SetColor("_OutlineColor", new Color(1f, 1f, 1f, 0f));
		ren.material.SetColor("_BackgroundColor", new Color(1f, 1f, 1f, 0.05f));
		ArrayLerp texLerp = new ArrayLerp(6, 3, new Vector2(1f / frames, distance * texturePerMeter), new Vector2(0f, 0f));
		
		while (true)
		{
			ren.material.SetTextureOffset("_BackgroundWiggle", texLerp.Next());
			ren.material.SetTextureOffset("_ForegroundWiggle", texLerp.Next());
			yield return null;
		}
	}
}
