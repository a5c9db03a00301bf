/*
 * Inspector data naming a spawn group and its prefabs; the group sets finished once its spawned
 * objects are gone.
 */
using UnityEngine;


[System.Serializable]
public class SpawnSet
{
	public	RoadblockSpawnGroup	target;
	public	GameObject[]		prefabsToSpawn;
	public	int				killed;
	
	[HideInInspector]
	public	bool			finished;
}
