// Stand-in of the engine's Application, PlayerPrefs, Input, Screen, LayerMask, Debug and
// SystemInfo (UnityEngine, old 3.x/4.x API), written from their callers in src/. The project's
// layer names and input buttons and axes come from ProjectSettings.txt beside this library.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Scenes are builder callbacks the host registers by name, and keys, mouse buttons and axis
	/// values are fed by the host, so nothing reads real devices as the engine's Input does.
	/// </summary>
	public static class Application
	{
		internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static int pending = -1;
		static bool pendingAdditive;
		// While a scene's builder runs, Awake waits until all of the scene's objects exist, as
		// they do when the engine loads a scene.
		internal static bool building;

		public static int loadedLevel { get; private set; }
		public static string loadedLevelName { get; private set; } = "";
		/// <summary>
		/// Always false in this stub, unlike the engine, which gives true while running in the
		/// editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string absoluteURL { get; internal set; } = "";

		static int IndexOf(string name) { return scenes.FindIndex(s => s.Key == name); }

		public static bool CanStreamedLevelBeLoaded(string levelName) { return IndexOf(levelName) >= 0; }
		public static bool CanStreamedLevelBeLoaded(int levelIndex) { return levelIndex >= 0 && levelIndex < scenes.Count; }
		public static float GetStreamProgressForLevel(string levelName) { return CanStreamedLevelBeLoaded(levelName) ? 1f : 0f; }

		public static void LoadLevel(string name) { Request(IndexOf(name), name, false); }
		public static void LoadLevel(int index) { Request(index, index.ToString(), false); }
		public static void LoadLevelAdditive(string name) { Request(IndexOf(name), name, true); }

		static void Request(int index, string name, bool additive)
		{
			if (index < 0 || index >= scenes.Count)
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			pending = index;
			pendingAdditive = additive;
		}

		internal static void Reset() { pending = -1; loadedLevel = 0; loadedLevelName = ""; }

		// Loads the requested scene at the end of the frame: the objects not kept by
		// DontDestroyOnLoad go, the host's builder for the scene runs, and OnLevelWasLoaded is sent.
		internal static void LoadPending()
		{
			if (pending < 0) return;
			int index = pending;
			pending = -1;
			if (!pendingAdditive)
			{
				foreach (GameObject go in GameObject.all.ToArray())
					if (!go.destroyed && go.transform.parent == null && !go.persistent) go.DestroyNow();
				loadedLevel = index;
				loadedLevelName = scenes[index].Key;
			}
			building = true;
			try { scenes[index].Value(); }
			finally { building = false; }
			foreach (GameObject go in GameObject.all.ToArray())
				if (!go.destroyed && go.transform.parent == null) go.WakeTree();
			foreach (GameObject go in GameObject.all.ToArray())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb && go.activeInHierarchy) Messages.Call(mb, "OnLevelWasLoaded", index, true);
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		/// <summary>
		/// Prefs go to a tab-separated text file in the temp folder, unlike the engine's
		/// per-platform store, and every set rewrites the whole file at once.
		/// </summary>
		internal static string path = Path.Combine(Path.GetTempPath(), "playerprefs.txt");

		static Dictionary<string, string> Values()
		{
			if (values != null) return values;
			values = new Dictionary<string, string>();
			if (File.Exists(path))
				foreach (string line in File.ReadAllLines(path))
				{
					int tab = line.IndexOf('\t');
					if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
				}
			return values;
		}

		internal static void Forget() { values = null; }

		public static bool HasKey(string key) { return Values().ContainsKey(key); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values().TryGetValue(key, out string v) ? v : defaultValue; }
		public static int GetInt(string key, int defaultValue)
		{
			return Values().TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
		}
		public static void SetString(string key, string value) { Values()[key] = value; Save(); }
		public static void SetInt(string key, int value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in Values())
				lines.Add(Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value));
			File.WriteAllLines(path, lines);
		}
	}

	public enum KeyCode
	{
		None, Return, Escape, Space, Tab, LeftShift, LeftControl,
		Alpha1, Alpha2, Alpha3, A, D, E, F, K, L, M, P, Q, S, W,
		UpArrow, DownArrow, RightArrow, LeftArrow, Mouse0, Mouse1, Mouse2
	}

	// The project's input settings and layer names, read from ProjectSettings.txt.
	static class ProjectSettings
	{
		internal static readonly string[] layers = new string[32];
		internal static readonly Dictionary<string, KeyValuePair<KeyCode[], KeyCode[]>> inputs = new Dictionary<string, KeyValuePair<KeyCode[], KeyCode[]>>();

		static ProjectSettings()
		{
			string file = Path.Combine(AppContext.BaseDirectory, "ProjectSettings.txt");
			foreach (string line in File.ReadAllLines(file))
			{
				string[] f = line.Split('\t');
				if (f[0] == "layer") layers[int.Parse(f[1])] = f[2];
				else if (f[0] == "input") inputs[f[1]] = new KeyValuePair<KeyCode[], KeyCode[]>(Keys(f[2]), Keys(f[3]));
			}
		}

		static KeyCode[] Keys(string list)
		{
			if (list == "-") return new KeyCode[0];
			return Array.ConvertAll(list.Split(' '), k => (KeyCode)Enum.Parse(typeof(KeyCode), k));
		}
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> fedAxes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; internal set; }

		internal static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed == held.Contains(key)) return;
			if (pressed) { held.Add(key); down.Add(key); } else { held.Remove(key); up.Add(key); }
		}
		internal static void EndFrame() { down.Clear(); up.Clear(); }
		internal static void Reset() { held.Clear(); EndFrame(); fedAxes.Clear(); mousePosition = Vector3.zero; }

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool anyKey { get { return held.Count > 0; } }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }

		static KeyValuePair<KeyCode[], KeyCode[]> Keys(string name)
		{
			if (!ProjectSettings.inputs.TryGetValue(name, out KeyValuePair<KeyCode[], KeyCode[]> keys))
				throw new ArgumentException("Input Axis " + name + " is not setup.");
			return keys;
		}
		static bool Any(KeyCode[] keys, HashSet<KeyCode> set) { return Array.Exists(keys, set.Contains); }

		public static bool GetButton(string name) { return Any(Keys(name).Value, held); }
		public static bool GetButtonDown(string name) { return Any(Keys(name).Value, down); }
		public static bool GetButtonUp(string name) { return Any(Keys(name).Value, up); }
		public static float GetAxisRaw(string name)
		{
			KeyValuePair<KeyCode[], KeyCode[]> keys = Keys(name);
			if (fedAxes.TryGetValue(name, out float fed)) return fed;
			return (Any(keys.Value, held) ? 1f : 0f) - (Any(keys.Key, held) ? 1f : 0f);
		}
		/// <summary>
		/// No smoothing here: this stub returns the raw value, unlike the engine, whose GetAxis
		/// eases toward it using the axis's sensitivity and gravity.
		/// </summary>
		public static float GetAxis(string name) { return GetAxisRaw(name); }
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1024;
		public static int height { get; internal set; } = 768;
		public static bool fullScreen { get; set; }
		public static bool lockCursor { get; set; }
		public static bool showCursor { get; set; } = true;
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
		public static int NameToLayer(string layerName) { return Array.IndexOf(ProjectSettings.layers, layerName); }
		public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? ProjectSettings.layers[layer] ?? "" : ""; }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Fixed false in this stub, whereas the engine reports what the graphics hardware
		/// supports.
		/// </summary>
		public static bool supportsImageEffects { get { return false; } }
	}

	public static class Debug
	{
		internal static readonly List<string> errors = new List<string>();
		internal static readonly List<string> log = new List<string>();

		public static void Log(object message) { log.Add(message + ""); }
		/// <summary>
		/// The context is dropped here; the engine uses it to highlight the object in the editor.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { log.Add("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { errors.Add(message + ""); log.Add("Error: " + message); }
		public static void LogException(Exception exception) { LogError(exception.ToString()); }
		/// <summary>
		/// Draws nothing in this stub; the engine draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}
}
