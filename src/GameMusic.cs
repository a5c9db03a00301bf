using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//MANAGES WHICH SONGS ARE PLAYING
public class GameMusic : MonoBehaviour {
	
	/// <summary>
	/// Static, shared by every crossfade.
	/// </summary>
	public static float fadeTime = 1;
	
	//THE TWO SONGS; THEY CAN BE EITHER CHANGED FROM THIS SCRIPT OR FROM INSPECTOR
	public string levelMusicID = "BattleBot-mystery";
	public string battleMusicID = "BattleBot-under-attack";
	
	//STORES THE SONGS
	public static string levelMusic;
	public static string battleMusic;
	
	//CURRENTLY ACTIVE SONGS
	static Dictionary<string, AudioSource> tracks;
	static Dictionary<string, ManagedClip> clips;
	static string currentTune;
	
	void Awake(){
		Initialize();
	}
	
	//INITIALIZE STOP/START PLAYING SONGS
	void Initialize(){
		levelMusic = levelMusicID;
		battleMusic = battleMusicID;
		
		// Both IDs are used as dictionary keys, so levelMusicID and battleMusicID must differ or
		// Add throws.
		clips = new Dictionary<string, ManagedClip>();
		clips.Add(levelMusic, ManagedAudio.GetClip(levelMusic));
		clips.Add(battleMusic, ManagedAudio.GetClip(battleMusic));
		
		tracks = new Dictionary<string, AudioSource>();
		tracks.Add(levelMusic, clips[levelMusic].PlayLooping());
		tracks.Add(battleMusic, clips[battleMusic].PlayLooping());
		
		//MUTE ALL
		tracks[levelMusic].volume = 0;
		tracks[battleMusic].volume = 0;
		
		//START THE LEVEL MUSIC
		currentTune = levelMusic;
		PlayMusic(levelMusic);
	}
	
	//TRANSITION A SONG
	public static void PlayMusic(string trackname){
		// Runs on a shared coroutine runner because this method is static. currentTune updates at
		// once, so a new call during a fade starts a second fade from the new track.
		Coroutines.Run(CrossFade(currentTune, trackname));
		currentTune = trackname;
	}
	
	//TRANSITION A SONG FROM A TO B
	static IEnumerator CrossFade(string currentT, string targetT){
		
		//CROSS FADE SOUND
		clips[currentT].channel.FadeSingleSource(clips[currentT], tracks[currentT], Channels.VolumeForClip(clips[currentT], 1), 0, fadeTime);
		// Trackname must be one of the two keys loaded in Initialize, or the lookup throws.
		yield return clips[targetT].channel.FadeSingleSource(clips[targetT], tracks[targetT], 0, Channels.VolumeForClip(clips[targetT], 1), fadeTime);
	}
}
