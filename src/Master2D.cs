using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Blend source for one table column or row. The default instance has a zero text colour, so it
/// adds nothing to a blended colour, and its alignment is TextAnchor.UpperLeft.
/// </summary>
[System.Serializable]
public class TableStyle {
	public Texture2D background;
	public Color textColor;
	public Font font;
	public TextAnchor textAlignment;
	public Vector2 contentOffset;
	static public TableStyle defaultStyle = new TableStyle();
	
}


[System.Serializable]
public class StyleArray {

	public GUIStyle[] array = new GUIStyle[0];
	
	public StyleArray(int size) {
		array = new GUIStyle[size];
	}
	
	public GUIStyle this[int idx]{
		get {
			return array[idx];
		}
		set {
			array[idx] = value;
		}
	}
	
	public int Length {
		get {
			return array.Length;
		}
	}
}



[System.Serializable]
public class TableSettings {
	
	public int columns;
	public int rows;
	public float[] columnWidths = new float[0];
	public float[] rowHeights = new float[0];
	public Vector2 shrinkRowPixels = Vector2.zero;
	public Vector2 shrinkCellPixels = Vector2.zero;
	public TableStyle[] columnStyles = new TableStyle[0];
	public TableStyle[] rowStyles = new TableStyle[0];
	public StyleWrap columnStyleWrapping;
	public StyleWrap rowStyleWrapping = StyleWrap.repeat;
	
	[HideInInspector]
	public StyleArray[] styleBlend;
	
	public TableSettings()
	{
	}
	
	/// <summary>
	/// Returns count evenly spaced boundaries from 0 to 1. For count 5 that is 0, 0.25, 0.5, 0.75,
	/// 1.
	/// </summary>
	private float[] GetEqualDistribution(int count) {
		float[] array = new float[count];
		float tmp = 0;
		for (int i = 0; i<count; i++) {
			array[i] = tmp;
			tmp += 1f / (count-1);
		}
		return array;
	}

	/// <summary>
	/// columnWidths and rowHeights hold cumulative boundary fractions, one more than the cell
	/// count, not per-cell sizes. They are reset to an even split only when their length no longer
	/// matches, so custom splits survive a call. Blended styles are built only when there is at
	/// least one column and one row.
	/// </summary>
	public void UpdateArrays() {
		int ncols = Mathf.Max(0, columns+1);
		int nrows = Mathf.Max(0, rows+1);
		if (columnWidths.Length != ncols) {
			columnWidths = GetEqualDistribution(ncols);
		}
		if (rowHeights.Length != nrows) {
			rowHeights = GetEqualDistribution(nrows);
		}
		if (ncols > 1 && nrows > 1) {
			MakeBlend(ncols-1, nrows-1);
		}
	}
	
	
	/// <summary>
	/// Clamp keeps repeating the last style past the end. Any other mode cycles, so with max 3 a
	/// pos of 4 gives 1. A negative pos counts as 0.
	/// </summary>
	int Wrap (int pos, int max, StyleWrap wrap) {
		if (wrap == StyleWrap.clamp) {
			return Mathf.Clamp(pos, 0, max-1);
		} else {
			return Mathf.Max(0, pos) % max;
		}
	}
	
	
	/// <summary>
	/// The column style wins for font and background, and the row style is used only where the
	/// column one is null. Alignment always comes from the column style.
	/// </summary>
	void BlendStyles(int col, int row) {
		int scol = 0;
		int srow = 0;
		if (columnStyles.Length>0) {
			scol = Wrap(col, columnStyles.Length, columnStyleWrapping);
		}
		if (rowStyles.Length>0) {
			srow = Wrap(row, rowStyles.Length, rowStyleWrapping);
		}
		
		TableStyle cstyle = TableStyle.defaultStyle;
		TableStyle rstyle = TableStyle.defaultStyle;
		
		if (scol < columnStyles.Length) {
			cstyle = columnStyles[scol];
		}
		if (srow < rowStyles.Length) {
			rstyle = rowStyles[srow];
		}
	
		// Blend!!!!!!!
		if (cstyle.font!=null) {
			styleBlend[col][row].font = cstyle.font;
		} else if (rstyle.font!=null) {
			styleBlend[col][row].font = rstyle.font;
		}
		if (cstyle.background!=null) {
			styleBlend[col][row].normal.background = cstyle.background;
		} else if (rstyle.background!=null) {
			styleBlend[col][row].normal.background = rstyle.background;
		}
		styleBlend[col][row].alignment = cstyle.textAlignment;
		
		// Each colour is weighted by its own alpha and the two are summed, and the alpha is the
		// larger one. Column (1,0,0,1) with row (0,0,1,0.5) gives (1,0,0.5,1), and two opaque
		// whites give (2,2,2,1).
		Color textCol = cstyle.textColor*cstyle.textColor.a + rstyle.textColor*rstyle.textColor.a;
		textCol.a = Mathf.Max(cstyle.textColor.a, rstyle.textColor.a);
		styleBlend[col][row].normal.textColor = textCol;
		// The content offset is the average, so (4,0) and (0,2) give (2,1).
		styleBlend[col][row].contentOffset = (cstyle.contentOffset+rstyle.contentOffset)/2;
	}
	
