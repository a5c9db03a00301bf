/*
 * Picks where an AI fires. GetPerfectAim takes the gun position and the current target's
 * "AimTarget" point. GetAim scatters that point sideways by a random distance set by accuracy,
 * then AimHitTest raycasts along the shot to find what it really strikes.
 */
using UnityEngine;

public class AIAim : MonoBehaviour {

    public LayerMask ignoreLayers;
    public float weaponRange = 100;

    public float accuracy = 0.8f;
    public float hitRange = 1f;
    public float missRange = 2f;
    public float maxMiss = 4f;

    public Transform gunPosition;

    private AIObject ai;

    private void Awake() {
        ai = GetComponent<AIObject>();
    }

    public void GetPerfectAim(out Vector3 aimFrom, out Vector3 aimAt) {
        aimFrom = gunPosition.position;
        aimAt = Utils.Find(ai.currentTarget, "AimTarget").transform.position;
    }

    public bool AimHitTest(Vector3 aimFrom, ref Vector3 aimAt, out Collider hitC) {
        Vector3 direction = (aimAt - aimFrom).normalized;
        RaycastHit hit;
        // Inverting the mask lets the ray hit every layer except the ignored ones; with no hit,
        // aimAt is moved out to full weaponRange.
        bool hitSomething = Physics.Raycast(aimFrom, direction, out hit, weaponRange, ~ignoreLayers.value);
        if (hitSomething) {
            aimAt = hit.point;
            hitC = hit.collider;
        }
        else {
            hitC = null;
            aimAt = aimFrom + direction * weaponRange;
        }
        return hitSomething;
    }

    public bool GetAim(out Vector3 aimFrom, out Vector3 aimAt, out Collider hit) {
        hit = null;
        if (ai.currentTarget != null) {
            GetPerfectAim(out aimFrom, out aimAt);

            Vector3 direction = (aimAt - aimFrom).normalized;
            // With accuracy 0.8, roughly one shot in five counts as a miss.
            bool miss = Random.value > accuracy;

            Vector3 lUp, lLeft;
            Utils.ComputeOrthonormalBasis(direction, out lLeft, out lUp);

            Vector2 lRand = Random.insideUnitCircle;
            while (Mathf.Approximately(lRand.x, 0) && Mathf.Approximately(lRand.y, 0)) {
                lRand = Random.insideUnitCircle;
            }
            // A near-zero sample is rejected first, so this gives a unit direction across the
            // shot.
            lRand /= lRand.magnitude;

            // With the defaults, a hit lands 0–1 units off the target and a miss lands 2–4 units
            // off.
            aimAt += (lLeft * lRand.y + lUp * lRand.x) * (miss ? Random.Range(missRange, maxMiss) : Random.Range(0, hitRange));

            AimHitTest(aimFrom, ref aimAt, out hit);
            return true;
        }
        aimFrom = Vector3.zero;
        aimAt = Vector3.zero;
        return false;
    }
}
