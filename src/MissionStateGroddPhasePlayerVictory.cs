/*
 * Completes when Grodd's health reaches zero and then sets him idle. Battle music plays while the
 * phase is active, and level music returns on completion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionStateGroddPhasePlayerVictory : MissionGoal
{
	protected GroddBattle battle;
	public bool debugInstantWinOnM = false;

	new void Awake()
	{
		battle = GameObject.FindWithTag("GroddBattle").GetComponent<GroddBattle>();
	}

	IEnumerator Run()
	{
		while( !completed )
		{
			// A debug switch: when it is set, pressing M zeroes Grodd's health for an instant win.
			if( debugInstantWinOnM )
			{
				if( Input.GetKeyDown(KeyCode.M) )
				{
					battle.GroddStatus.health = 0f;
				}
			}
			var isDead = ( battle.GroddStatus.health <= 0f );
			if( isDead )
			{
				battle.SetGroddState(AIState.idle);
				completed = isDead;
			}
			yield return null;
		}
	}

	public override void OnActivate()
	{
		StartCoroutine("Run");
		GameMusic.PlayMusic(GameMusic.battleMusic);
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
