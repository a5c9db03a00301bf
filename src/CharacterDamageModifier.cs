/*
 * Holds per-damage-type multipliers that CharacterStatus applies to incoming damage when both sit
 * on the same object. GetModifierForDamageType returns the field for each listed type, and 1 for
 * none or any other type, so that damage passes through unchanged.
 */
using UnityEngine;

public class CharacterDamageModifier : MonoBehaviour {
    
    /// <summary>
    /// A value of 0.5 halves that type's damage and 0 cancels it; every multiplier starts at 1.
    /// </summary>
    public float modifier_melee = 1;
    public float modifier_machinegun = 1;
    public float modifier_sniper = 1;
    public float modifier_explosion = 1;
    public float modifier_poison = 1;
    public float modifier_laser = 1;
    public float modifier_sword = 1;

    public float GetModifierForDamageType(DamageType damageType) {
        switch (damageType) {
            case DamageType.none:
                return 1;
            case DamageType.melee:
                return modifier_melee;
            case DamageType.machinegun:
                return modifier_machinegun;
            case DamageType.sniper:
                return modifier_sniper;
            case DamageType.explosion:
                return modifier_explosion;
            case DamageType.poison:
                return modifier_poison;
            case DamageType.laser:
                return modifier_laser;
            case DamageType.sword:
                return modifier_sword;
            default:
                return 1;
        }
    }
}
