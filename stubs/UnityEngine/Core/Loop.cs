// Stand-in of the engine's player loop, coroutines, messages and Time (UnityEngine, old 3.x/4.x
// API), written from their callers in src/. EngineHost drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		internal static float fixedTime;
		internal static float fixedDeltaTime = 0.02f;
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeScale = 1f;
		internal static int frameCount;
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object waitingOn;
		internal float resumeAt;
		internal int resumeFrame;
		internal bool done;
	}

	// Finds message methods by name on the most derived declaration (private or in a base class)
	// and calls them; an exception thrown by one is logged and the caller goes on.
	static class Messages
	{
		static readonly Dictionary<string, MethodInfo[]> cache = new Dictionary<string, MethodInfo[]>();

		static MethodInfo[] Find(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			if (cache.TryGetValue(key, out MethodInfo[] found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !list.Exists(o => SameSignature(o, m))) list.Add(m);
			return cache[key] = list.ToArray();
		}

		static bool SameSignature(MethodInfo a, MethodInfo b)
		{
			ParameterInfo[] pa = a.GetParameters(), pb = b.GetParameters();
			return pa.Length == pb.Length && (pa.Length == 0 || pa[0].ParameterType == pb[0].ParameterType);
		}

		internal static bool Has(MonoBehaviour target, string name) { return Find(target.GetType(), name).Length > 0; }

		// Calls the receiver that fits the argument; an IEnumerator receiver runs as a coroutine.
		// Returns the method's own result (the IEnumerator for a coroutine method).
		internal static object Call(MonoBehaviour target, string name, object value = null, bool hasValue = false)
		{
			return TryCall(target, name, value, hasValue, false, out _);
		}

		static object TryCall(MonoBehaviour target, string name, object value, bool hasValue, bool asMessage, out bool received)
		{
			received = false;
			MethodInfo chosen = null;
			object[] args = null;
			foreach (MethodInfo m in Find(target.GetType(), name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && hasValue && Fits(ps[0].ParameterType, value, out object converted)) { chosen = m; args = new[] { converted }; break; }
				if (ps.Length == 0 && chosen == null) { chosen = m; args = new object[0]; }
			}
			if (chosen == null) return null;
			received = true;
			object result;
			try { result = chosen.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
			if (asMessage && result is IEnumerator routine) Loop.Start(target, routine, name);
			return result;
		}

		static bool Fits(Type type, object value, out object converted)
		{
			converted = value;
			if (value == null) return !type.IsValueType;
			if (type.IsInstanceOfType(value)) return true;
			if (type.IsPrimitive && value is IConvertible && value.GetType().IsPrimitive)
			{
				converted = Convert.ChangeType(value, type);
				return true;
			}
			return false;
		}

		static bool Deliver(GameObject go, string name, object value, bool hasValue)
		{
			bool any = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed)
				{
					TryCall(mb, name, value, hasValue, true, out bool received);
					any |= received;
				}
			return any;
		}

		static void Require(bool any, string name, SendMessageOptions options)
		{
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			Require(Deliver(go, name, value, hasValue), name, options);
		}

		internal static void Upwards(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool any = false;
			for (Transform t = go.transform; t != null; t = t.parent) any |= Deliver(t.gameObject, name, value, hasValue);
			Require(any, name, options);
		}

		internal static void Broadcast(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool any = false;
			foreach (GameObject g in go.Tree())
				if (g.activeInHierarchy) any |= Deliver(g, name, value, hasValue);
			Require(any, name, options);
		}
	}

	// The player loop's state: coroutines, invokes, delayed destroys, and the per-frame phases.
	static class Loop
	{
		class Invocation { public MonoBehaviour target; public string method; public float at; public float repeat; }

		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

		internal static void Reset()
		{
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			behaviours.Clear();
		}

		internal static void Track(MonoBehaviour mb) { if (!behaviours.Contains(mb)) behaviours.Add(mb); }

		static List<MonoBehaviour> Running()
		{
			behaviours.RemoveAll(b => b.destroyed);
			return behaviours.FindAll(b => b.enabledValue && b.owner.activeInHierarchy);
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName ?? NameOf(routine) };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static string NameOf(IEnumerator routine)
		{
			string n = routine.GetType().Name;
			return n.StartsWith("<") ? n.Substring(1, n.IndexOf('>') - 1) : n;
		}

		// Runs the coroutine up to its next yield and records what it waits on.
		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more || c.done) { Finish(c); return; }
			object w = c.routine.Current;
			c.waitingOn = w;
			c.resumeFrame = Time.frameCount + 1;
			if (w is WaitForSeconds s) c.resumeAt = Time.time + s.seconds;
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner == (object)owner && (methodName == null || c.methodName == methodName)) Finish(c);
		}

		static bool Ready(Coroutine c, Type phase)
		{
			object w = c.waitingOn;
			if (phase == typeof(WaitForFixedUpdate) || phase == typeof(WaitForEndOfFrame)) return w != null && w.GetType() == phase;
			if (w is WaitForFixedUpdate || w is WaitForEndOfFrame) return false;
			if (w is WaitForSeconds) return Time.time >= c.resumeAt;
			if (w is Coroutine inner) return inner.done;
			if (w is WWW www) return www.isDone;
			return Time.frameCount >= c.resumeFrame;
		}

		internal static void RunCoroutines(Type phase)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && Ready(c, phase)) Step(c);
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
		{
			invokes.Add(new Invocation { target = target, method = method, at = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvokes(MonoBehaviour target, string method)
		{
			invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
		}

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (Time.time < i.at || !invokes.Contains(i)) continue;
				if (i.repeat > 0f) i.at += i.repeat; else invokes.Remove(i);
				if (!i.target.destroyed) Messages.Call(i.target, i.method);
			}
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour mb in Running())
				if (mb.started && !mb.destroyed && mb.enabledValue && mb.owner.activeInHierarchy) Messages.Call(mb, message);
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in Running())
			{
				// A behaviour switched off by an earlier Start of this frame waits until it is enabled.
				if (mb.started || mb.destroyed || !mb.enabledValue || !mb.owner.activeInHierarchy) continue;
				mb.started = true;
				if (Messages.Call(mb, "Start") is IEnumerator routine) Start(mb, routine, "Start");
			}
		}

		// One frame of the player loop, dt seconds of real time.
		internal static void Frame(float dt)
		{
			Time.frameCount++;
			// realtimeSinceStartup advances only by each frame's dt in this stub, so it stays the
			// same throughout a frame; Unity reads a real clock, which keeps moving while a frame
			// runs.
			Time.realtimeSinceStartup += dt;
			float scaled = dt * Time.timeScale;
			Time.time += scaled;
			RunStarts();
			// No cap applies here, so a large dt runs every fixed step it covers; Unity limits how
			// far time advances in one frame by Time.maximumDeltaTime, which is one third of a
			// second by default.
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Each("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				RunCoroutines(typeof(WaitForFixedUpdate));
			}
			Time.deltaTime = scaled;
			RunStarts();
			Each("Update");
			RunInvokes();
			RunCoroutines(null);
			Each("LateUpdate");
			// Engine components advance after LateUpdate in this stub, whereas Unity evaluates
			// animation between Update and LateUpdate, so LateUpdate there sees the pose of the
			// current frame.
			foreach (GameObject go in GameObject.all.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray()) c.EngineUpdate();
			foreach (Event e in Event.FrameEvents())
			{
				Event.current = e;
				GUI.BeginEvent(e);
				foreach (MonoBehaviour mb in Running())
				{
					if (!mb.started || mb.destroyed || !Messages.Has(mb, "OnGUI")) continue;
					GUI.BeginScript();
					Messages.Call(mb, "OnGUI");
				}
			}
			RunCoroutines(typeof(WaitForEndOfFrame));
			foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
				if (Time.time >= d.Value) { destroyQueue.Remove(d); d.Key.DestroyNow(); }
			Application.LoadPending();
			Input.EndFrame();
		}
	}
}
