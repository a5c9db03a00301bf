/*
 * Spawns a SpawnSet's prefabs at the SpawnPoint children gathered in Awake, one per frame, cycling
 * through the points. Each object can get ground navigation settings and be made hostile toward
 * the Player's eyes, then joins the Flock and the spawned list. CheckKills prunes destroyed
 * entries every 0.1 s and marks the set finished once spawned is empty. Because spawned is shared
 * by every set this group handles, that means all of the group's objects are gone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoadblockSpawnGroup : MonoBehaviour
{
	Transform[]	spawnpoints;
	GameObject	batbot;

	int	currentSpawn;

	public List<GameObject>	spawned	= new List<GameObject>();

	public bool	hostileOnSpawn	= true;

	public bool			groundAIs;
	public LayerMask	surfaceLayers;

	void Awake()
	{
		SpawnPoint[]	spPoints	= GetComponentsInChildren<SpawnPoint>();

		spawnpoints	= new Transform[spPoints.Length];

		for (int i = 0; i < spPoints.Length; i++)
		{
			spawnpoints[i]	= spPoints[i].transform;
		}

		batbot	= GameObject.FindWithTag("Player");
	}

	IEnumerator DoSpawn(SpawnSet s, Flock f)
	{
		if (spawnpoints == null || spawnpoints.Length == 0)
		{
			yield break;
		}

		foreach (GameObject prefab in s.prefabsToSpawn)
		{
			// With three points, the fourth prefab waits two seconds and reuses the first point.
			// currentSpawn persists across sets, so a later set continues where the last one
			// stopped.
			if (currentSpawn >= spawnpoints.Length)
			{
				yield return new WaitForSeconds(2);
				currentSpawn	= 0;
			}

			GameObject	go	= (GameObject)Object.Instantiate(prefab, spawnpoints[currentSpawn].position, spawnpoints[currentSpawn].rotation);

			if (groundAIs)
			{
				AINavigation	aiNav	= go.GetComponent<AINavigation>();

				aiNav.surfaceLayers	= surfaceLayers;
				aiNav.ground		= true;
			}
            
			if (hostileOnSpawn)
			{
				AIObject	ao	= (AIObject)go.GetComponent(typeof(AIObject));
				ao.OnTargetAcquired(batbot.GetComponentInChildren<PlayerEyesAndRange>());
			}

			f.AddMember((FlockMember)go.GetComponent(typeof(FlockMember)));

			spawned.Add(go);

			currentSpawn++;
			yield return null;
		}

		StartCoroutine("CheckKills", s);
	}

	IEnumerator CheckKills(SpawnSet s)
	{
		List<GameObject>	cleanUp	= new List<GameObject>();
		while (spawned.Count > 0)
		{
			cleanUp.Clear();
			foreach (GameObject go in spawned)
			{
				// Destroyed objects test false here, so only they are collected; they are removed
				// after the loop because the list cannot change while it is being enumerated.
				if (go)
				{
					continue;
				}

				cleanUp.Add(go);
			}

			foreach (GameObject go in cleanUp)
			{
				spawned.Remove(go);
			}

			yield return new WaitForSeconds(0.1f);
		}

		s.finished	= true;
	}

	public void SpawnWave(SpawnSet s, Flock f)
	{
		StartCoroutine(DoSpawn(s, f));
	}
}
