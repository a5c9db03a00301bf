/*
 * Spins this object about its local z axis from a random starting roll, at a speed varied per
 * instance.
 */
using UnityEngine;
using System;

public class RocketRotator : MonoBehaviour
{
	public float speed = 1000f;
	public float deviation = 0.1f;
	private void Start()
	{
		transform.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.value * 360f);
		// dirDev lies from -deviation to 0.5*deviation. With 0.1 and speed 1000, the speed ends
		// between 900 and 1050.
		float dirDev = (UnityEngine.Random.value * 1.5f - 1) * deviation;
		speed *= 1 + dirDev;
	}
	private void Update()
	{
		transform.Rotate(0, 0, Time.deltaTime * speed);
	}
}
