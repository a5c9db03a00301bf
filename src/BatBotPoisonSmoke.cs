/*
 * Reacts to poison hits by turning on every child particle emitter for half a second and fading a
 * silently looping burn sound up over one second, then stopping emission and fading it back to
 * silence; Die does the same shutdown early.
 */
using UnityEngine;
using System.Collections;

public class BatBotPoisonSmoke : MonoBehaviour {
    public string burnSoundId = "batbotacidburn";
    public ParticleEmitter[] emitters;
    private ManagedClip burnSound;

    private bool running = false;

    void Start() {
        emitters = GetComponentsInChildren<ParticleEmitter>();
        burnSound = ManagedAudio.GetClip(burnSoundId);
        // Starts silent so the loop is already running and only its volume is faded later.
        burnSound.desiredVolume = 0f;
        burnSound.PlayLooping(gameObject);
    }

    private void OnHit(DamageType damageType) {
        if(damageType != DamageType.poison) return;

        // The flag blocks restarting the burst while one is under way.
        if(!running) {
            StartCoroutine("EmitSmoke");
            StartCoroutine("FadeSound", 1f);
        }
    }

    private void Die() {
        StopCoroutine("EmitSmoke");
        SetEmit(false);
        StartCoroutine("FadeSound", 0f);
    }

    IEnumerator EmitSmoke() {
        running = true;
        SetEmit(true);
        yield return new WaitForSeconds(0.5f);
        SetEmit(false);
        running = false;

        StopCoroutine("EmitSmoke");
        StartCoroutine("FadeSound", 0f);
    }

    IEnumerator FadeSound(float targetVol) {
        float vol = burnSound.desiredVolume;
        Timer timer = new Timer(1f);
        while(!timer.expired) {
            float i = timer.progress;
            // Linear blend, e.g. fading from 0.4 to 0 at progress 0.5 gives 0.2.
            burnSound.desiredVolume = vol + (targetVol - vol) * i;
            yield return null;
        }
        // Sets the exact target, since the last frame's progress may stop short of 1.
        burnSound.desiredVolume = targetVol;
    }

    private void SetEmit(bool doesemit) {
        foreach(ParticleEmitter pe in emitters) {
            pe.emit = doesemit;
        }
    }
}
