using UnityEngine;

/// <summary>
/// A Navigator on its own GameObject: on its own a point that does not move (waypoints), and the
/// base of the movers. The navigation meshes keep its polygon, mesh and reachability.
/// </summary>
public class NavigatorBase : MonoBehaviour, Navigator
{
	// Takes the navigator onto the nearest polygon when it stands off every mesh.
	public bool keepOnMesh = false;
	
	private Transform _cachedTransform;
	private NavigationPolygon _currentPolygon;
	private NavigationMesh _currentMesh;
	private NavigationMesh _ownerMesh;
	private bool _isActive;
	private bool _isReachable;
	// Layer bits of the navigation meshes it may walk on: all of them.
	private int _travelLayers = -1;
	
	protected Transform cachedTransform
	{
		get
		{
			if (_cachedTransform == null) _cachedTransform = transform;
			return _cachedTransform;
		}
	}
	
	public NavigationPolygon currentPolygon
	{
		get { return _currentPolygon; }
		set { _currentPolygon = value; }
	}
	
	public NavigationMesh currentMesh
	{
		get { return _currentMesh; }
		set { _currentMesh = value; }
	}
	
	public NavigationMesh ownerMesh
	{
		get { return _ownerMesh; }
		set { _ownerMesh = value; }
	}
	
	public bool isActive
	{
		get { return _isActive; }
		set { _isActive = value; }
	}
	
	public bool isReachable
	{
		get { return _isReachable; }
		set { _isReachable = value; }
	}
	
	public int travelLayers
	{
		get { return _travelLayers; }
		set { _travelLayers = value; }
	}
	
	public Vector3 position
	{
		get { return cachedTransform.position; }
		set { cachedTransform.position = value; }
	}
	
	public string objectName
	{
		get { return name; }
	}
	
	public bool forceOnMesh
	{
		get { return keepOnMesh; }
	}
	
	public GameObject connectedGameObject
	{
		get { return gameObject; }
	}
	
	public Transform connectedTransform
	{
		get { return cachedTransform; }
	}
}
