/*
 * Shows a straight beam between two points, fades its _TintColor alpha to zero over fadeoutTime,
 * then destroys itself. Create instantiates the prefab and calls SetPosition, which places both
 * ends and starts the fade. The component is then returned to the caller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParticleBeam : MonoBehaviour
{
	public float texturePerMeter = 0.2f;
	public float trailSpeed = 1f;
	public float trailSize = 1f;
	public float deviation = 0.4f;
	public float fadeoutTime = 1f;
	public int animatedPointCount = 6;
	private Renderer ren;
	private float curOffset;
	private LineRenderer _line;
	private LineRenderer line
	{
		get
		{
			if(_line == null)
			{
				_line = GetComponent<LineRenderer>();
			}
			return _line;
		}
	}
	private Vector3 src;
	private IEnumerator FadeOut()
	{
		Color color = this.line.material.GetColor("_TintColor");
		Timer fadeTimer = new Timer(fadeoutTime);
		
		while (!fadeTimer.expired)
		{
			// The alpha is the material's starting alpha times one minus timer progress. At
			// progress 0.25 with a starting alpha of 0.8, it is 0.6.
			line.material.SetColor("_TintColor", new Color(color.r, color.g, color.b, (1f - fadeTimer.progress) * color.a));
			yield return null;
		}
		
		Utils.SafeDestroy(gameObject);
	}
	public void SetPosition(Vector3 shootFrom, Vector3 aimAt)
	{
		src = shootFrom;
		line.SetPosition(0, src);
		line.SetPosition(1, aimAt);
		// Each SetPosition call starts another fade coroutine.
		StartCoroutine("FadeOut");
	}
	public static ParticleBeam Create(GameObject prefab, Vector3 src, Vector3 aimAt)
	{
		GameObject trail = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
		ParticleBeam comp = trail.GetComponent<ParticleBeam>();
		comp.SetPosition(src, aimAt);
		return comp;
	}
}
