using UnityEngine;
using System.Collections;

public class AIGroddLeash : MonoBehaviour, AIStateScript {
	protected Navigator patrol;
	protected bool completed;
	
	private bool _active;
	private AIObject ai;
	
	[HideInInspector]
	public bool dead;
	
	public bool Completed {
		get { return completed; }
		set { completed = value; }
	}
	
	public float patrolRange = 20;

	public AIState implementsState {
		get { return AIState.leash; }
	}
	public bool isActive { get { return _active; } set { _active = value; } }

	void Awake() {
		ai = GetComponent<AIObject>();
		
		// A single waypoint is made once and moved again on every retreat.
		patrol = SimpleWaypoint.Create(transform.position, "GroddPatrolPoint");
	}
	
	void OnDrawGizmos() {
		if (patrol != null)
			Gizmos.DrawSphere(patrol.position, 1f);
	}
	
	IEnumerator Run() {
		bool reachable;
		float mod = 1f;
		reachable = false;
		ai.navigation.FocusOff();

		// Looks for a random point round this object at least patrolRange from the target. The
		// radius grows 3% per frame, so after 10 misses it is about 1.34 of patrolRange and a point
		// far enough is found even when the target stands close. This only ends once a point is
		// both far enough and accepted by Relocate.
		while (!reachable) {
			Vector2 p   = Random.insideUnitCircle * patrolRange * mod;
			// Distances are measured on the XZ plane; the sample p and op are both relative to this object.
			Vector2 op  = new Vector2(ai.targetNavigator.connectedGameObject.transform.position.x - transform.position.x, ai.targetNavigator.connectedGameObject.transform.position.z - transform.position.z);
			reachable = (Vector2.Distance(op, p) > patrolRange) ? SimpleWaypoint.Relocate(patrol, transform.position + new Vector3(p.x, 0, p.y)) : false;
			mod = mod*1.03f;

			yield return null;
		}

		yield return ai.motion.SetWaypoint(patrol, AIMoveType.run);

		ai.navigation.FocusOn(ai.targetNavigator.connectedGameObject);
		// Focus returns to the target only after the run to the waypoint has finished.
		completed = true;
	}
	
	public void Enter() {
		completed = false;
		
		ai.eyes.isActive = false;
		foreach (Renderer r in ai.renderers) {
			r.enabled = true;
		}
		
		StartCoroutine("Run");
	}
	public void Exit() {
		StopAllCoroutines();
		// Stopping the coroutine early skips its FocusOn, so focus is cleared here.
		ai.navigation.FocusOff();
	}
}
