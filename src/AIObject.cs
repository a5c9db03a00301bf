/*
 * Ties an AI's components together and runs its state machine. AIStateScript components are
 * grouped by the state they implement, and each switch exits every script of the old state before
 * entering every script of the new one. The range system drives sleeping and waking, the eyes
 * report targets, and a static flag can force every AI into leash.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIObject : RangeBase, Targeter {
	
	public AIState state;
	/// <summary>
	/// Reads through currentTargetEyes, so it follows swaps to fake eyes.
	/// </summary>
	public GameObject currentTarget {
		get {
			return currentTargetEyes.objectRoot;
		}
	}
	[HideInInspector]
	public AINavigation navigation;
	[HideInInspector]
	public AIMovement motion;
	[HideInInspector]
	public AICombat combat;
	[HideInInspector]
	public AIEyes eyes;
	[HideInInspector]
	public Renderer[] renderers;
	[HideInInspector]
	public Eyes currentTargetEyes, realTargetEyes;
	public Navigator targetNavigator;

	private Dictionary<AIState, List<AIStateScript>> _stateScripts;

	[HideInInspector]
	public Animation anim;
	
	[HideInInspector]
	public AnimationProperties props;
	
	private bool switched = false;
	
	/// <summary>
	/// Built on first access from the attached AIStateScript components; several scripts may share
	/// a state.
	/// </summary>
	private Dictionary<AIState, List<AIStateScript>> stateScripts {
	get {
		if (_stateScripts == null) {
			_stateScripts = new Dictionary<AIState, List<AIStateScript>>();
			foreach (AIStateScript scr in GetComponents(typeof(AIStateScript))) {
				if (!_stateScripts.ContainsKey(scr.implementsState)) _stateScripts.Add(scr.implementsState, new List<AIStateScript>(1));
				_stateScripts[scr.implementsState].Add(scr);
			}
		}
		return _stateScripts;
	}
	}
	#region Default Methods
	
	private RangeSystem rangeSystem;

	void Awake() {
		// Get Animations
		anim = GetComponentInChildren<Animation>();
		props = GetComponentInChildren<AnimationProperties>();
		
		// Other Components
		renderers = GetComponentsInChildren<Renderer>();
		navigation = GetComponent<AINavigation>();
		motion = GetComponent<AIMovement>();
		combat = GetComponent<AICombat>();
		eyes = GetComponent<AIEyes>();
	}
	
	void Start() {
		// Targeting
		eyes.RegisterTargeter(this);
		
		rangeSystem = RangeSystem.instance;
		rangeSystem.SubscribeSleeper(this);

		// If a switch already ran before Start, its Enter calls stand and the initial state must
		// not be entered again.
		if (!switched)
			foreach (AIStateScript a in stateScripts[state])
				a.Enter();
	}

	void OnDestroy() {
		rangeSystem.UnsubscribeSleeper(this);

	}

	#endregion
	
	#region State Switching

	/// <summary>
	/// Does nothing for the current state or for a state with no scripts, so a state without
	/// scripts is never entered.
	/// </summary>
	public void AttemptStateSwitch(AIState s) {
		// Making forced leashing work...
		if (forceLeashed && s != AIState.leash) return;
		
		if (state != s && stateScripts.ContainsKey(s)) {
			switched = true;
			
			foreach (AIStateScript a in stateScripts[state])
				a.Exit();
			state = s;
			foreach (AIStateScript a in stateScripts[state])
				a.Enter();
		}
	}
	
	protected static bool forceLeashed = false;
	public static void ForceAllLeashed(bool leash) {
		// The flag is set before the loop: set, it still lets the switches to leash through, and
		// cleared, it no longer blocks the switches back to idle.
		if (leash == forceLeashed) return;
		forceLeashed = leash;
		
		AIObject[] b = (AIObject[])FindObjectsOfType(typeof(AIObject));
		foreach (AIObject bo in b) {
			bo.StopAllCoroutines();
			// A stopped BackToHostile poll must not keep later ones from starting.
			bo.checkingHostile = false;
			if (leash) bo.AttemptStateSwitch(AIState.leash);
			else bo.AttemptStateSwitch(AIState.idle);
		}
	}

	private bool dead = false;
	void Die() {
		dead = true;
		// Dying while asleep only marks the flag; the dead state is entered when the object comes
		// into range.
		if (state != AIState.asleep) AttemptStateSwitch(AIState.dead);
	}
	/// <summary>
	/// Waking from asleep goes to idle, unless a death recorded by Die is pending.
	/// </summary>
	public override void OnEnterRange(RangeEntity other) {
		if (dead) AttemptStateSwitch(AIState.dead);
		else if (state == AIState.asleep) AttemptStateSwitch(AIState.idle);
	}
	public override void OnExitRange(RangeEntity other) {
		// Leaving range sends the AI to sleep from any state, provided asleep has scripts.
		AttemptStateSwitch(AIState.asleep);
	}
	#endregion
	
	#region Targeting
	/// <summary>
	/// Swaps in the fake eyes from the player's eyes and points navigation at their root's
	/// Navigator, or at null.
	/// </summary>
	public void SwitchToFakeEyes() {
		currentTargetEyes = ((PlayerEyesAndRange)realTargetEyes).GetFakeEyes();
		targetNavigator = currentTarget == null? null : (Navigator)currentTarget.GetComponent(typeof(Navigator));
	}
	public void ReleaseFakeEyes() {
		((PlayerEyesAndRange)realTargetEyes).ReleaseFakeEyes();
		currentTargetEyes = realTargetEyes;
		targetNavigator = currentTarget == null? null : (Navigator)currentTarget.GetComponent(typeof(Navigator));
	}

	public void OnTargetAcquired(Eyes target) {
		// Targeting
		realTargetEyes = target;
		currentTargetEyes = target;
		// A null target gives a null navigator, which still leads to the hostile switch below.
		targetNavigator = target == null? null : (Navigator)currentTarget.GetComponent(typeof(Navigator));

		if (targetNavigator == null || targetNavigator.isReachable)
			AttemptStateSwitch(AIState.hostile);
		else if (!targetNavigator.isReachable && !checkingHostile) StartCoroutine(BackToHostile(targetNavigator));
	}
	
	private bool checkingHostile = false;
	/// <summary>
	/// Checks once per frame while idle or leashed, and ends on the switch to hostile or once any
	/// other state is entered.
	/// </summary>
	public IEnumerator BackToHostile(Navigator n) {
		checkingHostile = true;
		while (state == AIState.idle || state == AIState.leash) {
			if (n.isReachable) {
				AttemptStateSwitch(AIState.hostile);
				break;
			}
			yield return null;
		}
		checkingHostile = false;
	}
	#endregion
}
