/*
 * Breaks up a dummy: OnExplode swaps in a replacement mesh and marks it exploded, while Die,
 * unless already exploded, pushes every child rigidbody outward from this position and plays a
 * death sound after a random delay.
 */
using UnityEngine;
using System.Collections;

public class DummyExplode: MonoBehaviour {

	// Use this for initialization

	bool exploded;
    public float selfExplodeForce = 120;
    bool soundPlayed;
    float maxSoundDelay = 0.8f;
    float minSoundDelay = 0.1f;

    float pitchMin = 0.6f;
    float pitchMax = 1.4f;

	public MeshFilter swapMesh;	
	public Mesh newMesh;
	
	ManagedClip snd_dummyDead;
	void Start()
	{
		snd_dummyDead = ManagedAudio.GetClip("dummydie");
	}
	
	void OnExplode()
	{		
        exploded = true;
		swapMesh.sharedMesh = newMesh;
	}

	void Die()
	{
        if (exploded)
        {
            return;
        }

        foreach (Rigidbody rigid in GetComponentsInChildren<Rigidbody>())
        {
            rigid.AddExplosionForce(selfExplodeForce, transform.position, 8, 2);
        }
        if (!soundPlayed)
        {
            StartCoroutine("PlayBreakSound");
        }
	}
	
    /// <summary>
    /// Delay between 0.1 and 0.8 seconds and pitch between 0.6 and 1.4 are picked afresh for each
    /// play.
    /// </summary>
    IEnumerator PlayBreakSound()
    {
        yield return new WaitForSeconds(Random.Range(minSoundDelay, maxSoundDelay));
        soundPlayed = true;
        snd_dummyDead.PlayOnce(transform.position, snd_dummyDead.desiredVolume, Random.Range(pitchMin, pitchMax));
    }
}