	/// <summary>
	/// Arrays are rebuilt only when the cell count changes. Otherwise the existing GUIStyle objects
	/// are updated in place, so styles already handed out by GetStyle pick up the new blend.
	/// </summary>
	void MakeBlend (int col, int row) {
		if (styleBlend==null || (col != styleBlend.Length) || (styleBlend.Length>0 && row!=styleBlend[0].Length)) {
			// setup
			styleBlend = new StyleArray[Mathf.Max(1, col)];
			for (int j=0; j<col; j++) {
				styleBlend[j] = new StyleArray(Mathf.Max(1, row));
				for (int i=0; i<row; i++) {
					styleBlend[j][i] = new GUIStyle();
				}
			}
		}
		for (int j=0; j<col; j++) {
			for (int i=0; i<row; i++) {
				BlendStyles(j, i);
			}
		}
	}
	
	/// <summary>
	/// The cell runs from boundary column to column+1 and row to row+1, so an index past the last
	/// cell gives the last cell. shrinkCellPixels is split across both sides, so 4 px insets each
	/// edge by 2 and makes the cell 4 px narrower.
	/// </summary>
	public Rect GetRect (Rect container, int column, int row) {
		column = Mathf.Clamp(column, 0, columnWidths.Length-2);
		row = Mathf.Clamp(row, 0, rowHeights.Length-2);
		
		Vector2 winTopLeft, winEndPoint;
		Vector2 relativeCorner = new Vector2(columnWidths[column], rowHeights[row]);
		winTopLeft = Aspect.TransformFromRect(relativeCorner, container);
		
		Vector2 relativeEnd = new Vector2(columnWidths[column+1], rowHeights[row+1]);
		winEndPoint = Aspect.TransformFromRect(relativeEnd, container);
		
		Rect rect = new Rect(
			winTopLeft.x + shrinkCellPixels.x/2,
			winTopLeft.y + shrinkCellPixels.y/2,
			winEndPoint.x - winTopLeft.x - shrinkCellPixels.x,
			winEndPoint.y - winTopLeft.y - shrinkCellPixels.y
		);
				
		return rect;
	}
	
	/// <summary>
	/// A full-height column is inset by shrinkRowPixels, the same amount used for whole rows.
	/// </summary>
	public Rect GetRectColumn (Rect container, int column) {
		column = Mathf.Clamp(column, 0, columnWidths.Length-2);
		Vector2 winTopLeft, winEndPoint;
		Vector2 relativeCorner = new Vector2(columnWidths[column], 0f);
		winTopLeft = Aspect.TransformFromRect(relativeCorner, container);
		
		Vector2 relativeEnd = new Vector2(columnWidths[column+1], 1f);
		winEndPoint = Aspect.TransformFromRect(relativeEnd, container);
		
		Rect rect = new Rect(
			winTopLeft.x + shrinkRowPixels.x/2,
			winTopLeft.y + shrinkRowPixels.y/2,
			winEndPoint.x - winTopLeft.x - shrinkRowPixels.x,
			winEndPoint.y - winTopLeft.y - shrinkRowPixels.y
		);
		return rect;
	}
	
