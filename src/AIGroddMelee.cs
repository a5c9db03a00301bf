/*
 * Drives the Grodd melee attack in the hostile state. Run idles each frame until the battle has
 * started, then runs to melee range of the target. If the target then can't be seen, it freezes,
 * drops focus and waits until currentTargetEyes is active before trying again. Otherwise it fights
 * for as long as WhileInMelee lasts, with hitting true meanwhile, and loops.
 */
using UnityEngine;
using System.Collections;

public class AIGroddMelee : MonoBehaviour, AIStateScript {
	protected GroddBattle battle;
	public float meleeRange;
	
	private float combatRange;
	private AIObject ai;
	private float targetHealth;
	[HideInInspector]
	public bool hitting;
	
	[HideInInspector]
	public bool dead;
	
	public AIState implementsState {
		get { return AIState.hostile; }
	}

	void Awake() {
		ai = GetComponent<AIObject>();
		// Needs an object tagged GroddBattle with a GroddBattle component when Awake runs; without
		// one this line throws.
		battle = GameObject.FindWithTag("GroddBattle").GetComponent<GroddBattle>();
	}
	
	IEnumerator Run() {
		while (true) {
			if (battle.Started) {
				ai.navigation.FocusOn(ai.targetNavigator.connectedGameObject);
				
				// Move towards the player
				yield return ai.motion.SetMeleeTarget(ai.targetNavigator, meleeRange, AIMoveType.run);
				
				if (!ai.realTargetEyes.isActive) {
					ai.motion.Freeze();
					ai.navigation.FocusOff();
					
					while (!ai.currentTargetEyes.isActive) {
						yield return null;
					}
					continue;
				}
				
				ai.combat.StartFighting(ai.targetNavigator);

				hitting = true;
				yield return ai.motion.WhileInMelee(ai.targetNavigator, 0f);

				yield return ai.combat.StopFighting();

				hitting = false;

			} else {
			
				yield return null;
			
			}
		}
	}
	
	public void Enter() {
		ai.eyes.isActive = false;
		foreach (Renderer r in ai.renderers) {
			r.enabled = true;
		}
		
		StartCoroutine("Run");
	}
	public void Exit() {
		ai.combat.StopFighting();
		StopAllCoroutines();
		ai.navigation.FocusOff();
	}
}
