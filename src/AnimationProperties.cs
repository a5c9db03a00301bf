/*
 * Keeps per-clip playback settings (speed, layer, mixing transform, fade-in time and timed message
 * events) for an Animation and pushes them onto its animation states. AnimationEntry wraps one
 * state by name. GetList builds one entry per state and carries over matching old entries, so
 * edited settings survive a reload. AnimationProperties holds that list, rebuilds it when the clip
 * count changes, and calls Apply on every entry in Start. It also offers name lookup of fade-in
 * time and base speed, plus a coroutine that fades material alpha.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

[System.Serializable]
	public class EventTrigger {
		public float normalizedTime;
		public string name = "";
		public Object parameter;
        public SendMessageOptions options;
	}

	[System.Serializable]
	public class AnimationEntry
	{
		public Animation target;
		public string name;
		public List<EventTrigger> events = new List<EventTrigger>();
		/// <summary>
		/// Shared by all entries, so events on a clip used by several objects are added only once.
		/// </summary>
		public static Dictionary<string, List<AnimationClip>> clipLookup = new Dictionary<string, List<AnimationClip>>();
		[HideInInspector]
		public bool eventsToggle;
		public float fadeInTime = 0.3f;

		public float _speed;
		public int _layer;
		public Transform _mixingTransform;

		/// <summary>
		/// The named state must already exist on the Animation, because its current layer and speed
		/// become the entry's starting values.
		/// </summary>
		public AnimationEntry(Animation tgt, string n)
		{
			target = tgt;
			name = n;
			_mixingTransform = null;
			_layer = target[name].layer;
            _speed = target[name].speed;
		}

		public float speed
		{
			get {
				return _speed;
			}

			// Setting the value also updates the live state at once, so changes take effect
			// without calling Apply.
			set {
				_speed = value;
				target[name].speed = value;
			}
		}

		public int layer
		{
			get {
				return _layer;
			}

			set
			{
				_layer = value;
				target[name].layer = value;
			}
		}

		public Transform mixingTransform
		{
			get {
				return _mixingTransform;
			}

			// A null value is only stored and removes no mixing transform that was added earlier.
			set {
				_mixingTransform = value;
				if (value != null)
					target[name].AddMixingTransform(value);
			}
		}

		/// <summary>
		/// Returns true only on the first call for a given key and clip pair, which is how Apply
		/// decides whether to add the event.
		/// </summary>
		public static bool AddUnique(string name, AnimationClip clip)
		{
			if (!clipLookup.ContainsKey(name)) {
				clipLookup.Add(name, new List<AnimationClip>());
			}
			bool add=!clipLookup[name].Contains(clip);
			if (add)
				clipLookup[name].Add(clip);
			return add;
		}

		public void Apply()
		{
		 	
            target[name].speed = _speed;
            target[name].layer = _layer;
			if (_mixingTransform!=null)
				target[name].AddMixingTransform(_mixingTransform);
			
			 
			//keep function calls unique.
			var c=target[name].clip;
			if (events.Count>0) 
			foreach (var ev in events)
			{
				// The key joins the function name and time, so "Step" at 0.5 becomes "Step0.5".
				// The same function at a different time counts as a separate event.
				if (AddUnique(ev.name + ev.normalizedTime.ToString(), c) )
				{
			    	AnimationEvent evt=new AnimationEvent();
				    evt.functionName=ev.name;
				    // Converts the fraction into seconds: 0.5 on a 2-second clip fires at 1
				    // second.
				    evt.time=ev.normalizedTime * target[name].length;
						evt.objectReferenceParameter = ev.parameter;
					evt.messageOptions = ev.options;
				    c.AddEvent(evt);
				}
			} 
		}
	

		public static List<AnimationEntry> GetList(Animation a)
		{
			return GetList(a,new List<AnimationEntry>(0));
		}

		/// <summary>
		/// The result follows the Animation's state order. An old entry whose name matches is
		/// reused and rebound to this Animation. Old entries with no matching state are dropped.
		/// </summary>
		public static List<AnimationEntry> GetList(Animation a, List<AnimationEntry> oldList)
		{
			var al=new List<AnimationEntry>();
            foreach(AnimationState s in a)
			{
				//find match
				AnimationEntry aE=null;
				foreach(AnimationEntry x in oldList){
					if (x.name == s.name) 
					{
						aE=x;
						aE.target=a;
					}
				}
				if (aE==null) aE=new AnimationEntry(a,s.name);
				
				al.Add(aE);
			}
			return al;
		}

    }

/// <summary>
/// Built the first time it is read and cached after that. If two entries share a name, the first
/// one wins. The value stays null while propertyList is null.
/// </summary>
public class AnimationProperties :MonoBehaviour {public Dictionary<string,AnimationEntry> indexByName {
		get { 
			if (_indexByName == null&&propertyList!=null) 
			{
				_indexByName=new Dictionary<string,AnimationEntry>(propertyList.Count);
				foreach (AnimationEntry animationEntry in propertyList) {
					if (!_indexByName.ContainsKey(animationEntry.name))
						_indexByName.Add(animationEntry.name,animationEntry);
				}
				} ;
			
			     return _indexByName; 
			} 
	}

		private Animation anim;
		public Animation editorAnimation { 
            get { 
				if (anim==null) 
				anim=GetComponentInChildren<Animation>();
				return anim;
			}
		}
		
		[HideInInspector]
		public List<AnimationEntry> propertyList;
		private Dictionary<string,AnimationEntry> _indexByName;

		public List<AnimationEntry> properties {
			get 
			{  
				// A count mismatch is the only trigger for a reload, so renaming a clip while
				// keeping the count does not rebuild the list.
				if (propertyList==null || propertyList.Count!=editorAnimation.GetClipCount()) Reload();
				return propertyList;
			}
		}

		public void Reload()
		{
			propertyList =	AnimationEntry.GetList(editorAnimation,propertyList);
		}

		void Start()
		{
			if (propertyList!=null)
			foreach(AnimationEntry e in propertyList){
				e.Apply();} 
		}

		/// <summary>
		/// A missing name throws with this object's name added to the message. The method returns
		/// null only when there is no index.
		/// </summary>
		AnimationEntry GetEntry(string state)
		{
			try 
			{
				if(indexByName!=null)
				return indexByName[state];
			}
            catch(System.Exception e)
            {
				throw new System.Exception("Animation entry '"+state+"' not found in properties of: "+name+"\n"+e);
			}
			return null;
		}

		public bool HasAnimation(string state)
		{
			return indexByName!=null && indexByName.ContainsKey(state);
		}

		public float GetFadeInTime(string state)
		{
			return GetEntry(state).fadeInTime;
		}

		public float GetBaseSpeed(string state)
		{
            return GetEntry(state).speed;
		}

		/// <summary>
		/// Fades a renderer, as a coroutine of this component: over duration seconds the fade runs
		/// from 'from' to 'to' (0 unfaded, 1 fully faded), and the alpha of each material follows it
		/// from maxAlpha down to minAlpha. With a material given only that one fades, otherwise
		/// every material of the renderer.
		/// </summary>
		public Coroutine Fade(Renderer r, Material material, float duration, float from, float to, float minAlpha, float maxAlpha)
		{
			return StartCoroutine(FadeImpl(r, material, duration, from, to, minAlpha, maxAlpha));
		}

		System.Collections.IEnumerator FadeImpl(Renderer r, Material material, float duration, float from, float to, float minAlpha, float maxAlpha)
		{
			// Reading r.materials gives the renderer its own material instances, so other
			// renderers that share the material are not faded.
			Material[] mats = material != null ? new Material[] { material } : r.materials;
			Timer timer = new Timer(duration);
			while (true)
			{
				// The last pass, once the time is up, sets the alpha at 'to' exactly.
				float alpha = Mathf.Lerp(maxAlpha, minAlpha, Mathf.Lerp(from, to, timer.progress));
				foreach (Material m in mats)
				{
					Color c = Utils.GetColor(m);
					c.a = alpha;
					Utils.SetColor(m, c);
				}
				if (timer.expired) yield break;
				yield return null;
			}
		}

}