	public Rect GetRectRow (Rect container, int row) {
		row = Mathf.Clamp(row, 0, rowHeights.Length-2);
		Vector2 winTopLeft, winEndPoint;
		Vector2 relativeCorner = new Vector2(0, rowHeights[row]);
		winTopLeft = Aspect.TransformFromRect(relativeCorner, container);
		
		Vector2 relativeEnd = new Vector2(1, rowHeights[row+1]);
		winEndPoint = Aspect.TransformFromRect(relativeEnd, container);
		
		Rect rect = new Rect(
			winTopLeft.x + shrinkRowPixels.x/2,
			winTopLeft.y + shrinkRowPixels.y/2,
			winEndPoint.x - winTopLeft.x - shrinkRowPixels.x,
			winEndPoint.y - winTopLeft.y - shrinkRowPixels.y
		);
		return rect;
	}
	
	
	public GUIStyle GetStyle(int column, int row) {
		return styleBlend[column][row];
	}
}

[ExecuteInEditMode]
public class Master2D : MonoBehaviour {
	public GUIStyle editorManipulatorStyle;
	public GUIStyle editorSimpleBorderStyle;
	public GUIStyle editorLineStyle;
	public Texture2D editorAnchorIcon;
	public Texture2D editorPivotIcon;
	public Color editorAnchorColor;
	public Color editorPivotColor;
	/// <summary>
	/// Only one master is live for the static lookups. Awake remembers the one it replaces, and
	/// OnDisable puts that one back, one level deep, until OnEnable takes the lookups again.
	/// </summary>
	private static Master2D instance;
	
	public bool hideAllElements = false;
	
	public GUISkin gameSkin;
	
	private Element2D editorSelection;
	
	private ElementSorter elementSorter = new ElementSorter();
	
	// List for looking up elements by name at runtime
	Dictionary<string, Element2D> namesToElement;
	
	[HideInInspector]
	public int currentWidth = Screen.width;
	[HideInInspector]
	public int currentHeight = Screen.height;
	
	Master2D backupMaster2D;
	
#region Editor obtainers
	/// <summary>
	/// Edit mode only, and it throws in play mode. The editor accessors below all go through this
	/// tag search on every call.
	/// </summary>
	static public Master2D getMasterInEditor {
		get {
			if (!Application.isPlaying) {
				Master2D master = GameObject.FindWithTag("Master2D").GetComponent<Master2D>();
				if (master==null) {
					throw new System.Exception("A Master2D object is required to use Element2D objects!");
				}
				return master;
			}
			throw new System.Exception("getMasterInEditor requires editor mode!");
		}
	}
	static public bool hide {
		get {
			return getMasterInEditor.hideAllElements;
		}
		set {
			getMasterInEditor.hideAllElements = value;
		}
	}
	static public Element2D selection {
		get {
			return getMasterInEditor.editorSelection;
		}
		set {
			getMasterInEditor.editorSelection = value;
		}
	}
	static public GUIStyle manipulatorStyle {
		get {
			return getMasterInEditor.editorManipulatorStyle;
		}
	}
	static public GUIStyle borderStyle {
		get {
			return getMasterInEditor.editorSimpleBorderStyle;
		}
	}
	static public GUIStyle lineStyle {
		get {
			return getMasterInEditor.editorLineStyle;
		}
	}
	static public Texture2D anchorIcon {
		get {
			return getMasterInEditor.editorAnchorIcon;
		}
	}
	static public Color anchorColor {
		get {
			return getMasterInEditor.editorAnchorColor;
		}
	}
	static public Texture2D pivotIcon {
		get {
			return getMasterInEditor.editorPivotIcon;
		}
	}
	static public Color pivotColor {
		get {
			return getMasterInEditor.editorPivotColor;
		}
	}
#endregion // Editor obtainers
	
