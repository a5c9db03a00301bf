using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Weapon settings.
/// </summary>
[System.Serializable]
public class WeaponSettings
{
	/// <summary>
	/// Icon for weapon
	/// </summary>
	public Texture2D icon;
	
	/// <summary>
	/// Friendly name
	/// </summary>
	public string name;
	
	/// <summary>
	/// ID that the score manager will recognize.
	/// </summary>
	public string id;
	
	/// <summary>
	/// Damage ratio for in-game use
	/// </summary>
	public int damage;
	
	/// <summary>
	/// Required quantity to unlock.
	/// </summary>
	public int requirement;
	
	/// <summary>
	/// Weapon types.
	/// </summary>
	public WeaponTypeFlag[] type;
	
	/// <summary>
	/// The type of requirement the player must meet
	/// to unlock this weapon.
	/// </summary>
	public RequirementType requirementType = RequirementType.score;
	
	/// <summary>
	/// The state this entry is in.
	/// </summary>
	public SelectMode mode = SelectMode.available;
	
	/// <summary>
	/// Information string
	/// </summary>
	public string infoString;
	
	/// <summary>
	/// The cooldown sustain before weapons can be used again
	/// </summary>
	public float cooldownDuration = 5.0F;
	
	/// <summary>
	/// Size of cooldown. How many shots can be fired before cooldown kicks in.
	/// </summary>
	public float cooldownSize = 1;
	
	/// <summary>
	/// How much time is a gained complete on this weapon
	/// </summary>
	public float cooldownGain = 0.1F;
	
	/// <summary>
	/// How fast cooldown is lost (in seconds)
	/// </summary>
	public float cooldownDrop = 0.01F;
	
	/// <summary>
	/// Get the weapon type flag.
	/// </summary>
	/// <value>The flag.</value>
	public WeaponTypeFlag flag {
		get {
			WeaponTypeFlag wep = WeaponTypeFlag.none;
			// Combines every listed type into one bit mask; an empty array gives
			// WeaponTypeFlag.none.
			foreach(WeaponTypeFlag t in type) {
				wep |= t;
			}
			return wep;
		}
	}
}

/// <summary>
/// Weapon editor.
/// </summary>
public class WeaponEditor : MonoBehaviour 
{
	/// <summary>
	/// The current weapons.
	/// </summary>
	private static List<WeaponSettings> _currentWeapons;
	public static List<WeaponSettings> currentWeapons {
		// Created on first access and shared by every editor, so a committed loadout stays
		// readable after this component is gone.
		get { 
			if(_currentWeapons == null) { _currentWeapons = new List<WeaponSettings>(); }
			return _currentWeapons; 
		}
	}
	
	/// <summary>
	/// The summary message.
	/// </summary>
	public static string mainSummary = "unarmed";
	
	/// <summary>
	/// The insert text to the summary.
	/// </summary>
	public static string[] insert = new string[] {"", "", ""};
	
	/// <summary>
	/// The row BG texture
	/// </summary>
	public Texture2D rowBG;
	
	/// <summary>
	/// Row boolean for weapon requirements.
	/// </summary>
	public bool showWeaponRequirements = false;
	
	/// <summary>
	/// The weapon list
	/// </summary>
	public WeaponSettings[] weapons;
	
	/// <summary>
	/// The forced weapons list.
	/// </summary>
	public WeaponSettings[] forced;
	
	/// <summary>
	/// The number of slots.
	/// </summary>
	public int numberOfSlots;
	
	/// <summary>
	/// The style of the highlighy.
	/// </summary>
	public GUIStyle highlighyStyle;
	
	/// <summary>
	/// The style of the active.
	/// </summary>
	public GUIStyle activeStyle;
	
	/// <summary>
	/// The style of the inactive.
	/// </summary>
	public GUIStyle inactiveStyle;
	
	/// <summary>
	/// The style of the disabled.
	/// </summary>
	public GUIStyle disabledStyle;
	
	/// <summary>
	/// Style of the weapon title.
	/// </summary>
	public GUIStyle weaponTitle;
	
	/// <summary>
	/// The style of the weapon description.
	/// </summary>
	public GUIStyle weaponDescription;
	
	/// <summary>
	/// The style of the cargo.
	/// </summary>
	public GUIStyle cargoStyle;
	
	/// <summary>
	/// The style of the forced type.
	/// </summary>
	public GUIStyle forcedStyle;
	
	/// <summary>
	/// The trans.
	/// </summary>
	private Translator trans;
	
	/// <summary>
	/// The UI alpha level.
	/// </summary>
	private float alpha;
	
	/// <summary>
	/// All the weapon slots for use
	/// </summary>
	private WeaponSettings[] slots;
	
