/*
 * Drives a laser AI's hostile movement as a loop. It retreats to fleeRange, yields WhileAtRange
 * with fleeTime and closes to shootRange, and repeats this until the real target eyes are active.
 * Then it focuses on the target, fights while WhileAtRange runs with attackTime, and stops
 * fighting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIHostileLaserMovement : MonoBehaviour, AIStateScript {

    private AIObject ai;
    private Navigator target;

    public float shootRange = 35f;
    public float fleeRange = 80f;
    public float fleeTime = 10f;
    public float attackTime = 6f;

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
                if (ai.realTargetEyes.isActive) ai.navigation.FocusOff();
                // The stuck check is read as each call is made, so an AI that is stuck at that
                // moment passes false for that move.
                yield return ai.motion.SetRangedTarget(ai.targetNavigator, fleeRange, AIMoveType.run, !ai.motion.isStuck);
                yield return ai.motion.WhileAtRange(ai.targetNavigator, fleeTime);
                yield return ai.motion.SetRangedTarget(ai.targetNavigator, shootRange, AIMoveType.run, !ai.motion.isStuck);
            } while (!ai.realTargetEyes.isActive);
            if (ai.realTargetEyes.isActive) ai.navigation.FocusOn(ai.targetNavigator.connectedGameObject);
            // The returned Coroutine isn't yielded, so fighting goes on alongside this loop while
            // it yields WhileAtRange.
            ai.combat.StartFighting(ai.targetNavigator);
            yield return ai.motion.WhileAtRange(ai.targetNavigator, attackTime);
            ai.combat.StopFighting();
        }
    }


    public void Enter() {
        ai.eyes.isActive = false;
        foreach (var renderer in ai.renderers) renderer.enabled = true;
        StartCoroutine("Run");
    }

    public void Exit() {
        // StopAllCoroutines affects only coroutines started by this component, so fighting is
        // ended through ai.combat first.
        ai.combat.StopFighting();
        StopAllCoroutines();
        ai.navigation.FocusOff();
    }
}