	void Awake() {
		if (instance) {
			backupMaster2D = instance;
		}
		
		instance = this;
		
		
		namesToElement = new Dictionary<string, Element2D>();
		
		// The name table is filled only in play mode. In edit mode it stays empty, so the
		// name-based static calls find nothing.
		if (Application.isPlaying) {
			// Only in play mode...
			GameObject[] elements = GameObject.FindGameObjectsWithTag("Element2D");
			
			// Persistence is checked for every element before any name is registered, so the
			// duplicate test below sees the final persistent flags.
			foreach (GameObject g in elements) {
				Element2D e = g.GetComponent<Element2D>();
				e.CheckPersistence();
			}
			
			// Build the name look up table
			foreach(GameObject g in elements) {
				Element2D e = g.GetComponent<Element2D>();
				// On a duplicate name the element found first is kept. A later persistent copy is
				// destroyed, while a later non-persistent copy throws.
				if (namesToElement.ContainsKey(e.identifier)) {
					if (e.persistent) {
						Destroy(e.gameObject);
					} else {
						throw new System.Exception("Duplicate identifier '"+e.identifier+"' detected");
					}
				} else {
					namesToElement.Add(e.identifier, e);		
				}
			}
		}
		
		// Call it one for the current size
		OnResolutionChanged();
		
	}
	
	
	
	void OnEnable() {
		instance = this;
	}
	
	void OnDisable() {
		instance = backupMaster2D;
	}

#region Obtainers for an Element's parameters
	/// <summary>
	/// Gets the rect for a given element.
	/// </summary>
	/// <returns>
	/// Rectangle region for drawing
	/// </returns>
	/// <param name='identifier'>
	/// Name of element.
	/// </param>
	static public Rect Rectangle (string identifier) {
		return instance.GetElement(identifier).rect;
	}
	
	/// <summary>
	/// Gets the rectangle for the cell identified by column and row.
	/// </summary>
	/// <returns>
	/// Interpolated rectangle for drawing
	/// </returns>
	/// <param name='identifier'>
	/// Identifier for the element.
	/// </param>
	/// <param name='column'>
	/// Which column.
	/// </param>
	/// <param name='row'>
	/// Which row.
	/// </param>
	static public Rect Rectangle (string identifier, int column, int row) {
		Element2D elem = instance.GetElement(identifier);
		return elem.tableSettings.GetRect(elem.rect, column, row);
	}
	
	/// <summary>
	/// Returns a full-width row at the given index
	/// </summary>
	/// <returns>
	/// Interpolated rectangle for the row.
	/// </returns>
	/// <param name='identifier'>
	/// Identifier for the element
	/// </param>
	/// <param name='row'>
	/// Row index
	/// </param>
	static public Rect RectangleRow (string identifier, int row) {
		Element2D elem = instance.GetElement(identifier);
		return elem.tableSettings.GetRectRow(elem.rect, row);
	}
	
	/// <summary>
	/// Returns a full-height column at the given index
	/// </summary>
	/// <returns>
	/// Interpolated rectangle for the column.
	/// </returns>
	/// <param name='identifier'>
	/// Identifier for the element.
	/// </param>
	/// <param name='col'>
	/// Index of the column.
	/// </param>
	static public Rect RectangleColumn (string identifier, int col) {
		Element2D elem = instance.GetElement(identifier);
		return elem.tableSettings.GetRectColumn(elem.rect, col);
	}
	
	/// <summary>
	/// Gets a region that expands over multiple cells in an element
	/// </summary>
	/// <returns>
	/// The stretched rectangle.
	/// </returns>
	/// <param name='identifier'>
	/// Identifier for the element
	/// </param>
	/// <param name='rowa'>
	/// Index of one row
	/// </param>
	/// <param name='rowb'>
	/// Index of another row
	/// </param>
	/// <param name='cola'>
	/// Index of one column
	/// </param>
	/// <param name='colb'>
	/// Index of another column
	/// </param>
	static public Rect RectangleStretch (string identifier, int rowa, int rowb, int cola, int colb)
	{
		// Order the inputs
		if (rowa>rowb) {
			// This swaps without a temporary. With rowa 5 and rowb 2, rowa becomes 7, rowb 5, then
			// rowa 2.
			rowa += rowb;
			rowb = rowa - rowb;
			rowa -= rowb;
		}
		if (cola>colb) {
			cola += colb;
			colb = cola - colb;
			cola -= colb;
		}
		
		Element2D elem = instance.GetElement(identifier);
		Rect rectA = elem.tableSettings.GetRect(elem.rect, cola, rowa);
		Rect rectB = elem.tableSettings.GetRect(elem.rect, colb, rowb);
		
		// The result spans from the top-left of the first cell to the bottom-right of the last
		// one. Inner cell insets are absorbed and only the outer edges keep them.
		rectA.xMax = rectB.xMax;
		rectA.yMax = rectB.yMax;
		
		return rectA;
	}
	
