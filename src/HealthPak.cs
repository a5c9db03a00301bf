/*
 * Restores a fraction of max health, never going past max, then destroys the item.
 */
using UnityEngine;

public class HealthPak : ActivatedInventoryItem {
	public float replenishHealthPercentage = .25f;

	protected override void OnActivate(){
		Replenish();
	}

	void Replenish(){

		//REPLENISH HEALTH UP TO MAX
		status.health += status.maxHealth * replenishHealthPercentage;
		// For example, max 100, health 90 and 0.25 give 115, which is clamped to 100.
		if(status.health > status.maxHealth) status.health = status.maxHealth;
		
		//DESTROY SELF
		Utils.SafeDestroy(gameObject);
	}
	
}
