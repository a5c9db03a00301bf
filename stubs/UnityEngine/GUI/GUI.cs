// Stand-in of the engine's immediate-mode GUI (UnityEngine, old 3.x/4.x API), written from its callers in src/.
// Nothing is rendered: each draw call of a Repaint pass is recorded in GUI.drawn for the host.
using System.Collections.Generic;

namespace UnityEngine
{
	// One recorded draw: rect is on the screen (GUI coordinates, after scroll views and GUI.matrix).
	public class GUIDraw
	{
		public string kind;
		public Rect rect;
		public string text;
		public Texture texture;
		public Color color;
		public int depth;

		public override string ToString() { return kind + " " + rect + " '" + text + "'"; }
	}

	// The camera component that draws the GUI; the stand-in's GUI needs no camera.
	public sealed class GUILayer : Behaviour { }

	public static class GUI
	{
		internal static readonly List<GUIDraw> drawn = new List<GUIDraw>();

		// A scroll view's visible part (before GUI.matrix) and where its content's origin lies.
		struct Clip { public Rect rect; public Vector2 offset; }
		static readonly List<Clip> clips = new List<Clip>();

		// The control that took the mouse: its screen rect and its place among same-rect controls.
		static bool hot;
		static Rect hotRect;
		static int hotOrdinal;
		static readonly Dictionary<Rect, int> controls = new Dictionary<Rect, int>();
		static EventType lastEvent;

		static GUISkin defaultSkin, skinValue;

		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }
		public static bool enabled { get; set; } = true;
		public static GUISkin skin
		{
			get { return skinValue ?? (skinValue = DefaultSkin); }
			set { skinValue = value ?? DefaultSkin; }
		}
		static GUISkin DefaultSkin { get { return defaultSkin ?? (defaultSkin = new GUISkin()); } }

		internal static void Reset()
		{
			drawn.Clear();
			clips.Clear();
			controls.Clear();
			hot = false;
			lastEvent = EventType.Layout;
			defaultSkin = skinValue = null;
			BeginScript();
			Event.Reset();
		}

		internal static void BeginEvent(Event e)
		{
			if (lastEvent == EventType.MouseUp) hot = false;
			lastEvent = e.type;
			if (e.type == EventType.Repaint) drawn.Clear();
			controls.Clear();
		}

		internal static void BeginScript()
		{
			matrix = Matrix4x4.identity;
			color = Color.white;
			depth = 0;
			enabled = true;
			skinValue = DefaultSkin;
			clips.Clear();
			GUILayout.Begin();
		}

		// GUI coordinates of the current scroll view and matrix to the screen, and back.
		internal static Vector2 Offset { get { return clips.Count > 0 ? clips[clips.Count - 1].offset : Vector2.zero; } }

		internal static Vector2 ToLocal(Vector2 screen)
		{
			return (Vector2)matrix.inverse.MultiplyPoint(screen) - Offset;
		}

		// A rect of the current scroll view's content moved to where it shows and cut to the view.
		static Rect Unclip(Rect local)
		{
			Vector2 o = Offset;
			Rect r = new Rect(local.x + o.x, local.y + o.y, local.width, local.height);
			if (clips.Count == 0) return r;
			Rect c = clips[clips.Count - 1].rect;
			return Rect.MinMaxRect(Mathf.Max(r.xMin, c.xMin), Mathf.Max(r.yMin, c.yMin), Mathf.Min(r.xMax, c.xMax), Mathf.Min(r.yMax, c.yMax));
		}

		// The screen rect of a local rect: the bounds of its shown part's corners under GUI.matrix.
		// Returns false when a scroll view hides it entirely.
		static bool ToScreen(Rect local, out Rect screen)
		{
			Rect r = Unclip(local);
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			foreach (Vector2 corner in new[] { new Vector2(r.xMin, r.yMin), new Vector2(r.xMax, r.yMin), new Vector2(r.xMin, r.yMax), new Vector2(r.xMax, r.yMax) })
			{
				Vector3 p = matrix.MultiplyPoint(corner);
				x0 = Mathf.Min(x0, p.x); y0 = Mathf.Min(y0, p.y);
				x1 = Mathf.Max(x1, p.x); y1 = Mathf.Max(y1, p.y);
			}
			screen = Rect.MinMaxRect(x0, y0, x1, y1);
			return clips.Count == 0 || (r.width >= 0f && r.height >= 0f);
		}

		// Whether the mouse of the current event is over a local rect (and inside its scroll view).
		static bool MouseOver(Rect local)
		{
			Event e = Event.current;
			if (e == null || !local.Contains(e.mousePosition)) return false;
			if (clips.Count == 0) return true;
			Vector2 p = (Vector2)matrix.inverse.MultiplyPoint(e.screenMouse);
			return clips[clips.Count - 1].rect.Contains(p);
		}

		internal static void Record(string kind, Rect position, string text, Texture texture)
		{
			if (Event.current == null || Event.current.type != EventType.Repaint) return;
			if (!ToScreen(position, out Rect screen)) return;
			drawn.Add(new GUIDraw { kind = kind, rect = screen, text = text, texture = texture, color = color, depth = depth });
		}

		static void Record(string kind, Rect position, GUIContent content, GUIStyleState state)
		{
			Texture image = content.image;
			if (image == null && state != null && state.background != null) image = state.background;
			Record(kind, position, content.text, image);
		}

