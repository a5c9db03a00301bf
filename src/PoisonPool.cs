/*
 * Damages a character every damageInterval seconds while a collider with the player tag stays
 * inside this trigger. The first hit lands on entry, before the first wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PoisonPool : MonoBehaviour
{
	public string playerTag = "Player";
	public float damage = 10;
	public float damageInterval = 0.5f;
	public DamageType damageType;
	private CharacterStatus cs;
	private void Start()
	{
	}
	private void OnTriggerEnter(Collider c)
	{
		if(c.tag == playerTag)
		{
			// The CharacterStatus is searched for in the entering collider's parents. If none is
			// found, the loop still runs but skips the damage.
			cs = Utils.GetComponentInParents<CharacterStatus>(c.transform);
			StartCoroutine("DamagePlayer");
		}
	}
	private void OnTriggerExit(Collider c)
	{
		if(c.tag == playerTag)
		{
			cs = null;
			StopCoroutine("DamagePlayer");
		}
	}
	private IEnumerator DamagePlayer()
	{
		while (true)
		{
			if(cs != null)
			{
				cs.Damage(damage, damageType);
			}
			yield return new WaitForSeconds (damageInterval);
		}
	}
}
