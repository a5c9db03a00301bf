/*
 * Fires machine-gun salvos for a hostile AI. Enter starts the Combat loop, which waits for the
 * real target eyes and runs RunFakeEyes meanwhile. Once the target is within shootFromRange, it
 * fires shotsPerSalvo shots and then reloads. Each Shoot draws a MachineGunTrail, plays a one-shot
 * sound and sends MachineGunHit with the hit point to any struck collider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIHostileMachineGunCombat : MonoBehaviour, AIStateScript {

    public GameObject shotQuad;
    public GameObject impact;
    
    public float timeBetweenShots = 3f;
    public float timeBeforeFirstShot = 0.3f;
    public float shotDuration = 0.5f;
    public float reloadTime = 3f;
    public float salvoIntervalTime = 0.1f;
    public int shotsPerSalvo = 5;
    public float shootFromRange = 60f;

    private AIObject ai;
    private AIAim aim;
    /// <summary>
    /// Set while RunFakeEyes is active, so Combat never starts a second copy of it.
    /// </summary>
    private bool fakeEyesRunning;

    public AIState implementsState {
        get {
            return AIState.hostile;
        }
    }

    ManagedClip snd_assrifle_fire_1;
    ManagedClip snd_assrifle_fire_2;
    ManagedClip snd_assrifle_fire_3;

    // Use this for initialization
    void Awake() {
        ai = GetComponent<AIObject>();
        aim = GetComponent<AIAim>();
        snd_assrifle_fire_1 = ManagedAudio.GetClip("assriflefire1");
    }


    void Shoot() {
        Vector3 aimAt, aimFrom;
        Collider col;
        // Here GetAim's first out is used as the trail's start and its second as the hit point.
        if (aim.GetAim(out aimFrom, out aimAt, out col)) {
            MachineGunTrail.Create(shotQuad, aimFrom, aimAt);
            snd_assrifle_fire_1.PlayOnce(transform.position);
            if (col != null) col.SendMessage("MachineGunHit", aimAt, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Swaps to fake eyes until the real ones become active, then releases them, and the trailing
    /// yield break makes the outer loop run once.
    /// </summary>
    IEnumerator RunFakeEyes() {
        while (true) {
            fakeEyesRunning = true;
            ai.SwitchToFakeEyes();
            while (!ai.realTargetEyes.isActive) yield return null;
            ai.ReleaseFakeEyes();
            fakeEyesRunning = false;
            yield break;
        }
    }

    IEnumerator Combat() {
        while (true) {
            yield return new WaitForSeconds(timeBeforeFirstShot);
            if (ai.realTargetEyes.isActive == false && fakeEyesRunning == false ) {
                StartCoroutine("RunFakeEyes");
            }
            while (ai.realTargetEyes.isActive == false) yield return null;
            while (Vector3.Distance(transform.position.FlattenY(), ai.currentTarget.transform.position.FlattenY()) > shootFromRange) yield return null;
            // With the defaults, a visible target in range gets a 0.3 s delay, five shots 0.1 s
            // apart and a 3 s reload, so one cycle lasts about 3.8 s.
            for (int i = 0; i < shotsPerSalvo; i++) {
                if (ai.anim != null) ai.anim.CrossFade("attack", ai.props.GetFadeInTime("attack"));
                Shoot();
                yield return new WaitForSeconds(salvoIntervalTime);
                // Drops the attack clip's weight to zero after each shot's interval, guarded like
                // the CrossFade for AIs that have no animation.
                if (ai.anim != null) ai.anim.Blend("attack", 0f, ai.props.GetFadeInTime("attack"));
            }
            yield return new WaitForSeconds(reloadTime);
        }
    }

    public void Enter() {
        StartCoroutine("Combat");
    }

    public void Exit() {
        StopCoroutine("Combat");
    }
}