	/// <summary>
	/// Audio event for weapon install
	/// </summary>
	public AudioClip installWeapon;
	
	/// <summary>
	/// Audio event for weapon click
	/// </summary>
	public AudioClip weaponClick;
	
	/// <summary>
	/// Audio event for weapon hover
	/// </summary>
	public AudioClip weaponOver;
	
	/// <summary>
	/// Audio event for weapon error
	/// </summary>
	public AudioClip weaponError;
	
	/// <summary>
	/// The install weapon audio.
	/// </summary>
	private ManagedClip installWeaponAudio;
	
	/// <summary>
	/// The weapon click audio.
	/// </summary>
	private ManagedClip weaponClickAudio;
	
	/// <summary>
	/// The weapon error audio.
	/// </summary>
	private ManagedClip weaponErrorAudio;
	
	/// <summary>
	/// The box appear time.
	/// </summary>
	public float boxAppearTime = 0.8f;
	
	/// <summary>
	/// The currently selected weapon.
	/// </summary>
	private WeaponSettings select = null;
	
	/// <summary>
	/// Whether we're dragging the weapon around.
	/// </summary>
	private bool dragging = false;
	
	void Awake ()
	{
		// Forced weapons take the first slots in order; more forced entries than numberOfSlots
		// throws an index error.
		slots = new WeaponSettings[numberOfSlots];
		int inserter = 0;
		
		foreach(WeaponSettings f in forced) {
			slots[inserter] = f;
			f.mode = SelectMode.forced;
			inserter++;
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		installWeaponAudio = ManagedClip.CreateClip(installWeapon, 0.2f, 1f);
		weaponClickAudio = ManagedClip.CreateClip(weaponClick, 1f, 1f);
		weaponErrorAudio = ManagedClip.CreateClip(weaponError, 1f, 1f);
		
		trans = Languages.GetTranslator("weapons");
		
		foreach(WeaponSettings w in weapons) {
			w.name = trans.Translate(w.id);
			// Example: damage 40 gives "Damage: 40 Pts" followed by a newline, with the words
			// passed through the translator.
			w.infoString = trans.Translate("Damage") + ": " + w.damage + " " + trans.Translate("Pts") + "\n";
			if(showWeaponRequirements) {
				w.infoString += trans.Translate("Requirement") + ": " + 
					(w.requirementType == RequirementType.score ? w.requirement.ToString() : trans.Translate("Deluxe")); 
			}
		}
	}
	
	/// <summary>
	/// Initializes from an already 'filled' selection
	/// </summary>
	/// <param name='wp'>
	/// The weapons to use
	/// </param>
	public void InitializeFromSettings(WeaponSettings[] wp)
	{
		// Starts at slot 0 and does not clear the slots first, so anything Awake placed there is
		// overwritten by position. Each id in wp is matched against both lists, and every match
		// takes the next slot.
		int inserter = 0;
		
		foreach(WeaponSettings w in wp) {
			foreach(WeaponSettings f in forced) {
				if(f.id == w.id) {
					f.mode = SelectMode.forced;
					slots[inserter++] = f;
				}
			}
			
			foreach(WeaponSettings weap in weapons) {
				if(weap.id == w.id) {
					weap.mode = SelectMode.used;
					slots[inserter++] = weap;
				}
			}
		}
	} 
	
	/// <summary>
	/// Gets the GUI custom style for the input weapon
	/// </summary>
	/// <returns>
	/// The style.
	/// </returns>
	/// <param name='weapon'>
	/// Weapon settings object
	/// </param>
	private GUIStyle GetStyleFor(WeaponSettings weapon)
	{
		GUIStyle ret = disabledStyle;
		
		// Forced and locked weapons, and any other mode, fall back to disabledStyle.
		switch(weapon.mode) {
		case SelectMode.available: ret = activeStyle; break;
		case SelectMode.dragged: ret = highlighyStyle; break;
		case SelectMode.used: ret = inactiveStyle; break;
		}
		
		return ret;
	}
	
	/// <summary>
	/// Gets the color for the input weapon
	/// </summary>
	/// <returns>
	/// The color.
	/// </returns>
	/// <param name='weapon'>
	/// Weapon settings
	/// </param>
	private Color GetColorFor(WeaponSettings weapon)
	{
		Color ret = Color.white;
		
		switch(weapon.mode) {
		// Used weapons are drawn as a faint black silhouette; locked ones keep white at 20% alpha.
		case SelectMode.used: ret = new Color(0f, 0f, 0f, 0.2f); break;
		case SelectMode.locked: ret.a = 0.2f; break;
		}
		
		return ret;
	}
	
	/// <summary>
	/// Gets the color for the input weapon
	/// </summary>
	/// <returns>
	/// The text color.
	/// </returns>
	/// <param name='weapon'>
	/// Weapon settings
	/// </param>
	private Color GetTextColorFor(WeaponSettings weapon)
	{
		Color ret = Color.white;
		
		switch(weapon.mode) {
		case SelectMode.locked: ret = Color.black; break;
		}
		
		return ret;
	}
	
	/// <summary>
	/// Animates the boxes fading in.
	/// </summary>
	/// <returns>
	/// The boxes.
	/// </returns>
	private IEnumerator AnimateBoxes()
	{
		yield return new WaitForSeconds(boxAppearTime);
		float t = Time.time;
		// Fades alpha toward 1 over 0.3 s after the delay. The lerp factor grows each frame, so
		// the rise speeds up before the last frame snaps it to exactly 1.
		while(Time.time - t < 0.3f) {
			alpha = Mathf.Lerp(alpha, 1.0f, (Time.time - t) / 0.3f);
			yield return null;
		}
		
		alpha = 1.0f;
	}
	
	/// <summary>
	/// On enable
	/// </summary>
	void OnEnable()
	{
		StartCoroutine("AnimateBoxes");
	}
	
	/// <summary>
	/// On disable
	/// </summary>
	void OnDisable()
	{
		// A drag cut off by disabling would otherwise leave the cursor hidden.
		StopCoroutine("AnimateBoxes");
		if(!Screen.showCursor) {
			Screen.showCursor = true;
		}
	}
	
	/// <summary>
	/// Quick add to a slot if the current one is not filled
	/// </summary>
	/// <param name='w'>
	/// The weapon to install
	/// </param>
	private void AddToSlot(WeaponSettings w) 
	{
		if(w == null) { return; }
		// Fills only the first empty slot; when all are full the weapon is not installed and no
		// sound plays.
		for(int i = 0; i < slots.Length; i++) {
			if(slots[i] == null) {
				AddToSlot(i, w);
				break;
			}
		}
	}
	
	/// <summary>
	/// Fills the input weapon into the input slot.
	/// </summary>
	/// <param name='i'>
	/// The index of the slot
	/// </param>
	/// <param name='w'>
	/// The weapon to install
	/// </param>
	private void AddToSlot(int i, WeaponSettings w) 
	{
		if(w == null) { return; }
		installWeaponAudio.PlayOnce();
		// The weapon being replaced goes back to the table as available before the new one takes
		// its place.
		if(slots[i] != null) {
			slots[i].mode = SelectMode.available;
		}
		
		slots[i] = w;
		w.mode = SelectMode.used;
	}
	
	/// <summary>
	/// Removes from the slot.
	/// </summary>
	/// <param name='w'>
	/// The weapon to remove
	/// </param>
	private void RemoveFromSlot(WeaponSettings w) 
	{
		for(int i = 0; i < slots.Length; i++) {
			// Clears every slot holding w, not only the first.
			if(slots[i] == w) {
				slots[i] = null;
				w.mode = SelectMode.available;
			}
		}
	}
	
	/// <summary>
	/// Checks to see if the player has clicked on a weapon slot
	/// </summary>
	/// <param name='i'>
	/// The weapon index
	/// </param>
	private void CheckButton(int i)
	{
		if(weapons[i].mode == SelectMode.available) {
			Rect area = Master2D.RectangleRow("WEAPONS TABLE", i);
			// Only available weapons can be picked up, so used, locked, forced or already dragged
			// rows ignore clicks.
			if(area.Contains(Event.current.mousePosition) && Event.current.type == EventType.MouseDown) {
				// button press
				weaponClickAudio.PlayOnce();
				weapons[i].mode = SelectMode.dragged;
				select = weapons[i];
				Screen.showCursor = false;
			}
		}
	}
	
	/// <summary>
	/// Grabs the groups of weapons slots and displays them.
	/// </summary>
	private void DrawSlots()
	{
		// No slot is drawn or clickable until the fade-in has begun.
		if(alpha <= 0f) { return; }
		
		for(int i = 0; i < slots.Length; i++) {
			Rect box = Master2D.Rectangle("WEAPON SLOT " + (i+1));
			if(slots[i] != null) {
				// Forced weapons are greyed and drawn without the slot frame.
				GUI.color = (slots[i].mode != SelectMode.forced) ? new Color(1f, 1f, 1f, alpha) : new Color(0.5f, 0.5f, 0.5f, alpha);
				if(slots[i].mode != SelectMode.forced) {
					Master2D.Image("WEAPON SLOT " + (i+1));
				}
				
				GUI.Label(box, slots[i].icon, slots[i].mode == SelectMode.forced ? forcedStyle : cargoStyle);
			} else {
				GUI.color = new Color(1f, 1f, 1f, alpha);
				Master2D.Image("WEAPON SLOT " + (i+1));
			}			
			
			// we know that if there's a weapon that's not forced, the user can pick it up
			// otherwise, we don't even allow it to be considered, ever
			if(slots[i] != null && slots[i].mode != SelectMode.forced) {
				if(box.Contains(Event.current.mousePosition) && Event.current.type == EventType.MouseDown) {
					// button press
					weaponClickAudio.PlayOnce();
					slots[i].mode = SelectMode.dragged;
					select = slots[i];
					// The slot is emptied as soon as the weapon is picked up; the drop handler in
					// OnGUI decides where it ends up.
					slots[i] = null;
					Screen.showCursor = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Gets the current summary for all weapon settings.
	/// </summary>
	private void GetSummary()
	{
		// null means "not decided yet". Any empty slot gives "partial", all empty gives "unarmed",
		// and only a full loadout reaches "equipped".
		mainSummary = null;
		
		bool empty = true;
		foreach(WeaponSettings w in slots) {
			if(w == null) {
				mainSummary = "partial";
			} else {
				empty = false;
			}
		}
		if(empty) { 
			mainSummary = "unarmed"; 
		}
		if(mainSummary != null) {
			return;
		}
		
		mainSummary = "equipped";
		for(int i = 0; i < slots.Length; i++) {
			// insert is only refreshed for a full loadout, so after "partial" or "unarmed" it
			// keeps the older names.
			insert[i] = (slots[i] != null ? slots[i].name : "");
		}
	}
	
	/// <summary>
	/// Flushes the weapon settings to the static variable.
	/// </summary>
	public void Commit()
	{
		// Rebuilt from the slots in slot order, leaving out empty ones.
		currentWeapons.Clear();
		foreach(WeaponSettings ws in slots) {
			if(ws != null) {
				currentWeapons.Add(ws);
			}
		}
		GetSummary();
	}
	
	/// <summary>
	/// On GUI
	/// </summary>
	void OnGUI()
	{
		// draw all weapons to list
		
		for(int i = 0; i < weapons.Length; i++) {
			GUI.color = Color.white;
			GUI.DrawTexture(Master2D.RectangleRow("WEAPONS TABLE", i), rowBG);
			GUI.color = GetColorFor(weapons[i]);
			GUI.Label(Master2D.Rectangle("WEAPONS TABLE", 0, i), weapons[i].icon, GetStyleFor(weapons[i]));
			GUI.color = GetTextColorFor(weapons[i]);
			Rect pos = Master2D.Rectangle("WEAPONS TABLE", 1, i);
			Rect top = pos;
			Rect bottom = pos;
			// The text cell is split into a top third for the name and the remaining two thirds
			// for the info text.
			top.height *= 0.333333f;
			bottom.y += top.height;
			bottom.height *= 0.666666f;
			GUI.Label(top, weapons[i].name, weaponTitle);
			GUI.Label(bottom, weapons[i].infoString, weaponDescription);
			CheckButton(i);
		}
		
		DrawSlots();
		
		// Drag the weapon around
		if(select != null && Event.current.type == EventType.MouseDrag) {
			dragging = true;
		}
		
		// Installing the weapon (or choosing to cancel via a nondrag)
		if(select != null && Event.current.type == EventType.MouseUp) {
			int slotselect = -1;
			for(int i = 0; i < slots.Length; i++) {
				Rect box = Master2D.Rectangle("WEAPON SLOT " + (i+1));
				if(box.Contains(Event.current.mousePosition)) {
					slotselect = i;
				}
			}
			
			// Select was done to toggle from the table to the slot collect 
			select.mode = SelectMode.available;
			// A click with no drag and no slot under the cursor quick-adds to the first free slot.
			// A drag onto any slot not holding a forced weapon installs it, swapping out what was
			// there. Anything else is an error, and a weapon taken out of a slot is not put back.
			if(!dragging && slotselect < 0) {
				AddToSlot(select);
			} else if(slotselect >= 0 && dragging && (slots[slotselect] == null || slots[slotselect].mode != SelectMode.forced)) {
				AddToSlot(slotselect, select);
			} else {
				weaponErrorAudio.PlayOnce();
			}
			
			Screen.showCursor = true;
			dragging = false;
			
			select = null;
		}
		
		// Draw the highlight at the mouse cursor
		if(select != null) {
			Rect tmpr = Master2D.Rectangle("WEAPONS TABLE", 0, 0);
			// Centres a table-sized icon on the cursor while carrying.
			tmpr.x = Event.current.mousePosition.x - (tmpr.width * 0.5f);
			tmpr.y = Event.current.mousePosition.y - (tmpr.height * 0.5f);
			GUI.color = GetColorFor(select);
			GUI.Label(tmpr, select.icon, highlighyStyle);
		}
	}
}
