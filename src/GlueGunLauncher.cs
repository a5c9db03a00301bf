/*
 * Lobs glue blobs on a ballistic arc toward the reported hit or miss position.
 */
using UnityEngine;

public class GlueGunLauncher : Weapon {
	public string fireSound = "batbotfirescatter";
	
	public GameObject blobPrefab;
	float launchSpeed = 5.0f;
	float G;
	ManagedClip snd_fire;
	
	// Use this for initialization
	void Start () {
		snd_fire = ManagedAudio.GetClip(fireSound);
		G = Mathf.Abs(Physics.gravity.y);
		// At this speed, a 45-degree launch on flat ground travels exactly range.
		launchSpeed = Mathf.Sqrt(range*G);
	}
	
	void Fire(Vector3 position)
	{
		snd_fire.PlayOnce(transform.position);
		
		Vector3 launchPosition = position - transform.position;
		// Capping the distance at range keeps the asin argument at most 1.
		float relX = Mathf.Min(launchPosition.magnitude,range);
		
		// This is the lower of the two firing angles. Example: range 10 and G 9.81 give a speed of
		// about 9.9. A target 5 away gives asin(0.5) = 30 degrees, so the angle is 15 degrees and
		// relY is about 1.34.
		float angle = 0.5f*Mathf.Asin(G*relX/(launchSpeed*launchSpeed));
		float relY = Mathf.Tan(angle)*relX;
		
		Vector3 flatPosition = new Vector3(position.x,0,position.z);
		Vector3 launchDir = ( flatPosition + relY*Vector3.up - transform.position ).normalized;
		
		GameObject blob = (GameObject)Instantiate(blobPrefab,transform.position,transform.rotation);
		blob.rigidbody.velocity = launchDir * launchSpeed;
		
		blob.GetComponent<GlueBlob>().Init(parentColliders);
	}
	
	public override void OnHit (RaycastHit hit)
	{
		Fire(hit.point);
	}
	
	public override void OnMiss (Vector3 position)
	{
		Fire(position);
	}
}
