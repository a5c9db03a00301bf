/*
 * Scrolls the renderer's main texture sideways every frame, its offset being elapsed game time
 * times speed.
 */
using UnityEngine;
using System.Collections;

public class AnimateLaserFence : MonoBehaviour
{	

	public float speed = 0.1f;
	public float rotSpeed = 110.0f;
	
	// Use this for initialization
	IEnumerator Start ()
	{
		while(true) {
			renderer.material.SetTextureOffset("_MainTex", new Vector2(Time.time * speed, 0));
			yield return null;
		}
	}
}
