/*
 * Reports its combat mode as the bitwise union of stance and action flags.
 */
using UnityEngine;

public class EnemyCombat : MonoBehaviour, CombatScript {

    CombatMode stanceMode;
    CombatMode actionMode; 
    public CombatMode combatMode
    {
        get
        {
            return stanceMode | actionMode;
        }
    }
}
