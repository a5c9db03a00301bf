/*
 * Puts an AI to sleep: Enter freezes its motion if it has any, switches off its eyes and hides
 * every renderer, and Exit does nothing.
 */
using UnityEngine;

public class AIAsleep : MonoBehaviour, AIStateScript {

    private AIObject ai;

    public AIState implementsState {
        get { return AIState.asleep; }
    }

    private void Awake() {
        ai = GetComponent<AIObject>();
    }

    public void Enter() {

        if (ai.motion != null) {
            ai.motion.Freeze();
        }

        ai.eyes.isActive = false;

        foreach (Renderer r in ai.renderers) {
            r.enabled = false;
        }
    }
    public void Exit() {
    }
}
