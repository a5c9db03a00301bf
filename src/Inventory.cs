/*
 * Holds up to maxSlots picked-up items, one current and one queued next. CanPickup checks
 * capacity, the allowed prefabs and that the current item has been activated. Pickup instantiates
 * the item under the root, fills the current or next reference and shows a translated message.
 * Update uses the current item on the UseItem button, and ItemDestroyed drops the current item's
 * slot and promotes the next one.
 */
using System.Collections.Generic;
using UnityEngine;

public class Inventory : MonoBehaviour {

    public List<GameObject> canContain = new List<GameObject>();
    public List<GameObject> currentSlots = new List<GameObject>();
    public int maxSlots = 2;
    
    public ActivatedInventoryItem currentItem;
    public ActivatedInventoryItem nextItem;
    
    public string pickupSoundId = "batbotnotifymessage";
    public string activateSoundId = "batbotnotifywaypoint";
    private ManagedClip pickupSound;
    private ManagedClip activateSound;

    public string currentItemId;
    public string nextItemId;

    private Translator trans;

    public void Start() {
        pickupSound = ManagedAudio.GetClip(pickupSoundId);
        activateSound = ManagedAudio.GetClip(activateSoundId);
        
        trans = Languages.GetTranslator("pickups");
    }
    
    public bool CanPickup(GameObject prefab) {
        // Destroyed items are pruned first so they do not count against maxSlots.
        ValidateSlots();
        
        bool can = currentSlots.Count < maxSlots && canContain.Contains(prefab);
        // A current item that has not been activated blocks every pickup, even when a slot is
        // free.
        if (currentItem != null && !currentItem.activated) {
            return false;
        }
        return can;
    }

    private void ValidateSlots() {
        List<int> dead = new List<int>();
        for (int i = 0; i < currentSlots.Count; ++i) {
            // Unity's == treats destroyed objects as null, while the object cast catches real
            // nulls.
            if ((currentSlots[i] == null) || ((object)currentSlots[i] == null)) {
                dead.Add(i);
            }
        }
        // Removing from the highest index down keeps the stored indices valid as the list shrinks.
        for (int i = dead.Count - 1; i >= 0; --i) {
            currentSlots.RemoveAt(dead[i]);
        }
    }
    public GameObject Pickup(GameObject prefab, string itemId) {
        GameObject issued = (GameObject)Instantiate(prefab);
        
        issued.transform.parent = transform.root;
        issued.transform.localPosition = Vector3.zero;
        issued.transform.localRotation = Quaternion.identity;
        
        currentSlots.Add(issued);
        
        pickupSound.PlayOnce();
        string msg = trans.Translate("Picked up") + " " + trans.Translate(itemId);
        InGameHUD.instance.SetMessage(msg, Color.white);

        // Add appends, so the new item sits at the last index; it becomes current only when there
        // is no current item.
        int slot = currentSlots.Count - 1;
        if (currentItem == null) {
            currentItemId = itemId;
            currentItem = currentSlots[slot].GetComponent<ActivatedInventoryItem>();
            currentItemSlot = slot;
        }
        else {
            nextItemId = itemId;
            nextItem = currentSlots[slot].GetComponent<ActivatedInventoryItem>();
        }

        return issued;
    }

    private int currentItemSlot;

    public void UseCurrentItem() {
        if (!currentItem.activated) {
            activateSound.PlayOnce();
            currentItem.Activate();
        }
    }

    public void ItemDestroyed() {
        // With slots [current, next] and currentItemSlot 0, this removal shifts the next item down
        // to index 0.
        currentSlots.RemoveAt(currentItemSlot);

        if (nextItem != null) {
            currentItem = nextItem;
            nextItem = null;
            string msg = trans.Translate(currentItem.itemId) + " " + trans.Translate("Available");
            InGameHUD.instance.SetMessage(msg, Color.green);
            pickupSound.PlayOnce();
        }
        else {
            currentItem = null;
        }
    }

    private void Update() {
        // With no current item there is nothing to use, so UseCurrentItem is never reached with a
        // null item.
        if (currentItem == null) {
            return;
        }
        if (Input.GetButtonDown("UseItem")) {
            UseCurrentItem();
        }
    }
}
