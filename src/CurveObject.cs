/*
 * Component, also run in edit mode, that holds an ordered array of point handles and builds a
 * compounded curve from them. Each handle adds a Bézier from its start point through its two
 * controls to its end point, then a line to the next handle's start point; the closing line is
 * added only when circular. Editing methods relink neighbours and set dirty, and the curve getter
 * rebuilds on the next read.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A curve built from Bézier segments joined by lines.
/// </summary>
[ExecuteInEditMode]
public class CurveObject : MonoBehaviour
{
	public bool circular = true;
	
	[HideInInspector]
	public CompoundedCurve privateCurve;
	
	[HideInInspector]
	public bool dirty;
	
	[HideInInspector]
	public PointHandle selected;
	
	[HideInInspector]
	public PointHandle[] privatePoints;
	
	public Curve curve
	{
		get
		{
			// Relinks first, because each handle's points depend on its neighbours.
			if(privateCurve == null || dirty)
			{
				UpdatePointers();
				ConstructCurve();
			}
			return privateCurve;
		}
	}
	
	public PointHandle[] points
	{
		get
		{
			if(privatePoints == null)
			{
				privatePoints = new PointHandle[0];
			}
			return privatePoints;
		}
	}
	
	public PointHandle first
	{
		get
		{
			if(points.Length > 0)
			{
				return points[0];
			}
			return null;
		}
	}
	
	public PointHandle last
	{
		get
		{
			if(points.Length > 0)
			{
				return points[points.Length - 1];
			}
			return null;
		}
	}
	
	private void Awake()
	{
		UpdatePointers();
	}

	private void UpdatePointers()
	{		
		// Update pointers
		for(int i = 0; i < points.Length; ++i)
		{
			int p = i - 1;
			int n = i + 1;			
			if(circular)
			{
				if(p < 0)
				{
					p = points.Length - 1;
				}
				// Wraps the last index to 0; without circular, the end handles get null
				// neighbours.
				n = n % points.Length;
			}
			if(p >= 0)
			{
				points[i].previous = points[p];
			}
			else
			{
				points[i].previous = null;
			}
			if(n < points.Length)
			{
				points[i].next = points[n];
			}
			else
			{
				points[i].next = null;
			}
		}
	}
	
	public void OnAddNode()
	{
		Vector3 pos;
		if(selected == null)
		{
			pos = transform.position;
		}
		else
		{
			pos = selected.position;
		}
		PointHandle h = new PointHandle(pos + Vector3.up); 

		
		List<PointHandle> tmp = new List<PointHandle>(points);
		int index = tmp.IndexOf(selected);
		if(selected != null && index >= 0)
		{
			// The new handle goes before the selected one, one unit above it.
			tmp.Insert(index, h);
		}
		else
		{
			tmp.Add(h);
		}
		privatePoints = tmp.ToArray();

		UpdatePointers();
		dirty = true;
	}
	
	private void ConstructCurve()
	{
		dirty = false;
		privateCurve = new CompoundedCurve();
	
		for(int i = 0; i < points.Length; ++i)
		{		
			// For an open curve the wrapped line to the first handle is still built but is not
			// added.
			int next = (i + 1) % points.Length;
			Bezier b = new Bezier(points[i].startPoint, 
				points[i].controlIn, 
				points[i].controlOut, 
				points[i].endPoint);
			Line line = new Line(points[i].endPoint, points[next].startPoint);
			privateCurve.Add(b);
			if(circular || i != points.Length-1)
			{
				privateCurve.Add(line);
			}
		}
	}
	
	public void Validate()
	{
		UpdatePointers();
	}
	
	public void OnClear()
	{
		privatePoints = new PointHandle[0];
		dirty = true;
	}
}
