/*
 * Names six AI states; none has an explicit value, so asleep is the default 0.
 */
using UnityEngine;

public enum AIState
{ 
	asleep,
	idle,
	hostile,
	dead,
	leash,
	disabled
}
