/*
 * Handles an AI's death. Enter stops motion and sight and shows the renderers. It then plays
 * "fall" and, when that ends, spawns the optional ragdoll and destroys the object; with no
 * animation it destroys the object at once.
 */
using System.Collections;
using UnityEngine;

public class AIDead : MonoBehaviour, AIStateScript {

    private AIObject ai;

    public string ragroot = "Villain01";
    public GameObject ragdoll;
    private ManagedClip snd_capture;

    public AIState implementsState {
        get { return AIState.dead; }
    }

    private void Awake() {
        ai = GetComponent<AIObject>();
    }

    public void Enter() {
        if (ai.motion != null) {
            ai.motion.Freeze();
        }

        ai.eyes.isActive = false;

        foreach (Renderer r in ai.renderers) {
            r.enabled = true;
        }

        if (ai.anim != null) {
            ai.anim.CrossFade("fall", ai.props.GetFadeInTime("fall"));

            StartCoroutine(AnimateVanish());
        }
        else {
            Utils.SafeDestroy(gameObject);
        }
    }

    private IEnumerator AnimateVanish() {
        // Real playback time is clip length divided by speed, so a 2 s clip at speed 2 waits 1 s.
        float deathDuration = ai.anim["fall"].length / ai.anim["fall"].speed;
        yield return new WaitForSeconds(deathDuration);

        if (ragdoll != null) {
            RagdollControl.Create(transform, ragdoll, ragroot).AnimateDeath();
        }
        Utils.SafeDestroy(gameObject);
    }

    public void Exit() {
    }
}
