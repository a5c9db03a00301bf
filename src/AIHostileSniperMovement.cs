using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Orders cover spots best first: free before reserved, the current spot last, then good angle
/// before bad, then nearest to the unit.
/// </summary>
public class CoverSpotSorter : IComparer<CoverSpot>
{
	Vector3 target;
	Vector3 me;
	float minAngle;
	CoverSpot current;
	
	public CoverSpotSorter(Vector3 myPos, Vector3 targetPos, float minimumAngle, CoverSpot cur)
	{
		minAngle = minimumAngle;
		target = targetPos;
		me = myPos;
		current = cur;
	}
	
	public int Compare(CoverSpot a, CoverSpot b)
	{
		// return 0 if it doesn't matter which comes first
		// return 1 if a is "higher" than b
		// return -1 if b is "higher" than a
		
		if(a.reserved != b.reserved) {
			return a.reserved == false ? -1 : 1; // return the non reserved
		} else if (a==current || b == current) {
			// Putting the previous spot last makes the unit prefer moving to a different spot
			// after its cover fails.
			return a == current ? 1 : -1; // put the current cover spot last
		} else {
			Vector3 vecA = a.position - target;
			Vector3 vecB = b.position - target;
			float disA = vecA.magnitude;
			float disB = vecB.magnitude;
			
			// A spot counts as good if its normal points mostly upward (dot with up at least 0.5)
			// or faces the target closely enough.
			bool betterAngleA = (Vector3.Dot(a.normal, Vector3.up) >= 0.5f) || (Vector3.Dot(a.normal, vecA / disA) >= minAngle);
			bool betterAngleB = (Vector3.Dot(b.normal, Vector3.up) >= 0.5f) || (Vector3.Dot(b.normal, vecB / disB) >= minAngle);
			
			if (betterAngleA != betterAngleB) {
				return betterAngleA ? -1 : 1; // return the one with the better angle (between cover and direction to the target)
			} else { // A & B have the same kind of angle or both have a bad angle (no need to implement a worse-bad system ;))
				// Distance here is to the unit, not to the target, overwriting the target
				// distances used for the angle test.
				disA = Vector3.Distance(me, a.position);
				disB = Vector3.Distance(me, b.position);
				return disA.CompareTo(disB); // return the closest one
			}
		}
	}
}

public class AIHostileSniperMovement : MonoBehaviour, AIStateScript
{
	// how much diviation from 90 degree we allow is coverAngle * 90 degree
	public float coverAngle = 0.1f;

	// we dont track the distance to the cover, but... we should... and then
	// this is the distance in meters / world units we tolerate
	public float reachedDistance = 0.1f;

	// the states of our AI
	private AIObject ai;

	// all the CoverSpots we can use:
	private List<CoverSpot> spots;

	// our current CoverSpot and our current target
	private CoverSpot currentSpot;
	private Navigator target;
	
	public AIState implementsState {
		get { return AIState.hostile; }
	}
	
	void Awake()
	{
		ai = GetComponent<AIObject>();
		spots = new List<CoverSpot>();
	}

    IEnumerator Start()
    {
        // we have to wait one frame to schedule after the awake calls because NavigationMesh.Awake()
        // will do some heavy graph geometry stuff and CoverSpot.Start() will register itself.
        yield return null;
        
        foreach (NavigationMesh mesh in NavigationMesh.allMeshes) {
            foreach (Navigator staticObject in mesh.staticObjects) {
                
                CoverSpot spot = staticObject as CoverSpot;
                
                if (spot == null) {
                    continue;
                }
                
                // NOTE: We dont trust the navmesh to directly give us complete connection data since
				//       CoverSpots could connect seperate areas on the navigation mesh unintentionally

				bool statMeshesConnected  = NavigationMesh.AreConnected(ai.navigation.currentMesh, mesh);
				bool spotInSleepingRange  = Vector3.Distance(spot.position, transform.position) < ai.sleepRange;

				// Only spots on meshes connected to the unit's mesh and within sleepRange are ever
				// considered.
				if(statMeshesConnected && spotInSleepingRange) {
					spots.Add(spot);
				}
            }
        }
    }
	
