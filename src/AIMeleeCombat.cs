using UnityEngine;
using System.Collections;

public class AIMeleeCombat : AICombat
{

	// Use this for initialization

	AIObject ai;
	
	void Awake()
	{
		ai = GetComponent <AIObject>();
	}
	
	public GameObject weapon;

	bool hitting = false;
	public float radius; 
	public float height;
	
	public Vector3 capsuleCenter;

	bool interrupt = false;
	/// <summary>
	/// A second call while the loop runs clears a pending stop, returns null and leaves the running
	/// loop in place; StopFighting sets a flag and fades the swing out, and the loop ends once the
	/// swing has stopped.
	/// </summary>
	public override Coroutine StartFighting(Navigator target)
	{
		interrupt = false;
		if(hitting)
			return null;
		
		ai.navigation.FocusOn(ai.currentTarget);			

		return StartCoroutine("Hitting");
	}
	
	public override Coroutine StopFighting()
	{
		if(ai.anim != null)
		{
			Utils.FadeOutAnimation(ai.anim, "attack", ai.props.GetFadeInTime("attack"));
		
			ai.anim.CrossFade("run", ai.props.GetFadeInTime("run"));
		}
		interrupt = true;
		return null;
	}
	IEnumerator Hitting()
	{
		hitting = true;
		
		ai.anim["attack"].enabled = true;
		while(!interrupt)
		{
			// The hit capsule exists only while the attack clip plays, so the weapon deals contact
			// only during a swing.
			CapsuleCollider col = weapon.AddComponent<CapsuleCollider>();
			col.radius = radius;
			col.height = height;
			col.center = capsuleCenter;
			
			yield return Utils.PlayAnimation(ai.anim, "attack", ai.props.GetFadeInTime("attack"));
	
	
			Destroy(col);
		
			yield return Utils.FadeOutAnimation(ai.anim, "attack", ai.props.GetFadeInTime("attack"));
			
			// Rewinding makes the next pass start the clip from its first frame.
			ai.anim["attack"].time = 0.0f;
		}
		hitting = false;
	}

}
