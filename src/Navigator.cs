/*
 * An AStarTraveller that also tracks its current polygon, its current and owner NavigationMesh,
 * active and reachable flags and a settable position, and exposes its name, GameObject and
 * Transform.
 */
using UnityEngine;

public interface Navigator : AStarTraveller {
	
	NavigationPolygon currentPolygon {
		get;
		set;
	}
	
	NavigationMesh currentMesh {
		get;
		set;
	}
	
	NavigationMesh ownerMesh {
		get;
		set;
	}
	
	bool isActive {
		get;
		set;
	}
	
	bool isReachable {
		get;
		set;
	}
	
	Vector3 position {
		get;
		set;
	}
	
	string objectName {
		get;
	}
	
	bool forceOnMesh {
		get;
	}
	
	GameObject connectedGameObject {
		get;
	}
	
	Transform connectedTransform {
		get;
	}
}
