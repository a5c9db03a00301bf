/*
 * Runs a roadblock's waves once per object. The first Spawn starts a coroutine that puts every
 * wave into one new Flock registered with the FlockManager, and each wave starts only after the
 * previous one reports finished. It then sets finished, which WaitUntilFinished polls each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class RoadblockWave
{
	public	SpawnSet[]	spawnSets;
	public	float		timeOut;
	
	[HideInInspector]
	public	float	startTime;
	
	public bool finished
	{
		get
		{
			// A timeOut of 0 or less turns the time limit off; with timeOut 30, a wave started at
			// 100 s counts as finished after 130 s even if enemies remain.
			if (timeOut > 0 && (Time.time - startTime) > timeOut)	return true;
			
			bool	fin	= true;
			foreach (SpawnSet s in spawnSets)
			{
				fin	&= s.finished;
			}
			
			return fin;
		}
	}
}

public class RoadblockManager : MonoBehaviour
{
	public	bool				isFinished	{ get { return finished; } }

	FlockManager	flockManager;

	public	RoadblockWave[]	waves;

	bool	triggered;
	bool	finished;

	void Awake()
	{
		flockManager	= (FlockManager)FindObjectOfType(typeof(FlockManager));
	}

	public void Spawn()
	{
		if (triggered == true)	return;
		
		triggered	= true;

		StartCoroutine(SpawnWaves());
	}

	public Coroutine WaitUntilFinished()
	{
		return StartCoroutine("WaitUntilFinishedImpl");
	}

	System.Collections.IEnumerator WaitUntilFinishedImpl()
	{
		while (!finished)
		{
			yield return null;
		}
	}



	void DoSpawn(RoadblockWave w, Flock f)
	{
		w.startTime	= Time.time;
		
		foreach (SpawnSet s in w.spawnSets)
		{
			s.target.SpawnWave(s, f);
		}
	}
	
	System.Collections.IEnumerator SpawnWaves()
	{
		Flock	f	= new Flock();
		flockManager.AddFlock(f);
		
		foreach (RoadblockWave w in waves)
		{
			DoSpawn(w, f);
			
			while (!w.finished)
			{
				yield return 1;
			}
		}

		finished	= true;
	}
}
