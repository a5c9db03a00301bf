/*
 * Steers an agent across a NavigationMesh toward a target Navigator, one FixedUpdate at a time.
 * GetVelocity plans a polygon path with the shared AStar when the target changes polygon, then
 * picks a straight line from FindLine. FixedUpdate adds that step to the forces other code pushed
 * in through ApplyQueueForce and ApplyRepulseForce and passes the sum to PerformObstacleAvoidance.
 * It then caps and applies the result, turns toward the movement or focus, and snaps to the
 * ground. SetSpeeds must be called before any movement, because currentSpeed starts at zero and
 * the cap then shrinks every step to nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class AINavigation : NavigatorBase, FlockMember {
	
	public float baseSpeed = 6.0f;
	public float baseTurnSpeed = 3.0f;
	public float moveThreshold = 0.01f;
	public float slowDistance = 1.0f;
	public float lookAhead = 4f;
	public float groundRaycastDistance = 5f;
	public int lookAheadAmount = 3;
	public bool ground = true;
	public LayerMask surfaceLayers;
	public NavigationMesh navigationMesh;
	
	private NavigationPolygon targetPolygon;
	private List<AStarNode> path;
	private Line currentLine;
	/// <summary>
	/// Path index used on the previous step; reused while the agent stands in a polygon that is not
	/// on the path.
	/// </summary>
	private int nodeStore = 0;
	/// <summary>
	/// Displacement summed within one FixedUpdate from pushed forces plus the agent's own step,
	/// cleared at the end of each step.
	/// </summary>
	private Vector3 externalForce = Vector3.zero;
	private float currentSpeed;
	private float currentTurnSpeed;
	private float distanceToTarget;
	private int stuckCounter = 0;
	private Vector3 velocityVector;
	private Vector3 prevWaypoint = Vector3.zero;
	private Vector3 _actualVelocity;
	
	private Navigator target;
	
	private bool _blocked = false;
	private Transform focus;
	public float influenceRadius = 2.5f;
	
	/// <summary>
	/// Static, so every agent shares one AStar instance.
	/// </summary>
	public static AStar aStar = new AStar();
	
	/// <summary>
	/// True after six FixedUpdates in a row that moved less than 0.05 while the line's end was more
	/// than 0.3 away.
	/// </summary>
	public bool stuck {
		get { return stuckCounter > 5; }
	}
	
	public Vector3 desiredVelocity {
		get { return velocityVector; }
	}
	
	public Vector3 actualVelocity {
		get { return _actualVelocity; }
	}
	
	public float influenceRange {
		get { return influenceRadius; }
	}
	
	public Navigator targetNavigator {
		get { return target; }
		set {
			// A non-null target switches the agent on; assigning null leaves isActive as it was.
			if (value!=null) isActive = true;
			target = value;
		}
	}
	
	public bool destinationReached {
		get {
			if (target==null) return true;
			
			// Height is ignored, so an agent below or above the target still counts as arrived
			// within slowDistance on the flat plane.
			Vector3 vector = cachedTransform.position - targetNavigator.position;
			vector.y = 0;
			return vector.magnitude <= slowDistance;
		}
	}
	
	public bool destinationBlocked {
		get {
			return _blocked;
		}
	}
	
	void Start() {
		navigationMesh = NavigationMesh.RegisterNavigator( this);
		if (currentPolygon == null) Debug.LogWarning("Enemy outside mesh!", gameObject);
	}
	
	/// <summary>
	/// The arguments are fractions of the base values, so 0.5 with baseSpeed 6 gives currentSpeed
	/// 3.
	/// </summary>
	public void SetSpeeds(float speedPercentage, float turnPercentage) {
		currentSpeed = baseSpeed * speedPercentage;
		currentTurnSpeed = baseTurnSpeed * turnPercentage;
	}
	
	/// <summary>
	/// Returns this step's displacement along the current line and outputs the unit flat direction
	/// for turning. The path is replanned only when the target enters a different, non-null
	/// polygon. With no target or no path it returns zero and points direction along the pushed
	/// forces; a null path also marks the destination blocked.
	/// </summary>
	Vector3 GetVelocity(out Vector3 direction) {
		if (target != null) {
			
			// If reaches a new node
			if (target.currentPolygon != targetPolygon && target.currentPolygon != null) {
				targetPolygon = target.currentPolygon;
				path = aStar.GetPath(currentPolygon, targetPolygon, this);
			}
			
			if (path != null) {
				int currentNode = path.IndexOf(currentPolygon);
				// If the current polygon is not on the path, fall back to the index from the
				// previous step.
				if (currentNode < 0) currentNode = nodeStore;
				nodeStore = currentNode;
				// This local lookAhead is a path index, separate from the lookAhead field used as
				// a ray length. Example: node 2, lookAheadAmount 3 and a path of 4 nodes give
				// min(5, 3) = 3.
				int lookAhead = Mathf.Min(currentNode+lookAheadAmount, path.Count-1);
				currentLine = FindLine( currentNode, lookAhead );
				
				// Distance [Flat Value]
				direction = currentLine.destination - currentLine.origin;
				direction.y = 0;
				distanceToTarget = direction.magnitude;

				// If target reached
				if (distanceToTarget == 0) {
					direction = Vector3.zero;
					return Vector3.zero;
				}
				
				direction = direction / distanceToTarget;
				// Slows down within slowDistance of the line's end: 0.5 away with slowDistance 1
				// gives half speed.
				float velocityFactor = Mathf.Clamp01(distanceToTarget / slowDistance);
				
				_blocked = false;

				return direction * currentSpeed * Time.deltaTime * velocityFactor;
			}
			else _blocked = true;
		}
		
		direction = externalForce.normalized;
		return Vector3.zero;
	}
	
	/// <summary>
	/// Casts along the planned displacement on the Obstacle layer up to lookAhead. A hit nearer
	/// than the current line's length replaces the displacement with a full-speed step toward one
	/// of two side waypoints of the obstacle's face. Without such a hit, the move is handed to the
	/// mesh so it stays inside.
	/// </summary>
	Vector3 PerformObstacleAvoidance(Vector3 moveVector, Vector3 direction) {
		RaycastHit hit;
		
		// Cast a ray forward
		if (Physics.Raycast(cachedTransform.position, moveVector, out hit, lookAhead, Utils.GetLayer("Obstacle"))) {
			
			// If it's a suitable length
			if (currentLine != null && hit.distance < currentLine.length) {
				
				// Get waypoints on the side of the object(the edges)
				Vector3 wpc1, wpc2, finalWaypoint;
				Obstacle o = hit.transform.GetComponent<Obstacle>();		
				try {
					Face f = o.GetFace(hit.normal);
					// The side waypoints come from the face matching the hit normal, offset by
					// influenceRange.
					f.GetWaypoints(out wpc1, out wpc2, influenceRange);
				} catch (System.Exception e) {
					if (o == null) Debug.Log(e);
					else Debug.Log(e, o.gameObject);
					// If the lookup throws, both candidates become the previous waypoint, so the
					// agent keeps its last detour.
					wpc1 = prevWaypoint; wpc2 = prevWaypoint;
				}
				
				// Keep the previous waypoint if it is still one of the edges
				if (wpc1 == prevWaypoint) finalWaypoint = wpc1;
				else if (wpc2 == prevWaypoint) finalWaypoint = wpc2;
				
				// Get closest one
				else if (Vector3.Distance(wpc1, currentLine.destination) < Vector3.Distance(wpc2, currentLine.destination)) {
					finalWaypoint = wpc1;
				}
				else finalWaypoint = wpc2;
				
				// Find new going direction
				moveVector = Utils.FlattenY(finalWaypoint - cachedTransform.position);
				moveVector = moveVector.normalized * currentSpeed * Time.deltaTime;
				prevWaypoint = finalWaypoint;
				return moveVector;
			}
		}
		// Clearing it lets the next obstacle choose its side freely by distance.
		prevWaypoint = Vector3.zero;
		
		// If there's no obstacle in the way
		// Keep inside navigation mesh
		return navigationMesh.ClampMoveVector(this, moveVector);
	}
	
	#region Clean-up
	void OnDestroy() {
		navigationMesh.UnregisterNavigator(this);
	}
	#endregion
	
	#region Post-Motion Adjustments
	void FixedUpdate() {
		if (!isActive) return;
		
		Vector3 direction;
		velocityVector = GetVelocity(out direction);
		
		// The agent's own step joins the forces pushed in since the last step, so queue and
		// repulse forces bend it.
		externalForce += velocityVector;
		
		_actualVelocity = PerformObstacleAvoidance(externalForce, direction);

		// mag is taken before the cap, so the moveThreshold test below looks at the uncapped
		// length.
		float mag = _actualVelocity.magnitude; // length (= speed)
		if (mag > currentSpeed * Time.deltaTime) {
			// Limit velocity to max speed
			_actualVelocity = (_actualVelocity / mag) * currentSpeed * Time.deltaTime;
		}
		if (mag < moveThreshold) {
			_actualVelocity = Vector3.zero;
		}

		cachedTransform.position += _actualVelocity;

		// Focus on target
		if (focus != null) {
			direction = focus.position - cachedTransform.position;
			direction.y = 0;
			direction = direction.normalized;
		}
		
		if (direction != Vector3.zero) {
			// Each step moves forward a fraction deltaTime * currentTurnSpeed of the way toward
			// the direction, easing the turn.
			cachedTransform.forward = Vector3.Lerp(cachedTransform.forward, direction, Time.deltaTime * currentTurnSpeed);
		}

		if (ground) Ground();

		// Forces apply for one step only; callers must push them again every step.
		externalForce = Vector3.zero;

		// distanceToTarget keeps its last value on steps that compute no line.
		if (distanceToTarget > 0.3f && (_actualVelocity.magnitude) < 0.05f) {
			stuckCounter++;
		}
		else {
			stuckCounter = 0;
		}
	}
	/// <summary>
	/// Casts down from groundRaycastDistance above the agent, up to 100 units, on surfaceLayers,
	/// and copies only the hit height; with no hit the height stays as is.
	/// </summary>
	void Ground() {
		// Ground
		RaycastHit hit;
		if (Physics.Raycast(cachedTransform.position + Vector3.up*groundRaycastDistance, -Vector3.up, out hit, 100.0f, (int)surfaceLayers)) {
			
			Vector3 pos = cachedTransform.position;
			pos.y = hit.point.y;
			cachedTransform.position = pos;
			
		}
	}
	#endregion
	
	/// <summary>
	/// Builds the line for a lookahead of exactly one polygon. If cur reports an edge crossing for
	/// the straight line to the target or to the next polygon's playerPosition, that line is kept.
	/// Otherwise the line aims at a point on the edge shared with the next polygon.
	/// </summary>
	Line FindLastStep(NavigationPolygon cur, NavigationPolygon last, bool lookingAtLastNode) {
		Line l = null;
		
		if (lookingAtLastNode) l = new Line(cachedTransform.position, target.position);
		else l = new Line(cachedTransform.position, last.playerPosition);
		
		PolygonEdge edge = cur.GetEdgeIntersect(l, this);
		if (edge != null) return l;
		
		PolygonEdge neighbourEdge = NavigationPolygon.GetNeighbourEdge(cur, last);
		float ratio = neighbourEdge.GetEdgeIntersect(l);
		// Keeps the aim point off the edge's ends: a ratio of 1.3 becomes 0.9, and -0.2 becomes
		// 0.1.
		ratio = Mathf.Clamp(ratio, 0.1f, 0.9f);
		
		Vector3 edgeEquivalent = neighbourEdge.from.position + (neighbourEdge.to.position - neighbourEdge.from.position) * ratio;
		return new Line(cachedTransform.position, edgeEquivalent);
	}
	
	/// <summary>
	/// Tries a straight line to the polygon lookAhead steps ahead and follows the polygons it
	/// crosses; if the line leaves that chain, it retries one polygon nearer. Example: node 2 with
	/// lookAhead 5 can fall back to 4, then 3, where FindLastStep takes over.
	/// </summary>
	Line FindLine( int currentNode, int lookAhead ) {
		
		NavigationPolygon cur = (NavigationPolygon)path[currentNode], last = (NavigationPolygon)path[lookAhead];
		bool lookingAtLastNode = (lookAhead == (path.Count-1));
		// True when the path cannot look past the current node; the line then goes straight to the
		// target or to this polygon's playerPosition.
		bool backtrackHack = (lookAhead <= currentNode);
		
		// Last step
		if (lookAhead == currentNode + 1) return FindLastStep(cur, last, lookingAtLastNode);
		else if (backtrackHack) return new Line(cachedTransform.position, lookingAtLastNode ? target.position : cur.playerPosition);
		
		Line ret = new Line(cachedTransform.position, lookingAtLastNode ? target.position : last.playerPosition);
		
		while (cur != last) {
			PolygonEdge edge = cur.GetEdgeIntersect(ret, this);
			
			// No crossing edge means the line leaves the polygons, so lookAhead shrinks until a
			// base case returns.
			if (edge == null) return FindLine( currentNode, lookAhead - 1 );
			
			cur = edge.polygon;
		}
		
		return ret;
	}
	
	public void FocusOn(GameObject go) {
		focus = go.transform;
	}
	public void FocusOn() {
		if (target != null) focus = target.connectedTransform;
	}
	public void FocusOff() {
		focus = null;
	}
	
	/// <summary>
	/// Both force inputs drop the vertical part and add into the same per-step sum consumed in
	/// FixedUpdate.
	/// </summary>
	public void ApplyQueueForce(Vector3 force) {
		force.y = 0;
		externalForce += force;
	}
	public void ApplyRepulseForce(Vector3 force) {
		force.y = 0;
		externalForce += force;
	}
	
	/// <summary>
	/// Draws the planned path between polygon playerPositions in yellow and the current line in
	/// red; in play mode, a sphere marks an agent with no path.
	/// </summary>
	void OnDrawGizmosSelected() {
		Gizmos.color = UnityEngine.Color.yellow;
		if (path != null) {
			for (int i = 0; i < path.Count-1; i++) {
				int j = i + 1;
				Gizmos.DrawLine(((NavigationPolygon)path[i]).playerPosition, ((NavigationPolygon)path[j]).playerPosition);
			}
			if (currentLine != null) {
				Gizmos.color = UnityEngine.Color.red;
				Gizmos.DrawLine(currentLine.origin, currentLine.destination);
			}
		} else if (Application.isPlaying) Gizmos.DrawSphere(cachedTransform.position, 0.5f);
	}
}
