/*
 * Each physics step, estimates the AI's speed from how far it moved since the previous step,
 * classifies it as idle, walk or run by two thresholds, and cross-fades to the matching animation.
 * A looping movement sound starts on walking or running and is cleaned up on standing.
 */
using UnityEngine;

public class AIMovementAnimation : MonoBehaviour {
    public enum AISpeedType {
        idle, walk, run
    }

    private AIObject ai;

    public string moveSound;
    protected ManagedClip snd_move;
    protected AudioSource sndsrc_move;

    public float idleThreshold = 0.1f;
    public float walkThreshold = 2f;
    
    private Vector3 prevPos;

    private void Start() {
        prevPos = transform.position;
        // An empty name leaves the clip null, which disables the movement sound below.
        if (moveSound.Length > 0) {
            snd_move = ManagedAudio.GetClip(moveSound);
        }
    }

    private void Awake() {
        ai = GetComponent<AIObject>();
    }

    private AISpeedType FindSpeed() {
        Vector3 pos = transform.position;
        Vector3 deltaPos = pos - prevPos;
        prevPos = pos;

        // Inside FixedUpdate Time.deltaTime is the fixed timestep; e.g. 0.05 units over 0.02 s
        // gives 2.5, which counts as run with the default thresholds.
        float spd = deltaPos.magnitude / Time.deltaTime;

        return spd < idleThreshold ? AISpeedType.idle :
               spd < walkThreshold ? AISpeedType.walk :
               AISpeedType.run;
    }

    private void FixedUpdate() {
        if (ai.anim == null) {
            return;
        }

        AISpeedType speed = FindSpeed();

        /* switch off speed type to determine the animation */
        if (speed == AISpeedType.walk && ai.props.HasAnimation("walk")) {
            if (snd_move != null && sndsrc_move == null) {
                sndsrc_move = snd_move.PlayLooping(gameObject);
            }
            ai.anim.CrossFade("walk", ai.props.GetFadeInTime("walk"));
        } else if ((speed == AISpeedType.run || speed == AISpeedType.walk) && ai.props.HasAnimation("run")) {
            if (snd_move != null && sndsrc_move == null) {
                sndsrc_move = snd_move.PlayLooping(gameObject);
            }
            ai.anim.CrossFade("run", ai.props.GetFadeInTime("run"));
        } else if (ai.props.HasAnimation("stand")) {
            // The sound stops only in the stand branch, so without a stand animation it keeps
            // looping.
            if (sndsrc_move != null) {
                snd_move.CleanUp(sndsrc_move);
                sndsrc_move = null;
            }
            ai.anim.CrossFade("stand", ai.props.GetFadeInTime("stand"));
        }
    }
}
