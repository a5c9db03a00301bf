using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Visibility manager singleton class. Should be in the scene with all Eyes
/// subscribed after awake completes on this instance.
/// </summary>
public class VisibilitySystem : MonoBehaviour {	
	/// <summary>
	/// Layers that are ignored by the line of sight test.
	/// </summary>
	public LayerMask ignoreLayer;
	
	//List of Eyes that will be checked against prey.
	private List<Eyes> watchers = new List<Eyes>();
	
	//List of Eyes that make up the possible prey.
	private List<Eyes> prey = new List<Eyes>(1);
	
	/// <summary>
	/// The global instance handler.
	/// </summary>
	public static VisibilitySystem instance;
	
	//Dictionary of Eyes (as keys) and a list of Eyes (as a value)
	//that the key eye can see.
	private Dictionary<Eyes, List<Eyes>> lookup = new Dictionary<Eyes, List<Eyes>>();
	
	/// <summary>
	/// The number of groups the watchers are split into; the processing loop releases
	/// the processor after each group.
	/// </summary>
	public int numberOfGroups = 5;

	/// <summary>
	/// Installs the global instance handler.
	/// </summary>
	void Awake(){
		instance = this;
	}

	/// <summary>
	/// Installs the global instance and starts the processing loop, again each time the system is
	/// enabled; deactivating its object ends the loop.
	/// </summary>
	void OnEnable () 
	{
		instance = this;
		StopCoroutine("UpdateVisibility");
		StartCoroutine("UpdateVisibility");
	}
	
	/// <summary>
	/// Releases the global instance reference on disable.
	/// </summary>
	void OnDisable() {
		instance = null;
	}
	
	/// <summary>
	/// Public API methods for the conception of a new watcher.
	/// </summary>
	public void SubscribeWatcher(Eyes e){
		watchers.Add (e);
		// Dictionary.Add throws if the same watcher is subscribed twice.
		lookup.Add (e, new List<Eyes>(1));
	}

	///Public API methods for the creation of new prey.
	public void SubscribePrey(Eyes e){
		prey.Add (e);	
	}

	/// <summary>
	/// Public API method for the termination of a watcher, which removes it from the
	/// tables and immediately releases the dictionary reference
	/// </summary>
	public void UnsubscribeWatcher(Eyes e){
		watchers.Remove (e);
		lookup.Remove (e);
	}
	
	/// <summary>
	/// Public API method for the termination of prey, which removes it from the tables; watchers
	/// that saw it see it leave.
	/// </summary>
	public void UnsubscribePrey(Eyes e){
		prey.Remove(e);
		foreach(Eyes w in watchers){
			if(lookup[w].Remove(e)) w.OnExitView(e);
		}
	}
	
	/// <summary>
	/// Coroutine that keeps updating all active watchers, yielding after each group of them
	/// and after every full pass.
	/// </summary>
	IEnumerator UpdateVisibility()
	{
		while (true) {
			// At least two watchers per group; e.g. 23 watchers with 5 groups give groups of 4.
			int wSize = Mathf.Max(2, watchers.Count / numberOfGroups);
			for (int wCount = 0, i = 0; i < watchers.Count; i++)
			{
				if(watchers[i].isActive){
					UpdateEyes(watchers[i]);
					wCount++;
				}
				// Yields whenever wCount is a multiple of wSize, including while it is still 0, so
				// inactive watchers before the first active one each cost a frame.
				if(wCount % wSize == 0) yield return null;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Method that handles the eye mapping of a given watcher to its prey.  This handles the entire
	/// process in one large chunk gated by various quick rejection criteria before using a line
	/// cast for the ultimate decision yes/no on visibility.
	/// </summary>
	void UpdateEyes(Eyes e)
	{
		LayerMask l = e.layerMask;
		foreach(var other in prey)
		{
			if(e == other || !other.isActive)
				continue;
			LayerMask lo = other.layerMask;
			Vector3 t = other.position - e.position;
			float m = t.magnitude;	
			// Rejects out of range and outside the cone (dot product against the cosine in
			// viewAngle), then a linecast masking out both eyes' layers and ignoreLayer, so their
			// own colliders do not block the view.
			if(m < e.viewRange && Vector3.Dot(t / m, e.forward) >= e.viewAngle && !Physics.Linecast(e.position, other.position, ~(l.value | lo.value | this.ignoreLayer.value))){
				// Callbacks fire only on a change, not every pass.
				if(!lookup[e].Contains(other)){
					lookup[e].Add(other);
					e.OnEnterView(other);	
				}
			} else if(lookup[e].Contains(other)){
				lookup[e].Remove(other);
				e.OnExitView(other);	
			}
		}
	}

}
