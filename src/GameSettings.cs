/*
 * Keeps the difficulty, audio mode, per-difficulty mission progress and customised materials in
 * PlayerPrefs. Load rebuilds state for every difficulty and level, starting each level locked
 * except the first, and accepts a stored status only when its hash matches. Save writes the same
 * keys back and indexes state for every level, so Load must run first. Changing difficulty or
 * audio saves at once, and ApplyAudio turns the audio mode into channel volumes. The modifier
 * methods give hitpoint, damage and score factors for the current difficulty.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Progress for one difficulty, mapping level name to mission status.
/// </summary>
public class CampaignSettings
{
	public Dictionary<string, MissionStatus> stati = new Dictionary<string, MissionStatus>();
}

public class GameSettings : MonoBehaviour
{
	private const char sepHash = ';'; 
	/// <summary>
	/// '@' separates the fields of one material entry and '?' separates entries, so a material name
	/// containing either one splits wrongly on Load.
	/// </summary>
	private const char sepCstr = '@';
	private const char sepMat = '?';
	private const string materialString = "_m";
	
	public bool runCustomizer = false;
	
	public static bool loaded;
	public static Dictionary<DifficultySetting, CampaignSettings> state;
	
	public enum DifficultySetting{
		Easy,
		Normal,
		Hard
	}
	
	public static DifficultySetting difficulty = DifficultySetting.Normal;
	public static AudioMode audioMode = AudioMode.on;
	
	IEnumerator Start()
	{
		Load();
		if(runCustomizer)
		{
			Fader.Maxxed();
			// Waits until the "_Customize" scene can be loaded, then flags CustomizeMenu to run as
			// init and adds the scene on top of the current one.
			while (!Application.CanStreamedLevelBeLoaded("_Customize"))
				yield return null;
			CustomizeMenu.runAsInit = true;
			Application.LoadLevelAdditive("_Customize");
			
		}
		
	}
	
	public static DifficultySetting Difficulty{
		get{
			// Reading loads the settings once if nothing has loaded yet; setting saves everything.
			if(!loaded)
				Load();
			return difficulty;
		}
		set{
			difficulty = value;
			Save();
		}
	}
	
	public static void CycleDifficulty(int inc)
	{
		Difficulty = (DifficultySetting)Utils.CycleEnum(Difficulty, inc);
	}
	
	public static void Save()
	{
		PlayerPrefs.SetString("difficulty", difficulty.ToString());
		PlayerPrefs.SetInt("sound", (int)audioMode);
		foreach(DifficultySetting s in Enum.GetValues(typeof(DifficultySetting))){
			
			// Every level has a status in state, as Load gives each one.
			foreach(string key in LevelManager.levels)
			{
				string data = ((int)state[s].stati[key]).ToString();
				// Each key is the difficulty name plus the level name, and each value is the
				// status number, ';' and a hash of key plus number. For example, Normal, level "A"
				// and status 2 give key "NormalA" and value "2;" + GetHash("NormalA2").
				PlayerPrefs.SetString(s.ToString() + key, data + sepHash + Support.GetHash(s.ToString() + key + data));
			}
			System.Text.StringBuilder sb = new System.Text.StringBuilder("");
			for(int i = 0; i < CustomizeMenu.materialMap.Count; i++)
			{
				MaterialMap mm = CustomizeMenu.materialMap[i];
				sb.Append(mm.materialToModify);
				sb.Append(sepCstr);
				sb.Append(mm.hueShift);
				sb.Append(sepCstr);
				sb.Append(mm.lightnessShift);
				sb.Append(sepCstr);
				sb.Append(mm.currentPattern);
				sb.Append(sepCstr);
				sb.Append(mm.currentMaterial);
				if (i < CustomizeMenu.materialMap.Count - 1)
					sb.Append(sepMat);
			}
			// The material string does not depend on s, so each pass writes the same key and
			// value.
			PlayerPrefs.SetString(materialString, sb.ToString());
		}
	}
	
	public static void Load()
	{
		state = new Dictionary<DifficultySetting, CampaignSettings>();
		// Enum.Parse throws if the stored text is not one of the enum names.
		difficulty = (DifficultySetting)Enum.Parse(typeof(DifficultySetting), PlayerPrefs.GetString("difficulty", DifficultySetting.Normal.ToString()));
		audioMode = (AudioMode)PlayerPrefs.GetInt("sound", (int)AudioMode.on);
		
		foreach(DifficultySetting s in Enum.GetValues(typeof(DifficultySetting))){
			CampaignSettings c = new CampaignSettings();
			state.Add(s,c);
			foreach(string key in LevelManager.levels)
			{
				//Only set one button when initializing
				MissionStatus initial = Array.IndexOf(LevelManager.levels, key) != 0 ? MissionStatus.locked : MissionStatus.available;
				if (!PlayerPrefs.HasKey(s.ToString() + key))
				{
					c.stati.Add(key, initial);
				}
				else
				{
					string data = "", hash = "", prefs = PlayerPrefs.GetString(s.ToString() + key);
					GetVals(prefs, out data, out hash);			
					// A hash mismatch drops the stored value, so the level starts as if nothing were stored.
					c.stati.Add(key, hash == Support.GetHash(s.ToString() + key + data) ? (MissionStatus)int.Parse(data) : initial);
				}
			}
			string ppmats = PlayerPrefs.GetString(materialString, "");
			// With no stored materials, CustomizeMenu.materialMap is left as it is.
			if (ppmats != "")
			{
				List<MaterialMap> materialMap = new List<MaterialMap>();
				string [] matstrs = ppmats.Split(GameSettings.sepMat);
				for (int i = 0; i < matstrs.Length; i++)
				{
					MaterialMap mm = new MaterialMap();
					string [] fields = matstrs[i].Split(GameSettings.sepCstr);
		        	mm.materialToModify = fields[0];
		        	mm.hueShift = float.Parse(fields[1]);
					mm.lightnessShift = float.Parse(fields[2]);
		        	mm.currentPattern = int.Parse(fields[3]);
		        	mm.currentMaterial = int.Parse(fields[4]);
		       		materialMap.Add(mm);
				}
				CustomizeMenu.materialMap = materialMap;
			}
		}
		ApplyAudio();
		loaded = true;
	}

	public static MissionStatus GetMissionStatus(string levelName)
	{
		if (state == null)
			Load();
		// Throws for a name that is not one of LevelManager.levels.
		return state[difficulty].stati[levelName];
	}
	
	public static bool UnlockLevel(DifficultySetting difficulty, string levelName)
	{
		bool unlocked = UnlockALevel(difficulty, levelName);
		Save();
		return unlocked;
	}
    /// <summary>
    /// Returns true only when the level goes from locked to available. Unknown names and levels in
    /// any other status return false and change nothing, though UnlockLevel still saves.
    /// </summary>
    private static bool UnlockALevel(DifficultySetting difficulty, string levelName)
    {
		if (state == null)
				Load();
		if(!state[difficulty].stati.ContainsKey(levelName))
			return false;
		if (state[difficulty].stati[levelName] == MissionStatus.locked)
			state[difficulty].stati[levelName] = MissionStatus.available;
		else
			return false;
		return true;
	}
	
	private static void GetVals(string input, out string data, out string hash)
	{
		// A stored value with no ';' has no second part, so reading stuff[1] throws.
		string [] stuff = input.Split(sepHash);
		data = stuff[0];
		hash = stuff[1];
	}
	
	public static void Finish()
	{
		// Unlocks the level that LevelManager names as next, on the current difficulty.
		UnlockLevel(difficulty, LevelManager.nextLevel);
		Save();
	}
	
	public static void Reset()
	{
	}
	
	public static void ToggleAudio()
	{
		// Steps to the next AudioMode value, saves it and applies the new volumes at once.
		audioMode = (AudioMode)Utils.CycleEnum(audioMode, 1);
		Save();
		ApplyAudio();
	}
	
	/// <summary>
	/// on sets both channels to full, off mutes both, and sfx keeps effects while muting music.
	/// </summary>
	private static void ApplyAudio()
	{
		Channel sfx = Channels.GetChannel("sfx");
		Channel music = Channels.GetChannel("music");
		switch(audioMode){
		case AudioMode.on:
			Channels.SetVolumeForChannel(sfx, 1f);
			Channels.SetVolumeForChannel(music, 1f);
			break;
		case AudioMode.off:
			Channels.SetVolumeForChannel(sfx, 0f);
			Channels.SetVolumeForChannel(music, 0f);
			break;
		case AudioMode.sfx:
			Channels.SetVolumeForChannel(sfx, 1f);
			Channels.SetVolumeForChannel(music, 0f);
			break;
		}
	}
	
	/// <summary>
	/// Easy 0.6, Normal 1, Hard 1.5, and 1 for any other value, so applied to 200 these give 120,
	/// 200 or 300.
	/// </summary>
	public static float GetHitpointModifier(){
		float f = 1f;
		switch(difficulty){
		case DifficultySetting.Easy:
			f = 0.6f;
			break;
		case DifficultySetting.Normal:
			f = 1f;
			break;
		case DifficultySetting.Hard:
			f = 1.5f;
			break;
		}
		return f;
	}
	/// <summary>
	/// Easy 0.6, Normal 1, Hard 1.25.
	/// </summary>
	public static float GetDamageModifier(){
		float f = 1f;
		switch(difficulty){
		case DifficultySetting.Easy:
			f = 0.6f;
			break;
		case DifficultySetting.Normal:
			f = 1f;
			break;
		case DifficultySetting.Hard:
			f = 1.25f;
			break;
		}
		return f;
	}
	/// <summary>
	/// Easy halves the score factor, and Hard makes it one and a half.
	/// </summary>
	public static float GetScoreModifier(){
		float f = 1f;
		switch(difficulty){
		case DifficultySetting.Easy:
			f = 0.5f;
			break;
		case DifficultySetting.Normal:
			f = 1f;
			break;
		case DifficultySetting.Hard:
			f = 1.5f;
			break;
		}
		return f;
	}
}
