/*
 * Spawns floating text through static calls. The instance registered in Start supplies the prefab,
 * and the static text is copied into each spawned FloaterControl. The shorter Spawn overloads fill
 * in defaults.
 */
using UnityEngine;

public class Floater : MonoBehaviour
{
    public GameObject textPrefab;
    private static Floater instance;

    private void Start()
    {
        instance = this;
    }

    private static string _text;
    public static string text
    {
        get { return _text; }
        set { _text = value; }
    }

    public static void Spawn(Vector3 position)
    {
        Spawn(position, 1.0f);
    }

    public static void Spawn(Vector3 position, float speed)
    {
        Spawn(position, speed, 2.0f);
    }

    public static void Spawn(Vector3 position, float speed, float timeOut)
    {
        // fadeAt defaults to 80% of timeOut, so 2 s gives 1.6 s.
        Spawn(position, speed, timeOut, timeOut * 0.8f);
    }

    public static void Spawn(Vector3 position, float speed,
                             float timeOut, float fadeAt)
    {
        // Calls made before any Floater's Start has run, or with none in the scene, do nothing.
        if (instance == null) return;
        GameObject floater = (GameObject)Instantiate(instance.textPrefab, position,
                                               Quaternion.identity);
        FloaterControl control = floater.GetComponent<FloaterControl>();
        control.speed = speed;
        control.text  = text;
        control.timeOut = timeOut;
        control.fadeAt = fadeAt;
    }
}
