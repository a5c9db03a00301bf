/*
 * Plays a looping crackle sound on wake, alongside child particle emitters and FireFlicker lights,
 * and fades the sound in. DisableEffect stops emission and fades the sound out. It then turns off
 * the flicker and the lights, frees the sound and destroys the object.
 */
using UnityEngine;
using System.Collections;

public class FireSmokeEffect : MonoBehaviour {
	public string effectSoundID = "firecrackle";
	public float destVolume = 0.7f;
	
	private ManagedClip effectSound;
	private AudioSource effectSource;
	private ParticleEmitter[] emitters;
	private FireFlicker[] fires;
	
	void Awake(){
		effectSound = ManagedAudio.GetClip(effectSoundID);
		effectSource = effectSound.PlayLooping(gameObject);
		emitters = gameObject.GetComponentsInChildren<ParticleEmitter>();
		fires = gameObject.GetComponentsInChildren<FireFlicker>();
		StartCoroutine(Fade(0, destVolume, false));
	}
	
	IEnumerator Fade(float startVol, float destVol, bool remove){
		yield return 1;
		// Fade length scales with the volume change, so a 4 s clip fading from 0 to 0.7 gives 2.8
		// s.
		Timer t = new Timer(effectSound.clip.length * Mathf.Abs(destVol - startVol));
		
		//FADE
		while(!t.expired){
			//CROSS FADE SOUND
			effectSound.channel.FadeSingleSource(effectSound, effectSource, startVol, destVol, effectSound.clip.length);
			yield return 1;
		}
		
		//REMOVE EFFECT AFTER DONE
		if(remove){
			foreach(FireFlicker fire in fires){
				fire.enabled = false;
			}
			// The flicker stops first, the lights go off a second later, and the sound is freed
			// one second after that.
			yield return new WaitForSeconds(1);
			foreach(FireFlicker fire in fires){
				fire.light.enabled = false;
			}
			yield return new WaitForSeconds(1);
			effectSound.CleanUp(effectSource);
			
			Destroy(gameObject);
		}
	}
	
	public void DisableEffect(){
		foreach(ParticleEmitter emitter in emitters){
			emitter.emit = false;
			// Unparenting keeps already emitted particles alive when this object is destroyed.
			emitter.transform.parent = null;
		}
		
		StartCoroutine(Fade(effectSound.desiredVolume, 0, true));
	}
}
