using UnityEngine;
using System.Collections;

public struct Timer
{
	public delegate bool TimedAnimation(float progress);

	/// <summary>
	/// Time.time is scaled game time, so pausing with timeScale also pauses these timers.
	/// </summary>
	public float startTime;
	public float duration;
	
	public Timer( float d ){
		startTime = Time.time;
		duration = d;
	}
	
	public float time{
		get{ return Time.time - startTime; }
	}
	
	public float remaining{
		get{ return duration - time; }
	}
	
	public float progress{
		// A zero duration counts as complete at once. Progress is not clamped, so after the end it
		// can go above 1.
		get{ return (duration != 0 ? time/duration : 1); }
	}
	
	public bool expired{
		get{ return Time.time >= startTime + duration; }
	}
	
	/// <summary>
	/// Starts the timer again from now, with the same duration.
	/// </summary>
	public void Reset(){
		startTime = Time.time;
	}

	public Coroutine Execute( TimedAnimation animationFunc )
	{
		return Coroutines.Run( ExecuteImpl( animationFunc ) );
	}
	
	/// <summary>
	/// Provides a standard format for a timed action to happen.
	/// </summary>
	/// <returns>
	/// An IEnumerator that yields null once per frame until the timer expires.
	/// </returns>
	/// <param name='animationFunc'>
	/// Animation func.
	/// Called every frame with the current progress while the timer is running.
	/// </param>
	IEnumerator ExecuteImpl( TimedAnimation animationFunc )
	{	
		// The function may never get the value 1, because the loop stops as soon as the time runs
		// out.
		while( expired == false ){
			animationFunc( progress );
			yield return null;
		}
	}
	
	public Coroutine Wait(){
		return Coroutines.Run( WaitImpl() );
	}
	
	IEnumerator WaitImpl(){
		while( expired == false )
			yield return null;
	}
	
	public static Coroutine WaitForAnimation( AnimationState state ){
		return Coroutines.Run( WaitForAnimationImpl(state) );
	}
	
	public static IEnumerator WaitForAnimationImpl( AnimationState state ){
		while( state.normalizedTime < 1 )
			yield return null;
	}	
	
	/// <summary>
	/// True while the timer is running, so "if (timer)" means "not expired yet".
	/// </summary>
	public static implicit operator bool(Timer m)
	{
		return !m.expired;
	}
}
