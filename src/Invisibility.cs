using UnityEngine;
using System.Collections.Generic;

public class Invisibility : ActivatedInventoryItem {
	public string replaceMaterialOfTag = "Main Character Model";
	public Material invisibilityMaterial;
	public string activationSoundId = "invisibilityactivated";
	public string activeSoundId = "invisibilitylooping";
	public string deactivationSoundId = "invisibilityactivated";
	
	Renderer[] targetRenderers;
	Material[][] replaceMaterials;
	
	protected Eyes eyes;
	
	ManagedClip activationSound;
	ManagedClip activeSound;
	ManagedClip deactivationSound;
	
	AudioSource activeSoundSource;
	
	protected override void OnActivate(){
		
		//ESTABLISH AND PRE-LOAD SOUNDS
		activationSound = ManagedAudio.GetClip(activationSoundId);
		deactivationSound = ManagedAudio.GetClip(deactivationSoundId);
		activeSound = ManagedAudio.GetClip(activeSoundId);
		
		//ESTABLISH WHO THE PLAYER IS AND HIS EYES
		eyes = player.GetComponentInChildren<PlayerEyesAndRange>();
		
		//GET COMPONENTS TO CHANGE APPEARANCE
		List<GameObject> objects = Utils.FindAllTagged(transform.root.gameObject, replaceMaterialOfTag);
		targetRenderers = new Renderer[objects.Count];
		replaceMaterials = new Material[objects.Count][];		
		
		//CHANGE MATERIALS AND SAVE THEM SO WE CAN CHANGE BACK
		for(int i = 0; i < objects.Count; i++){
			targetRenderers[i] = objects[i].renderer;
			// Originals are cloned before replacement so OnItemDestroy can restore them.
			replaceMaterials[i] = (Material[]) targetRenderers[i].sharedMaterials.Clone();
			for(int j = 0; j < targetRenderers[i].sharedMaterials.Length; j++){
				// Every material slot is replaced by the single invisibility material.
				targetRenderers[i].sharedMaterials = new Material[]{invisibilityMaterial};
			}
		}
		
		//DISABLE EYES
		eyes.isActive = false;
		(eyes as PlayerEyesAndRange).SetFakeEyes();
		
		//DE-ACTIVATE THE ACTIVE SOUND
		Invoke("DeactivateSound", this.duration - deactivationSound.clip.length);
		
		//TIME UNTIL EXPIRATION
		Invoke("Expire", this.duration);
		
		//FADE IN
		activationSound.PlayOnce(gameObject);
		activeSoundSource = activeSound.PlayLooping();
		// Fades the looping sound from silence to full over one second.
		activeSound.channel.FadeSingleSource(activeSound, activeSoundSource, 0, 1, 1);
	}
	
	//TIME TO STOP ACTIVELY PLAYING
	void DeactivateSound(){
		deactivationSound.PlayOnce(gameObject);
		activeSound.channel.FadeSingleSource(activeSound, activeSoundSource, 1, 0, deactivationSound.clip.length);
	}
	
	//END OF POWER
	void Expire(){
		
		//RE-ACTIVATE EYESIGHT
		eyes.isActive = true;

		//UNLOAD THE SOUND
		activeSound.CleanUp(activeSoundSource);
		
		//DESTROY THIS OBJECT
		Utils.SafeDestroy(gameObject);
	}
	
	protected override void OnItemDestroy(){
		
		//CHANGE RENDERER TO OLD MATERIALS
		for(int i = 0; i < targetRenderers.Length; i++){
			// Assumes OnActivate ran; otherwise targetRenderers is null here.
			targetRenderers[i].sharedMaterials = replaceMaterials[i];
		}
	}
}
