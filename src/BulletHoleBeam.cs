/*
 * Flashes myLight at intensity 100 for one frame, then restores it and turns it off after 0.1 s.
 * It then waits on a Timer of 3 and destroys the object; with no light assigned, it destroys it at
 * once.
 */
using UnityEngine;
using System.Collections;

public class BulletHoleBeam : MonoBehaviour
{
    public Light myLight;

    private float lightIntensity;
    private float lightRange;

    IEnumerator Start()
    {
        if (myLight) 
        {
            lightIntensity = myLight.intensity;

            myLight.intensity = 100;

            yield return 0;

            myLight.intensity = lightIntensity;

            yield return new WaitForSeconds(0.1f);

            myLight.enabled = false;

            var t = new Timer(3);

            yield return t.Wait();

        }


        Destroy(gameObject);
    }

} // end
