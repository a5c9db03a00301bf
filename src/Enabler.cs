/*
 * Relays Unity's enable and disable events on this component to each added EnableCallbacks object,
 * in the order they were added.
 */
using UnityEngine;
using System.Collections.Generic;
public class Enabler : MonoBehaviour
{
	private List<EnableCallbacks> calls = new List<EnableCallbacks>();
	public void Add(EnableCallbacks mc)
	{
		this.calls.Add(mc);
	}
	
	void OnEnable()
	{
		foreach (EnableCallbacks ecb in this.calls)
		{
			ecb.OnEnable();
		}
	}
	
	void OnDisable()
	{
		foreach (EnableCallbacks ecb in this.calls)
		{
			ecb.OnDisable();
		}
	}
}
