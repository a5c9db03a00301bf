using UnityEngine;

/// <summary>
/// A base implementation of the Eyes type.
/// </summary>
public class EyesBase : MonoBehaviour, Eyes {
	/// <summary>
	/// The viewing range angle as a read model.
	/// </summary>
	public float viewAngle {
		get {
			return viewingAngle;
		}
	}
	
	/// <summary>
	/// The layer requirements in the vision system.  These are immediately converted
	/// to their underlying layer masking value counterpoint.
	/// </summary>
	public LayerMask layerMask {
		get {
			// Derived from this GameObject's own layer, so the field of view ignores colliders on
			// its own layer.
			return Utils.GetLayer(gameObject.layer);
		}
	}
	
	/// <summary>
	/// The distance of vision.
	/// </summary>
	public float viewRange {
		get {
			return viewingRange;
		}
	}
	
	/// <summary>
	/// The cached reference to the parent transform
	/// </summary>
	Transform _cached = null;
	protected Transform cachedTransform {
		get {
			if (_cached == null) {
				_cached = transform;
			}
			return _cached;
		}
	}
	
	/// <summary>
	/// The eye position: the cachedTransform position moved by raycastOffset.
	/// </summary>
	public Vector3 position {
		get {
			// The offset is added in world space, so it is not rotated with the transform.
			return cachedTransform.position + raycastOffset;
		}
	}
	
	/// <summary>
	/// The direction of vision
	/// </summary>
	public Vector3 forward {
		get {
			return cachedTransform.forward;
		}
	}
	
	/// <summary>
	/// The current active state
	/// </summary>
	private bool _active = false;
	public bool isActive {
		get {
			return _active;
		}
		set {
			_active = value;
		}
	}
	
	/// <summary>
	/// The area of vision.
	/// </summary>
	public float viewingAngle;

	/// <summary>
	/// The distance of vision
	/// </summary>
	public float viewingRange;

	/// <summary>
	/// The root GameObject that corresponds to this systems entity.  While it is
	/// not set this GameObject is returned.
	/// </summary>
	public GameObject objectRoot {
		get {
			// A Unity-destroyed rootObject also compares as null, so this GameObject is returned.
			if (rootObject == null) {
				return gameObject;
			}
			return rootObject;
		}
		set {
			rootObject = value;
		}
	}
	
	/// <summary>
	/// The offset of the eye position from the position of the transform.
	/// </summary>
	public Vector3 raycastOffset = Vector3.up;
	public GameObject rootObject;

	public virtual void OnEnterView(Eyes other) {
	}
	public virtual void OnExitView(Eyes other) {
		
	}
	
	void OnDrawGizmosSelected() {
		// viewingAngle is used as a cosine threshold, not degrees: 0.5 draws edges at 60 degrees
		// either side of forward.
		Vector3 ang1 = Quaternion.Euler(0f, Mathf.Acos(viewingAngle) * Mathf.Rad2Deg, 0f) * forward;
		Vector3 ang2 = Quaternion.Euler(0f, -Mathf.Acos(viewingAngle) * Mathf.Rad2Deg, 0f) * forward;
		
		Gizmos.DrawLine(position, position + (ang1 * viewRange));
		Gizmos.DrawLine(position, position + (ang2 * viewRange));
		
		Vector3 last = (position + (ang1 * viewRange));
		int steps = 20;
		for (int i = 1; i <= steps; i++) {
			Vector3 v = position + Vector3.Slerp(ang1 * viewRange, ang2 * viewRange, (float)i / (float)steps);
			
			Gizmos.DrawLine(last, v);
			
			last = v;
		}
	}
}
