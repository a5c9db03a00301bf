/*
 * Lets the player recolor one material on a target object and records the result. Awake reads the
 * source texture's average hue and maximum luminance as slider zero points, builds the two bar
 * textures, copies the material and finds every renderer slot on the target whose shared material
 * name contains the source name. OnGUI draws the hue and lightness bars with triangle markers plus
 * icon grids for patterns and material sets. Releasing a bar starts ShiftTexture, picking a
 * pattern starts MergePattern (color, then bump), and picking a material set copies its colors and
 * shininess. The static running flag is held while a texture coroutine works; it dims the GUI and
 * blocks input. BuildFinalMaterialMap rebuilds the material and stores the selections in a
 * MaterialMap, which InitializeFromMap and ApplyPresetData can later restore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MaterialEditor : MonoBehaviour {
	/// <summary>
	/// Its main texture is cast to Texture2D in Awake, and its name is used to match renderer slots
	/// and saved maps.
	/// </summary>
	public Material materialToChange;
	public String targetTag;
	public PatternSet[] patterns;
	public MaterialSet[] materialSettings;
	public String hueName;
	public String litName;
	/// <summary>
	/// Rectangle names for the grids: entry i is drawn only while i is below the length of patterns
	/// (or materialSettings for matNames).
	/// </summary>
	public String[] texNames;
	public String[] matNames;
	public Texture2D mask;
	public Texture2D triangle;
	public Texture2D normalOverlay;
	public Texture2D hilightOverlay;
	public int selectedPattern = 0;
	public int selectedMaterial = 0;
	private MaterialSet baseSet;
	private float baseHue;
	private float baseLightness;
	private float baseSaturation;
	/// <summary>
	/// Offset from baseHue. The slider stores its clamped bar position minus the base, so base plus
	/// shift stays within 0..1 when set by dragging.
	/// </summary>
	private float currentHueShift;
	private float currentLitShift;
	private Color[] pattern;
	private Color[] bump;
	private Texture2D huebar;
	private Texture2D litbar;
	private HSLTexture hueResult;
	private BumpTexture bumpResult;
	private List<RendererIndex> materials;
	[HideInInspector]
	public Material newMaterial;
	private MaterialMap map;
	private ColorSelector selector;
	public AudioClip buttonClick;
	public AudioClip sliderClick;
	public AudioClip sliderRelease;
	private ManagedClip buttonClickAudio;
	private ManagedClip sliderClickAudio;
	private ManagedClip sliderReleaseAudio;
	public Cubemap useCubemap;
	/// <summary>
	/// Static, so one busy editor dims and locks the GUI of every MaterialEditor instance.
	/// </summary>
	public static bool running = false;
	
	//Return the game 'target' to edit. Target will either find a tagged 'target' object,
	//or a 'player' object if no target object is found
	private GameObject target {
		get {
			// The tag search runs again on every access.
			GameObject result=GameObject.FindWithTag(targetTag);
			if (result==null)
				result=GameObject.FindWithTag("Player");
			return result;
		}
	}
	
	public float hue {
		get {
			// The sum wraps past 1: base 0.8 plus shift 0.3 gives 0.1. Lightness is not wrapped.
			return (baseHue+currentHueShift)%1.0f;
		}
	}
	
	public float lightness {
		get {
			return baseLightness+currentLitShift;
		}
	}
	
	//Create a texture that represents a full 360 degrees of hues
	private Texture2D GenerateHueTexture(float hue, float sat, float lit, int width, int height) {
		// Every row is the same, so each column holds one hue. Column x maps to x/(width-1),
		// offset by the hue argument; with width 128, x=64 gives about 0.504.
		Color[] colors = new Color[width*height];
		Texture2D result = new Texture2D(width, height, TextureFormat.RGB24, false);
		HSLAColor temp;
		for (int x=0;x<width;x++) {
			temp = new HSLAColor(((float)x/(float)(width-1)+hue)%1.0f,sat,lit,1.0f);
			for (int y=0;y<height;y++) {
                // Row-major index, the layout SetPixels expects.
                colors[x + y * width] = temp.ToRGB();
			}
		}
		result.SetPixels(colors);
		result.Apply();
		return result;
	}
	
	//Create a texture that represents the full range of lightness
	private Texture2D GenerateLightnessTexture(float hue, float sat, int width, int height) {
		Color[] colors = new Color[width*height];
		Texture2D result = new Texture2D(width, height, TextureFormat.RGB24, false);
		HSLAColor temp;
		for (int x=0;x<width;x++) {
			// Lightness runs from 0 at the left column to 1 at the right. Awake passes saturation
			// 0, which gives a gray ramp.
			temp = new HSLAColor(hue,sat,(float)x/(float)(width-1),1.0f);
			for (int y=0;y<height;y++) {
				colors[x+y*width] = temp.ToRGB();
			}
		}
		result.SetPixels(colors);
		result.Apply();
		return result;
	}
	
	private MaterialSet GetBaseMaterials(Material m) {
		// Properties the shader lacks keep the MaterialSet defaults: white colors and shininess 0.
		MaterialSet result = new MaterialSet();
		if (m.HasProperty("_Shininess"))
			result.shininess=m.GetFloat("_Shininess");
		if (m.HasProperty("_Color"))
			result.mainColor=m.GetColor("_Color");
		if (m.HasProperty("_SpecColor"))
			result.specularColor=m.GetColor("_SpecColor");
		if (m.HasProperty("_ReflectColor"))
			result.reflectionColor=m.GetColor("_ReflectColor");
		return result;
	}
	
	public void ApplyToSingleMaterial(MaterialSet set, Material target) {
		// useDefault swaps in the values read from materialToChange in Awake. Each property is
		// written only if the target shader has it.
		if (set.useDefault)
			set=baseSet;
		if (useCubemap!=null && target.HasProperty("_Cube"))
			target.SetTexture("_Cube", useCubemap);
		if (target.HasProperty("_Shininess"))
			target.SetFloat("_Shininess", set.shininess);
		if (target.HasProperty("_Color"))
			target.SetColor("_Color", set.mainColor);
		if (target.HasProperty("_SpecColor"))
			target.SetColor("_SpecColor", set.specularColor);
		if (target.HasProperty("_ReflectColor"))
			target.SetColor("_ReflectColor", set.reflectionColor);
	}
	
	private void ApplyBaseMaterialSet(MaterialSet set) {
		//Copy base material properties into the editing material
		ApplyToSingleMaterial(set, newMaterial);
		//Apply material property changes to all renderers using this material if desired
		foreach (RendererIndex r in materials)
			ApplyToSingleMaterial(set, r.renderer.materials[r.index]);
	}
	
	public void ApplyPresetData(float hue, float lit, int pat, int mat) {
		// Takes absolute values and stores them relative to the measured base: with base hue 0.3,
		// hue 0.5 gives a shift of 0.2.
		currentHueShift=hue-baseHue;
		currentLitShift=lit-baseLightness;
		selectedPattern=pat;
		selectedMaterial=mat;
		if (selectedMaterial>=0 && selectedMaterial<materialSettings.Length)
			ApplyBaseMaterialSet(materialSettings[selectedMaterial]);
		// An out-of-range pattern index leaves the pattern pixels as they are and rebuilds only
		// the color with the current shifts.
		if (selectedPattern>=0 && selectedPattern<patterns.Length)
			StartCoroutine(MergePattern(patterns[selectedPattern].pattern, patterns[selectedPattern].normal));
		else
			StartCoroutine(ShiftTexture(currentHueShift, currentLitShift));
	}
	
	// Use this for initialization
	private void Awake () {
		buttonClickAudio = ManagedClip.CreateClip(buttonClick, 1.0f, 1.0f);
		sliderClickAudio = ManagedClip.CreateClip(sliderClick, 1.0f, 1.0f);
		sliderReleaseAudio = ManagedClip.CreateClip(sliderRelease, 1.0f, 1.0f);
		// The main texture must be a Texture2D for this cast.
		hueResult = new HSLTexture((Texture2D)materialToChange.mainTexture);
		if (mask!=null)
			hueResult.SetMask(mask);
		baseHue = hueResult.CalculateAverageHue();
		currentHueShift=0.0f;
		baseLightness = hueResult.CalculateMaxLuminance();
		currentLitShift=0.0f;
		// The hue bar uses full saturation at the measured lightness, 128 by 8 pixels.
		huebar = GenerateHueTexture(0.0f, 1.0f, baseLightness, 128, 8);
		litbar = GenerateLightnessTexture(0.0f, 0.0f, 128, 8);
		baseSet = GetBaseMaterials(materialToChange);
		// bumpResult exists only when the shader has _BumpMap; otherwise MergeBump returns at
		// once.
		if (materialToChange.HasProperty("_BumpMap")) {
			bumpResult=new BumpTexture((Texture2D)materialToChange.GetTexture("_BumpMap"));
			if (mask!=null)
				bumpResult.SetMask(mask);
		}
		materials=new List<RendererIndex>();
		// Edits go to this copy, not to the source material.
		newMaterial=new Material(materialToChange);
		foreach (Renderer r in target.GetComponentsInChildren<Renderer>()) {
			for (int i=0; i<r.sharedMaterials.Length; i++) {
				// Substring match, so slot names carrying a suffix such as " (Instance)" still
				// match. The slot index is kept so each material can be addressed on its renderer.
				if (r.sharedMaterials[i].name.Contains(materialToChange.name)) {
					materials.Add(new RendererIndex(r, i));
				}
			}
		}
	}
	
	private IEnumerator ShiftTexture(float shiftHue, float shiftLit) {
		running = true;
		// Passes absolute hue and lightness and the current pattern pixels, which are null when no
		// pattern is chosen.
		yield return StartCoroutine(hueResult.CreateTexture(baseHue+shiftHue, baseLightness+shiftLit, pattern, 10));
		yield return new WaitForEndOfFrame();
		// One converted texture is shared by newMaterial and every recorded slot. running clears
		// only after it is assigned.
		newMaterial.mainTexture = hueResult.ToRGB();
		foreach (RendererIndex r in materials)
			r.renderer.materials[r.index].mainTexture = newMaterial.mainTexture;
		running=false;
	}
	
	private IEnumerator MergeBump() {
		if (bumpResult==null)
			yield break;
		running=true;
		yield return StartCoroutine(bumpResult.BlendWith(bump, 10));
		yield return new WaitForEndOfFrame();
		Texture2D bumpTex = bumpResult.ToRGB();
		newMaterial.SetTexture("_BumpMap", bumpTex);
		foreach (RendererIndex r in materials)
			r.renderer.materials[r.index].SetTexture("_BumpMap", bumpTex);
		running=false;
	}
	
	private IEnumerator MergePattern(Texture2D pat, Texture2D bum) {
		// Pixels are read here and kept in fields because ShiftTexture and MergeBump take them
		// from there. A null texture clears the field.
		if (pat==null)
			pattern=null;
		else
			pattern = pat.GetPixels();
		// Color is finished before the bump blend starts, and each step sets and clears running on
		// its own.
		yield return StartCoroutine(ShiftTexture(currentHueShift, currentLitShift));
		if (bum==null)
			bump=null;
		else
			bump = bum.GetPixels();
		yield return StartCoroutine(MergeBump());
		yield break;
	}
	
	public MaterialMap GetMap() {
		return map;
	}
	
	public void InitializeFromMaps(List<MaterialMap> maps) {
		if (maps==null)
			return;
		// Every matching map is applied in list order, so a later match overrides an earlier one.
		foreach (MaterialMap map in maps) {
			if (map.materialToModify.Contains(materialToChange.name))
				InitializeFromMap(map);
		}
	}
	
	public void InitializeFromMap(MaterialMap map) {
		currentHueShift=map.hueShift;
		currentLitShift=map.lightnessShift;
		// Indices past the end are clamped to the last entry; a negative one (as a preset leaves on
		// the highlight, or an empty list) skips that step.
		selectedPattern= (map.currentPattern<patterns.Length)? map.currentPattern: patterns.Length-1;
		selectedMaterial= (map.currentMaterial<materialSettings.Length)? map.currentMaterial: materialSettings.Length-1;
		if (selectedPattern>=0)
			StartCoroutine(MergePattern(patterns[selectedPattern].pattern, patterns[selectedPattern].normal));
		else
			StartCoroutine(ShiftTexture(currentHueShift, currentLitShift));
		if (selectedMaterial>=0)
			ApplyBaseMaterialSet(materialSettings[selectedMaterial]);
	}
	
	public IEnumerator BuildFinalMaterialMap() {
			yield return new WaitForEndOfFrame();
		// A new copy is made so the final map starts from the source material, not the copy edited
		// so far.
		newMaterial=new Material(materialToChange);
		if (selectedPattern>=0 && selectedPattern<patterns.Length)
			yield return StartCoroutine(MergePattern(patterns[selectedPattern].pattern, patterns[selectedPattern].normal));
		else
			yield return StartCoroutine(ShiftTexture(currentHueShift, currentLitShift));
		if (selectedMaterial>=0 && selectedMaterial<materialSettings.Length)
			ApplyBaseMaterialSet(materialSettings[selectedMaterial]);
			yield return new WaitForEndOfFrame();
		// The map records shifts rather than absolute values, so restoring it depends on the base
		// hue and lightness measured in Awake.
		map=new MaterialMap();
		map.materialToModify=materialToChange.name;
		map.materialToUse=newMaterial;
		map.hueShift=currentHueShift;
		map.lightnessShift=currentLitShift;
		map.currentPattern=selectedPattern;
		map.currentMaterial=selectedMaterial;
		//Compress the color texture for storage purposes
		Texture2D mainTex = (Texture2D)newMaterial.mainTexture;
		// Compressed with high quality, then applied for storage.
		mainTex.Compress(true);
		mainTex.Apply();
			// The texture and material are kept across scene loads so the stored map stays usable.
			DontDestroyOnLoad(newMaterial.mainTexture);
		if (newMaterial.HasProperty("_BumpMap")) {
			Texture2D bumpTex = (Texture2D)newMaterial.GetTexture("_BumpMap");
			DontDestroyOnLoad(bumpTex);
		}
		DontDestroyOnLoad(newMaterial);
	}
	
	private int SelectionGrid(String[] names, int curBase, int select, Iconic[] icons) {
		// The return value is the new selection: the clicked index, or the incoming select when
		// nothing was clicked. GUI.Button is skipped during Repaint, so the button is never drawn;
		// only the icon and overlay textures show.
		Rect tempRect;
		for (int i=0; i<names.Length; i++) {
			if ((curBase+i)<icons.Length) {
				tempRect=Master2D.Rectangle(names[i]);
				if (icons[curBase+i]!=null)
					GUI.DrawTexture(tempRect, icons[curBase+i].icon);
				GUI.DrawTexture(tempRect, ((curBase+i)==select) ? hilightOverlay : normalOverlay);
				if ( (Event.current.type != EventType.Repaint) && GUI.Button(tempRect, "")) {
					select = (curBase+i);
				}
			}
		}
		return select;
	}
	
	private void OnGUI() {
		GUI.depth=-100;
		if (running)
			GUI.color=new Color(1,1,1,0.25f);
		Rect hueBar = Master2D.Rectangle(hueName);
		Rect litBar = Master2D.Rectangle(litName);
		// The marker x comes from the current value at the bar's far edge through
		// Utils.TransformFromBoundsSpace, and the triangle is centered on that point.
		Vector2 tempVec = new Vector2(baseHue+currentHueShift, 1.0f);
		tempVec=Utils.TransformFromBoundsSpace(tempVec, hueBar);
		Rect hueSlider = new Rect(tempVec.x-triangle.width*0.5f, tempVec.y-triangle.height*0.5f, triangle.width, triangle.height);
		tempVec = new Vector2(baseLightness+currentLitShift, 1.0f);
		tempVec=Utils.TransformFromBoundsSpace(tempVec, litBar);
		Rect litSlider = new Rect(tempVec.x-triangle.width*0.5f, tempVec.y-triangle.height*0.5f, triangle.width, triangle.height);
		GUI.DrawTexture(hueBar, huebar);
		GUI.DrawTexture(litBar, litbar);
		GUI.DrawTexture(hueSlider, triangle);
		GUI.DrawTexture(litSlider, triangle);
		int select = SelectionGrid(texNames, 0, selectedPattern, patterns);
		int materialSelect = SelectionGrid(matNames, 0, selectedMaterial, materialSettings);
		// The grids still draw while running, but any selection made in this event is dropped.
		if (running)
			return;
		// If both grids changed in one event, the pattern wins and the material change is lost.
		if (select!=selectedPattern) {
			buttonClickAudio.PlayOnce();
			selectedPattern=select;
			StartCoroutine(MergePattern(patterns[selectedPattern].pattern, patterns[selectedPattern].normal));
		}
		else if (materialSelect!=selectedMaterial) {
			buttonClickAudio.PlayOnce();
			selectedMaterial=materialSelect;
			ApplyBaseMaterialSet(materialSettings[selectedMaterial]);
		}
		if (Event.current.type==EventType.MouseDown) {
			// A press on a bar or its marker grabs that slider until MouseUp.
			if (hueBar.Contains(Event.current.mousePosition) || hueSlider.Contains(Event.current.mousePosition))
				selector=ColorSelector.hue;
			else if (litBar.Contains(Event.current.mousePosition) || litSlider.Contains(Event.current.mousePosition))
				selector=ColorSelector.lightness;
			else
				selector=ColorSelector.none;
			if (selector!=ColorSelector.none)
				sliderClickAudio.PlayOnce();
		}
		if (Event.current.type==EventType.MouseDrag || Event.current.type==EventType.MouseDown) {
			if (selector==ColorSelector.hue)
				currentHueShift=Mathf.Clamp01(Utils.TransformToBoundsSpace(Event.current.mousePosition, hueBar).x)-baseHue;
			else if (selector==ColorSelector.lightness)
				currentLitShift=Mathf.Clamp01(Utils.TransformToBoundsSpace(Event.current.mousePosition, litBar).x)-baseLightness;
		}
		if (Event.current.type==EventType.MouseUp) {
			// The texture is rebuilt only on release, not while dragging.
			if (selector==ColorSelector.hue)
				StartCoroutine(ShiftTexture(currentHueShift, currentLitShift));
			else if (selector==ColorSelector.lightness)
				StartCoroutine(ShiftTexture(currentHueShift, currentLitShift));
			if (selector!=ColorSelector.none)
				sliderReleaseAudio.PlayOnce();
			selector=ColorSelector.none;
		}
	}
}

/// <summary>
/// Holds one editor's final state. BuildFinalMaterialMap fills it, and InitializeFromMap reads it
/// back; materialToModify is matched by substring against each editor's material name.
/// </summary>
public class MaterialMap {
	public String materialToModify;
	public Material materialToUse;
	public float hueShift;
	public float lightnessShift;
	public int currentPattern;
	public int currentMaterial;
}
