// Stand-in of the engine's Object (UnityEngine, old 3.x/4.x API), written from its callers in src/.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Only two flags are defined here; the engine's enum also has HideInHierarchy,
	/// HideInInspector, DontSave and NotEditable, and these four together make up HideAndDontSave.
	/// </summary>
	public enum HideFlags { None = 0, HideAndDontSave = 13 }

	public class Object
	{
		static int nextId;
		int id = ++nextId;
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public HideFlags hideFlags;

		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && IsNull(this); }
		public override int GetHashCode() { return id; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Loop.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) obj.DestroyNow(); }
		internal virtual void DestroyNow() { destroyed = true; }

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.persistent = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in GameObject.all.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				// When the type asked for is Object itself, this stub returns the active
				// GameObjects and none of their components. The engine returns their components as
				// well.
				if (type.IsAssignableFrom(typeof(GameObject))) { found.Add(go); continue; }
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			Object[] typed = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(typed);
			return typed;
		}

		public static Object Instantiate(Object original)
		{
			if (!(original is GameObject) && !(original is Component)) return CopyAsset(original);
			GameObject go = original as GameObject ?? ((Component)original).gameObject;
			return Clone(original, go.transform.position, go.transform.rotation);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, position, rotation);
		}

		// An asset such as a skin: a new object with its fields, the styles it holds copied as the
		// engine's serializer copies them.
		static Object CopyAsset(Object original)
		{
			Object copy = (Object)original.MemberwiseClone();
			copy.id = ++nextId;
			copy.name = original.name + "(Clone)";
			// Only public GUIStyle and GUIStyle[] fields get fresh copies. Every other reference
			// field, public or not, stays shared with the original through MemberwiseClone. The
			// engine's serializer gives the copy its own instances of serialized classes, arrays
			// and lists.
			foreach (FieldInfo f in original.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.GetValue(original) is GUIStyle s) f.SetValue(copy, new GUIStyle(s));
				else if (f.GetValue(original) is GUIStyle[] a) f.SetValue(copy, Array.ConvertAll(a, x => x == null ? null : new GUIStyle(x)));
			}
			return copy;
		}

		// Clones the whole hierarchy, copies the fields of its components and points references
		// into the copied hierarchy at the copies, then wakes the copies as AddComponent does.
		static Object Clone(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject copy = CopyTree(source, null, map);
			copy.name = source.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (KeyValuePair<object, object> pair in map)
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			copy.WakeTree();
			return map[original] as Object;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.activeSelfValue = source.activeSelfValue;
			copy.layer = source.layer;
			copy.tag = source.tag;
			if (parent != null) copy.transform.SetParentRaw(parent);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				Component cc = copy.AttachComponent(c.GetType(), false);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children.ToArray())
				CopyTree(child.gameObject, copy.transform, map);
			return copy;
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			if (from is Behaviour b) ((Behaviour)to).enabledValue = b.enabledValue;
			bool script = !(from.GetType().Assembly == typeof(Object).Assembly);
			for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
			{
				if (t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized) continue;
					if (script && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (TryCopy(f.GetValue(from), map, out object v)) f.SetValue(to, v);
				}
			}
		}

		// As the engine's serializer does for a new script component: a serialized field left null
		// gets an empty string, array or list, or a new instance of its [Serializable] class.
		internal static void FillSerialized(Component c)
		{
			if (c.GetType().Assembly == typeof(Object).Assembly) return;
			for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetValue(c) != null) continue;
					Type ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(c, "");
					else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
					else if (ft.IsClass && ft.IsSerializable && ft.Assembly != typeof(object).Assembly && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
						f.SetValue(c, Activator.CreateInstance(ft));
				}
		}

		// Copies what the engine serializes: values, strings, engine objects (remapped into the copy),
		// arrays and lists of those, and [Serializable] classes of the scripts; anything else keeps
		// the value the copy's own initializer gave it.
		static bool TryCopy(object value, Dictionary<object, object> map, out object result)
		{
			result = value;
			if (value == null || value is string || value.GetType().IsValueType) return true;
			if (value is Object o) { if (map.TryGetValue(o, out object m)) result = m; return true; }
			Type t = value.GetType();
			if (value is Array a)
			{
				Array na = (Array)a.Clone();
				for (int i = 0; i < na.Length; i++)
					if (TryCopy(a.GetValue(i), map, out object e)) na.SetValue(e, i);
				result = na;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				System.Collections.IList nl = (System.Collections.IList)Activator.CreateInstance(t);
				foreach (object item in (System.Collections.IList)value)
					nl.Add(TryCopy(item, map, out object e) ? e : item);
				result = nl;
				return true;
			}
			if (!t.IsSerializable || t.Assembly == typeof(object).Assembly || typeof(Delegate).IsAssignableFrom(t)) return false;
			object clone = t.GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (TryCopy(f.GetValue(value), map, out object e)) f.SetValue(clone, e);
			result = clone;
			return true;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