	private void FindSpot()
	{
		CoverSpot oldCover = currentSpot;

		if(currentSpot != null) {
			// The old spot is released before sorting so it can compete again, though the sorter
			// ranks it last.
			currentSpot.reserved = false;
			currentSpot = null;
		}
		
		// if there are no spots we return
		if(spots.Count == 0) {
			return;
		}

		CoverSpotSorter sorter = new CoverSpotSorter(	transform.position,
		                                                ai.currentTarget.transform.position,
		                                                coverAngle, 
		                                                oldCover
		                                             );
		
		// sorting the list of all available cover spots
		spots.Sort(sorter);
		
		// the closest cover spot might be reserved ...
		if(spots[0].reserved) { // ... then thats a no
			// After sorting, a reserved first entry means every spot is reserved, so none is taken
			// and Run falls back to JustShoot.
			return; // maybe we might be able to choose a new one some other time
		}
		
		// reserve the cover spot
		spots[0].reserved = true;
		currentSpot = spots[0];
	}
	
	IEnumerator WhileCoverIsGood()
	{
		while(true) {
			// Cover is rechecked every half second, not every frame.
			yield return new WaitForSeconds(0.5f);

			Vector3 myPos = transform.position;
			Vector3 targetPos = ai.currentTarget.transform.position;

			Vector3 vec = myPos - targetPos;
			vec.Normalize();

			// Cover holds only while the direction from target to unit stays close enough to the
			// spot's normal.
			if (Vector3.Dot(vec, currentSpot.normal) <= coverAngle) {
				yield break; // the cover is no longer good
			}
		}
	}

	IEnumerator GoToSpotAndShoot()
	{
		// 1st - we set the movement target to the current spot and move there
		ai.navigation.FocusOff();
		ai.motion.moveType = AIMoveType.run;
		// here we might use a better manager to make them walk or run based on the current
		// distance to the core or something... I said we "might" ;)

		yield return ai.motion.SetWaypoint(currentSpot, AIMoveType.run);

		// 2nd - we found a position to shoot from, so lets sniper away! :)
		
		// reset settings
		ai.navigation.FocusOn(target.connectedGameObject);
		ai.combat.StartFighting(target);
		ai.motion.moveType = AIMoveType.stand;

		// wait until we cant see the core anymore
		yield return StartCoroutine(WhileCoverIsGood());

		// to make sure no one messes up yet another bloody mess of code...
		ai.combat.StopFighting();
	}

	// just run around shooting like crazy
	IEnumerator JustShoot()
	{
		ai.motion.moveType = AIMoveType.stand;
		ai.navigation.FocusOn(target.connectedGameObject);
		ai.combat.StartFighting(target);
		
		// wait until the AI is useless, makes no sense, but we are in coding hell, don't you know? ;)
		yield return new WaitForSeconds(10f);
		
		ai.combat.StopFighting();
	}
	
	IEnumerator Run()
	{
		while(true) {
			// as long as the core is visible we want to snipe the core down, oh boi!
			FindSpot();
			
			// FindSpot leaves currentSpot null when no spot is free or none were collected.
			if (currentSpot != null) {
				yield return StartCoroutine(GoToSpotAndShoot());
			} else {
				yield return StartCoroutine(JustShoot());
			}
		}
	}

	public void Enter()
	{
		target = ai.currentTarget.GetComponent(typeof(Navigator)) as Navigator;
		ai.eyes.isActive = false;
		foreach(Renderer r in ai.renderers)
			r.enabled = true;

		// Started by name; Exit stops it through StopAllCoroutines.
		StartCoroutine("Run");
	}
	
	public void Exit()
	{
		ai.combat.StopFighting();
		StopAllCoroutines();
	}

	void OnDrawGizmosSelected()
	{
		if(currentSpot != null) {
			Gizmos.color = Color.red;
			Gizmos.DrawLine(transform.position, currentSpot.position);
		}
	}
}
