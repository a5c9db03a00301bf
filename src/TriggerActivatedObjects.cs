/*
 * The first time a collider tagged playerTag enters, every listed object that still exists is
 * activated or deactivated, depending on action.
 */
using UnityEngine;

public class TriggerActivatedObjects : MonoBehaviour {
		public ActivatedObject[] objectsToActivate;
		public ActivationState action;
		
		bool triggered;
		public string playerTag = "Player";
		
		void OnTriggerEnter(Collider c) {
			// The trigger fires only once, because triggered is never reset.
			if (triggered) return;
			
			if (c.tag == playerTag) {
				triggered = true;
				foreach (ActivatedObject o in objectsToActivate) {
					if (o == null) continue;
					
					if (o.gameObject == null) continue;
					
					if (action == ActivationState.activate) {
						o.Activate();
					} else if (action == ActivationState.deactivate) {
						o.Deactivate();
					}	
				}
			}
		}
	}
