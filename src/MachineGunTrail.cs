/*
 * Draws a short-lived two-point line from a shooter to an aim point, sweeps its texture along the
 * line, then destroys itself. Create instantiates the prefab and calls SetPosition straight away.
 * That means distance is set before the Start coroutine first runs and reads it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MachineGunTrail : MonoBehaviour
{
	public float texturePerMeter = 0.2f;
	public float trailDuration = 0.1f;
	public float trailSpeed = 40f;
	public float trailSize = 0.6f;
	private float distance;
	private Renderer ren;
	private LineRenderer _line;
	private LineRenderer line
	{
		get
		{
			if(_line == null)
			{
				_line = GetComponent<LineRenderer>();
				// Index 0 holds the shot origin and index 1 the aim point.
				_line.SetVertexCount(2);
			}
			return _line;
		}
	}
	private IEnumerator Start()
	{
		ren = renderer;
		ren.material.mainTextureOffset = new Vector2(1, 0);
		float startTime = Time.time;
		
		while (Time.time - startTime < trailDuration)
		{
			// The offset slides from 1 to -distance*texturePerMeter over trailDuration. For
			// example, 50 m at 0.2 ends at -10, matching the texture scale set in SetPosition.
			ren.material.mainTextureOffset = Vector3.Lerp (new Vector2(1, 0), new Vector2(-distance * texturePerMeter, 0), (Time.time - startTime) / trailDuration);
			yield return null;			
		}

		Utils.SafeDestroy(gameObject);
	}
	public void SetPosition(Vector3 shootFrom, Vector3 aimAt)
	{
		distance = Vector3.Distance(shootFrom, aimAt);
		line.SetPosition(0, shootFrom);
		line.SetPosition(1, aimAt);
		line.material.mainTextureScale = new Vector2(distance * texturePerMeter, 1);
	}
	public static void Create(GameObject prefab, Vector3 src, Vector3 aimAt)
	{
		GameObject trail = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
		MachineGunTrail comp = trail.GetComponent<MachineGunTrail>();
		comp.SetPosition(src, aimAt);
	}
}
