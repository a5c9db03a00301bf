/*
 * Idle-state behaviour: entering it activates the eyes, shows every renderer, freezes motion and
 * crossfades to standing when animation exists; exiting does nothing.
 */
using UnityEngine;

public class AIIdle : MonoBehaviour, AIStateScript
{
	private AIObject ai;
	
	public AIState implementsState {
		get { return AIState.idle; }
	}
	
	void Awake()
	{
		ai = GetComponent<AIObject>();
	}
	
	public void Enter()
	{
		ai.eyes.isActive = true;
		foreach(Renderer r in ai.renderers)
			r.enabled = true;
		ai.motion.Freeze();
		if(ai.anim != null)
			ai.anim.CrossFade("stand", ai.props.GetFadeInTime("stand"));
	}
	
	public void Exit()
	{
	}
}
