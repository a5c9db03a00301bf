/*
 * Leashes Grodd, then makes him invulnerable while a wave of enemies is spawned and fought, for at
 * most maxWaitTime. It completes when the sequence ends or when his health drops by healthDrop,
 * whichever comes first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionStateGroddPhaseRunToSafety : MissionGoal
{
	protected GroddBattle battle;
	public float maxWaitTime = 20f;
	public float healthDrop = 40f;

	new void Awake()
	{
		battle = GameObject.FindWithTag("GroddBattle").GetComponent<GroddBattle>();
	}

	IEnumerator MonitorHealth()
	{
		// The health is read once, when the leash finishes, so the drop is measured from that
		// point.
		float targetHealth = battle.GroddStatus.health - healthDrop;
		while( !completed )
		{
			completed = ( battle.GroddStatus.health <= targetHealth );
			yield return null;
		}
	}

	IEnumerator Run()
	{
		// Nothing else happens until Grodd's leash move has completed.
		while( !battle.GroddLeash.Completed )
		{
			yield return null;
		}
		// Now monitoring health.
		StartCoroutine("MonitorHealth");
		battle.GroddInvulnerable = true;
		if( battle.HasMoreWaves )
		{
			// Each step checks fightOver again, since the fight can end during any of the yields.
			if( !battle.fightOver )
			{
				battle.SpawnNextWave();
			}
			if( !battle.fightOver )
			{
				yield return battle.GroddRoar();
			}
			if( !battle.fightOver )
			{
				battle.SetGroddState(AIState.idle);
			}
			// The wait is capped: with Time.time at 50 it ends at 70 even if the wave is still
			// alive.
			float expire = Time.time+maxWaitTime;
			while( !battle.WaveComplete() && Time.time < expire )
			{
				yield return null;
			}
			if( !battle.fightOver )
			{
				yield return battle.GroddRoar();
			}
		}
		else
		{
			if( !battle.fightOver )
			{
				yield return battle.GroddRoar();
			}
		}
		battle.GroddInvulnerable = false;
		// After the fight ends, this coroutine leaves completed unset, though MonitorHealth may
		// already have set it.
		if( !battle.fightOver )
		{
			completed = true;
		}
	}

	public override void OnActivate()
	{
		battle.SetGroddState(AIState.leash);
		battle.sounds.Play("groddGrunt");
		StartCoroutine("Run");
	}

	public override void OnDeactivate()
	{
		// If this is deactivated early for some reason, make sure we don't end with
		// Grodd in an invulnerable state.
		battle.GroddInvulnerable = false;
		StopAllCoroutines();
	}
}