	/// <summary>
	/// Updates the rect on an element.
	/// </summary>
	/// <param name='identifier'>
	/// Identifier for the element.
	/// </param>
	/// <param name='r'>
	/// New rectangle
	/// </param>
	static public void SetRectangle (string identifier, Rect r) {
		instance.GetElement(identifier).SetRect(r);
	}
	
	/// <summary>
	/// Gets the Content for element.
	/// </summary>
	/// <returns>
	/// The content.
	/// </returns>
	/// <param name='identifier'>
	/// Element identifier.
	/// </param>
	static public GUIContent Content (string identifier) {
		return instance.GetElement(identifier).content;
	}
#endregion
	
#region GUI Shortcuts
	/// <summary>
	/// Applies the regular GUI transform.
	/// </summary>
	static public void ApplyGUIMatrix (string identifier) {
		instance.GetElement(identifier).SetGUIMatrix();
	}
	/// <summary>
	/// Applies the GUI transform with a scale proportion to element size.
	/// </summary>
	static public void ApplyGUIMatrix (string identifier, float scaleOnHover, float scaleTime) {
		instance.GetElement(identifier).SetGUIMatrix(scaleOnHover, scaleTime);
	}
	
	
	/// <summary>
	/// Uses the master's skin when one is set, otherwise the current GUI skin. Style types not
	/// listed here return null, and callers then draw with the skin default.
	/// </summary>
	static GUIStyle StyleImpl(Master2D src, Element2D elem) {
		GUIStyle s = null;
		GUISkin skin = src.gameSkin != null ? src.gameSkin : GUI.skin;
		if (elem.style==StyleType.identifier) {
			s = skin.FindStyle(elem.identifier);
			if (s == null) {
				throw new System.Exception ("element '"+elem.name+"' uses style type 'identifier', but the master does not have a style defined for "+elem.identifier);
			}
		} else if (elem.style==StyleType.none) {
			s = GUIStyle.none;
		} else {
			switch (elem.style) {
			case StyleType.button:
				s = skin.button;
				break;
			case StyleType.box:
				s = skin.box;
				break;
			case StyleType.label:
				s = skin.label;
				break;
			case StyleType.textField:
				s = skin.textField;
				break;
			case StyleType.textArea:
				s = skin.textArea;
				break;
			case StyleType.toggle:
				s = skin.toggle;
				break;
			}
		}
		return s;
	}
	static public GUIStyle StyleEditor (Element2D elem) {
		return StyleImpl(getMasterInEditor, elem);
	}
	
	/// <summary>
	/// Returns the style of an element
	/// </summary>
	/// <returns>
	/// The style.
	/// </returns>
	/// <param name='identifier'>
	/// Element Identifier.
	/// </param>
	static public GUIStyle Style (string identifier) {
		Element2D elem = instance.GetElement(identifier);
		return StyleImpl(instance, elem);
	}
	
	static public GUIStyle Style (string identifier, int column, int row) {
		return instance.GetElement(identifier).tableSettings.GetStyle(column, row);
	}
	
	#endregion
	
#region GUI Elements
	Element2D GetElement (string identifier) {
		Element2D elem = instance.namesToElement[identifier];
		if (elem == null) {
			throw new System.Exception ("GUI Element '"+identifier+"' not found");
		}
		return elem;
	}
	
	static public bool HasElement2D (string identifier) {
		return instance.namesToElement.ContainsKey(identifier);
	}
	
	static public Element2D GetElement2D (string identifier) {
		return instance.GetElement(identifier);
	}
	
