/*
 * Serializable handle for one curve point: a centre position, start and end points placed along
 * the directions to its neighbours, and controls between those points and the centre. Only
 * distances and control fractions are stored, so moving a neighbour re-aims the handle.
 */
using System;
using UnityEngine;

[Serializable]
public class PointHandle
{	
	public Vector3 position;
	public float distanceOfStartToCenter;
	public float distanceOfEndToCenter;
	public float ctrlIn, ctrlOut;
	private PointHandle _previous;
	private PointHandle _next;
	
	public PointHandle(Vector3 pos)
	{
		position = pos;
	}
	
	public Vector3 startPoint
	{
		get
		{
			// A zero distance falls back to one unit.
			float l = distanceOfStartToCenter != 0 ? distanceOfStartToCenter : 1;
			return position + l * directionToPrevious;
		}
		set
		{
			this.distanceOfStartToCenter = (value - position).magnitude;
		}
	}
	
	public Vector3 endPoint
	{
		get
		{
			float l = distanceOfEndToCenter != 0 ? distanceOfEndToCenter : 1;
			return position + l * directionToNext;
		}
		set
		{
			this.distanceOfEndToCenter = (value - position).magnitude;
		}
	}

	public Vector3 controlIn
	{
		get
		{
			float l = distanceOfStartToCenter != 0 ? distanceOfStartToCenter : 1;
			// c is the share of the start distance left for the control. The default 0.5 with
			// distance 3 puts controlIn 1.5 from the centre, which the setter turns back into 0.5.
			float c = 1 - ((ctrlIn != 0 && !float.IsNaN(ctrlIn)) ? ctrlIn : 1);
			return position + l * c * directionToPrevious;
		}
		set
		{
			ctrlIn = (value - startPoint).magnitude / (startPoint - position).magnitude;
		}
	}
	
	public Vector3 controlOut
	{
		get
		{
			float l = distanceOfEndToCenter != 0 ? distanceOfEndToCenter : 1;
			float c = 1 - ((ctrlOut != 0 && !float.IsNaN(ctrlOut)) ? ctrlOut : 1);
			return position + l * c * directionToNext;
		}
		set
		{
			ctrlOut = (value - endPoint).magnitude / (endPoint - position).magnitude;
		}
	}
	
	public Vector3 directionToPrevious
	{
		get
		{
			// With no previous neighbour this mirrors the next direction, and with neither it uses
			// -x. directionToNext mirrors this rule, so the two call each other at most once.
			if(_previous == null)
			{
				if(_next != null)
				{
					return -directionToNext;
				}
				return -Vector3.right;
			}
			return (_previous.position - position).normalized;
		}
	}
	
	public Vector3 directionToNext
	{
		get
		{
			if(_next == null)
			{
				if(_previous != null)
				{
					return -directionToPrevious;
				}
				return Vector3.right;
			}
			return (_next.position - position).normalized;
		}
	}
	
	public PointHandle previous
	{
		get
		{
			return _previous;
		}
		set
		{
			_previous = value;
			
			if(_previous != null && distanceOfStartToCenter == 0)
			{
				// Defaults the start point to 30% of the way to the previous handle, only while it
				// is unset.
				distanceOfStartToCenter = (_previous.position - position).magnitude * 0.3f;
			}
			if(ctrlIn == 0)
			{
				ctrlIn = 0.5f;
			}
		}
	}
	
	public PointHandle next
	{
		get
		{
			return _next;
		}
		set
		{
			_next = value;
			if(_next != null && distanceOfEndToCenter == 0)
			{
				distanceOfEndToCenter = (_next.position - position).magnitude * 0.3f;
			}
			if(ctrlOut == 0)
			{
				ctrlOut = 0.5f;
			}
		}
	}
}
