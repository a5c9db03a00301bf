using UnityEngine;
using System.Collections;
using System;


/// <summary>
/// Simple waypoint node.  The location is used as a lookup for destinations, the direction
/// determines the orientation towards the next node, and finally it contains references to
/// two other Waypoints, next and alternative.  Either of these can be null.
/// </summary>
public class Waypoint : MonoBehaviour {
	/// <summary>
	/// The cached transform pointer this is attached to.  Used for rapid access.
	/// </summary>
	private Transform _loc = null;
	
	/// <summary>
	/// Property used for streamlining access to the underlying transform.  If the optimization
	/// isn't setup in the script yet it sets it up on the first run.  All early access is quick
	/// and returns the correct value.
	/// </summary>
	public Transform location {
		get {
			if (_loc == null) {
				_loc = transform;
			}
			return _loc;
		}
	}
	
	/// <summary>
	/// The current orientation of this Waypoint derived from its next neighbor.  If both lie at
	/// the same position the neighbor's direction is used.  If the neighbor is null the vector
	/// is assumed to be &lt;0,0,1&gt;.
	/// </summary>
	private Vector3 _dir = Vector3.zero;
	public Vector3 direction {
		get {
			// Zero serves as the "not yet computed" marker, so the direction is cached only once
			// it is nonzero.
			if (_dir == Vector3.zero) {
				if (next != null) {
					_dir = (next.location.position - location.position).normalized;
					if (_dir == Vector3.zero) {
						// Recurses along next while neighbours share a position; a cycle of
						// coincident Waypoints would recurse without end.
						_dir = next.direction;
					}
				} else {
					// Not cached, so a next assigned later is picked up.
					return Vector3.forward;
				}
			}
			
			return _dir;
		}
	}

	/// <summary>
	/// Numbers this Waypoint and all Waypoints reachable from it, naming each after its number.
	/// </summary>
	private void Renumber(int num, ArrayList stop) {
		// The stop list keeps loops in the graph from recursing forever; a node reached by two
		// routes keeps the number of the first route visited, depth first along next.
		if (stop.Contains(this)) return;
		stop.Add(this);
		number = num;
		name = "Waypoint " + number;
		if (next) next.Renumber(num + 1, stop);
		if (alternative) alternative.Renumber(num + 1, stop);
	}

	/// <summary>
	/// Begins the numbering on this Waypoint.
	/// </summary>
	public void Renumber() {
        Renumber(0, new ArrayList());
    }

	/// <summary>
	/// Orients all reachable nodes to face the direction of expected travel.
	/// </summary>
	private void Orient(ArrayList stop) {
		if (stop.Contains(this))
			return;
		stop.Add(this);
		Vector3 dir = direction;
		// Flattened to the horizontal plane; a purely vertical direction gives a zero vector for
		// LookRotation.
		dir.y = 0f;
		transform.rotation = Quaternion.LookRotation(dir);
		if (next)
			next.Orient(stop);
		if (alternative)
			alternative.Orient(stop);
	}

    /// <summary>
    /// Begins the orientation on this Waypoint.
    /// </summary>
    public void Orient() {
        Orient(new ArrayList());
    }

	/// <summary>
	/// Collects this Waypoint and all Waypoints reachable from it into the list.
	/// </summary>
	private void Obtain(ArrayList ar) {
		if (ar.Contains(this)) return;
		ar.Add(this);
		if (next) next.Obtain(ar);
		if (alternative) alternative.Obtain(ar);
	}

	/// <summary>
	/// Public handler for the obtain operation
	/// </summary>
	public Waypoint[] ObtainAllNodes() {
		ArrayList ar = new ArrayList();
		Obtain(ar);
		// Order is depth first, next before alternative, starting with this node.
		return (Waypoint[])ar.ToArray(typeof(Waypoint));
	}
	
	void OnTriggerEnter(Collider other) {
	}

	/// <summary>
	/// The current number of this Waypoint mapping.
	/// </summary>
	public int number;

	/// <summary>
	/// The next Waypoint.
	/// </summary>
	public Waypoint next;

	public float size = 14;

	public float dropSpeed = 1;
	
	public float tightness = 1;
	
	public bool rubberBanding = true;
	
	public bool isRespawn = true;

	/// <summary>
	/// An alternative next Waypoint.
	/// </summary>
	public Waypoint alternative;

    /// <summary>
    /// Property to determine if this node is tagged for the creation of a CircleWaypoint.
    /// </summary>
    public bool taggedForCircle = false;

	/// <summary>
	/// The current texture pointer.
	/// </summary>
	public Texture curvePointer = null;

	/// <summary>
	/// The current tangent being recommended for the input and output curves.
	/// </summary>
	public Vector3 tangent = new Vector3();

	/// <summary>
	/// Draws the links to the next and alternative Waypoints when selected.
	/// </summary>
	void OnDrawGizmosSelected() {
		Gizmos.DrawIcon(location.position, "Pseudo Scale.tiff");
		if (next != null) {
			Gizmos.color = Color.green;
			Gizmos.DrawLine(location.position, next.location.position);
		}
		if (alternative != null) {
			Gizmos.color = Color.blue;
			Gizmos.DrawLine(location.position, alternative.location.position);
		}
	}
}
