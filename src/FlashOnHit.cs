/*
 * On each OnHit message, turns hitLight on for flashDuration seconds, then waits flashInterval
 * before another flash can start. Hits during either wait are ignored.
 */
using UnityEngine;
using System.Collections;

public class FlashOnHit : MonoBehaviour
{
    public Light hitLight;
    public float flashDuration = 0.1f;
    public float flashInterval = 0.05f;

    private bool available = true;
    void Start()
    {
        hitLight.enabled = false;
    }
    void OnHit()
    {
        if(available)
        StartCoroutine("Flash");
    }

    IEnumerator Flash()
    {
        available = false;
        hitLight.enabled = true;
        yield return new WaitForSeconds(flashDuration);
        hitLight.enabled = false;
        yield return new WaitForSeconds(flashInterval);
        available = true;
    }
} // end
