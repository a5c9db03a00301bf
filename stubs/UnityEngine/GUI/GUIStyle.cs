// Stand-in of the engine's GUI styles, skins and content (UnityEngine, old 3.x/4.x API), written from their callers in src/.
using System;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Font : Object { }

	[Serializable]
	public class GUIContent
	{
		public string text = "";
		public Texture image;

		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
	}

	[Serializable]
	public class RectOffset
	{
		public int left, right, top, bottom;

		public RectOffset() { }
		internal RectOffset(RectOffset other) { left = other.left; right = other.right; top = other.top; bottom = other.bottom; }
	}

	[Serializable]
	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;

		internal GUIStyleState Copy() { return new GUIStyleState { background = background, textColor = textColor }; }
	}

	[Serializable]
	public class GUIStyle
	{
		// The plain metrics of the stand-in's one font: every character is this wide, every line this high.
		internal const float charWidth = 7f, lineHeight = 16f;

		static GUIStyle noneStyle;
		public static GUIStyle none { get { return noneStyle ?? (noneStyle = new GUIStyle()); } }

		public string name = "";
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
		public GUIStyleState onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();
		public RectOffset border = new RectOffset();
		public Vector2 contentOffset;
		public TextAnchor alignment;
		public Font font;

		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			normal = other.normal.Copy(); hover = other.hover.Copy(); active = other.active.Copy(); focused = other.focused.Copy();
			onNormal = other.onNormal.Copy(); onHover = other.onHover.Copy(); onActive = other.onActive.Copy(); onFocused = other.onFocused.Copy();
			border = new RectOffset(other.border);
			contentOffset = other.contentOffset;
			alignment = other.alignment;
			font = other.font;
		}

		// The text's widest line and its lines in the fixed metrics, beside the image's size.
		public Vector2 CalcSize(GUIContent content)
		{
			// The engine measures with the style's font and adds the style's padding. These sizes
			// ignore font, padding and word wrap, and put an image beside the text. For example, a
			// 3-character label with a 20×10 image gives 3×7+20 = 41 wide and max(16, 10) = 16
			// high.
			float w = 0f, h = 0f;
			if (!string.IsNullOrEmpty(content.text))
			{
				string[] lines = content.text.Split('\n');
				foreach (string line in lines) w = Mathf.Max(w, line.Length * charWidth);
				h = lines.Length * lineHeight;
			}
			if (content.image != null)
			{
				w += content.image.width;
				h = Mathf.Max(h, content.image.height);
			}
			return new Vector2(w, h);
		}

		// Draws the content in the state the flags pick; only a Repaint pass draws.
		public void Draw(Rect position, GUIContent content, bool isHover, bool isActive, bool on, bool hasKeyboardFocus)
		{
			GUIStyleState s = on ? (isActive ? onActive : hasKeyboardFocus ? onFocused : isHover ? onHover : onNormal)
				: (isActive ? active : hasKeyboardFocus ? focused : isHover ? hover : normal);
			// The engine draws with the chosen state's text color and the style's alignment,
			// content offset and border. Here none of these reach the recorded draw: only the text
			// and a texture are kept.
			GUI.Record("Style", position, content.text, content.image != null ? content.image : s.background);
		}
	}

	public sealed class GUISkin : Object
	{
		public GUIStyle box = Named("box", TextAnchor.UpperCenter), button = Named("button", TextAnchor.MiddleCenter);
		public GUIStyle toggle = Named("toggle", TextAnchor.UpperLeft), label = Named("label", TextAnchor.UpperLeft);
		public GUIStyle textField = Named("textfield", TextAnchor.UpperLeft), textArea = Named("textarea", TextAnchor.UpperLeft);
		public GUIStyle horizontalScrollbar = Named("horizontalscrollbar", TextAnchor.UpperLeft);
		public GUIStyle horizontalScrollbarThumb = Named("horizontalscrollbarthumb", TextAnchor.UpperLeft);
		public GUIStyle horizontalScrollbarLeftButton = Named("horizontalscrollbarleftbutton", TextAnchor.UpperLeft);
		public GUIStyle horizontalScrollbarRightButton = Named("horizontalscrollbarrightbutton", TextAnchor.UpperLeft);
		public GUIStyle verticalScrollbar = Named("verticalscrollbar", TextAnchor.UpperLeft);
		public GUIStyle verticalScrollbarThumb = Named("verticalscrollbarthumb", TextAnchor.UpperLeft);
		public GUIStyle verticalScrollbarUpButton = Named("verticalscrollbarupbutton", TextAnchor.UpperLeft);
		public GUIStyle verticalScrollbarDownButton = Named("verticalscrollbardownbutton", TextAnchor.UpperLeft);
		public GUIStyle[] customStyles = new GUIStyle[0];

		static GUIStyle Named(string name, TextAnchor alignment)
		{
			GUIStyle s = new GUIStyle { name = name, alignment = alignment };
			s.normal.textColor = s.hover.textColor = s.active.textColor = new Color(0.9f, 0.9f, 0.9f, 1f);
			return s;
		}

		// A style of the skin by name, built-in or custom, ignoring case; null if there is none.
		public GUIStyle FindStyle(string styleName)
		{
			GUIStyle[] builtIn = { box, button, toggle, label, textField, textArea, horizontalScrollbar, horizontalScrollbarThumb,
				horizontalScrollbarLeftButton, horizontalScrollbarRightButton, verticalScrollbar, verticalScrollbarThumb,
				verticalScrollbarUpButton, verticalScrollbarDownButton };
			foreach (GUIStyle s in builtIn)
				if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			if (customStyles != null)
				foreach (GUIStyle s in customStyles)
					if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			return null;
		}
	}
}
