/*
 * Hands any collider tagged "Barrel" that enters this trigger back to the shared
 * CyclicPrefabSpawner through its Destroy method.
 */
using UnityEngine;

public class BarrelDump : MonoBehaviour
{
	private CyclicPrefabSpawner 	cycler;
	
	void Start () 
	{
		cycler = CyclicPrefabSpawner.GetCyclicPrefabSpawner();
	}
	
	void OnTriggerEnter(Collider c)
	{
		if ( c.tag == "Barrel" )
		{
			cycler.Destroy( c.gameObject );
		}
	}
}
