/*
 * Tracks which activators lie within each sleeper's range and calls OnEnterRange or OnExitRange
 * when that changes. Lookup keeps each sleeper's in-range activators. A coroutine rechecks
 * sleepers in batches, yielding a frame between batches to spread the work.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class RangeSystem : MonoBehaviour {
	public static RangeSystem instance;
	public int numberOfGroups = 5;

	private List<RangeEntity> sleepers = new List<RangeEntity>();
	private List<RangeEntity> activators = new List<RangeEntity>(1);
	private Dictionary<RangeEntity, List<RangeEntity>> lookup = new Dictionary<RangeEntity, List<RangeEntity>>();

	private void Awake() {
		instance = this;
	}

	// The loop starts again each time the system is enabled; deactivating its object ends it.
	private void OnEnable () {
		StopCoroutine("UpdateRange");
		StartCoroutine("UpdateRange");
	}
	
	public void SubscribeSleeper(RangeEntity s) {
		// Add throws if the sleeper is already subscribed; the immediate check raises enter events
		// without waiting for the loop.
		lookup.Add(s, new List<RangeEntity>(1));
		sleepers.Add(s);
		UpdateDistance(s);
	}
	
	public void SubscribeActivator(RangeEntity a) {
		activators.Add(a);
	}
	
	public void UnsubscribeSleeper(RangeEntity s) {
		lookup.Remove(s);
		sleepers.Remove(s);
	}
	
	public void UnsubscribeActivator(RangeEntity a) {
		activators.Remove(a);
		// Sleepers it was in range of see it leave, so a later subscription enters their range again.
		foreach(RangeEntity s in sleepers) {
			if(lookup[s].Remove(a)) s.OnExitRange(a);
		}
	}
	
	private void UpdateDistance(RangeEntity sleeper) {
		foreach(RangeEntity a in activators) {
			float d = Vector3.Distance(a.position, sleeper.position);
			if(d < sleeper.range) {
				if(!lookup[sleeper].Contains(a)) {
					lookup[sleeper].Add(a);
					sleeper.OnEnterRange(a);
				}
			} else {
				if(lookup[sleeper].Contains(a)) {
					lookup[sleeper].Remove(a);
					sleeper.OnExitRange(a);
				}
			}
		}
	}
	
	private IEnumerator UpdateRange() {
		while(true) {
		
			// With 23 sleepers and 5 groups, the batch size is 4; at least 2 are checked each
			// frame.
			int groupSize = Mathf.Max(2, sleepers.Count / numberOfGroups);
			int i = 0;
			for(int j = 0; j < sleepers.Count; j++) {
				UpdateDistance(sleepers[j]);
				if(++i % groupSize == 0) {
					yield return null;
				}
			}

			// Yields a frame even with no sleepers, so the loop never spins.
			yield return null;
			
        }
	}
}
