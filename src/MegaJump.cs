/*
 * On activation, sends MegaJump to the player and destroys this single-use item.
 */
using UnityEngine;

public class MegaJump : ActivatedInventoryItem {
	
	protected override void OnActivate(){
		player.SendMessage("MegaJump");
		Utils.SafeDestroy(gameObject);
	}

}
