/*
 * Runs an AI's disabled state: Enter switches off its eyes, enables every renderer, freezes motion
 * when present and starts a fall-then-rise animation, and Exit stops that sequence and fades both
 * clips to zero weight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIDisabled : MonoBehaviour, AIStateScript {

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
        ai.eyes.isActive = false;
        foreach (var renderer in ai.renderers) renderer.enabled = true;
        if (ai.motion != null) ai.motion.Freeze();
        // Started by name so that Exit can stop it with StopCoroutine using the same string.
        StartCoroutine("AnimatePuddle");
    }

    public void Exit() {
        StopCoroutine("AnimatePuddle");
        if (ai.props.HasAnimation("fall")) ai.anim.Blend("fall", 0f, ai.props.GetFadeInTime("fall"));
        if (ai.props.HasAnimation("rise")) ai.anim.Blend("rise", 0f, ai.props.GetFadeInTime("fall"));
    }

    /// <summary>
    /// Each clip plays only if the props define it, and rise starts 1.5 s after fall.
    /// </summary>
    IEnumerator AnimatePuddle() {
        if (ai.props.HasAnimation("fall")) ai.anim.CrossFade("fall", ai.props.GetFadeInTime("fall"));
        yield return new WaitForSeconds(1.5f);
        if (ai.props.HasAnimation("rise")) ai.anim.CrossFade("rise", ai.props.GetFadeInTime("fall"));
        yield return new WaitForSeconds(1.2f);
    }

}
