/*
 * Turns weapon hit messages into damage on the CharacterStatus found among the parents. Bullet
 * hits spawn the impact prefab at the hit point, apply damage and play a random stone impact
 * sound. Laser hits run a coroutine that plays a zap effect and deals damage at most once per 0.5
 * s, unless StopLaserHit clears the lock early.
 */
using UnityEngine;
using System.Collections;

public class BulletImpactCollider : MonoBehaviour
{
    public GameObject impactPrefab;
    public float turretDamage = 3;
    public float machineGunDamage = 2;
    public float sniperRifleDamage = 15;
    public float laserDamage = 10;
    public string[] bulletHitSounds = { "impactstone1", "impactstone2", "impactstone3" };

    private CharacterStatus status;
    private BatbotAnimation anim;
    private bool lasered = false;

    void Start() {
        status = Utils.GetComponentInParents <CharacterStatus>(transform);
        // Only machine gun, sniper and laser damage are scaled; turretDamage keeps its base value,
        // e.g. a modifier of 2 gives machine gun 4 and turret 3.
        float multi = GameSettings.GetDamageModifier();
        machineGunDamage *= multi;
        sniperRifleDamage *= multi;
        laserDamage *= multi;
    }
    void TurretHit(Vector3 pos) {
        BulletHit(turretDamage, pos, DamageType.machinegun);
    }

    void MachineGunHit(Vector3 pos) {
        BulletHit(machineGunDamage, pos, DamageType.machinegun);
    }

    void SniperRifleHit(Vector3 pos) {
        BulletHit(sniperRifleDamage, pos, DamageType.sniper);
    }

    void LaserHit(LaserZapType zaptype)
    {
        // While a laser coroutine is running, further laser hits are dropped, so continuous
        // contact deals laserDamage once per 0.5 s.
        if (lasered == true) return;

        // Started by name so that StopCoroutine("LaserHitImpl") can stop it.
        StartCoroutine("LaserHitImpl", zaptype);
    }
    void LaserHit()
    {  
        LaserHit(LaserZapType.red);
    }
    void StopLaserHit()
    {      
        StopCoroutine("LaserHitImpl");
        // Clears the lock so the next LaserHit damages at once instead of waiting out the 0.5 s.
        lasered = false;
    }
    IEnumerator LaserHitImpl(LaserZapType zaptype)    {
        lasered = true;
        anim = Utils.GetComponentInParents <BatbotAnimation>(transform);

        anim.LaserHitEffect(zaptype);
        status.Damage(laserDamage, DamageType.laser);

        yield return new WaitForSeconds(0.5f);
        lasered = false;
    }

    void BulletHit(float damage, Vector3 pos, DamageType damageType)
    {        
        if (impactPrefab != null)
            Instantiate(impactPrefab, pos, Quaternion.identity);
       
        status.Damage(damage, damageType);
        ManagedAudio.GetClip((string)Utils.PickRandom(bulletHitSounds)).PlayOnce(transform.position);
    }
} // end
