// Stand-in of the engine's GameObject (UnityEngine, old 3.x/4.x API), written from its callers in src/.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool persistent;
		readonly Transform ownTransform;

		public int layer;
		/// <summary>
		/// Any string is accepted as a tag here, while Unity throws when a tag that is not defined
		/// in its tag manager is assigned.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			all.Add(this);
			ownTransform = (Transform)AttachComponent(typeof(Transform), false);
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return ownTransform; } }
		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public bool activeInHierarchy
		{
			get { return !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value) { ChangeActive(() => activeSelfValue = value); }
		public void SetActiveRecursively(bool value)
		{
			ChangeActive(() => { foreach (GameObject g in Tree()) g.activeSelfValue = value; });
		}

		// Applies an activation change and sends OnEnable / OnDisable (and a deferred Awake) to the
		// behaviours whose state it changes; deactivation ends their coroutines.
		void ChangeActive(Action change)
		{
			List<GameObject> tree = Tree();
			Dictionary<GameObject, bool> before = new Dictionary<GameObject, bool>();
			foreach (GameObject g in tree) before[g] = g.activeInHierarchy;
			change();
			foreach (GameObject g in tree)
			{
				bool now = g.activeInHierarchy;
				if (now == before[g]) continue;
				foreach (Component c in g.components.ToArray())
				{
					if (!(c is Behaviour b)) continue;
					if (now) { b.Wake(); if (b.enabledValue) b.Enable(); }
					else
					{
						if (b.enabledValue) b.Disable();
						if (b is MonoBehaviour mb) Loop.StopCoroutines(mb, null);
					}
				}
			}
		}

		internal List<GameObject> Tree()
		{
			List<GameObject> list = new List<GameObject> { this };
			for (int i = 0; i < list.Count; i++)
				foreach (Transform child in list[i].transform.children) list.Add(child.gameObject);
			return list;
		}

		internal void WakeTree()
		{
			foreach (GameObject g in Tree())
				if (g.activeInHierarchy)
					foreach (Component c in g.components.ToArray())
						if (c is Behaviour b && !b.woken) { b.Wake(); if (b.enabledValue) b.Enable(); }
		}

		internal Component AttachComponent(Type type, bool wake)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			Object.FillSerialized(c);
			components.Add(c);
			if (wake && !Application.building && activeInHierarchy && c is Behaviour b) { b.Wake(); if (b.enabledValue) b.Enable(); }
			return c;
		}

		public Component AddComponent(Type type) { return AttachComponent(type, true); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		/// <summary>
		/// An unknown class name makes FindType return null, which the stub passes on to
		/// Activator.CreateInstance, so it throws; Unity logs an error and returns null instead.
		/// </summary>
		public Component AddComponent(string className) { return AddComponent(Component.FindType(className)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { Type t = Component.FindType(type); return t == null ? null : GetComponent(t); }
		public Component[] GetComponents(Type type) { return Typed(type, Collect(type, false, false)); }
		public T[] GetComponents<T>() { return Cast<T>(Collect(typeof(T), false, false)); }
		public Component GetComponentInChildren(Type type)
		{
			List<Component> found = Collect(type, true, false);
			return found.Count > 0 ? found[0] : null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type) { return Typed(type, Collect(type, true, false)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return Typed(type, Collect(type, true, includeInactive)); }
		public T[] GetComponentsInChildren<T>() { return Cast<T>(Collect(typeof(T), true, false)); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Cast<T>(Collect(typeof(T), true, includeInactive)); }
		List<Component> Collect(Type type, bool children, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			foreach (GameObject g in children ? Tree() : new List<GameObject> { this })
			{
				if (children && !includeInactive && !g.activeInHierarchy) continue;
				foreach (Component c in g.components)
					if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			}
			return found;
		}
		// The engine's array is of the asked type, so callers may cast it to that type's array.
		static Component[] Typed(Type type, List<Component> list)
		{
			Component[] typed = (Component[])Array.CreateInstance(typeof(Component).IsAssignableFrom(type) ? type : typeof(Component), list.Count);
			list.CopyTo(typed);
			return typed;
		}
		static T[] Cast<T>(List<Component> list)
		{
			T[] result = new T[list.Count];
			for (int i = 0; i < result.Length; i++) result[i] = (T)(object)list[i];
			return result;
		}

		public static GameObject Find(string name)
		{
			string[] path = name.Trim('/').Split('/');
			foreach (GameObject g in all)
			{
				if (g.destroyed || !g.activeInHierarchy || g.name != path[path.Length - 1]) continue;
				Transform t = g.transform;
				bool match = true;
				for (int i = path.Length - 2; i >= 0 && match; i--)
				{
					t = t.parent;
					match = t != null && t.name == path[i];
				}
				if (match && (!name.StartsWith("/") || t.parent == null)) return g;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag)
		{
			GameObject[] found = FindGameObjectsWithTag(tag);
			return found.Length > 0 ? found[0] : null;
		}
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		/// <summary>
		/// A tag that is not defined gives an empty array here, and FindWithTag gives null, unlike
		/// Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return all.FindAll(g => !g.destroyed && g.activeInHierarchy && g.tag == tag).ToArray();
		}

		public void SendMessage(string methodName) { Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, null, false, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Messages.Send(this, methodName, value, true, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { Messages.Upwards(this, methodName, value, true, options); }
		public void BroadcastMessage(string methodName) { Messages.Broadcast(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { Messages.Broadcast(this, methodName, value, true, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { Messages.Broadcast(this, methodName, null, false, options); }

		internal override void DestroyNow()
		{
			if (destroyed) return;
			List<GameObject> tree = Tree();
			foreach (GameObject g in tree)
				foreach (Component c in g.components.ToArray())
					c.DestroyNow();
			foreach (GameObject g in tree) { g.destroyed = true; all.Remove(g); }
			if ((object)transform.parentRef != null) transform.SetParentRaw(null);
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
