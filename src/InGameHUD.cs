/*
 * Draws the in-game HUD with immediate-mode GUI on every OnGUI call: score, mission text, the
 * current inventory item with a fading icon and drain bar, one slot per weapon with cooldown
 * overlays, and two fading text messages. Start publishes the component through the static
 * instance and finds the PlayerCombat and the Player-tagged object's Inventory, which the render
 * methods read each frame. SetMessage and SetWeaponMessage store text and colour, then restart a
 * named coroutine that moves an alpha value; OnGUI draws each message only while its alpha is
 * above zero.
 */
using UnityEngine;
using System.Collections;
 
public class InGameHUD : MonoBehaviour
{
    PlayerCombat combat;
    Inventory playerInventory;
 
    /// <summary>
    /// Assigned in Start, so it stays null until this component has started.
    /// </summary>
    public static InGameHUD instance = null;
    /// <summary>
    /// Layout names passed to Master2D.Rectangle, chosen by weapon count in RenderWeapons.
    /// </summary>
    [SerializeField] private string[] slotsOdd = new string[] {
        "WEAPON SLOT 1",
        "WEAPON SLOT 2",
        "WEAPON SLOT 3"
    };
 
    [SerializeField] private string[] slotsEven = new string[] {
        "WEAPON SLOT EVEN 1",
        "WEAPON SLOT EVEN 2"
    };
 
    [SerializeField] private string[] slotsSingle = new string[] {
        "WEAPON SLOT 2"
    };
 
    public GUIStyle scoreTitle;
    public GUIStyle score;
    public GUIStyle inventory;
    public GUIStyle iconStyle;
    public GUIStyle missionStyle;
    public GUIStyle messageStyle;
 
    public Texture2D border;
    public Texture2D highlight;
    public Texture2D itemDepletion;
 
    private string missionDescription = "";
 
    public bool disableItemSlot = false;
 
    private string message = "";
    private string weaponMessage = "";
    private float messageAlpha = 0f;
    private float weaponMessageAlpha = 0f;
 
    private Color messageColor = Color.white;
    private Color weaponMessageColor = Color.red;
 
    private Translator translator;
 
    private string inventoryItemId;
    private Texture2D curIcon;
    /// <summary>
    /// Moves toward 1 while an item is held and toward 0 otherwise, and tints curIcon.
    /// </summary>
    private float itemAlpha = 0f;
 
    void Start()
    {
        translator = Languages.GetTranslator("missions");
        instance = this;
 
        combat = ((PlayerCombat)FindObjectOfType(typeof(PlayerCombat)));
        // Needs an object tagged Player carrying an Inventory when the HUD starts.
        playerInventory = GameObject.FindWithTag("Player").GetComponent<Inventory>();
    }
 
    public void SetMissionDescription(string description)
    {
        missionDescription = description;
    }
 
    private IEnumerator FadeName() {
        Timer displayTimer = new Timer(3f);
 
        // Each frame Lerp closes a deltaTime*4 share of the remaining gap: at 60 frames per second
        // about 7 percent, so reaching 0.999 takes around 100 frames.
        while (messageAlpha < 0.999f) {
            messageAlpha = Mathf.Lerp(messageAlpha, 1, Time.deltaTime * 4f);
            yield return null;
        }
 
        messageAlpha = 1f;
 
        while (!displayTimer.expired) {
            yield return null;
        }
 
        while (messageAlpha > 0.001f) {
            messageAlpha = Mathf.Lerp(messageAlpha, 0, Time.deltaTime * 4f);
            yield return null;
        }
 
        messageAlpha = 0f;
    }
 
    public Coroutine SetMessage(string name, Color c) {
        message = name;
        messageColor = c;
 
        // Stopping by name affects coroutines started by name, which is how both fades start here,
        // so a new message restarts its fade instead of running two at once.
        StopCoroutine("FadeName");
 
        // Coroutines can't start on an inactive object, so the message stays hidden and callers
        // get null.
        if (!gameObject.active) {
            messageAlpha = 0f;
            return null;
        }
        return StartCoroutine("FadeName");
    }
 
    public float overheatedAlpha {
        get {
            return weaponMessageAlpha;
        }
    }
 
    public Coroutine SetWeaponMessage(string msg, bool overheated) {
        weaponMessage = msg;
 
        if (overheated) {
            weaponMessageColor = Color.red;
        } else {
            weaponMessageColor = Color.green;
        }
 
        StopCoroutine("FadeWeaponMessage");
        // overheated becomes the repeat argument, which picks the hold time and fade speed.
        return StartCoroutine("FadeWeaponMessage", overheated);
    }
 
    private IEnumerator FadeWeaponMessage(bool repeat) {
        Timer displayTimer;
        float fadeSpeed = 16;
 
        // Overheat messages hold for 0.25 seconds at fade speed 32, others for 2 seconds at 16.
        if (repeat) {
            displayTimer = new Timer(0.25f);
            fadeSpeed = 32;
        } else {
            displayTimer = new Timer(2f);
        }
 
        // Lerp only approaches its target, so each fade ends a small step short of it and snaps
        // there.
        while (weaponMessageAlpha < 0.999f) {
            weaponMessageAlpha = Mathf.Lerp(weaponMessageAlpha, 1, Time.deltaTime * fadeSpeed);
            yield return null;
        }
 
        weaponMessageAlpha = 1f;
 
        while (!displayTimer.expired) {
            yield return null;
        }
 
        while (weaponMessageAlpha > 0.001f) {
            weaponMessageAlpha = Mathf.Lerp(weaponMessageAlpha, 0, Time.deltaTime * fadeSpeed);
            yield return null;
        }
 
        weaponMessageAlpha = 0f;
    }
 
