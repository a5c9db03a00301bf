/*
 * Adds a vertical jolt to the camera. Shake runs a coroutine that, for 0.8 s, sets shakeMagnitude
 * from a square wave whose input goes from 0 to shocks, scaled by power. The jolt fades linearly
 * to zero, and GetPositionAndLookVector adds it to the position.
 */
using System.Collections;
using UnityEngine;

public class CameraShaker : CameraBase {

    private const float shakeAmplitude = 0.7f;
    private const float shakeDuration = 0.8f;

    private float shakeMagnitude = 0;
    public int shocks = 5;

    public void Shake(float power) {
        StartCoroutine(ShakeIt(power));
    }
    private IEnumerator ShakeIt(float power) {
        float start = Time.time;

        while (Time.time - start < shakeDuration) {
            // Halfway through, the fade factor is 0.5, so power 1 gives 0.35 times the wave value.
            shakeMagnitude = shakeAmplitude * power * Utils.SquareWave((Time.time - start) / shakeDuration * shocks) * (1.0f - ((Time.time - start) / shakeDuration));
            yield return 1;
        }
        shakeMagnitude = 0;
    }
    
    public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward) {
        pos = pos + Vector3.up * shakeMagnitude;
    }
}
