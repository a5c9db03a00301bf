/*
 * Plays the Grodd death sequence when the AI enters the dead state. Enter freezes movement, turns
 * the eyes off and re-enables every renderer. It then starts Fall if there is an animator, or
 * destroys the object at once if there is not. Fall plays the death animation, waits three
 * seconds, then runs AnimateDeath on every child renderer at the same time through a CoroutineSet.
 * Completed turns true only after all of them finish, and since Exit stops every coroutine, an
 * interrupted death leaves it false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIGroddDead : MonoBehaviour, AIStateScript {
	[HideInInspector]
	public bool dead;
	protected bool completed;

	public GameObject zap;
	public Material zapMaterial;

	public float fadeInTime = 0.5f;
	public float fadeOutTime = 0.5f;
	public float zapFade = 0.05f;

	private bool _active;
	private AIObject ai;
	
	public AIState implementsState {
		get { return AIState.dead; }
	}
	public bool isActive { get { return _active; } set { _active = value; } }

	void Awake() {
		ai = GetComponent<AIObject>();
	}

	public bool Completed {
		get { return completed; }
	}
	
	/// <summary>
	/// Whitens and fades one renderer's materials, waits three seconds, fades it through the props
	/// and then destroys the object holding the renderer; for a renderer on this object itself that
	/// removes the whole AI.
	/// </summary>
	IEnumerator AnimateDeath(Renderer r) {
		var mats = new List<Material>(r.materials);
		
		GameObject newTeleporter;
		if (r.tag == "Player") {
			newTeleporter = new GameObject();
			newTeleporter.transform.position = r.gameObject.transform.position;
			newTeleporter.transform.rotation = r.gameObject.transform.rotation;
			newTeleporter.transform.localScale = r.gameObject.transform.localScale;
			newTeleporter.AddComponent<MeshFilter>().sharedMesh = r.gameObject.GetComponent<MeshFilter>().sharedMesh;
			newTeleporter.AddComponent<MeshRenderer>().sharedMaterials = r.gameObject.GetComponent<MeshRenderer>().sharedMaterials;
		}
		
		Zap z2 = r.gameObject.AddComponent<Zap>();
		z2.target = r.gameObject;
		
		float t = 0f;
		while (t < 0.5f) {
			foreach (Material m in mats) {
				Color c = m.color;
				c.r = Mathf.Lerp(c.r, 1f, t * 4f);
				
				// Each frame lerps from the current colour rather than the starting one, so the
				// steps compound: at t = 0.25 every frame moves halfway to transparent white.
				m.color = Color.Lerp(m.color, new Color(1, 1, 1, 0), t * 2f);
			}
			t += Time.deltaTime; yield return null;
		}
		
		t = 0;
		
		while (t < 3f) {
			t += Time.deltaTime; yield return null;
		}
		
		yield return ai.props.Fade(r, null, 0.5f * 2f, 0f, 1f, 0.05f, 1f);
		
		Destroy(r.gameObject);
		
		yield break;
	}
	
	IEnumerator Fall() {
		string name = "death";
		ai.anim.CrossFade(name, ai.props.GetFadeInTime(name));
		yield return new WaitForSeconds(3);
		
		CoroutineSet c = new CoroutineSet();
		
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
			c.Run(AnimateDeath(r));
		}
		
		yield return c.WaitForCompletion();
		completed = true;
	}
	
	public void Enter() {
		completed = false;
		
		if (ai.motion != null) {
			ai.motion.Freeze();
		}
		ai.eyes.isActive = false;
		foreach (Renderer r in ai.renderers) {
			r.enabled = true;
		}
		
		if (ai.anim != null) {
			StartCoroutine("Fall");
		} else {
			Utils.SafeDestroy(gameObject);
		}
	}
	public void Exit() {
		StopAllCoroutines();
	}
}
