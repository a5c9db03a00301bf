/*
 * Slides the camera between where it starts and a target's position. Start records both ends once,
 * Zoom stops any running blend and eases toward one end, and GetPositionAndLookVector places the
 * camera at the current blend factor.
 */
using System.Collections;
using UnityEngine;

public class CustomizeCameraMover : CameraBase {

    public Transform target;

    private Vector3 initialPos;
    private Vector3 endPos;
    private float lerp;

    private void Start() {
        initialPos = transform.position;
        endPos = target.position;
    }

    public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 fwd) {
        pos = Vector3.Lerp(initialPos, endPos, lerp);
    }

    public void Zoom(bool on) {
        StopAllCoroutines();
        if (on) {
            StartCoroutine(ZoomImpl(1));
        }
        else {
            StartCoroutine(ZoomImpl(0));
        }
    }
    private IEnumerator ZoomImpl(float to) {
        while (Mathf.Abs(to - lerp) > 0.001f) {
            // Each frame closes a deltaTime share of the remaining gap, so the motion eases in and
            // stops within 0.001.
            lerp = Mathf.Lerp(lerp, to, Time.deltaTime);
            yield return null;
        }
    }
}
