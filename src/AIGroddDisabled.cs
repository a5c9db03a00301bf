/*
 * Gives an AI a disabled state with no animation: Enter freezes any motion, switches off its eyes
 * and enables every renderer, and Exit does nothing.
 */
using UnityEngine;

public class AIGroddDisabled : MonoBehaviour, AIStateScript {

    private AIObject ai;

    public AIState implementsState {
        get {
            return AIState.disabled;
        }
    }

    // Use this for initialization
    void Awake() {
        ai = GetComponent<AIObject>();
    }

    public void Enter() {
        if (ai.motion != null) ai.motion.Freeze();
        ai.eyes.isActive = false;
        foreach (var renderer in ai.renderers) renderer.enabled = true;
    }

    public void Exit() {
    }

}
