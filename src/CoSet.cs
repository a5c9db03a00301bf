/*
 * Runs several coroutines through the global runner and gives the caller one coroutine to yield
 * on, which ends once every added coroutine has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class CoSet
{
	public Coroutine func;
	public bool completed = false;
}

/// <summary>
/// Set of IEnumerators that wait for completion
/// </summary>
public class CoroutineSet
{
	private ArrayList routines = new ArrayList();
	
	private IEnumerator Wait()
	{
		bool completed;
		do
		{
			completed = true;
			
			yield return 1;
			
			// Flags are checked only after the yield, so even an empty set takes one frame. The
			// list is cleared once every flag is true.
			foreach(CoSet coset in routines)
			{
				completed &= coset.completed;
			}
		}
		while(!completed);
		
		routines.Clear();
	}
	
	private IEnumerator Check(CoSet c)
	{
		yield return c.func;
		c.completed = true;
	}
	
	public void Run(IEnumerator function)
	{
		CoSet c = new CoSet();
		c.func = Coroutines.Run(function);
		Coroutines.Run(Check(c));
		routines.Add(c);
	}
	
	public Coroutine WaitForCompletion()
	{
		return Coroutines.Run(Wait());
	} 
}
