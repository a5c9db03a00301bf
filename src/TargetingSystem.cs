/*
 * Picks the enemy the player is aiming at and draws a fading crosshair. Each physics step it first
 * raycasts from the screen centre, up to the current weapon's range; a living CharacterStatus hit
 * becomes closest and sets the crosshair. Otherwise it gathers living Enemy-tagged objects that
 * are within maxDistance, in front of the camera and inside a cone, and takes the one nearest the
 * view ray. Status bars are switched on for the current target and off for the previous one. The
 * component stays disabled until StartMoving.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetingSystem : MonoBehaviour
{
	private bool _crosshairEnabled = true;

	public float maxDistance = 30.0f;
	public float fieldOfView;
	[HideInInspector] public List<GameObject> selection;
	[HideInInspector] public GameObject closest;
	[HideInInspector] public GameObject lastInSights;

	private float coneAngle;
	private Transform weaponLocation;
	private PlayerCombat combat;	
	public Texture2D inSightsCrosshair;
	public Texture2D targetHitCrosshair;
	private Texture2D crosshairMarker;
	private float markerAlpha;
	private bool _inSights;
	private bool _isHit;
	public bool crosshairEnabled
	{
		get
		{
			return _crosshairEnabled;
		}
		
		set
		{
			_crosshairEnabled = value;
		}
	}

	void Start ()
	{
		enabled = false;
		weaponLocation = transform;
		selection = new List<GameObject>();
		// Stores the sine of fieldOfView as a ratio of offset to distance; at 10 degrees it is
		// about 0.174, so an enemy 20 units from the weapon must lie within about 3.5 units of the
		// view.
		coneAngle = Mathf.Sin(fieldOfView*Mathf.Deg2Rad);
		combat = gameObject.GetComponent<PlayerCombat>();
		// Raycasts skip the same layers that combat ignores.
		ignoreLayers = combat.ignoreLayers;
	}

	void StartMoving()
	{
		enabled = true;
	}
		
	public bool isHit
	{
		get { return _isHit; }
		set { _isHit = value; }
	}

	LayerMask ignoreLayers;
	GameObject CheckTargetInSights()
	{
		// With no weapon there is no range, so nothing is targeted and the status bars are left as
		// they are.
		if(combat.currentWeapon == null)
			return null;

		GameObject result = null;
		bool fadeIn = false;
		Camera cam = Camera.main;
		Ray ray = cam.ViewportPointToRay(new Vector2(0.5f,0.5f));
	
		RaycastHit hit;
		// The mask is inverted, so every layer except ignoreLayers can be hit.
		bool isSomethingHit = Physics.Raycast(ray, out hit, combat.currentWeapon.range, ~ignoreLayers);

		if(isSomethingHit)
		{
			// The CharacterStatus is searched from the hit transform up through its parents, so
			// hitting a child collider still counts.
			CharacterStatus enemy = hit.transform.GetComponentInParents<CharacterStatus>();
			if(	enemy != null)
			{
				
				// can only target living targets
				if(enemy.statusMode != StatusMode.dead)
					result = enemy.gameObject;
				else
					result = null;

				if(fadeIn && !_inSights)
				{
					markerAlpha = 0.0f; // fade in from 0
					SetCrosshair(Crosshair.insights);
				}
				else if(!_isHit)
				{
					SetCrosshair(Crosshair.insights);
				}
				else
				{
					// The isHit flag, set from outside, selects the hit crosshair.
					SetCrosshair(Crosshair.hit);
				}
			}
			else // hit something but it's not a robot
			{
				// The marker texture stays set, so OnGUI keeps drawing it while its alpha fades
				// out.
				_inSights = false;
			}
		}
		else // hit nothing
		{
			_inSights = false;
			_isHit = false;
		}
		
		// Shows the status bar of the enemy in sights and hides the previous one when nothing is
		// in sights.
		if(result == null)
		{
			if(lastInSights != null)
			{
				EnemyStatusBar statusBar = lastInSights.GetComponentInChildren<EnemyStatusBar>();
				if(statusBar != null)
					statusBar.enabled = false;

				lastInSights = null;
			}
		}
		else
		{
			lastInSights = result;
			EnemyStatusBar statusBar = lastInSights.GetComponentInChildren<EnemyStatusBar>();
			if(statusBar != null)
				statusBar.enabled = true;
		}
		
		return result;
	}
	
	/// <summary>
	/// Hides the status bar so it is not left showing after targeting stops.
	/// </summary>
	void OnDisable()
	{
		if(lastInSights != null)
		{
			EnemyStatusBar statusBar = lastInSights.GetComponentInChildren<EnemyStatusBar>();
			if(statusBar != null)
				statusBar.enabled = false;
			
			lastInSights = null;
		}
	}
		
	public void SetCrosshair(Crosshair cross)
	{
		// An overheated weapon clears the crosshair, whatever kind is requested, and resets both
		// flags.
		if(combat.currentOverheated)
		{
			_inSights = false;
			_isHit = false;
			crosshairMarker = null;
			return;
		}

		if(cross == Crosshair.insights)
		{
			crosshairMarker = inSightsCrosshair;
		}
		else if(cross == Crosshair.hit)
		{
			crosshairMarker = targetHitCrosshair;
		}
		else
			crosshairMarker = null;

		// Any marker means in sights; with no marker both flags are cleared.
		if(crosshairMarker != null)
		{
			_inSights = true;
		}
		else
		{
			_inSights = false;
			_isHit = false;
		}
	}
	void Update()
	{

	}
	
	void FixedUpdate()
	{
		// The selection is rebuilt every step and is filled only by the cone search.
		selection.Clear();
		GameObject last = closest;
		closest = CheckTargetInSights();

		if(closest == null)
		{
			// we did NOT snap to a target in the middle, do a cone expansion around the target
			GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
			if(enemies == null)
				return;

			// ray defines the view...
			Camera cam = Camera.main;
			Ray ray = cam.ViewportPointToRay(new Vector2(0.5f,0.5f));
			Vector3 horizontal, vertical;
			Utils.ComputeOrthonormalBasis(ray.direction, out horizontal, out vertical);
		
			Vector3 pos = Camera.main.transform.position;
			Plane horizontalPlane = new Plane(horizontal.normalized, pos); 
			Plane verticalPlane = new Plane(vertical.normalized, pos);

			float minMagnitude = float.PositiveInfinity;
		
			{
				foreach(GameObject o in enemies)
				{
					CharacterStatus enemy = o.GetComponentInChildren<CharacterStatus>();
					if(enemy == null || enemy.statusMode == StatusMode.dead)
						continue;

					// find dist east-west and north-south relative to camera
					Vector3 enemyPosition = o.transform.position;
					// The distances to the two planes through the camera form the enemy's offset
					// across the view.
					Vector2 screenSpaceDist = new Vector2(horizontalPlane.GetDistanceToPoint(enemyPosition), verticalPlane.GetDistanceToPoint(enemyPosition));
					
					// dist is largest along the ray and smallest perp to it
					float projected = (weaponLocation.position - enemyPosition).magnitude;
					float distance = screenSpaceDist.magnitude;
					
					// Don't target on stuff too far away, outside cone or behind the camera
					if(projected < maxDistance && distance < projected * coneAngle && Vector3.Dot(enemyPosition - pos, ray.direction) > 0)
					{
						selection.Add(o);
						if(distance < minMagnitude)
						{
							minMagnitude = distance;
							closest = o;
						}
					}
				}
			}
		}
		
		// When the target changes, the bar of the old target is hidden and the bar of the new one
		// is shown, each found through parents.
		if(closest != last)
		{
			if(last != null)
			{
				EnemyStatusBar healthDisplay = Utils.GetComponentInParents<EnemyStatusBar>(last.transform);
				if(healthDisplay != null)
					healthDisplay.enabled = false;
			}
			if(closest != null)
			{
				EnemyStatusBar healthDisplay = Utils.GetComponentInParents<EnemyStatusBar>(closest.transform);
				if(healthDisplay != null)
					healthDisplay.enabled = true;
			}

		}
	}
	
	void OnGUI()
	{
		if(!_crosshairEnabled)
			return;


		GUI.depth = GUIDepthManager.GetDepth(GUIType.crosshair);


		// draw the crosshair
		Vector2 p = new Vector2(Screen.width/2, Screen.height/2);
		if(_inSights)
		{
			// At a rate of 8 and 60 frames per second, each frame closes about 13 percent of the
			// gap, so alpha nears 0.9 in about 16 frames.
			markerAlpha = Mathf.Lerp(markerAlpha, 1.0f, Time.deltaTime*8.0f);
		}
		else
		{
			markerAlpha = Mathf.Lerp(markerAlpha, 0.0f, Time.deltaTime*8.0f);
		}

		// The marker is cleared only by SetCrosshair, so it keeps fading rather than vanishing
		// when the sights are lost.
		if(crosshairMarker != null)
		{
			GUI.color = new Color(1,1,1,markerAlpha);
			Rect rectCrosshair = new Rect(p.x - crosshairMarker.width*0.5f, p.y - crosshairMarker.height*0.5f, crosshairMarker.width, crosshairMarker.height);
			GUI.DrawTexture(rectCrosshair, crosshairMarker);
		}
	}
}
