/*
 * Runs a melee AI's hostile loop: it focuses on the target and moves into meleeRange, while a
 * watcher freezes motion as soon as the real target eyes go inactive. If the target is still
 * really seen on arrival, the AI fights until WhileInMelee ends. Otherwise it unfocuses and waits
 * for the current target eyes to go inactive before trying again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIHostileMeleeMovement : MonoBehaviour, AIStateScript {

    public AIState implementsState {
        get {
            return AIState.hostile;
        }
    }

    private AIObject ai;
    private float combatRange;
    public float meleeRange;

    public bool hitting = false;

    public bool fadeAnimation = false;
    // Use this for initialization
    void Awake() {
        ai = GetComponent<AIObject>();
    }

    IEnumerator WhileNotInvisible() {
        while (true) {
            if (!ai.realTargetEyes.isActive) {
                ai.motion.Freeze();
                yield break;
            }
            yield return null;
        }
    }

    IEnumerator Run() {
        while (true) {
            ai.navigation.FocusOn();
            // Started by name so it can be stopped once the move returns, whether or not it has
            // already frozen motion.
            StartCoroutine("WhileNotInvisible");
            yield return ai.motion.SetMeleeTarget(ai.targetNavigator, meleeRange, AIMoveType.run);
            StopCoroutine("WhileNotInvisible");
            if (!ai.realTargetEyes.isActive) {
                ai.motion.Freeze();
                ai.navigation.FocusOff();
                while (ai.currentTargetEyes.isActive) {
                    yield return null;
                }
                continue;
            }
            ai.combat.StartFighting(ai.targetNavigator);
            yield return ai.motion.WhileInMelee(ai.targetNavigator);
            ai.combat.StopFighting();
        }
    }

    public void Enter() {
        ai.eyes.isActive = false;
        foreach (var renderer in ai.renderers) renderer.enabled = true;
        StartCoroutine("Run");
    }

    public void Exit() {
        ai.combat.StopFighting();
        StopAllCoroutines();
        ai.navigation.FocusOff();
    }
}
