/*
 * Keeps prefab pieces that are linked through PrefabConnector pairs moving together in the editor.
 * Each piece records its last position and rotation. Update compares these with the transform, and
 * on a change it shifts or turns every piece reachable through connected connectors by the same
 * amount. Connect aligns this piece so connector a meets connector b, lets Update carry that
 * motion to pieces already attached, then welds the pair. In play mode the component disables
 * itself.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode()]
public class Connectable : MonoBehaviour 
{
	/// <summary>
	/// These hold the last position and rotation seen; the difference from the current transform is
	/// the motion passed on to linked pieces.
	/// </summary>
	Vector3 pos;
	Quaternion rot;

	public float snapRange = 2;
	public float scale = 10.0f;

	public void Connect (PrefabConnector a, PrefabConnector b)
	{
		Vector3 forwardA = a.transform.forward;
		Vector3 forwardB = -b.transform.forward;
				
		Quaternion rotateAction;
		
		// Above 90 degrees the turn is split through b's lateral axis. rightB is flipped to lie
		// within 90 degrees of forwardA, and it is perpendicular to forwardB, so each
		// FromToRotation step turns at most 90 degrees.
		if (Vector3.Angle(forwardA,forwardB) > 90)
		{
			// these dudes are completely opposite let's use a lateral face as a marker!
		
			// 1) use forwardB as a mesh for forwardA to snap to
			Vector3 rightB = -b.transform.right;
							
			if (Vector3.Angle(forwardA,rightB) > 90)
				rightB = -rightB;
							
			rotateAction = Quaternion.FromToRotation(rightB,forwardB) * Quaternion.FromToRotation(forwardA,rightB);	
		}
		else 
		{
			rotateAction = Quaternion.FromToRotation(forwardA,forwardB);
		}
		
		transform.rotation = rotateAction * transform.rotation;
		
		// Rotation done! 
						
		// Update!
		Update ();
		
		// Now figure out translation!
		
		Vector3 positionA = a.transform.position;
		Vector3 positionB = b.transform.position;
		Vector3 syncAction = positionB - positionA;
		// Moves this piece so connector a lands exactly on connector b's position.
		transform.position += syncAction;
		
		// do another update!
		Update ();
		
		// record it was updated			
		pos = this.transform.position;
		rot = this.transform.rotation;
		
		// let's weld our stuff?
		PrefabConnector.Weld(a,b);
	}
	
	public void Break (PrefabConnector a)
	{
		PrefabConnector.Break(a,a.connectedTo);
	}
	
	void Awake ()
	{
		pos = transform.position;
		rot = transform.rotation;
		
		if (UnityEngine.Application.isPlaying)
			enabled = false;
	}
	
	void Update ()
	{
		UpdateRotation();
		UpdatePosition();
	}
	
	bool UpdateRotation ()
	{
		// had a rotation... recurse and break away stuff?
		if (!Utils.ApproximatelyEqual(rot,transform.rotation))
		{
			// The visited list starts with this piece, so the walk never turns it again and stops
			// on cycles in the connection graph.
			List<Connectable> visited = new List<Connectable>();
			visited.Add(this);
			RecurseRot(this,visited);
			rot = transform.rotation;
			return true;
		}
		return false;
	}

	void UpdatePosition ()
	{
		// positions are edited? sync them!
		if (!Utils.ApproximatelyEqual(pos,transform.position))
		{
			List<Connectable> visited = new List<Connectable>();
			visited.Add(this);
			RecursePos(this,visited);
			pos = transform.position;		  
		}
	}

	void RecurseRot (Connectable b, List<Connectable> visited)
	{
		foreach (PrefabConnector t in b.GetComponentsInChildren<PrefabConnector>())
		{
			if(t.connected)
			{
				if(!visited.Contains(t.connectedTo.parent))
				{										
					visited.Add(t.connectedTo.parent);																							
					
					// This uses this piece's old rot, which UpdateRotation refreshes only after
					// the recursion, so every reached piece turns about this piece's position by
					// the same delta. Only the change of the forward direction is measured.
					Quaternion delta = Quaternion.FromToRotation(rot * Vector3.forward, transform.rotation * Vector3.forward);
					
					Vector3 axis;
					float angle;
					delta.ToAngleAxis(out angle, out axis);	
					
					t.connectedTo.parent.transform.RotateAround(transform.position,axis,angle);

					// Refreshing the neighbour's records keeps its own Update from passing the
					// same motion on again.
					t.connectedTo.parent.rot = t.connectedTo.parent.transform.rotation;
					t.connectedTo.parent.pos = t.connectedTo.parent.transform.position;
					
					RecurseRot(t.connectedTo.parent,visited);
				}
			}
		}
	}

	void RecursePos (Connectable b, List<Connectable> visited)
	{
		foreach (PrefabConnector t in b.GetComponentsInChildren<PrefabConnector>())
		{
			if(t.connected)
			{
				if(!visited.Contains(t.connectedTo.parent))
				{										
					visited.Add(t.connectedTo.parent);											
					// The offset is always this piece's move, so pieces several links away shift
					// by the same amount.
					t.connectedTo.parent.transform.position += transform.position - pos;
					t.connectedTo.parent.pos = t.connectedTo.parent.transform.position;
					RecursePos(t.connectedTo.parent,visited);
				}
			}
		}
	}
}
