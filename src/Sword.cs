/*
 * Melee weapon. A hit or a miss makes it deadly for 0.6 seconds, showing its trail and playing a
 * random swoosh. During that window, trigger contact with an Enemy-tagged collider plays an impact
 * and damages the CharacterStatus found in that collider's parents by the current setting's
 * damage. Other contacts that are solid and not on the Surface layer only play the impact.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Sword : Weapon {
    protected TrailRenderer trail;
    private bool isDeadly = false;
    public string[] swooshSounds;
    public string[] impactSounds;
    protected List<ManagedClip> snd_swoosh;
    protected List<ManagedClip> snd_impact;

    private void Start() {
        // Ignores collisions with every other collider under the same root so the blade doesn't
        // strike its own owner.
        foreach (Collider c in transform.root.GetComponentsInChildren<Collider>()) {
            if (c != collider) Physics.IgnoreCollision(c, collider);
        }
        // Hides the blade until OnActivate shows it.
        OnDeactivate();

        trail = GetComponentInChildren<TrailRenderer>();
        if (trail != null) {
            trail.enabled = false;
        }

        snd_swoosh = new List<ManagedClip>();
        snd_impact = new List<ManagedClip>();

        foreach (string s in swooshSounds) {
            snd_swoosh.Add(ManagedAudio.GetClip(s));
        }
        foreach (string s in impactSounds) {
            snd_impact.Add(ManagedAudio.GetClip(s));
        }
    }

    private void Swing() {
    }

    public override void OnActivate() {
        renderer.enabled = true;
    }

    public override void OnDeactivate() {
        renderer.enabled = false;
    }

    public override void OnHit(RaycastHit hit) {
        // Starting Deadly while one already runs overlaps them; the first to finish clears
        // isDeadly and the trail early.
        StartCoroutine("Deadly");
        Swing();
    }

    public override void OnMiss(Vector3 position) {
        StartCoroutine("Deadly");
        Swing();
    }

    private void PlaySwoosh() {
        // Picks from the clip list built in Start from swooshSounds.
        Utils.PickRandom(snd_swoosh).PlayOnce();
    }

    private void PlayImpact() {
        Utils.PickRandom(snd_impact).PlayOnce();
    }

    private IEnumerator Deadly() {
        if (trail != null) {
            trail.enabled = true;
        }
        isDeadly = true;
        PlaySwoosh();
        yield return new WaitForSeconds(0.6f);
        isDeadly = false;
        if (trail != null) {
            trail.enabled = false;
        }
    }

    void OnTriggerEnter(Collider c) {
        if (isDeadly) {
            if (c.tag == "Enemy") {
                PlayImpact();
                CharacterStatus h = Utils.GetComponentInParents<CharacterStatus>(c.transform);
                h.Damage(setting.damage, DamageType.sword);
            } else if (!c.isTrigger && c.gameObject.layer != LayerMask.NameToLayer("Surface")) {
                PlayImpact();
            }
        }
    }
}
