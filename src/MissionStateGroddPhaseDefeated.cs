/*
 * Ends the Grodd fight. When activated, it locks the player's input and combat, hides HUD objects,
 * kills every non-idle enemy other than Grodd and disables Grodd's AI. It then starts the
 * coroutine for the chosen endStyle. In the run-away ending, Grodd runs to the first run position
 * and then jumps along the rest on arcs from JumpLerp, which the editor gizmos also draw. In the
 * death ending, it waits for the death animation, destroys Grodd and sends Victory to the player.
 * Both endings set completed when they finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionStateGroddPhaseDefeated : MissionGoal
{
	public enum EndStyle
	{
		GroddRunAway,
		GroddDie
	}

	/// <summary>
	/// The enum member's name is joined to "EndStyle_" to find the coroutine by name, so each
	/// member needs a matching method.
	/// </summary>
	public EndStyle endStyle;
	private CameraControl ctrl;
	public CameraBase cutSceneCameraScript;
	[HideInInspector]
	public List<GroddRunPosition> runPositions;
	protected GroddBattle battle;

	new void Awake()
	{
		ctrl = Camera.main.GetComponent<CameraControl>();
		battle = GameObject.FindWithTag("GroddBattle").GetComponent<GroddBattle>();
	}

	/// <summary>
	/// Raises the arc height to at least the climb, so the peak is never below the landing point;
	/// height 1 with a rise of 3 gives 3.
	/// </summary>
	public float ClampJumpHeight(float jumpHeight, Vector3 p0, Vector3 p1)
	{
		return Mathf.Max(jumpHeight, p1.y - p0.y);
	}

	/// <summary>
	/// Gives the position at progress 0..1: x and z move linearly, and y follows a parabola that
	/// starts at p0.y and ends at p1.y. With s = sqrt(1 - spanY/maxHeight), the peak of maxHeight
	/// comes at progress 1/(1+s), and at progress 1 the offset is exactly spanY. For example, a
	/// rise of 2 with height 8 gives s ≈ 0.866, a peak of 8 at progress ≈ 0.536 and a landing 2
	/// above p0.
	/// </summary>
	public Vector3 JumpLerp(Vector3 p0, Vector3 p1, float jumpHeight, float progress)
	{
		float spanY = p1.y - p0.y;
		float posY;
		if( spanY > 0f )
		{
			float maxHeight = Mathf.Max(jumpHeight, spanY);
			float coef = 1f-Mathf.Pow(((progress * (1f + Mathf.Sqrt(1f - spanY/maxHeight))) - 1f),2);
			posY = coef * maxHeight;
		}
		else
		{
			// A landing level with or below the start gets no arc, so y stays at p0.y for the
			// whole jump.
			posY = 0f;
		}
		Vector3 flatP1 = p1.FlattenY();
		Vector3 v = Vector3.Lerp(p0, flatP1, progress);
		// The y from the lerp is discarded and replaced by the start height plus the arc offset.
		v.y = p0.y + posY;
		return v;
	}

	private IEnumerator GroddJump(Vector3 p0, Vector3 p1, float jumpTime, float jumpHeight)
	{
		float lerpTime = 0f;
		var timer = new Timer(jumpTime);
		var heightAdjust = ClampJumpHeight(jumpHeight, p0, p1);
		while( !timer.expired )
		{
			lerpTime += Time.deltaTime;
			battle.grodd.transform.position = JumpLerp(p0, p1, heightAdjust, lerpTime / jumpTime);
			yield return 0;
		}
		// The last frame's progress need not be exactly 1, so Grodd is snapped onto the landing
		// point.
		battle.grodd.transform.position = p1;
	}

	private IEnumerator EndStyle_GroddRunAway()
	{
		battle.GroddNoGround();
		battle.GroddFocusOff();
		// With no run positions, Grodd stays where he is and the phase completes at once.
		if( runPositions.Count > 0 )
		{
			ctrl.HardSwitchTo(null);
			yield return ctrl.CrossFadeTo(cutSceneCameraScript, 1f);
			
			var patrolPoint = SimpleWaypoint.Create(runPositions[0].position, "GroddPatrolPoint");
			yield return battle.GroddAI.motion.SetWaypoint(patrolPoint, AIMoveType.run);
			battle.GroddAI.motion.Freeze();
			battle.GroddAI.navigation.isActive = false;
			int i=0;
			// i trails j by one, so each pass jumps from position i to position j, using i's
			// pause, time and height.
			for( int j=1; j<runPositions.Count; j++ )
			{
				battle.GroddFacePoint(runPositions[j].position);
				SimpleWaypoint.Relocate(patrolPoint, runPositions[j].position);
				if( runPositions[i].pauseBeforeJump > 0f )
				{
					yield return new WaitForSeconds(runPositions[i].pauseBeforeJump);
				}
				yield return StartCoroutine(GroddJump(
					runPositions[i].position,
					runPositions[j].position,
					runPositions[i].jumpTime,
					runPositions[i].jumpHeight
				));
				// The warcry belongs to the landing point: Grodd faces the player's Batbot, roars,
				// then drops focus again.
				if( runPositions[j].doWarcry )
				{
					battle.GroddFocusOnTarget();
					battle.GroddFacePoint(battle.BatbotPosition);
					yield return battle.GroddRoar(0.8f);
					battle.GroddFocusOff();
				}
				i++;
			}
		}
		completed = true;
	}

	private IEnumerator EndStyle_GroddDie()
	{
		battle.GroddDie();
		while( !battle.GroddDead.Completed ) yield return null;
		// Destroy after death anim plays.
		Utils.SafeDestroy(battle.grodd);
		yield return new WaitForSeconds(0.2f);
		var player = GameObject.FindWithTag("Player");
		player.SendMessage("Victory", SendMessageOptions.DontRequireReceiver);
		completed = true;
	}

	public override void OnActivate()
	{
		var player = GameObject.FindWithTag("Player");
		player.SendMessage("SetInputState", false, SendMessageOptions.DontRequireReceiver);
		player.SendMessage("ForceIdle", null, SendMessageOptions.DontRequireReceiver);
		var combatScript = player.GetComponent<PlayerCombat>();
		combatScript.crosshairEnabled = false;
		combatScript.enabled = false;
		var targetingScript = player.GetComponent<TargetingSystem>();
		targetingScript.crosshairEnabled = false;

		var hudObjects = GameObject.FindGameObjectsWithTag("HUD");
		foreach( var hud in hudObjects )
		{
			hud.SetActiveRecursively(false);
		}
		battle.fightOver = true;
		var soldiers = GameObject.FindGameObjectsWithTag("Enemy");
		foreach( var soldier in soldiers )
		{
			if( soldier != battle.grodd )
			{ // Don't affect Grodd since we've played back his behaviors from the editor.
				var behavior = soldier.GetComponent<AIObject>();
				if( behavior != null && behavior.state != AIState.idle )
				{
					behavior.AttemptStateSwitch(AIState.dead);
				}
			}
		}
		battle.SetGroddState(AIState.disabled);
		// The coroutine is found by name, e.g. "EndStyle_GroddDie", so renaming an enum member or
		// its method breaks this silently.
		StartCoroutine("EndStyle_"+endStyle);
	}

	public override void OnDeactivate()
	{
		// This also stops any running GroddJump, since those coroutines are started on this
		// component.
		StopAllCoroutines();
	}

	private void DrawJumpPath(Vector3 p0, Vector3 p1, float jumpHeight, float step)
	{
		float p = step;
		Vector3 pos0 = p0;
		// Draws one segment every step of progress, about ten for a step of 0.1, then closes the
		// gap to p1.
		while( p < 1f )
		{
			Vector3 pos1;
			Gizmos.DrawLine(pos0, pos1=JumpLerp(p0, p1, jumpHeight, p));
			pos0 = pos1;
			p += step;
		}
		Gizmos.DrawLine(pos0, p1);
	}

	void OnDrawGizmos()
	{
		// Only the run-away ending uses runPositions, so nothing is drawn for other endings.
		if( endStyle != EndStyle.GroddRunAway ) return;
		Color oldColor = Gizmos.color;
		Color dimColor = new Color(0.6f,0.6f,0.6f);
		Gizmos.color = dimColor;
		GroddRunPosition prev = null;
		foreach( var current in runPositions )
		{
			Gizmos.DrawSphere(current.position, 0.5f);
			if( prev != null )
			{
				Gizmos.DrawLine(prev.position, current.position);
				Gizmos.color = Color.green;
				// The two green dots near the far end of each segment show the direction of
				// travel.
				Gizmos.DrawSphere(prev.position+(current.position-prev.position)*0.8f, 0.2f);
				Gizmos.DrawSphere(prev.position+(current.position-prev.position)*0.9f, 0.2f);
				Gizmos.color = Color.red;
				DrawJumpPath(prev.position, current.position, prev.jumpHeight, 0.1f);
				Gizmos.color = dimColor;
			}
			prev = current;
		}
		Gizmos.color = oldColor;
	}
}
