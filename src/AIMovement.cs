/*
 * Drives an AI's navigation toward or around a target. Each public operation stops any running
 * coroutine, sets the target, the desired distance and the move type, then starts one coroutine
 * that polls every 0.1 seconds until its exit condition holds. Waypoint and melee modes steer
 * straight at the target. Ranged and stumble modes steer at a private waypoint placed
 * desiredDistance from the target, back along the line toward the AI, with random angular jitter.
 * The stuck flag is raised when that waypoint can't be placed far enough or navigation reports
 * stuck, and is cleared only when the AI drifts beyond the ranged band.
 */
using UnityEngine;
using System.Collections;

public class AIMovement : MonoBehaviour {
    private AIMoveType _moveType;
    public AIMoveType moveType {
        get { return _moveType; }
        set {
            // Speeds are pushed to navigation only when the type actually changes; assigning the
            // same type leaves speeds set elsewhere untouched.
            if (_moveType != value) {
                _moveType = value;
                UpdateSpeed();
            }
        }
    }

    // various distance agents for keeping track of movement
    private AIObject ai;
    private Navigator waypoint;
    private Navigator target;
    [HideInInspector] public float remaining = 0f;

    // the tolerance for how far the NPC can be off it's target before recalculating
    public float tolerance = 2f;

    // the distance to try to maintain from the target
    private float desiredDistance = 0f; // when zero, this means to move to a waypoint

    // how far from desired distance can the npc be before moving
    public float rerangeFactor = 0.4f;

    // how many degrees of randomness to apply to the back path calculations for repositioning
    public float randomDirectionOffset = 25f;

    // duration of current movement loop
    private float duration = 0f;

    // stuck calcs
    private bool stuck = false;
    public float waypointStuckPercentage = 0.6f;

    // data

    private Vector3 dirToTarget {
        // Horizontal vector from this AI to the target; y is zeroed so height differences don't
        // count toward any range check.
        get {
            Vector3 v = target.position - transform.position;
            v.y = 0;
            return v;
        }
    }

    private Vector3 waypointToTarget {
        get {
            Vector3 v = target.position - waypoint.position;
            v.y = 0;
            return v;
        }
    }

    public bool isStuck {
        get { return stuck; }
    }

    // monobehaviour

    private void Awake() {
        ai = GetComponent<AIObject>();
        // Each AI owns one waypoint object, created at its starting position; ranged and stumble
        // modes move it rather than creating new ones.
        waypoint = SimpleWaypoint.Create(transform.position, "DistancePoint");
    }

    private void Start() {
        // Gives the waypoint the AI's travel layers, the same layers later passed to
        // ClampMoveVector when placing it.
        waypoint.travelLayers = ai.navigation.travelLayers;
        UpdateSpeed();
    }

    // operations

    public Coroutine SetWaypoint(Navigator tgt, AIMoveType speed) {
        // StopAllCoroutines ends the previous mode's loop, so only one polling coroutine runs at a
        // time; the returned Coroutine lets a caller yield until this one exits.
        StopAllCoroutines();
        target = tgt;
        ai.navigation.targetNavigator = tgt;
        desiredDistance = 0f;
        moveType = speed;
        remaining = 0f;
        return StartCoroutine("UpdateWaypoint");
    }

    public Coroutine SetMeleeTarget(Navigator tgt, float dist, AIMoveType speed) {
        StopAllCoroutines();
        target = tgt;
        ai.navigation.targetNavigator = tgt;
        desiredDistance = dist;
        moveType = speed;
        remaining = 0f;
        return StartCoroutine("UpdateMelee");
    }

    public Coroutine WhileInMelee(Navigator tgt) {
        // Zero duration means no time limit: the loop then runs only while the range condition
        // holds.
        return WhileInMelee(tgt, 0f);
    }

    public Coroutine WhileInMelee(Navigator tgt, float dur) {
        StopAllCoroutines();
        target = tgt;
        // Navigation is turned off here, in WhileAtRange and in Freeze; no method in this class
        // sets isActive back to true.
        ai.navigation.isActive = false;
        ai.navigation.targetNavigator = tgt;
        moveType = AIMoveType.stand;
        duration = dur;
        remaining = 0f;
        return StartCoroutine("WhileMelee");
    }

    public Coroutine SetRangedTarget(Navigator tgt, float dist, AIMoveType speed) {
        return SetRangedTarget(tgt, dist, speed, true);
    }

    public Coroutine SetRangedTarget(Navigator tgt, float dist, AIMoveType speed, bool setNewWaypoint) {
        StopAllCoroutines();
        target = tgt;
        // Navigation steers at the private waypoint, while the target is used only for distance
        // checks and for placing the waypoint.
        ai.navigation.targetNavigator = waypoint;
        desiredDistance = dist;
        moveType = speed;
        remaining = 0f;
        // Passing false keeps the waypoint where an earlier call put it, so the AI resumes toward
        // the same spot.
        if (setNewWaypoint) {
            SetWaypointPosition();
        }
        return StartCoroutine("UpdateRanged");
    }

    public Coroutine WhileAtRange(Navigator tgt) {
        return WhileAtRange(tgt, 0f);
    }

    public Coroutine WhileAtRange(Navigator tgt, float dur) {
        StopAllCoroutines();
        target = tgt;
        ai.navigation.isActive = false;
        ai.navigation.targetNavigator = tgt;
        moveType = AIMoveType.stand;
        duration = dur;
        remaining = 0f;
        return StartCoroutine("WhileRanged");
    }

