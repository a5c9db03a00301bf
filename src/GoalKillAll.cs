/*
 * Collects the CharacterStatus components under the roots once in Awake. After activation, it
 * polls every half second, counting the living targets, and completes when all of them are dead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//@addcomponent
public class GoalKillAll : MissionGoal {
	public List<GameObject> targetRoots;
	private List<CharacterStatus> targets;
	[HideInInspector]
	public int totalTargets;
	[HideInInspector]
	public int remainingTargets;

	private void Awake() {
		targets = new List<CharacterStatus>();
		foreach(GameObject go in targetRoots) {
			targets.AddRange(go.GetComponentsInChildren<CharacterStatus>());	
		}
		totalTargets = targets.Count;
	}
	
	public override void OnActivate() {
		StartCoroutine("CheckStatus");
	}
	
	private IEnumerator CheckStatus() {
		while(!completed) {
			bool done = true;
			// This is recounted on each poll. For example, 5 targets with 2 dead gives 3.
			remainingTargets = totalTargets;
			foreach(CharacterStatus cs in targets) {
				if(cs.statusMode == StatusMode.dead) {
					remainingTargets -= 1;
				}
				done &= (cs.statusMode == StatusMode.dead);
			}
			// With no targets found, done stays true and the goal completes on the first poll.
			if(done) {
				completed = true;
			}
			yield return new WaitForSeconds(0.5f);
		}
	}
}
