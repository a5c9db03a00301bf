/*
 * Describes a link from one lane of a navigation point to a lane of another as a curve. The
 * constructor shifts each endpoint sideways by lane and spread, then adds the control vectors. The
 * curve property builds a Line or a Bezier on first use and caches it for length and gizmo
 * drawing. Equality looks only at source and destination, not lanes.
 */
using System;
using UnityEngine;

[Serializable]
public class NavigationConnection{
	public const int gizmoSegments=10;
	public NavigationPoint source;
	public NavigationPoint destination;
	public int sourceLane;
	public int destinationLane;
	public Vector3 startLocation;
	public Vector3 endLocation;
	public Vector3 startControl;
	public Vector3 endControl;
	private Curve _curve;
	public NavigationConnection(NavigationPoint from, NavigationPoint to, Vector3 controlVector1, Vector3 controlVector2, int laneFrom, int laneTo) {
		source = from;
		destination = to;
		sourceLane=laneFrom;
		destinationLane=laneTo;
		// Lane offset from the centre in spread units: with 2 lanes, lane 0 gives 0.5 and lane 1
		// gives -0.5.
		float sourceDir = (source.laneCount-1)/2f-sourceLane;
		// Crossing up with the control direction gives a horizontal vector perpendicular to it, so
		// the offset runs across the road.
		startLocation = source.transform.position+Vector3.Cross(Vector3.up,controlVector1.normalized)*sourceDir*source.spread;
		float destDir = (destination.laneCount-1)/2f-destinationLane;
		endLocation = destination.transform.position+Vector3.Cross(Vector3.up,controlVector2.normalized)*destDir*destination.spread;
		startControl = startLocation + controlVector1;
		endControl = endLocation + controlVector2;
	}

	public Curve curve{
		get{
			if(_curve==null){
				Vector3 v1,v2,d;
				float a1,a2;
				v1=(startControl-startLocation).normalized;
				v2=(endControl-endLocation).normalized;
				d=(endLocation-startLocation).normalized;
				a1=Vector3.Dot(v1,v2);
				a2=Vector3.Dot(v1,d);
				// A Line needs both controls nearly opposite (a1 < -0.9999) and the start control
				// nearly along the chord (|a2| > 0.9999); anything else gives a Bezier.
				if(Mathf.Max(-Mathf.Abs(a2),a1)<-0.9999f){
					_curve=new Line(startLocation,endLocation);
				}else{
					_curve=new Bezier(startLocation,startControl,endControl,endLocation);
				}
			}
			return _curve;
		}
	}

	public float length{
		get{
			return curve.length;
		}
	}

	public override bool Equals (object o)
	{
		if(!(o is NavigationConnection)) return false;
		NavigationConnection conn = (NavigationConnection)o;
		if((object)conn==null) return false;
		return (object)source==(object)conn.source && (object)destination==(object)conn.destination;
	}

	public override int GetHashCode ()
	{
		// Uses the same two references Equals compares, so equal connections share a hash.
		int h1=source.GetHashCode()/2;
		int h2=destination.GetHashCode()/2;
		return h1 -1 + (h2 - 1);
	}

	public void DrawGizmos(){
		if(curve is Line){
			Gizmos.color = Color.yellow;
		}else{
			Gizmos.color = Color.blue;
		}
		// Ten sample points at t = 0, 1/9, ..., 1 give nine line pieces.
		for(int k=0;k<gizmoSegments-1;k++){
			float d0 = k/(float)(gizmoSegments-1);
			float d1 = (k+1)/(float)(gizmoSegments-1);
			Gizmos.DrawLine(curve.Evaluate(d0),curve.Evaluate(d1));
		}
		Gizmos.color=Color.green;
		Gizmos.DrawLine(startLocation,startControl);
		Gizmos.color=Color.red;
		Gizmos.DrawLine(endLocation,endControl);
	}

	public static bool operator ==(NavigationConnection a, NavigationConnection b){
		// Two nulls are equal; a null never equals a non-null connection.
		if((object)a==null) return (object)b==null;
		return a.Equals(b);
	}

	public static bool operator !=(NavigationConnection a, NavigationConnection b){
		if((object)a==null) return (object)b!=null;
		return !a.Equals(b);
	}
}