    public Coroutine Stumble(Navigator tgt, float dist, float dur, AIMoveType speed) {
        StopAllCoroutines();
        target = tgt;
        ai.navigation.targetNavigator = waypoint;
        desiredDistance = dist;
        moveType = speed;
        duration = dur;
        remaining = 0f;
        SetWaypointPosition();
        // The coroutine only waits out dur, so the mode ends on time whether or not the waypoint
        // was reached.
        return StartCoroutine("WhileStumble");
    }

    public void Freeze() {
        StopAllCoroutines();
        // Nothing is started here, so Freeze returns no Coroutine to wait on.
        target = null;
        ai.navigation.isActive = false;
        ai.navigation.targetNavigator = null;
        moveType = AIMoveType.stand;
        remaining = 0f;
    }

    private IEnumerator UpdateWaypoint() {
        while (true) {
            float dist = dirToTarget.magnitude;
            // The walk ends when the AI is within tolerance (2 units by default) or navigation
            // reports the destination blocked; either way the AI stands and the loop exits.
            if (dist < tolerance || ai.navigation.destinationBlocked) {
                moveType = AIMoveType.stand;
                yield break;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    private void SetWaypointPosition() {
        // Worked example: target 10 units east of the AI, desiredDistance 6, no jitter; offset =
        // -dir*6 puts the waypoint 6 units west of the target, i.e. 4 units east of the AI, before
        // clamping.
        Vector3 dir = dirToTarget.normalized;

        // if the target can't be navigated to right now, don't even worry about it
        if (target.currentMesh == null) return;

        // introduce a random element to the dir
        if (randomDirectionOffset > 0f) {
            // Rotates about the vertical axis by up to plus or minus randomDirectionOffset degrees
            // (25 by default), so repeated repositioning doesn't always pick the same line.
            dir = Quaternion.Euler(0f, Random.Range(-randomDirectionOffset, randomDirectionOffset), 0f) * dir;
        }

        // start by moving away from dir
        Vector3 offset = -dir * desiredDistance;

        // check what the clamp value would be
        offset = target.currentMesh.ClampMoveVector(target, offset, ai.navigation.travelLayers);
        // The target's mesh may shorten the offset; with desiredDistance 6 and the default factor
        // 0.6, any clamped length under 3.6 flags stuck, and this method never clears the flag.
        if (offset.magnitude < desiredDistance * waypointStuckPercentage) {
            stuck = true;
        }

        // A failed relocation also flags stuck.
        if (!SimpleWaypoint.Relocate(waypoint, target.position + offset)) {
            stuck = true;
        }
    }

    /// <summary>
    /// Returns true once inside desiredDistance, which ends UpdateMelee's approach and is the
    /// condition WhileMelee keeps holding on.
    /// </summary>
    private bool CheckRange(bool repulse) {
        Vector3 dir = dirToTarget;
        float dist = dir.magnitude;
        dir /= dist;

        if (repulse) {
            Range(dir, dist);
        }

        return dist < desiredDistance;
    }

    private bool CheckWaypointRange() {
        return ai.navigation.destinationReached;
    }

    private bool CheckRangedWait() {
        Vector3 dir = dirToTarget;
        float dist = dir.magnitude;
        dir /= dist;

        // Holding band: with desiredDistance 10 and factor 0.4 the AI holds between 4 and 14
        // units; leaving the band on the far side clears stuck, leaving it on the near side does
        // not.
        bool farEnough = dist > desiredDistance * rerangeFactor;
        bool closeEnough = dist < desiredDistance * (1f + rerangeFactor);
        if (!closeEnough) {
            stuck = false;
        }

        return farEnough && closeEnough;
    }

    private void Range(Vector3 dirN, float dist) {
        // Repulsion grows quadratically as the AI closes in: at dist 2 of desiredDistance 4 it is
        // (1-0.5)^2 = 0.25, at dist 0 it is 1, at or beyond desiredDistance it is 0.
        float agg = Mathf.Pow(1f - Mathf.Clamp01(dist / desiredDistance), 2f);
        ai.navigation.ApplyRepulseForce(dirN * agg);
    }

    private IEnumerator UpdateMelee() {
        while (true) {
            // Each tick also applies repulsion; the approach exits once in range or when the
            // target reports itself unreachable.
            if (CheckRange(true) || !target.isReachable) {
                yield break;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    private IEnumerator WhileMelee() {
        Timer t = new Timer(duration);
        // Loops while within desiredDistance and, when duration is positive, until the timer
        // expires; no repulsion is applied here.
        while ((duration <= 0f || !t.expired) && CheckRange(false)) {
            yield return new WaitForSeconds(0.1f);
        }
    }

    private IEnumerator UpdateRanged() {
        while (true) {
            // Exits on reaching the waypoint or when navigation is stuck, copying the latter into
            // this class's stuck flag.
            if (CheckWaypointRange() || ai.navigation.stuck) {
                if (ai.navigation.stuck) {
                    stuck = true;
                }
                yield break;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    private IEnumerator WhileRanged() {
        Timer t = new Timer(duration);
        while ((duration <= 0f || !t.expired) && CheckRangedWait()) {
            yield return new WaitForSeconds(0.1f);
        }
    }

    private IEnumerator WhileStumble() {
        yield return new WaitForSeconds(duration);
    }

    // local

    private void UpdateSpeed() {
        // Every type other than walk and run, including stand, falls into the last branch.
        if (moveType == AIMoveType.walk) {
            ai.navigation.SetSpeeds(.25f, .55f);
        } else if (moveType == AIMoveType.run) {
            ai.navigation.SetSpeeds(1f, 1f);
        } else {
            ai.navigation.SetSpeeds(0f, 1f);
        }
    }

    private void OnDrawGizmosSelected() {
        Gizmos.color = Color.magenta;
        if (waypoint != null) {
            Gizmos.DrawSphere(waypoint.position, 0.4f);
        }
    }
}
