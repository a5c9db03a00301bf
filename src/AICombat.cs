/*
 * Abstract combat contract: start fighting a navigator target, or stop, both returning coroutines.
 */
using UnityEngine;

public abstract class AICombat : MonoBehaviour {
    public abstract Coroutine StartFighting(Navigator target);
    public abstract Coroutine StopFighting();
}