	static public bool Button(string identifier) {
		// Passing -1 for both values selects the plain transform with no hover scaling.
		return Master2D.Button(identifier, -1, -1);
	}
	static public bool Button(string identifier, float scale, float time) {
		Element2D elem = instance.GetElement(identifier);
		GUIStyle style = StyleImpl(instance, elem);
		
		// The incoming matrix is restored after drawing so this element's transform does not carry
		// over to later controls.
		Matrix4x4 matrix = GUI.matrix;
		if (scale>0 && time>0)
			elem.SetGUIMatrix(scale, time);
		else
			elem.SetGUIMatrix();
	
		bool ret;
	
		if (style != null) {
			// If no style given, use skin default
			ret = GUI.Button(elem.rect, elem.content, style);
		} else {
			ret = GUI.Button(elem.rect, elem.content);
		}
		
		GUI.matrix = matrix;
		
		return ret;
	}
	
	static public void Box (string identifier) {
		Element2D elem = instance.GetElement(identifier);
		GUIStyle style = StyleImpl(instance, elem);
		
		Matrix4x4 matrix = GUI.matrix;
		elem.SetGUIMatrix();
	
		if (style != null) {
			// If no style given, use skin default
			GUI.Box(elem.rect, elem.content, style);
		} else {
			GUI.Box(elem.rect, elem.content);
		}
		
		GUI.matrix = matrix;
	}
	
	static public void Image (string identifier) {
		Element2D elem = instance.GetElement(identifier);
		
		Matrix4x4 matrix = GUI.matrix;
		elem.SetGUIMatrix();
		
		if (elem.content.image != null) {
			GUI.DrawTexture(elem.rect, elem.content.image);
		}
		
		GUI.matrix = matrix;
	}

	static public bool OnPixelPerfectMouseOver(string identifier, float threshold) {
		Element2D elem = instance.GetElement(identifier);
		
		Vector2 mp = Event.current.mousePosition;
		
		// Early out if the mouse isn't on it.
		if (!elem.rect.Contains(mp)) return false;
		
		Texture2D tex = null;
		if (elem.content.image!=null) {
			tex = (Texture2D)elem.content.image;
		} else {
			GUIStyle style = StyleImpl(instance, elem);
			if (style != null && style.normal.background != null) {
				tex = style.normal.background;
			}
		}
		
		if (tex!=null) {
			Color col = Utils.ReadTexture(mp, elem.rect, tex);
			// A hit needs the sampled alpha to be strictly above threshold. With no image and no
			// normal background this always returns false.
			return col.a > threshold;
		} else return false;
		
	}
	
#endregion
	
#region DropShadow 

	
	static public void TextWithDropShadow (Rect r, string text, GUIStyle style, Color dropColor, Vector2 offset) {
		// The shadow copy keeps the background and is drawn first. The text copy has none, so the
		// background appears once, beneath both.
		GUIStyle opaque = new GUIStyle(style);
		
		GUIStyle drop = new GUIStyle(style);
		
		drop.normal.textColor = dropColor;
		drop.contentOffset += offset;
		opaque.normal.background = null;	// no background.
		
		GUI.Label(r, text, drop);
		
		GUI.Label(r, text, opaque);
	}
	
	static public void TextWithDropShadow (string identifier, string text, GUIStyle style, Color dropColor, Vector2 offset) {
		Element2D elem = instance.GetElement(identifier);
		
		Matrix4x4 matrix = GUI.matrix;
		
		GUIStyle opaque = new GUIStyle(style);
		
		GUIStyle drop = new GUIStyle(opaque);
		
		drop.normal.textColor = dropColor;
		drop.contentOffset += offset;
		opaque.normal.background = null;	// no background.
		
		elem.SetGUIMatrix();
		
		GUI.Label(elem.rect, text, drop);
		
		GUI.Label(elem.rect, text, opaque);
		
		GUI.matrix = matrix;
	}
	
