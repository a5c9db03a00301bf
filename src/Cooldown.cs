/*
 * Pairs a float value with a Timer in one struct.
 */
using UnityEngine;

public struct Cooldown {
	public float cdValue;
	public Timer blockTimer;
	
	public Cooldown(Timer t, float val) {
		cdValue = val;
		blockTimer = t;
	}
}
