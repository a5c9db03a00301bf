// Stand-in of the engine's GUILayout (UnityEngine, old 3.x/4.x API), written from its callers in src/.
// Plain layout, done at once in every pass: controls stack downwards from the screen's top left,
// and left to right between BeginHorizontal and EndHorizontal; each takes its content's size.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Places layout controls using a stack of groups. Each control gets the next rect of the top
	/// group from Place, and EndHorizontal pops a row and places its total size in the group below.
	/// </summary>
	public sealed class GUILayoutOption
	{
		internal readonly float width;
		internal GUILayoutOption(float width) { this.width = width; }
	}

	public static class GUILayout
	{
		class Group { public Vector2 origin; public bool horizontal; public float used, across; }
		static readonly List<Group> groups = new List<Group>();

		const float sliderWidth = 100f, sliderHeight = 12f;

		internal static void Begin()
		{
			groups.Clear();
			groups.Add(new Group());
		}

		static Group Top { get { if (groups.Count == 0) Begin(); return groups[groups.Count - 1]; } }

		// The next rect of the current group, of the given size.
		static Rect Place(Vector2 size)
		{
			Group g = Top;
			Rect r;
			if (g.horizontal)
			{
				r = new Rect(g.origin.x + g.used, g.origin.y, size.x, size.y);
				g.used += size.x;
				g.across = Mathf.Max(g.across, size.y);
			}
			else
			{
				r = new Rect(g.origin.x, g.origin.y + g.used, size.x, size.y);
				g.used += size.y;
				g.across = Mathf.Max(g.across, size.x);
			}
			return r;
		}

		static Rect Place(GUIContent content, GUIStyle style, GUILayoutOption[] options)
		{
			Vector2 size = style.CalcSize(content);
			return Place(Sized(size, options));
		}

		static Vector2 Sized(Vector2 size, GUILayoutOption[] options)
		{
			foreach (GUILayoutOption o in options) size.x = o.width;
			return size;
		}

		public static GUILayoutOption Width(float width) { return new GUILayoutOption(width); }

		/// <summary>
		/// The options are ignored in this stub, unlike the engine, where they size the group.
		/// </summary>
		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
			Rect start = Place(Vector2.zero);
			groups.Add(new Group { origin = new Vector2(start.x, start.y), horizontal = true });
		}

		public static void EndHorizontal()
		{
			if (groups.Count < 2) return;
			Group g = Top;
			groups.RemoveAt(groups.Count - 1);
			Place(new Vector2(g.used, g.across));
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
			GUIContent content = new GUIContent(text);
			GUI.Label(Place(content, GUI.skin.label, options), content, GUI.skin.label);
		}

		public static void Box(string text, params GUILayoutOption[] options)
		{
			GUIContent content = new GUIContent(text);
			GUI.Box(Place(content, GUI.skin.box, options), content, GUI.skin.box);
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			GUIContent content = new GUIContent(text);
			return GUI.Button(Place(content, GUI.skin.button, options), content, GUI.skin.button);
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			return GUI.DoSlider(Place(Sized(new Vector2(sliderWidth, sliderHeight), options)), value, leftValue, rightValue);
		}
	}
}