	static public void TextWithDropShadow (string identifier, string text, Color dropColor, Vector2 offset) {
		Element2D elem = instance.GetElement(identifier);
		
		Matrix4x4 matrix = GUI.matrix;
		
		GUIStyle opaque = new GUIStyle(StyleImpl(instance, elem));
		
		GUIStyle drop = new GUIStyle(opaque);
		
		drop.normal.textColor = dropColor;
		drop.contentOffset += offset;
		opaque.normal.background = null;	// no background.
		
		elem.SetGUIMatrix();
		
		GUI.Label(elem.rect, text, drop);
		
		GUI.Label(elem.rect, text, opaque);
		
		GUI.matrix = matrix;
	}
	
	static public bool DropShadowButton(string identifier, Rect rect, string text, GUIStyle style, bool disabled) {
		return DropShadowButton(identifier, rect, text, style, Color.black, new Vector2(1,1), disabled);
	}
	
	static Texture2D dropShadowBlank;
	
	static public bool DropShadowButton (string identifier, Rect rect, string text, GUIStyle style, Color dropColor, Vector2 offset, bool disabled) {
		Matrix4x4 matrix = GUI.matrix;
		
		Element2D elem = GetElement2D(identifier);
		
		GUIStyle opaque = new GUIStyle(style);
		
		// This transparent 1x1 texture replaces every background of the top button, so only the
		// shadow pass shows a background. It is made once and shared by every call.
		if (dropShadowBlank == null) {
			dropShadowBlank = new Texture2D(1, 1);
			dropShadowBlank.SetPixels(0,0,1,1, new Color[] {new Color(0,0,0,0)});
			dropShadowBlank.Apply();
		}
		Texture2D blank = dropShadowBlank;
		
		opaque.hover.background = blank;
		opaque.active.background = blank;
		opaque.normal.background = blank;
		
		// When disabled, the hover and active colours copy the normal colour so the text does not
		// react to the mouse.
		if (disabled) {
			Color col = opaque.normal.textColor;
			opaque.hover.textColor = col;
			opaque.active.textColor = col;
		}
		
		GUIStyle drop = new GUIStyle(style);
		
		drop.normal.textColor = dropColor;
		drop.active.textColor = dropColor;
		drop.hover.textColor = dropColor;
		
		drop.contentOffset += offset;
		
		if (drop.normal.background == null) { drop.normal.background = blank; }
		// Missing active and hover backgrounds fall back to the normal one, so the shadow layer
		// keeps one background across states.
		if (drop.active.background == null) { drop.active.background = drop.normal.background; }
		if (drop.hover.background == null) { drop.hover.background = drop.normal.background; }
		
		elem.SetGUIMatrix();
		
		// The click result comes from the shadow button drawn underneath. The top button's result
		// is ignored.
		bool isClicked = GUI.Button(rect, text, drop);
		
		GUI.Button(rect, text, opaque);
		
		GUI.matrix = matrix;

		// A disabled button is still drawn, but it never reports a click.
		if (disabled) return false;
		else return isClicked;
	}
	
