/*
 * Completes when the Batbot's health reaches zero, at which point Grodd roars and goes idle, then
 * level music returns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionStateGroddPhaseVictory : MissionGoal
{
	protected GroddBattle battle;

	new void Awake()
	{
		battle = GameObject.FindWithTag("GroddBattle").GetComponent<GroddBattle>();
	}

	IEnumerator Run()
	{
		// This holds a reference to the status, so each frame reads its current health.
		var hp = battle.BatbotStatus;
		while( !completed )
		{
			completed = ( hp.health <= 0f );
			if( completed )
			{
				GroddVictory();
			}
			yield return null;
		}
	}

	void GroddVictory()
	{
		battle.GroddRoar();
		battle.SetGroddState(AIState.idle);
	}

	public override void OnActivate()
	{
		StartCoroutine("Run");
	}

	public override void OnDeactivate()
	{
		StopCoroutine("Run");
	}

	public override void OnCompleted()
	{
		GameMusic.PlayMusic(GameMusic.levelMusic);
	}
}
