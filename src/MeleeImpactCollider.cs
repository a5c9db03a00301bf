/*
 * Deals melee damage to the CharacterStatus found among the parents when a trigger collider
 * enters. The collider must be tagged MeleeWeapon or MeleeGrodd, or be an Enemy carrying
 * AISpikeBall. Damage is applied at once. One frame later, a coroutine spawns hitPrefab 0.7 units
 * along the hitter's up axis and plays a random impact sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class MeleeImpactCollider : MonoBehaviour
{
    public GameObject hitPrefab;
    public float volume;
    public float pitchMin = 0.7f;
    public float pitchMax = 1.3f;
    private ManagedClip snd_meleeHit;
    private List<ManagedClip> hitSounds;
    private List<ManagedClip> groddHitSounds;
    private CharacterStatus status;
    public float meleeDamage = 3f;
    public float meleeDamageGrodd = 6f;

    void Start() {
        float multi = GameSettings.GetDamageModifier();
        // meleeDamageGrodd is not scaled by the difficulty modifier.
        meleeDamage *= multi;

        status = Utils.GetComponentInParents<CharacterStatus>(transform);
        hitSounds = new List<ManagedClip>();
        hitSounds.Add(ManagedAudio.GetClip("impactmelee"));
        hitSounds.Add(ManagedAudio.GetClip("impactmelee2"));
        groddHitSounds = new List<ManagedClip>();
        groddHitSounds.Add(ManagedAudio.GetClip("groddmeleehit1"));
        groddHitSounds.Add(ManagedAudio.GetClip("groddmeleehit2"));
        groddHitSounds.Add(ManagedAudio.GetClip("groddmeleehit3"));
    }

    void OnTriggerEnter(Collider c)
    {
        bool iceball = c.gameObject.tag == "Enemy" && c.GetComponent<AISpikeBall>() != null;
        bool grodd = (c.gameObject.tag == "MeleeGrodd");
        
        if (c.gameObject.tag == ("MeleeWeapon") 
            || grodd
            || iceball) {
            bool isGrodd = grodd ? true : iceball;
            StartCoroutine(Hit(c.transform, isGrodd));
            var dmg = grodd ? meleeDamageGrodd : meleeDamage;
            status.Damage(dmg);
        }
    }

    //give a little time to let physics kick in before making noise and hit position
    IEnumerator Hit(Transform mel, bool isGrodd)
    {
        yield return null;
        
        // A destroyed hitter tests false here, so no effect is spawned for it, but the sound still
        // plays.
        if (mel)
        {
            var pos = mel.position + mel.up * .7f;
            Instantiate(hitPrefab, pos, Quaternion.identity);
        }
        
        if (isGrodd)
            ((ManagedClip)Utils.PickRandom(groddHitSounds.ToArray())).PlayOnce(gameObject);
        else
            ((ManagedClip)Utils.PickRandom(hitSounds.ToArray())).PlayOnce(gameObject);
        
    }
} // end
