/*
 * Base for objects with a sleep range. It exposes the range and its cached position through
 * RangeEntity, leaves the range callbacks empty for subclasses, and draws the ring.
 */
using UnityEngine;

public class RangeBase : MonoBehaviour, RangeEntity
{
	public float sleepRange;
	public float range
	{
		get
		{
			return sleepRange;
		}
	}

	Transform _cached;
	protected Transform cachedTransform
	{
		get
		{
			if(_cached == null)
			{
				_cached = transform;
			}
			return _cached;
		}
	}
	
	public Vector3 position
	{
		get
		{
			return cachedTransform.position;
		}
	}

	public virtual void OnEnterRange (RangeEntity other)
	{

	}

	public virtual void OnExitRange (RangeEntity other)
	{
		
	}
	
	void OnDrawGizmosSelected ()
	{
		// Draw the range ring
		Gizmos.color = new Color(0.0f,0.2f,0.8f,0.5f);

		Vector3 prev = cachedTransform.forward * range;
		
		int pole = 25;
		// The ring has 25 chords, each spanning 14.4 degrees about the world up axis; n = 25
		// reaches 360 degrees and closes the ring at its start point.
		for (int n=1;n<=pole;n++)
		{
			Vector3 next = Quaternion.Euler(
				0,
				360.0f * n / pole,
				0) * cachedTransform.forward * range;
			
			Gizmos.DrawLine(position + prev, position + next);
			prev = next;
		}
	}
}
