using UnityEngine;

// Attach this script as a child to the root object of your character
public class GhostOriginal : MonoBehaviour { // Clones the root's animation so it can be used for IK calculations only
	
	// Set the references here at start
	public GameObject character;
	public Vector3 offset;
	
	public void Synch() {
		foreach (AnimationState animationState in character.animation) {// Doesn't synch animation controller events
			// Missing clips are added under the same name so both objects share state names.
			if (animation[animationState.name] == null) {
				animation.AddClip(animationState.clip, animationState.name);
			}
			// Wrap mode and speed are copied only when the enabled state changes.
			if (animation[animationState.name].enabled != animationState.enabled) {
				animation[animationState.name].wrapMode = animationState.wrapMode;
				animation[animationState.name].enabled = animationState.enabled;
				animation[animationState.name].speed = animationState.speed; // Avoid "freezing" of layered animations	
			}
			// Weight and time are copied on every call so the pose matches the character.
			animation[animationState.name].weight = animationState.weight;
			animation[animationState.name].time = animationState.time;
		}
	}

	// This one is to be called after all animations (ideally) and script step events
	void LateUpdate() {
		// The offset is added in world space and is not turned with the character's rotation.
		transform.position = character.transform.position + offset;
		transform.rotation = character.transform.rotation;
	}
}
