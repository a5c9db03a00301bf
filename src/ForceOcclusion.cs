/*
 * When a collider tagged playerTag enters or leaves this trigger, the occlusion groups re-check
 * the player at once.
 */
using UnityEngine;

public class ForceOcclusion : MonoBehaviour 
{
	public string playerTag = "Player";

	void OnTriggerEnter (Collider other)
	{
		Occlude(other);
	}

	void OnTriggerExit (Collider other)
	{
		Occlude(other);
	}

	void Occlude (Collider other)
	{
		if (other.gameObject.tag == playerTag)
		{
			OcclusionGroup.ForceOcclusion(); 
		}
	}
}