    private void RenderItem() {
        if (disableItemSlot) return;
 
        GUI.Label(Master2D.Rectangle("ITEM TITLE"), translator.Translate("Item"), inventory);
 
        GUI.DrawTexture(Master2D.Rectangle("ITEM SLOT 1"), border);
        // curIcon is kept after the item is gone so it can fade out; an item without an icon
        // leaves the previous icon showing.
        if (curIcon != null) {
            Color itemIconColor = new Color(1, 1, 1, itemAlpha);
            // GUI.color tints every later draw, so it is set back to white right after.
            GUI.color = itemIconColor;
            GUI.Label(Master2D.Rectangle("ITEM SLOT 1"), curIcon, iconStyle);
            GUI.color = Color.white;
        }
 
        if (playerInventory.currentItem != null) {
            itemAlpha = Mathf.Lerp(itemAlpha, 1f, Time.deltaTime * 2f);
            string id = playerInventory.currentItem.itemId;
            if (playerInventory.currentItem.icon != null) {
                curIcon = playerInventory.currentItem.icon;
            }
 
            if (itemDepletion != null) {
                Color depletionColor = new Color(1, 1, 1, 0.5f);
                GUI.color = depletionColor;
                Utils.SimpleStatBar(Master2D.Rectangle("ITEM SLOT 1"), itemDepletion, playerInventory.currentItem.progress, DrainDirection.down);
                GUI.color = Color.white;
            }
 
 
            // A different item restarts the fade-in from zero; the icon was already drawn in this
            // call, so the reset shows from the next frame.
            if (id != inventoryItemId) {
                itemAlpha = 0f;
            }
 
            inventoryItemId = id;
        } else {
            itemAlpha = Mathf.Lerp(itemAlpha, 0f, Time.deltaTime * 2f);
        }
    }
 
    private void RenderWeapons() {
        if (combat.allWeapons.Length > 0) {
            GUI.Label(Master2D.Rectangle("WEAPONS TITLE"), translator.Translate("Weapons"), inventory);
 
            string[] slots;
 
            // Three weapons use WEAPON SLOT 1 to 3, two use the EVEN pair and one uses WEAPON SLOT
            // 2 alone, the centre of the odd layout; the chosen array needs a name for every
            // weapon index.
            if (combat.allWeapons.Length % 2 != 0) {
                slots = slotsOdd;
            } else {
                slots = slotsEven;
            }
 
            if (combat.allWeapons.Length == 1) {
                slots = slotsSingle;
            }
 
            for (int i = 0; i < combat.allWeapons.Length; i++) {
                Weapon weap = combat.allWeapons[i];
                //draw icon
                if (combat.currentWeapon != null && weap.weaponID == combat.currentWeapon.weaponID) {
                    GUI.DrawTexture(Master2D.Rectangle(slots[i]), highlight);
                } else {
                    GUI.DrawTexture(Master2D.Rectangle(slots[i]), border);
                }
 
 
                if (weap.setting.icon != null) {
                    GUI.Label(Master2D.Rectangle(slots[i]), weap.setting.icon, iconStyle);
                }
 
                //draw cooldown
                float overheat = combat.GetWeaponCooldownWaitPercentage(i);
                float percent = combat.GetWeaponCooldownPercentage(i);
 
                if (overheat > 0f || percent > 0) { //is on cooldown
                    // An overheat wait takes priority and draws red; otherwise the plain cooldown
                    // draws cyan, both at 0.65 alpha over the itemDepletion texture.
                    float p = overheat > 0f ? overheat : percent;
                    Color c = overheat > 0f ? new Color(1f, 0f, 0f, 0.65f) : new Color(0f, 1f, 1f, 0.65f);
                    GUI.color = c;
                    Utils.SimpleStatBar(Master2D.Rectangle(slots[i]), itemDepletion, p, DrainDirection.down);
                    GUI.color = Color.white;
                }
            }
        }
    }
 
    void OnGUI()
    {
        Master2D.Image("SCORE");
        GUI.Label(Master2D.Rectangle("SCORETITLE"), translator.Translate("Score"), scoreTitle);
        GUI.Label(Master2D.Rectangle("SCORENUMBER"), Score.score.ToString(), score);
 
        GUI.Label(Master2D.Rectangle("MISSIONGOAL"), missionDescription, missionStyle);
 
        RenderItem();
        RenderWeapons();
 
        // Both messages use the message depth from GUIDepthManager and take their alpha from the
        // fade coroutines.
        if (messageAlpha > 0f) {
            GUI.depth = GUIDepthManager.GetDepth(GUIType.message);
 
            messageColor.a = messageAlpha;
            GUI.color = messageColor;
            GUI.Label(Master2D.Rectangle("WEAPON NAME"), message, messageStyle);
        }
 
        if (weaponMessageAlpha > 0f) {
            GUI.depth = GUIDepthManager.GetDepth(GUIType.message);
 
            weaponMessageColor.a = weaponMessageAlpha;
            GUI.color = weaponMessageColor;
            GUI.Label(Master2D.Rectangle("WEAPON STATE"), weaponMessage, messageStyle);
        }
    }
}
