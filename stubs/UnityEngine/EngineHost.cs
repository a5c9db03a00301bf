// The host of the engine stand-in (not an engine type): it does what the engine's player does.
// It registers the scene builders, loads the first scene, steps frames with a fixed time step,
// feeds keys, buttons, axes and mouse events, reads back what the GUI drew and which scene is
// loaded, and resets everything between runs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineHost
	{
		// Real seconds a frame lasts.
		public static float frameTime = 1f / 60f;

		// Registers the builder of a scene; the scene's index is its place in registration order.
		public static void AddScene(string name, Action build) { Application.scenes.Add(new KeyValuePair<string, Action>(name, build)); }

		// Loads the first registered scene, as the player does at start-up.
		public static void Start()
		{
			Application.LoadLevel(0);
			Application.LoadPending();
		}

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) Loop.Frame(frameTime);
		}

		public static void Run(float seconds) { Step(Mathf.CeilToInt(seconds / frameTime - 1e-4f)); }

		public static string loadedScene { get { return Application.loadedLevelName; } }
		public static IList<string> errors { get { return Debug.errors; } }
		public static IList<string> log { get { return Debug.log; } }
		public static List<GUIDraw> drawn { get { return GUI.drawn; } }
		public static List<string> drawnText
		{
			get { return GUI.drawn.FindAll(d => !string.IsNullOrEmpty(d.text)).ConvertAll(d => d.text); }
		}

		public static void SetScreen(int width, int height) { Screen.SetResolution(width, height, false); }
		public static string playerPrefsPath { set { PlayerPrefs.path = value; PlayerPrefs.Forget(); } }
		public static string absoluteURL { set { Application.absoluteURL = value; } }

		public static void Key(KeyCode key, bool pressed) { Input.SetKey(key, pressed); }
		// Presses or releases the first key the input settings give the button.
		public static void Button(string name, bool pressed) { Input.SetKey(ProjectSettings.inputs[name].Value[0], pressed); }
		public static void Axis(string name, float value) { Input.fedAxes[name] = value; }

		// Mouse positions are in GUI coordinates (origin top left); Input.mousePosition gets the
		// engine's screen coordinates (origin bottom left).
		public static void MouseDown(Vector2 position, int button = 0)
		{
			Input.mousePosition = new Vector3(position.x, Screen.height - position.y, 0f);
			Input.SetKey(KeyCode.Mouse0 + button, true);
			Event.Queue(EventType.MouseDown, position, button);
		}
		public static void MouseUp(Vector2 position, int button = 0)
		{
			Input.mousePosition = new Vector3(position.x, Screen.height - position.y, 0f);
			Input.SetKey(KeyCode.Mouse0 + button, false);
			Event.Queue(EventType.MouseUp, position, button);
		}
		// Drags the held mouse to a position; the event's delta is the move from the last mouse event.
		public static void MouseDrag(Vector2 position, int button = 0)
		{
			Input.mousePosition = new Vector3(position.x, Screen.height - position.y, 0f);
			Event.Queue(EventType.MouseDrag, position, button);
		}
		// Presses in one frame and releases in the next.
		public static void Click(Vector2 position)
		{
			MouseDown(position);
			Step();
			MouseUp(position);
			Step();
		}

		// Ends every object, scene, timer, input and recorded draw, for a fresh run.
		public static void Reset()
		{
			foreach (GameObject go in GameObject.all.ToArray()) go.DestroyNow();
			GameObject.all.Clear();
			Loop.Reset();
			Application.scenes.Clear();
			Application.Reset();
			Input.Reset();
			GUI.Reset();
			Physics.Reset();
			Debug.errors.Clear();
			Debug.log.Clear();
			PlayerPrefs.Forget();
			Random.Seed(0);
			Time.time = Time.deltaTime = Time.realtimeSinceStartup = Time.fixedTime = 0f;
			Time.timeScale = 1f;
			Time.frameCount = 0;
			Screen.SetResolution(1024, 768, false);
			Screen.lockCursor = false;
			Screen.showCursor = true;
		}
	}
}
