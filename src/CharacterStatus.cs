/*
 * Tracks a character's health and shield and handles damage. Start finds an optional damage
 * modifier, scales enemy pools and loads sounds. Every Damage overload leads to one method that
 * scales the amount, drains the shield first and spills the rest into health. A short-lived hit
 * flag and a dead flag that never resets feed statusMode, which other scripts poll.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterStatus : MonoBehaviour, StatusScript {
    
    public float health = 30;
    public float maxHealth = 30;
    public float shield;
    public float maxShield = 30;

    public StatusMode statusMode {
        get {
            // Dead is checked before hit, so a character killed inside the 0.2 s hit window
            // reports dead.
            if (dead) {
                return StatusMode.dead;
            }
            if (hit) {
                return StatusMode.hit; 
            }
            return StatusMode.idle;
        }
    }
    
    public bool immortal;
    public bool sendDeathMessage = true;
    public bool reportHits;

    public CharacterType characterType;

    private bool dead = false;
    private bool hit;

    public ManagedClip snd_confirmHit;
    public ManagedClip snd_confirmKill;

    public List<string> hitSounds;
    private List<ManagedClip> hitSoundsClips;

    private CharacterDamageModifier damageModifier;
    
    private void Start() {
        damageModifier = GetComponent<CharacterDamageModifier>();
        // Only an enemy's pools are scaled by the game setting, before any damage can be taken.
        if (characterType == CharacterType.enemy) {
            float mod = GameSettings.GetHitpointModifier();

            health *= mod;
            maxHealth *= mod;
            shield *= mod;
            maxShield *= mod;
        }
        
        snd_confirmHit = ManagedAudio.GetClip("batbotconfirmhit");
        snd_confirmKill = ManagedAudio.GetClip("batbotnotifytargetdisabled");

        hitSoundsClips = new List<ManagedClip>();
        foreach (string hitSound in hitSounds) {
            hitSoundsClips.Add(ManagedAudio.GetClip(hitSound));
        }
    }

    private IEnumerator Hit() {
        // Overlapping hits each start this coroutine, so the earliest one clears the flag even
        // while a later hit's 0.2 s is still running.
        hit = true;
        yield return new WaitForSeconds(0.2f);
        hit = false;
    }

    public void Damage(DamageData dd) {
        Damage(dd.amount, dd.type);
    }

    public void Damage(float amount) {
        Damage(amount, DamageType.none);
    }

    public void Damage(float amount, DamageType damageType) {
        if (immortal) {
            return;
        }
        
        if (damageModifier != null) {
            float mod = damageModifier.GetModifierForDamageType(damageType);
            amount *= mod;
        }
        
        // Shield absorbs first: with shield 5 and health 30, damage 12 leaves shield at -7, and
        // the block below turns that into health 23 and shield 0.
        shield -= amount;
        if (hitSoundsClips.Count > 0) {
            ((ManagedClip)Utils.PickRandom(hitSoundsClips.ToArray())).PlayOnce(gameObject);
        }
        SendMessage("OnHit", damageType, SendMessageOptions.DontRequireReceiver);

        if (shield < 0) {
            health += shield;
            shield = 0;
        }

        if (health <= 0) {
            // This guard makes the kill sound, capture and Die message happen once; later lethal
            // damage only keeps dead set and starts no hit coroutine.
            if (!dead) {
                if (reportHits) {
                    MissionStats.Capture(transform.position);
                }

                snd_confirmKill.PlayOnce();

                if (sendDeathMessage) {
                    gameObject.SendMessage("Die", null, SendMessageOptions.DontRequireReceiver);
                }
            }
            dead = true;
        }
        else { 
            StartCoroutine(Hit());
        }
    }
}
