// Stand-in of the engine's Component, Behaviour and MonoBehaviour (UnityEngine, old 3.x/4.x API),
// written from their callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public Renderer renderer { get { return owner.renderer; } }
		public Collider collider { get { return owner.collider; } }
		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public Animation animation { get { return owner.animation; } }
		public Camera camera { get { return owner.camera; } }
		public Light light { get { return owner.light; } }
		public AudioSource audio { get { return owner.audio; } }
		public ParticleEmitter particleEmitter { get { return owner.particleEmitter; } }

		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(string type) { return owner.GetComponent(type); }
		public Component[] GetComponents(Type type) { return owner.GetComponents(type); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type) { return owner.GetComponentsInChildren(type); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return owner.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName) { Messages.Upwards(owner, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { owner.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName) { owner.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { owner.BroadcastMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { owner.BroadcastMessage(methodName, options); }

		// Called once a frame, after LateUpdate, on engine components of active objects
		// (animation and audio advance here).
		internal virtual void EngineUpdate() { }

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (this is Behaviour b && owner.activeInHierarchy)
			{
				if (b.enabledValue && b.woken) b.Disable();
				if (b is MonoBehaviour mb && b.woken) Messages.Call(mb, "OnDestroy");
			}
			if (this is MonoBehaviour m) { Loop.StopCoroutines(m, null); Loop.CancelInvokes(m, null); }
			destroyed = true;
			owner.components.Remove(this);
		}

		internal static Type FindType(string name)
		{
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledValue = true;
		internal bool woken;
		internal bool started;

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (value == enabledValue) return;
				enabledValue = value;
				if (!owner.activeInHierarchy || !woken) return;
				if (value) Enable(); else Disable();
			}
		}

		internal void Wake()
		{
			if (woken) return;
			woken = true;
			if (this is MonoBehaviour mb) Messages.Call(mb, "Awake");
		}
		internal void Enable() { if (this is MonoBehaviour mb) { Loop.Track(mb); Messages.Call(mb, "OnEnable"); } }
		internal void Disable() { if (this is MonoBehaviour mb) Messages.Call(mb, "OnDisable"); }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Loop.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = Messages.Call(this, methodName, value, value != null) as IEnumerator;
			if (routine == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return Loop.Start(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) { Loop.StopCoroutines(this, methodName); }
		public void StopAllCoroutines() { Loop.StopCoroutines(this, null); }

		/// <summary>
		/// The stub has no CancelInvoke or IsInvoking, which Unity's MonoBehaviour offers, so a
		/// queued repeating call is only dropped when its behaviour is destroyed.
		/// </summary>
		public void Invoke(string methodName, float time) { Loop.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Loop.AddInvoke(this, methodName, time, repeatRate); }
	}
}
