/*
 * When a collider with an Inventory under its root enters and the inventory accepts the item, the
 * item is picked up, its duration and id are set, and this pickup is destroyed.
 */
using UnityEngine;

public class PickupItem : MonoBehaviour {
		public GameObject itemPrefab;
		public string itemId;
		public float itemEffectDuration;
				
        void OnTriggerEnter(Collider other) {
			Inventory iv = other.transform.root.GetComponentInChildren<Inventory>();
			if (iv != null && iv.CanPickup(itemPrefab)) {
				GameObject newItem = iv.Pickup(itemPrefab, itemId);
				
				ActivatedInventoryItem inventoryItem = newItem.GetComponent<ActivatedInventoryItem>();
				inventoryItem.duration = itemEffectDuration;
				inventoryItem.itemId = itemId;
				
				Utils.SafeDestroy(gameObject);
			}	
        }
}
