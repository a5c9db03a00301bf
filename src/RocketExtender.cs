/*
 * Slides this object's local position from zero to targetOffset over timeToReach seconds after
 * Start. Vector3.Lerp clamps, so the object then stays at targetOffset.
 */
using UnityEngine;

public class RocketExtender : MonoBehaviour
{
	public Vector3 targetOffset;
	public float timeToReach = 0.2f;
	private float startTime;
	private void Start()
	{
		startTime = Time.time;
	}
	private void Update()
	{
		transform.localPosition = Vector3.Lerp(Vector3.zero, targetOffset, (Time.time - startTime)/timeToReach);
	}
}
