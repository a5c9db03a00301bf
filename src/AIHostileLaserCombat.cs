/*
 * Fires a continuous laser at an AI's target. StartFighting launches the Shoot coroutine, which
 * creates a beam when an initial aim succeeds. Each frame it eases the beam toward the precise
 * aim, sends LaserHit to struck characters and redraws the beam. StopFighting only raises
 * interruptShoot, which the per-frame loop checks; once it is set, the beam and its looping sound
 * are cleaned up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIHostileLaserCombat : AICombat {

    private AIObject ai;
    private AIAim aim;

    /// <summary>
    /// StopFighting sets this and StartFighting clears it, and the beam loop exits on the first
    /// frame that reads it as true.
    /// </summary>
    private bool interruptShoot;

    public GameObject beamPrefab;

    public float aimSpeed = 3f;
    public float damagePerSecond = 10f;
    private float fleeRange;
    public string shotSound;

    private ManagedClip fireSound;
    private AudioSource fireSrc;

    void Awake() {
        ai = GetComponent<AIObject>();
        aim = GetComponent<AIAim>();
        fireSound = ManagedAudio.GetClip(shotSound);
    }

    /// <summary>
    /// Always releases the current looping source first, so at most one fire loop plays, and
    /// passing false just silences it.
    /// </summary>
    void FireSound(bool on) {
        if (fireSrc != null) {
            fireSound.CleanUp(fireSrc);
            fireSrc = null;
        }
        if (on) {
            fireSrc = fireSound.PlayLooping(gameObject);
        }
    }

    IEnumerator Shoot() {
        // The body ends with yield break, so it runs at most once per StartFighting, and not at
        // all if the real target eyes are inactive.
        while(ai.realTargetEyes.isActive) {
            ai.anim.CrossFade("attackloop", ai.props.GetFadeInTime("attackloop"));
            Vector3 gunpoint, hitpoint;
            Collider col;
            if (aim.GetAim(out gunpoint, out hitpoint, out col)) {
                var beam = LaserBeam.Create(beamPrefab, gunpoint, hitpoint);
                FireSound(true);
                while (!interruptShoot) {
                    Vector3 preciseGunpoint, preciseAim;
                    aim.GetPerfectAim(out preciseGunpoint, out preciseAim);
                    // Eases the beam toward the perfect aim, so a larger aimSpeed tracks faster.
                    // With aimSpeed 3 at 60 fps it covers 5% of the gap per frame. The hit test
                    // casts toward the eased point and replaces hitpoint with where that lands,
                    // which the next frame eases on from.
                    hitpoint = Vector3.Lerp(hitpoint, preciseAim, Time.deltaTime*aimSpeed);
                    if (aim.AimHitTest(preciseGunpoint, ref hitpoint, out col)) {
                        // Only colliders for which a CharacterStatus is found get LaserHit, and
                        // DontRequireReceiver keeps a collider without a handler from raising an
                        // error.
                        var hit = col.transform.GetComponentInParents<CharacterStatus>();
                        if (hit != null) {
                            // Hit
                            col.SendMessage("LaserHit", LaserZapType.blue, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                    beam.SetPosition(preciseGunpoint, hitpoint);
                    yield return null;
                }
                FireSound(false);
                Utils.SafeDestroy(beam.gameObject);
            }
            ai.anim.Blend("attackloop", 0f, ai.props.GetFadeInTime("attackloop"));
            yield break;
        }
    }

    void PlayLaserSound() {
    }

    public override Coroutine StartFighting(Navigator target) {
        interruptShoot = false;
        return StartCoroutine("Shoot");
    }

    public override Coroutine StopFighting() {
        interruptShoot = true;
        return null;
    }
}
