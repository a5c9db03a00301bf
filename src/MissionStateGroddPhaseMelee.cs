/*
 * Starts Grodd's hostile phase and completes once his health has fallen by healthDrop from its
 * value when the phase was activated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionStateGroddPhaseMelee : MissionGoal
{
	protected GroddBattle battle;
	public float healthDrop = 40f;

	new void Awake()
	{
		battle = GameObject.FindWithTag("GroddBattle").GetComponent<GroddBattle>();
	}

	IEnumerator Run()
	{
		// The health is read once at the start, so from 100 with a drop of 40, the phase ends at
		// 60 or below.
		float targetHealth = battle.GroddStatus.health - healthDrop;
		while( !completed )
		{
			completed = ( battle.GroddStatus.health <= targetHealth );
			yield return null;
		}
	}

	public override void OnActivate()
	{
		// Once the fight is over, Grodd is left alone and the phase never completes.
		if( battle.fightOver ) return;
		battle.SetGroddState(AIState.hostile);
		battle.sounds.Play("groddRoar");
		StartCoroutine("Run");
	}

	public override void OnDeactivate()
	{
		StopCoroutine("Run");
	}
}
