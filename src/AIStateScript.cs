/*
 * A script bound to one AIState, with Enter and Exit hooks.
 */
using UnityEngine;

public interface AIStateScript {
	AIState implementsState { get; }
	
	void Enter();
	void Exit();
}
