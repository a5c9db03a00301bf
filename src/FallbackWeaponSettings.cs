/*
 * When fewer than three weapons are set up, Awake replaces them with the non-null fallbacks. Start
 * then waits for the "weapons" translator and renames each fallback from its id.
 */
using UnityEngine;
using System.Collections;

public class FallbackWeaponSettings : MonoBehaviour {
	public WeaponSettings [] fallbackSettings;
	private void Awake(){
		if (WeaponEditor.currentWeapons.Count<3)
		{
			WeaponEditor.currentWeapons.Clear();
			foreach(WeaponSettings settings in fallbackSettings){
				if(settings!=null)
				{
					WeaponEditor.currentWeapons.Add(settings);
				}
			}
		}
	}
    IEnumerator Start () {
		var translator = Languages.GetTranslator("weapons");
		yield return Languages.WaitForTranslator();
		foreach(var weapon in fallbackSettings){
			if(weapon != null)
			{
				weapon.name = translator.Translate(weapon.id);
			}
		}
	}

}
