// Stand-in of the engine's Material and Shader (UnityEngine, old 3.x/4.x API), written from their callers in src/.
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
		// The properties the shader declares, with their default values.
		internal readonly Dictionary<string, object> properties;

		Shader(string name, Dictionary<string, object> properties)
		{
			this.name = name;
			this.properties = properties;
		}

		/// <summary>
		/// Always true in this stub, whereas the engine reports whether the shader can run on the
		/// current graphics hardware.
		/// </summary>
		public bool isSupported { get { return true; } }

		public static Shader Find(string name)
		{
			// Any name yields a shader here, with properties guessed by BuiltIn from the name; the
			// engine's Shader.Find returns null for a shader it cannot find.
			if (!known.TryGetValue(name, out Shader s) || !s) known[name] = s = new Shader(name, BuiltIn(name));
			return s;
		}

		// The common properties of the engine's built-in shaders, told by the shader's name.
		static Dictionary<string, object> BuiltIn(string name)
		{
			Dictionary<string, object> p = new Dictionary<string, object> { { "_MainTex", null } };
			if (name.StartsWith("Particles/")) p["_TintColor"] = new Color(0.5f, 0.5f, 0.5f, 0.5f);
			else p["_Color"] = Color.white;
			if (name.Contains("Specular")) { p["_SpecColor"] = new Color(0.5f, 0.5f, 0.5f, 1f); p["_Shininess"] = 0.078125f; }
			if (name.Contains("Bumped") || name.Contains("Parallax")) p["_BumpMap"] = null;
			if (name.Contains("Reflective")) { p["_Cube"] = null; p["_ReflectColor"] = new Color(1f, 1f, 1f, 0.5f); }
			return p;
		}

		// A shader written out in the material's source: its name and the Properties it declares,
		// e.g. _Color ("Main Color", Color) = (1,1,1,1) or _LeftTex ("Left (RGB)", RECT) = "white" {}.
		internal static Shader FromSource(string source)
		{
			Match n = Regex.Match(source, "Shader\\s*\"([^\"]*)\"");
			Dictionary<string, object> p = new Dictionary<string, object>();
			Match block = Regex.Match(source, "Properties\\s*\\{((?:[^{}]|\\{[^{}]*\\})*)\\}");
			if (block.Success)
				foreach (Match m in Regex.Matches(block.Groups[1].Value, "(\\w+)\\s*\\(\\s*\"[^\"]*\"\\s*,\\s*(Range\\s*\\([^)]*\\)|\\w+)\\s*\\)\\s*=\\s*(\\([^)]*\\)|[-+.\\deE]+)?"))
				{
					string type = m.Groups[2].Value, value = m.Groups[3].Value;
					if (type == "Color" || type == "Vector")
					{
						float[] c = { 0f, 0f, 0f, 0f };
						string[] parts = value.Trim('(', ')').Split(',');
						for (int i = 0; i < parts.Length && i < 4; i++) float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out c[i]);
						p[m.Groups[1].Value] = new Color(c[0], c[1], c[2], c[3]);
					}
					else if (type == "Float" || type == "Int" || type.StartsWith("Range"))
					{
						float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f);
						p[m.Groups[1].Value] = f;
					}
					else p[m.Groups[1].Value] = null;
				}
			Shader s = new Shader(n.Success ? n.Groups[1].Value : "", p);
			if (s.name != "") known[s.name] = s;
			return s;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
		// The renderer that made this material as its own instance (Renderer.material).
		internal Renderer owner;

		public Shader shader;

		/// <summary>
		/// Nothing is compiled here: only the shader's name and declared property defaults are read
		/// from the source, unlike the engine, which compiles the shader code.
		/// </summary>
		public Material(string contents) { shader = Shader.FromSource(contents); }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			CopyPropertiesFromMaterial(source);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return Offset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return Scale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		// A property is there once set, or when the shader declares it; a missing one reads as zero.
		public bool HasProperty(string propertyName)
		{
			return values.ContainsKey(propertyName) || (shader != null && shader.properties.ContainsKey(propertyName));
		}
		object Get(string propertyName)
		{
			if (values.TryGetValue(propertyName, out object v)) return v;
			if (shader != null && shader.properties.TryGetValue(propertyName, out v)) return v;
			return null;
		}

		public Color GetColor(string propertyName) { return Get(propertyName) is Color c ? c : new Color(0f, 0f, 0f, 0f); }
		public void SetColor(string propertyName, Color color) { values[propertyName] = color; }
		public float GetFloat(string propertyName) { return Get(propertyName) is float f ? f : 0f; }
		public void SetFloat(string propertyName, float value) { values[propertyName] = value; }
		public Texture GetTexture(string propertyName) { return Get(propertyName) as Texture; }
		public void SetTexture(string propertyName, Texture texture) { values[propertyName] = texture; }

		Vector2 Offset(string propertyName) { return offsets.TryGetValue(propertyName, out Vector2 v) ? v : Vector2.zero; }
		Vector2 Scale(string propertyName) { return scales.TryGetValue(propertyName, out Vector2 v) ? v : new Vector2(1f, 1f); }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
		public void SetTextureScale(string propertyName, Vector2 scale) { scales[propertyName] = scale; }

		public void CopyPropertiesFromMaterial(Material source)
		{
			foreach (KeyValuePair<string, object> p in source.values) values[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in source.offsets) offsets[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in source.scales) scales[p.Key] = p.Value;
		}

		// Drawing is not done here; the pass is always there.
		public bool SetPass(int pass) { return true; }
	}
}
