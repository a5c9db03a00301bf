using UnityEngine;
using System.Collections.Generic;

public class LaserFence : MonoBehaviour {
	
	protected List<Renderer> beamRenderers;
	
	//GET ALL THE BEAMS
	public void Initialize(List<Renderer> ren){
		beamRenderers = ren;
		// Beams start hidden until a subclass shows them.
		Hide ();
	}
	
	//TURN ALL THE BEAMS ON
	protected void Show(){
		foreach(Renderer beamRenderer in beamRenderers){
			beamRenderer.enabled = true;
		}
	}
	
	//TURN ALL THE BEAMS OFF
	protected void Hide(){
		foreach(Renderer beamRenderer in beamRenderers){
			beamRenderer.enabled = false;
		}
	}
	
	//ACTIVATE THE PROPER FENCE
	public virtual void OnActivate(){
		// Run is not defined here; subclasses must supply it or StartCoroutine finds nothing.
		StartCoroutine("Run");
	}
	
	//DEACTIVATE THE FENCE
	public virtual void OnDeactivate(){
		StopCoroutine("Run");
	}
}
