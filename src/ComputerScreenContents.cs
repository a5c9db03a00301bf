/*
 * Fades the screen material's _TintColor alpha to 1 on start, to 0 when told of a move to
 * _MissionScreen and back to 1 for any other scene, each fade running over a Timer of 1.
 */
using UnityEngine;
using System.Collections;

public class ComputerScreenContents : MonoBehaviour {
	public Renderer screen;
	
	void Start() {
		StartCoroutine(FadeTo(1f));
	}
	
	void MovingToScene(string s) {
		if (s == "_MissionScreen") {
			StartCoroutine(FadeTo(0f));
		} else {
			StartCoroutine(FadeTo(1f));
		}
	}
	
	IEnumerator FadeTo(float target) {
		Timer t = new Timer(1f);
		
		var mat = screen.material;
		var oldColor = mat.GetColor("_TintColor");
		var newColor = mat.GetColor("_TintColor");
		
		newColor.a = target;
		
		while (t.progress < 1.0f) {
			mat.SetColor("_TintColor", Color.Lerp(oldColor, newColor, t.progress));
			yield return null;
		}
	}
}
