/*
 * Serializable pair of a start time and an int array that together describe one barrel wave.
 */
using UnityEngine;

[System.Serializable]
public class BarrelWave
{
	public float	startAfter;
	public int[]	spawnAt;
}
