/*
 * When a joint on this object breaks, it detaches from its parent.
 */
using UnityEngine;

public class JointBreak : MonoBehaviour {

	
	void OnJointBreak()
	{
		transform.parent = null;
	}
}
