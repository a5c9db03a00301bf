/*
 * Fires barrels from a row of spawn points when activated. Each wave in waves waits its
 * startAfter, then Launch spawns a barrel through the shared cyclic spawner at every listed spawn
 * index and throws it along direction. Spawn points are spread along the object's local x axis
 * around center and cached until spawnCount changes.
 */
using UnityEngine;
using System.Collections;

public class BarrelLauncher : ActivatedObject {
	
	private Vector3 [] _spawnPositions;
	public BarrelWave [] waves;
	
	public Vector3 center;
	public Vector3 direction;
	public int spawnCount = 4;
	public float power = 100f;
	public float spread = 0.2f;
	public GameObject barrelPrefab;
	private CyclicPrefabSpawner cycler;
	private bool useCyclicSpawner = true;
	public int recycleAfterInstances = 20;
	public float barrelsExplodeAfter = 5.0f;
	public Vector3 size = Vector3.one;
		
	/// <summary>
	/// Rebuilt only when the cache is null or spawnCount differs; changing only size, spread or
	/// center keeps the old points.
	/// </summary>
	private Vector3[] spawnPositions {
		get {
			// Update spawnpositions
			if(_spawnPositions == null || this.spawnCount != _spawnPositions.Length) {
				_spawnPositions = new Vector3[spawnCount];
				var axis = transform.TransformDirection(new Vector3(size.x, 0, 0)) * (1 + spread);
				var spawnCenter = this.transform.position + center;
				for(int i=0; i<spawnCount; i++) {
					// Offsets are symmetric around zero: spawnCount 4 gives -0.375, -0.125, 0.125
					// and 0.375 for i 0..3, and spawnCount 3 gives -1/3, 0 and 1/3.
					float w = (i - spawnCount/2 + 0.5f * ((spawnCount+1) % 2)) / spawnCount;
					_spawnPositions[i] = spawnCenter + axis * w;
				}
			}
			return _spawnPositions;
		}
	}
	
	// Keep our resources intact!
	void Start () {
		cycler = CyclicPrefabSpawner.GetCyclicPrefabSpawner();
		cycler.SetMaximum(barrelPrefab, recycleAfterInstances);
	}
	
	protected override void OnActivate() {
		StartCoroutine("ActivateLauncher");
	}
	
	protected override void OnDeactivate() {
		StopCoroutine("ActivateLauncher");
	}
	
	IEnumerator ActivateLauncher() {
		foreach(var wave in waves) {
			yield return new WaitForSeconds(wave.startAfter);
			// Each index must lie in 0..spawnCount-1, since Launch indexes spawnPositions
			// directly.
			foreach(var i in wave.spawnAt) {
				Launch(i);
			}
			yield return null;
		}
	}
	
	void Launch(int i) {		
		var barrel = cycler.SpawnPrefab(barrelPrefab, spawnPositions[i], Quaternion.identity);
		barrel.GetComponent<PoisonBarrel>().useCyclicSpawner = useCyclicSpawner;
		
		var explosionController = barrel.GetComponent<ObjectExplodeAfterSeconds>();
		
		if (explosionController != null) {
			explosionController.SetTimeToExplode(barrelsExplodeAfter);
		}
		
		barrel.transform.rotation = Quaternion.LookRotation(
				Vector3.Cross(transform.TransformDirection(direction.normalized), Vector3.up));
		// direction is not normalized here, so its length scales launch speed along with power.
		barrel.rigidbody.velocity = transform.TransformDirection(direction) * power;
		barrel.rigidbody.angularVelocity = transform.TransformDirection(-Vector3.right) * power;
	}
	
	
	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(transform.position + center, transform.TransformDirection(size));
		var d = transform.TransformDirection(direction);
		foreach(var pos in spawnPositions) {
			Gizmos.color = Color.green;
			Gizmos.DrawLine(pos, pos + d * 0.1f * power);
		}
	}
}