	/// <summary>
	/// Creates a button with drop shadow from a given identifier and position inside the element,
	/// rather than the entire rectangle.
	/// </summary>
	/// <returns>
	/// true if pressed
	/// </returns>
	/// <param name='identifier'>
	/// Element identifier.
	/// </param>
	/// <param name='clickID'>
	/// Identifier for the clickable position
	/// </param>
	/// <param name='text'>
	/// Button text
	/// </param>
	/// <param name='style'>
	/// Button style
	/// </param>
	static public bool ButtonWithSeparateClickArea (string identifier, string clickID, string text, GUIStyle style, Vector2 dropShadow) {
		return ButtonWithSeparateClickArea(identifier, clickID, text, style, dropShadow, false);
	}
	static public bool ButtonWithSeparateClickArea (string identifier, string clickID, string text, GUIStyle style, bool forceHighlight) {
		return ButtonWithSeparateClickArea(identifier, clickID, text, style, Vector2.zero, forceHighlight);
	}
	static public bool ButtonWithSeparateClickArea (string identifier, string clickID, string text, GUIStyle style) {
		return ButtonWithSeparateClickArea(identifier, clickID, text, style, Vector2.zero, false);
	}
	/// <summary>
	/// Drawn in the identifier element's rectangle, while hover and clicks are tested in the
	/// clickID element's rectangle.
	/// </summary>
	static public bool ButtonWithSeparateClickArea (string identifier, string clickID, string text, GUIStyle style, Vector2 dropShadow, bool forceHighlight) {
		// Bounds for the button
		Rect drawArea = GetElement2D(identifier).rect;
		Rect clickArea = GetElement2D(clickID).rect;
		
		GUIContent content = new GUIContent(text);
		
		// Here we do a soft draw instead, and we don't use the GUI.Button.
		if (Event.current.type == EventType.Repaint) {
			bool isMouseOver = ( clickArea.Contains(Event.current.mousePosition) || forceHighlight);
			bool isPressed = (isMouseOver && Input.GetMouseButton(0));
			
			
			if (dropShadow==Vector2.zero) {
				// We have no drop shadow, don't break anything.
				style.Draw(drawArea, content, isMouseOver, isPressed, false, false);
			} else {
				// Backup stuff:
				Color tempColNorm = style.normal.textColor;
				Color tempColAct = style.active.textColor;
				Color tempColHov = style.hover.textColor;
				
				// Here we're modifying properties in a pretty crazy manner
				style.contentOffset += dropShadow;
				style.normal.textColor = Color.black;
				style.active.textColor = Color.black;
				style.hover.textColor = Color.black;
				
				// First we draw backgroundless with drop shadow
				style.Draw(drawArea, content, isMouseOver, isPressed, false, false);
				
				// Then backup backgrounds:
				Texture2D bgN = style.normal.background;
				Texture2D bgA = style.active.background;
				Texture2D bgH = style.hover.background;
				
				// Restore text properties
				style.normal.background = null;
				style.active.background = null;
				style.hover.background = null;
				style.normal.textColor = tempColNorm;
				style.active.textColor = tempColAct;
				style.hover.textColor = tempColHov;
				style.contentOffset -= dropShadow;
				
				// Then draw with background
				style.Draw(drawArea, content, isMouseOver, isPressed, false, false);
				
				// And restore background
				style.normal.background = bgN;
				style.active.background = bgA;
				style.hover.background = bgH;
			}
		} else {
			return GUI.Button(clickArea, "", GUIStyle.none);	
		}
		return false;
	}
	
	static public bool DropShadowButton (string identifier, string label, GUIStyle style, bool disabled) {
		return DropShadowButton(identifier, Rectangle (identifier), label, style, Color.black, new Vector2(1,1), disabled);
	}
#endregion
	
	
#region Editor stuff
	
	/// <summary>
	/// Selection goes to the clicked, unlocked element that sorts first under elementSorter. With
	/// none, the selection is cleared.
	/// </summary>
	static public void UpdateSelection () {
		SelectionChanged();
	}
	
	static public void SelectionChanged() {
		// Forget whatever else is selected
		
		List<Element2D> elems = new List<Element2D>();
		
		GameObject[] elements = GameObject.FindGameObjectsWithTag("Element2D");
		
		foreach(GameObject g in elements) {
			Element2D e = g.GetComponent<Element2D>();
			if (e.wasClicked && (!e.lockPosition)) {
				elems.Add(e);
			}
		}
		
		elems.Sort(getMasterInEditor.elementSorter);
		
		if (elems.Count>0) {
			// Smth is selected
			getMasterInEditor.editorSelection = elems[0];
		} else {
			getMasterInEditor.editorSelection = null;
		}
	}
	
#endregion	
	
	
	/// <summary>
	/// Only root elements are notified, meaning those whose parent is missing or not tagged
	/// Element2D. The old size is passed, and the stored size is then updated so Update fires once
	/// per change.
	/// </summary>
	void OnResolutionChanged()
	{
		GameObject[] elements = GameObject.FindGameObjectsWithTag("Element2D");
		
		foreach(GameObject g in elements) {
			Element2D e = g.GetComponent<Element2D>();
			if (e.transform.parent == null || e.transform.parent.tag!="Element2D") {
				e.OnResolutionChanged(currentWidth, currentHeight);
			}
		}
		
		currentWidth = Screen.width;
		currentHeight = Screen.height;
	}
	
	void Update() {
		if ((currentWidth != Screen.width) || (currentHeight != Screen.height)) {
			OnResolutionChanged ();
		}
	}
}