		// A mouse control's identity across events: its screen rect and how many controls with the
		// same rect came before it in this pass.
		static bool Control(Rect position, out Rect screen, out int ordinal)
		{
			ToScreen(position, out screen);
			controls.TryGetValue(screen, out ordinal);
			controls[screen] = ordinal + 1;
			return hot && hotRect == screen && hotOrdinal == ordinal;
		}

		static void Take(Rect screen, int ordinal)
		{
			hot = true;
			hotRect = screen;
			hotOrdinal = ordinal;
			Event.current.Use();
		}

		static bool DoButton(Rect position, GUIContent content, GUIStyle style)
		{
			Event e = Event.current;
			bool isHot = Control(position, out Rect screen, out int ordinal);
			bool over = MouseOver(position);
			if (e == null) return false;
			switch (e.type)
			{
				case EventType.Repaint:
					Record("Button", position, content, style == null ? null : isHot && over ? style.active : over ? style.hover : style.normal);
					break;
				case EventType.MouseDown:
					if (over && enabled) Take(screen, ordinal);
					break;
				case EventType.MouseUp:
					if (isHot)
					{
						hot = false;
						e.Use();
						return over;
					}
					break;
			}
			return false;
		}

		// A horizontal slider: the mouse pressed on it, and dragged while held, sets the value from
		// where it is across the rect.
		internal static float DoSlider(Rect position, float value, float left, float right)
		{
			Event e = Event.current;
			bool isHot = Control(position, out Rect screen, out int ordinal);
			if (e == null) return value;
			switch (e.type)
			{
				case EventType.Repaint:
					Record("Slider", position, (string)null, null);
					break;
				case EventType.MouseDown:
					if (!MouseOver(position) || !enabled) break;
					Take(screen, ordinal);
					value = SliderValue(position, left, right);
					break;
				case EventType.MouseDrag:
					if (!isHot) break;
					e.Use();
					value = SliderValue(position, left, right);
					break;
				case EventType.MouseUp:
					if (!isHot) break;
					hot = false;
					e.Use();
					break;
			}
			return value;
		}

		static float SliderValue(Rect position, float left, float right)
		{
			float t = position.width > 0f ? Mathf.Clamp01((Event.current.mousePosition.x - position.x) / position.width) : 0f;
			return left + (right - left) * t;
		}

		public static void Label(Rect position, string text) { Label(position, new GUIContent(text), skin.label); }
		public static void Label(Rect position, string text, GUIStyle style) { Label(position, new GUIContent(text), style); }
		public static void Label(Rect position, Texture image, GUIStyle style) { Label(position, new GUIContent(image), style); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Record("Label", position, content, style?.normal); }

		public static void Box(Rect position, string text) { Box(position, new GUIContent(text), skin.box); }
		public static void Box(Rect position, Texture image) { Box(position, new GUIContent(image), skin.box); }
		public static void Box(Rect position, GUIContent content) { Box(position, content, skin.box); }
		public static void Box(Rect position, string text, GUIStyle style) { Box(position, new GUIContent(text), style); }
		public static void Box(Rect position, GUIContent content, GUIStyle style) { Record("Box", position, content, style?.normal); }

		public static bool Button(Rect position, string text) { return DoButton(position, new GUIContent(text), skin.button); }
		public static bool Button(Rect position, GUIContent content) { return DoButton(position, content, skin.button); }
		public static bool Button(Rect position, string text, GUIStyle style) { return DoButton(position, new GUIContent(text), style); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return DoButton(position, content, style); }

		public static void DrawTexture(Rect position, Texture image) { Record("Texture", position, null, image); }

		// No keyboard editing reaches the stand-in: the text is drawn and handed back.
		public static string TextArea(Rect position, string text)
		{
			Record("TextArea", position, text, (Texture)null);
			return text;
		}

		// Content drawn until EndScrollView is placed at viewRect scrolled by scrollPosition and cut
		// to position. No scrollbars are shown.
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			return BeginScrollView(position, scrollPosition, viewRect, skin.horizontalScrollbar, skin.verticalScrollbar);
		}
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar)
		{
			scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0f, Mathf.Max(viewRect.width - position.width, 0f));
			scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0f, Mathf.Max(viewRect.height - position.height, 0f));
			Vector2 o = Offset;
			Vector2 origin = new Vector2(position.x + o.x - scrollPosition.x - viewRect.x, position.y + o.y - scrollPosition.y - viewRect.y);
			clips.Add(new Clip { rect = Unclip(position), offset = origin });
			return scrollPosition;
		}
		public static void EndScrollView()
		{
			if (clips.Count > 0) clips.RemoveAt(clips.Count - 1);
		}
	}

	// The pivot is given in the current scroll view's coordinates.
	public static class GUIUtility
	{
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
		{
			Vector2 p = pivotPoint + GUI.Offset;
			GUI.matrix = Matrix4x4.TRS(p, Quaternion.identity, new Vector3(scale.x, scale.y, 1f)) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
		}

		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			Vector2 p = pivotPoint + GUI.Offset;
			GUI.matrix = Matrix4x4.TRS(p, Quaternion.Euler(0f, 0f, angle), Vector3.one) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}
}
