/*
 * Keeps a single instance that retextures the player and a ragdoll copy, then swaps the player for
 * that ragdoll on request. Start spawns the ragdoll at y = 1000 with constant forces off and
 * rigidbodies asleep. DoRag records the player's transform tree in two frames, hides the player's
 * renderers and poses the ragdoll from those records. It then stops collisions between the two,
 * turns the forces on and points the CameraCircle at the ragdoll.
 */
using UnityEngine;
using System.Collections.Generic;

public class DecoratePlayer : MonoBehaviour
{
    public Cubemap useCube;
    public GameObject player;
    public GameObject ragdollPrefab;
    public string boneRoot = "Center";
    /// <summary>
    /// Reads the instance set in Awake; ragdoll stays null until Start has run.
    /// </summary>
    public static GameObject ragdollObject { get { return instance.ragdoll; } }
    private GameObject ragdoll;

    public static DecoratePlayer instance;

    void Awake()
    {
        instance = this;
    }

    void Start ()
    {
        BatbotMaterialReplacement.ReplaceMats(player, useCube);
        ragdoll = (GameObject)Instantiate(ragdollPrefab,Vector3.up * 1000, Quaternion.identity);

        foreach (ConstantForce cf in ragdoll.GetComponentsInChildren<ConstantForce>())
            cf.enabled = false;


        foreach (Rigidbody r in ragdoll.GetComponentsInChildren<Rigidbody>())
            r.Sleep();
        


        BatbotMaterialReplacement.ReplaceMats(ragdoll, useCube);
    }
    System.Collections.IEnumerator DoRag(GameObject from)
    {        
        // Two snapshots taken one frame apart, and both are passed with the ragdoll root to
        // ApplyTransformTreesToTransform.
        var frames = new TransformTreeFrame(from.transform);
        yield return null;

        var frames2 = new TransformTreeFrame(from.transform);

        foreach (Renderer r in from.GetComponentsInChildren<Renderer>())
            r.enabled = false;


        // Reactivation is needed because DestroyRagdoll only deactivates this same object.
        ragdoll.SetActiveRecursively(true);
        ragdoll.transform.position = from.transform.position;
        ragdoll.transform.rotation = from.transform.rotation;

        TransformTreeFrame.ApplyTransformTreesToTransform(frames, frames2, ragdoll.transform, 1);

        // Checks every player collider against every ragdoll collider, so 10 and 20 colliders mean
        // 200 calls.
        foreach (Collider c in from.GetComponentsInChildren<Collider>())
            foreach (Collider c2 in ragdoll.GetComponentsInChildren<Collider>())
                Physics.IgnoreCollision(c, c2);



        // turn the ragdoll on
        foreach (ConstantForce cf in ragdoll.GetComponentsInChildren<ConstantForce>())
            cf.enabled = true;

        var cc = Camera.main.GetComponent<CameraCircle>();

        if (cc != null)
            cc.SetTarget(ragdoll);
    }

    /// <summary>
    /// Returns the Coroutine so a caller can yield on it until the ragdoll is posed.
    /// </summary>
    public Coroutine GetRagdoll(GameObject from)
    {
        return StartCoroutine(DoRag(from));
    }

    /// <summary>
    /// Only deactivates the ragdoll. It is never rebuilt, so the next DoRag call reactivates and
    /// reuses this same object.
    /// </summary>
    public void DestroyRagdoll()
    {
        ragdoll.SetActiveRecursively(false);
    }
}
