/*
 * Pools instances per prefab in a fixed-size ring: each spawn takes the next slot, creating an
 * instance the first time and repositioning the existing one after the ring wraps.
 * CyclicPrefabSpawner keeps one ring per prefab and remembers which ring each instance came from.
 * It is reached through a single instance that is found or created on demand.
 */
using UnityEngine;
using System.Collections.Generic;

class PrefabCycle {
	public GameObject prefab;

	public int maximum = 5;
	public int current;

	public bool sendRespawnMessage = false;

	public List<GameObject> spawns;

	public PrefabCycle(GameObject pref) {
		prefab = pref;
		spawns = new List<GameObject>(maximum);
		current = 0;
	}

	/// <summary>
	/// Deactivates instead of destroying, so the instance stays in its slot for reuse.
	/// </summary>
	public void Destroy(GameObject spawn) {
		spawn.BroadcastMessage("OnDestroy", SendMessageOptions.DontRequireReceiver);
		spawn.SetActiveRecursively(false);
	}

	public GameObject SpawnPrefab(Vector3 position, Quaternion rotation) {
		// Wraps the slot index: with maximum 5, the sixth spawn reuses slot 0, even if that
		// instance is still active.
		if (current >= maximum) current = 0;

		GameObject spawned;
		if (current >= spawns.Count) {
			spawned = (GameObject)Object.Instantiate(prefab, position, rotation);
			spawns.Add(spawned);
		}
		else if (spawns[current]) {
			spawned = spawns[current];
			if (!spawned.active) spawned.SetActiveRecursively(true);
			spawned.transform.position = position;
			spawned.transform.rotation = rotation;

			if (sendRespawnMessage) {
				spawned.SendMessage("OnCyclicRespawn");
			}
		}
		else {
			spawned = (GameObject)Object.Instantiate(prefab, position, rotation);
			spawns[current] = spawned;
		}

		current++;

		return spawned;
	}
}
public class CyclicPrefabSpawner : MonoBehaviour {

	static CyclicPrefabSpawner instance;

	Dictionary<GameObject, PrefabCycle> prefabCycles = new Dictionary<GameObject, PrefabCycle>();
	Dictionary<GameObject, PrefabCycle> objectToCycles = new Dictionary<GameObject, PrefabCycle>();

	private void OnDisable() {
		// Clears the cached instance so the next lookup searches again.
		instance = null;
	}

	PrefabCycle GetCycle(GameObject prefab) {
		if (!prefabCycles.ContainsKey(prefab)) {
			prefabCycles.Add(prefab, new PrefabCycle(prefab));
		}
		return prefabCycles[prefab];
	}

	public void SetRespawnMessage(GameObject prefab, bool to) {
		PrefabCycle cycle = GetCycle(prefab);
		cycle.sendRespawnMessage = to;
	}

	/// <summary>
	/// Takes effect at the next wrap check; lowering it leaves instances beyond the new maximum
	/// unused.
	/// </summary>
	public void SetMaximum(GameObject prefab, int max) {
		PrefabCycle cycle = GetCycle(prefab);
		cycle.maximum = max;
	}

	public void Destroy(GameObject spawn) {
		// Works only for objects returned by SpawnPrefab, since the lookup needs their ring.
		objectToCycles[spawn].Destroy(spawn);
	}

	public GameObject SpawnPrefab(GameObject prefab, Vector3 position, Quaternion rotation) {
		PrefabCycle cycle = GetCycle(prefab);
        GameObject go = cycle.SpawnPrefab(position, rotation);
        // Sent on every spawn, fresh or reused, and tolerated if nothing receives it.
        go.SendMessage("Respawn", null, SendMessageOptions.DontRequireReceiver);
			
		if (!objectToCycles.ContainsKey(go)) objectToCycles.Add(go, cycle);

		return go;
	}

	
	public static CyclicPrefabSpawner GetCyclicPrefabSpawner() {
		
		if (instance == null) {
			instance = (CyclicPrefabSpawner)FindObjectOfType(typeof(CyclicPrefabSpawner));
			if (instance == null) {
				GameObject g = new GameObject("PrefabSpawner");				
				instance = g.AddComponent<CyclicPrefabSpawner>();
			}
		}
		
		return instance;
	}
}
