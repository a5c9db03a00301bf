/*
 * Measures a fixed duration in real time since startup, unaffected by time scale, and can drive a
 * per-frame callback or a plain wait as a coroutine until expiry; it converts to true while
 * running.
 */
using System.Collections;
using UnityEngine;


public struct TimerReal
{
	public delegate bool TimedAnimation(float progress);

	public readonly float startTime, duration;


	public TimerReal(float d)
	{
		startTime = Time.realtimeSinceStartup;
		duration = d;
	}


	public float time {
		get { return Time.realtimeSinceStartup - startTime; }
	}


	public float remaining {
		get { return duration - time; }
	}


	public float progress {
		// Zero duration reads as complete; otherwise unclamped, exceeding 1 after expiry.
		get { return (duration == 0 ? 1 : time / duration); }
	}


	public bool expired {
		get { return Time.realtimeSinceStartup >= (startTime + duration); }
	}


	public Coroutine Execute(TimedAnimation animationFunc)
	{
		return Coroutines.Run(ExecuteImpl(animationFunc));
	}


	IEnumerator ExecuteImpl(TimedAnimation animationFunc)
	{
		while (!expired) {
			animationFunc(progress);
			yield return null;
		}
	}


	public Coroutine Wait()
	{
		return Coroutines.Run(WaitImpl());
	}


	IEnumerator WaitImpl()
	{
		while (!expired)
			yield return null;
	}


	public static implicit operator bool(TimerReal m)
	{
		return !m.expired;
	}
}
