/*
 * Hostile movement for ranged AIs: it keeps moving to shootRange until the real target eyes are
 * active, then starts fighting, focuses on the target, yields WhileAtRange and stops fighting
 * before it loops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIHostileRangedMovement : MonoBehaviour, AIStateScript {

    private AIObject ai;
    private Navigator target;

    public float shootRange;

    public AIState implementsState {
        get {
            return AIState.hostile;
        }
    }

    // Use this for initialization
    void Awake() {
        ai = GetComponent<AIObject>();
    }

    void Start() {
    }

    IEnumerator Run() {
        while (true) {
            do {
                // Focus is dropped on each pass before moving, but only while the target is really
                // seen.
                if (ai.realTargetEyes.isActive) ai.navigation.FocusOff();
                yield return ai.motion.SetRangedTarget(ai.targetNavigator, shootRange, AIMoveType.run, !ai.motion.isStuck);
            } while (!ai.realTargetEyes.isActive);
            ai.combat.StartFighting(ai.targetNavigator);
            if (ai.realTargetEyes.isActive) ai.navigation.FocusOn(ai.targetNavigator.connectedGameObject);
            yield return ai.motion.WhileAtRange(ai.targetNavigator);
            ai.combat.StopFighting();
        }
    }

    public void Enter() {
        ai.eyes.isActive = false;
        foreach (var renderer in ai.renderers) renderer.enabled = true;
        StartCoroutine("Run");
    }

    public void Exit() {
        // Combat is stopped through ai.combat because StopAllCoroutines here reaches only this
        // component's coroutines.
        ai.combat.StopFighting();
        StopAllCoroutines();
        ai.navigation.FocusOff();
    }
}
