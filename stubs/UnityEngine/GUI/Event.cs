// Stand-in of the engine's GUI events (UnityEngine, old 3.x/4.x API), written from their callers in src/.
// The host queues mouse events; each frame's OnGUI passes get a Layout event, the queued events in
// order, then a Repaint event.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0, MouseUp = 1, MouseDrag = 3, Repaint = 7, Layout = 8, Used = 12,
		mouseDown = 0, mouseUp = 1, mouseDrag = 3
	}

	public sealed class Event
	{
		public static Event current;

		static readonly List<Event> queue = new List<Event>();
		static Vector2 lastMouse;

		// Where the mouse is on the screen (GUI coordinates, origin top left).
		internal Vector2 screenMouse;

		public EventType type { get; set; }
		public Vector2 delta { get; set; }
		public int button { get; set; }
		// No modifier key reaches the stand-in's events.
		public bool alt { get; set; }

		// The mouse in the coordinates of the GUI code that asks: inside the current scroll view and
		// under the inverse of GUI.matrix.
		public Vector2 mousePosition { get { return GUI.ToLocal(screenMouse); } }

		public void Use() { type = EventType.Used; }

		internal static void Queue(EventType type, Vector2 mousePosition, int button)
		{
			queue.Add(new Event { type = type, screenMouse = mousePosition, delta = mousePosition - lastMouse, button = button });
			lastMouse = mousePosition;
		}

		internal static IEnumerable<Event> FrameEvents()
		{
			Event[] input = queue.ToArray();
			queue.Clear();
			yield return new Event { type = EventType.Layout, screenMouse = lastMouse };
			foreach (Event e in input) yield return e;
			yield return new Event { type = EventType.Repaint, screenMouse = lastMouse };
			current = null;
		}

		internal static void Reset()
		{
			queue.Clear();
			lastMouse = Vector2.zero;
			current = null;
		}
	}
}
