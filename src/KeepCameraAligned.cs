/*
 * Each frame, turns the object about its own forward axis so its up direction points from its
 * start position toward the main camera.
 */
using UnityEngine;
using System.Collections;

public class KeepCameraAligned : MonoBehaviour {

	IEnumerator Start () {
		Transform me = transform;
		Vector3 meShowPos = me.position;
		Transform cam = Camera.main.transform;
		while (true) {
			me.LookAt(meShowPos + me.forward, cam.position - meShowPos);
			yield return null;
		}
	}
}
