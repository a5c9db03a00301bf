/*
 * Serializable record: position, jump time and height, pause, warcry flag.
 */
using UnityEngine;

[System.Serializable]
public class GroddRunPosition {

	public Vector3 position;
	public float jumpTime = 2;
	public float jumpHeight = 6;
	public float pauseBeforeJump;
	public bool doWarcry;
}
