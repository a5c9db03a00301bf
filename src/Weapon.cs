/*
 * Abstract base for weapons: holds tuning fields and the active WeaponSettings, and on Awake
 * collects every collider under the owning PlayerCombat, plus the shield collider, into
 * parentColliders. Subclasses react through virtual fire, hit, miss and activation hooks whose
 * defaults do nothing; OnHit has no default and must be implemented.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Weapon : MonoBehaviour {
    public string weaponID = "unknown weapon";
    public float range = 20f;
    private WeaponSettings _setting;
    public CombatMode animationType;
    public AnimMode animationMode;

    public float repeatRate;
    public float delay;
    public float spinupTime;
    public Texture2D crossHair;
    public float lastShot = -1000f;
    public Collider shieldCollider;

    protected GameObject player;
    protected PlayerCombat combat;

    protected Collider[] parentColliders;

    public WeaponSettings setting {
        get { return _setting; }
        set {
            _setting = value;
        }
    }

    public string weaponName {
        // Reads the settings' name, so setting must be assigned before this is used.
        get { return setting.name; }
    }

    private void Awake() {
        // combat is dereferenced immediately, so the weapon must sit under a PlayerCombat.
        combat = Utils.GetComponentInParents<PlayerCombat>(transform);

        // add shield collider to a temporary list of colliders
        List<Collider> colliders = new List<Collider>(combat.transform.GetComponentsInChildren<Collider>());
        // The shield is added only if it isn't already among those colliders, so it appears once
        // in the array.
        if (!colliders.Contains(shieldCollider))
            colliders.Add(shieldCollider);
        parentColliders = colliders.ToArray();

        // find player
        player = GameObject.FindWithTag("Player");
    }

    public abstract void OnHit(RaycastHit hit);

    public virtual void OnMiss(Vector3 position) {
    }

    public virtual void OnPrepareShot() {
    }

    public virtual void OnStartFire() {
    }

    public virtual void OnStopFire() {
    }

    public virtual void OnActivate() {
    }

    public virtual void OnActivate(bool fireOnStart) {
    }

    public virtual void OnDeactivate() {
    }
}
