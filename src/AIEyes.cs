/*
 * Subscribes to the shared visibility system on Start and unsubscribes on destroy, and forwards
 * each watcher that enters view to every registered targeter; leaving view does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIEyes : EyesBase {
    private VisibilitySystem visi;
    private List<Targeter> listeners = new List<Targeter>();

    private void Start() {
        visi = VisibilitySystem.instance;
        visi.SubscribeWatcher(this);
    }

    private void OnDestroy() {
        visi.UnsubscribeWatcher(this);
    }

    // listeners

    public void RegisterTargeter(Targeter t) {
        // Duplicates are not checked, so a targeter registered twice is notified twice.
        listeners.Add(t);
    }

    // virtuals

    public override void OnEnterView(Eyes other) {
        foreach (Targeter t in listeners) {
            t.OnTargetAcquired(other);
        }
    }

    public override void OnExitView(Eyes other) {
    }
}
