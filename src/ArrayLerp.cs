using System;
using System.Collections;
using UnityEngine;


public struct ArrayLerp
{
	public readonly int low;
	public readonly int high;
	public readonly float fraction;

	// The stepped run that Next walks through.
	private readonly Vector2 from;
	private readonly Vector2 to;
	private readonly int size;
	private readonly int callsPerEntry;
	private int calls;


	public ArrayLerp(int arraySize, float time)
	{
		// Spacing between entries on a 0..1 scale; for 5 entries it is 0.25. A size of 1 divides
		// by zero.
		fraction = 1.0f / (arraySize -1);

		low = Mathf.Clamp(Mathf.FloorToInt(time / fraction), 0, arraySize - 1);
		high = Mathf.Clamp(Mathf.CeilToInt(time / fraction), 0, arraySize - 1);

		// Blend within the segment: time 0.6 with 5 entries gives low 2, high 3, fraction 0.4.
		fraction = (time % fraction) / fraction;
	}


	public ArrayLerp(Array array, float time) : this(array.Length, time)
	{
	}


	public ArrayLerp(ArrayList array, float time) : this(array.Count, time)
	{
	}


	/// <summary>
	/// A run of arraySize evenly spaced values from one vector to another, which Next gives out
	/// in turn, each for callsPerEntry calls, starting again after the last.
	/// </summary>
	public ArrayLerp(int arraySize, int callsPerEntry, Vector2 from, Vector2 to)
	{
		this.from = from;
		this.to = to;
		size = arraySize;
		this.callsPerEntry = callsPerEntry;
	}


	public Vector2 Next()
	{
		int entry = (calls / callsPerEntry) % size;
		calls++;
		return Utils.Lerp(from, to, entry / (float)(size - 1));
	}
}
