/*
 * Draws and edits a 2D GUI element while the application is not playing; Awake disables the
 * component once it is. OnGUI runs ExecuteEditorMode. That refreshes the name and the image-driven
 * size, handles mouse input for moving, resizing, anchoring and rotating, and then draws the
 * content, border, icons and table lines. Every change to rect goes through UpdateChildren, which
 * passes the old and new rect to each direct child Element2D so the child can reposition itself. A
 * coroutine eases currentScale on hover, and SetScaleMatrix applies that scale around the rotation
 * pivot.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Element2D : MonoBehaviour
{
    // identifier
    public string identifier;

    // drawing
    public StyleType style;
    public Rect rect;
    public int depth;
    public GUIContent content;
    public Aspect aspectSettings;
    public RotationSettings rotation;
    public TableSettings tableSettings;

    // mode
    public bool autoName;
    public bool autoScale;
    public bool lockPosition;
    public bool hide;
    public bool persistent;

    // selection
    private Vector2 selectionPointRelative;
    /// <summary>
    /// Captured at mouse-down by CheckSelection: the absolute mouse point, the same point relative
    /// to the rect corner, and the rect itself. PerformEditorInteract measures each drag from
    /// these, not from the previous event.
    /// </summary>
    private Vector2 selectionPointAbsolute;
    /// <summary>
    /// Rotation drag state set on mouse-down in SetRotation: the starting direction from the pivot,
    /// its perpendicular, and the angle at that moment.
    /// </summary>
    private Vector2 baseVector;
    private Vector2 baseSide;
    private float baseAngle;
    private Rect selectionRect;

    // editor modi
    private string idHistory;
    /// <summary>
    /// Set by a right mouse-down without Alt and cleared on any mouse-up, so anchor editing lasts
    /// for a single press.
    /// </summary>
    private bool anchorMode;
    private bool rotationMode;

    // time things
    private float _clickTime;
    private bool _wasClicked;

    public float clickTime
    {
        get { return _clickTime; }
    }

    public bool wasClicked
    {
        get { return _wasClicked; }
    }

    public bool selected
    {
        get { return Master2D.selection == this; }
    }

    // resize
    public int screenWidth;
    /// <summary>
    /// Screen size the rect was last laid out for; OnResolutionChanged uses it as the old context,
    /// and OnResolution then overwrites it.
    /// </summary>
    public int screenHeight;

    // logic
    [HideInInspector]
    public Texture imageHistory;
    /// <summary>
    /// Whether the mouse was inside rect at the last hover check; only a change in this starts a
    /// new scale animation.
    /// </summary>
    private bool contained;
    private float currentScale = 1.0f;

    // unity functions

    void Awake()
    {
        // editor needs setup before deactivation
        if (screenWidth < 0)
            screenWidth = Screen.width;
        if (screenHeight < 0)
            screenHeight = Screen.height;

        // disable in non-edit play-mode
        if (Application.isPlaying)
            enabled = false;
    }

    /// <summary>
    /// When persistent, keeps the whole root object across scene loads and marks every Element2D
    /// found under that root as persistent too, logging each one it changes.
    /// </summary>
    public void CheckPersistence()
    {
        if (persistent)
        {
            DontDestroyOnLoad(transform.root.gameObject);

            // notify the user about lacking children
            Element2D element;
            foreach (Component comp in transform.root.GetComponentsInChildren(typeof(Element2D)))
            {
                element = (Element2D)comp;
                if (!element.persistent)
                {
                    Debug.LogWarning(element.name + " is not persistent. Since at least one of the elements in its group is, it will automatically be marked as persistent!");
                    element.persistent = true;
                }
            }
        }
    }

    // recognized by editor
    private void RefreshGraphic()
    {
        Transform tran = transform;
        Vector3 pos = tran.position;

        // cant use OnGUI for constant repaint
        pos.x = pos.x;

        tran.position = pos;
    }

    private void CheckSelection()
    {
        // A mouse-down inside rect records the press time and the grab point; one outside only
        // clears the click flag. Either way, Master2D re-evaluates the selection.
        if (rect.Contains(Event.current.mousePosition))
        {
            _wasClicked = true;
            _clickTime = Time.realtimeSinceStartup;
            selectionPointAbsolute = Event.current.mousePosition;
            selectionPointRelative = selectionPointAbsolute - new Vector2(rect.x, rect.y);
            selectionRect = rect;
        }
        else
        {
            _wasClicked = false;
        }

        // update selection
        Master2D.UpdateSelection();
    }

    private void PerformEditorInteract()
    {
        Vector3 mPos = Event.current.mousePosition;
        Rect oldRect = rect;

        // The grab point decides the drag: within a manipulator border width of an edge resizes
        // that edge, otherwise the whole rect moves, keeping the grab offset. West wins over east
        // and south over north.
        bool west = selectionPointRelative.x <= Master2D.manipulatorStyle.border.left;
        bool east = selectionPointRelative.x >= selectionRect.width - Master2D.manipulatorStyle.border.right;
        bool south = selectionPointRelative.y <= Master2D.manipulatorStyle.border.bottom;
        bool north = selectionPointRelative.y >= selectionRect.height - Master2D.manipulatorStyle.border.top;

        // Each resized edge is clamped so the rect never shrinks below the two borders combined.
        // Example: borders 10 and 10, selectionRect x 100 width 200, grabbed at x 105, dragged to
        // 300: candidate xMin 295 is clamped to 300 - 20 = 280.
        if (west)
            rect.xMin = Mathf.Min(rect.xMax - (Master2D.manipulatorStyle.border.left + Master2D.manipulatorStyle.border.right), selectionRect.xMin + mPos.x - selectionPointAbsolute.x);
        else if (east)
            rect.xMax = Mathf.Max(rect.xMin + (Master2D.manipulatorStyle.border.left + Master2D.manipulatorStyle.border.right), selectionRect.xMax + mPos.x - selectionPointAbsolute.x);
        if (south)
            rect.yMin = Mathf.Min(rect.yMax - (Master2D.manipulatorStyle.border.top + Master2D.manipulatorStyle.border.bottom), selectionRect.yMin + mPos.y - selectionPointAbsolute.y);
        else if (north)
            rect.yMax = Mathf.Max(rect.yMin + (Master2D.manipulatorStyle.border.top + Master2D.manipulatorStyle.border.bottom), selectionRect.yMax + mPos.y - selectionPointAbsolute.y);
        if (!west && !east && !north && !south)
        {
            rect.x = mPos.x - selectionPointRelative.x;
            rect.y = mPos.y - selectionPointRelative.y;
        }

        // propagate changes
        UpdateChildren(oldRect, rect);
    }

    // for anchors and rotation
    public static Vector2 TransformToRect(Vector2 vec, Rect bbx)
    {
        // Maps a point into units where the rect spans 0 to 1 on each axis. Example: rect (100,
        // 50, 200, 100) and point (150, 100) give (0.25, 0.5). A zero width or height yields
        // infinite or NaN components.
        Vector2 newVec = new Vector2((vec.x - bbx.x) / bbx.width, (vec.y - bbx.y) / bbx.height);
        return newVec;
    }

    private float SetVal(float x)
    {
        // Snaps to 0, 0.5 or 1: up to 0.25 gives 0, below 0.75 gives 0.5, the rest gives 1; 0.3
        // gives 0.5.
        if (x <= 0.25f)
            return 0.0f;
        else if (x < 0.75f)
            return 0.5f;
        else
            return 1.0f;
    }

    private Vector2 GetAnchorValue(Vector2 click, PivotType type)
    {
        Vector2 val = new Vector2();
        // Any type other than fixedAlign or freeAlign, such as none, yields (0,0).
        if (type == PivotType.fixedAlign)
        {
            // Fixed alignment clamps the click into the rect and snaps each axis, so only nine
            // points are possible; free alignment keeps the raw click, even outside 0..1.
            val.x = SetVal(Mathf.Clamp01(click.x));
            val.y = SetVal(Mathf.Clamp01(click.y));
        }
        else if (type == PivotType.freeAlign)
        {
            val = click;
        }

        return val;
    }

    private void SetAnchor()
    {
        Vector2 click = TransformToRect(Event.current.mousePosition, rect);
        aspectSettings.anchor.anchorPoint = GetAnchorValue(click, aspectSettings.anchor.anchorType);
    }

    private void SetRotation()
    {
        Vector2 click = TransformToRect(Event.current.mousePosition, rect);
        if (Event.current.type == EventType.mouseDown || Event.current.type == EventType.mouseDrag)
        {
            // The right button places the pivot; the left button rotates around it.
            if (Event.current.button == 1)
            {
                rotation.pivot = GetAnchorValue(click, rotation.type);
            }
            else
            {
                Vector2 direction = Vector3.Normalize(click - rotation.pivot);

                // Each drag sets the angle to the mouse-down angle plus the unsigned angle between
                // the start and current directions, signed by the side of the perpendicular the
                // current direction lies on. Measuring from the base keeps drag events from
                // compounding.
                if (Event.current.type == EventType.mouseDown)
                {
                    baseVector = direction;
                    baseSide = Vector3.Cross(baseVector, Vector3.forward).normalized;
                    baseAngle = rotation.angle;
                }
                else
                {
                    // +1 = clockwise; -1 = counter-clockwise
                    float clockDirection = Vector2.Dot(baseSide, direction) > 0 ? -1 : 1;
                    rotation.angle = baseAngle + clockDirection * Vector3.Angle(direction, baseVector);
                }
            }
        }
    }

    private void UpdateNaming()
    {
        // The placeholder identifier produces a warning name; recording idHistory stops renaming
        // until the identifier changes again.
        if (identifier == "enter GUI element name here")
            name = "Element2D (REQUIRES IDENTIFIER)";
        else
            name = "Element2D (" + identifier + ")";
        idHistory = identifier;
    }

    private void DoInteraction()
    {
        #region modal check
        rotationMode = Event.current.alt;
        if (!rotationMode && Event.current.type == EventType.mouseDown && Event.current.button == 1)
        {
            anchorMode = true;
        }
        #endregion

        #region interaction
        // Anchor mode does nothing for an anchor of type none, so the right click falls through
        // to normal selection.
        if (selected && anchorMode && aspectSettings.anchor.anchorType != PivotType.none)
        {
            SetAnchor();
        }
        else if (selected && rotationMode)
        {
            SetRotation();
        }
        else
        {
            // Selection is re-checked only on mouse-down, and a drag moves or resizes only while
            // this element is the selection.
            if (Event.current.type == EventType.mouseDown)
            {
                CheckSelection();
            }
            if (selected)
            {
                if(Event.current.type == EventType.mouseDrag)
                    PerformEditorInteract();
            }
        }
        #endregion

        if (Event.current.type == EventType.mouseUp)
        {
            anchorMode = false;
        }
    }

    private void SetHoverState(bool state, float scale, float time)
    {
        // Stopping all coroutines on this component cancels any running scale animation, so the
        // new one starts from whatever currentScale was reached. Leaving the rect eases back to 1;
        // entering eases to the given scale.
        contained = state;
        
        // kill old coroutines
        StopAllCoroutines();
        StartCoroutine(ScaleTo(!state ? 1.0f : scale, time));
    }

    #region scale
    private System.Collections.IEnumerator ScaleTo(float to, float time)
    {
        // Eases currentScale from its value at the start to the target over the given real-time
        // seconds, one step per frame, then snaps to the target. A time of zero or less skips the
        // loop and sets the target at once.
        float now = Time.realtimeSinceStartup;
        float from = currentScale;

        while (Time.realtimeSinceStartup - now < time)
        {
            currentScale = Mathf.Lerp(from, to, (Time.realtimeSinceStartup - now) / time);
            yield return 1;
        }

        // catch-up
        currentScale = to;
    }

    private void CheckScaleMatrix(float scale, float time)
    {
        bool contains = rect.Contains(Event.current.mousePosition);
        if (contains != contained)
        {
            SetHoverState(contains, scale, time);
        }
    }

    private void SetScaleMatrix()
    {
        if (currentScale != 1.0f)
        {
            Vector2 scaleFactor = new Vector2(currentScale, currentScale);
            // Scales around the same normalized pivot used for rotation; a scale of exactly 1
            // leaves the GUI matrix untouched.
            Vector2 pivot = new Vector2(rect.x + rotation.pivot.x * rect.width, rect.y + rotation.pivot.y * rect.height);
            GUIUtility.ScaleAroundPivot(scaleFactor, pivot);
        }
    }
    #endregion

    public void SetGUIMatrix()
    {
        if (rotation.angle != 0.0f)
        {
            float angle = rotation.angle;
            Vector2 pivot = new Vector2(rect.x + rotation.pivot.x * rect.width, rect.y + rotation.pivot.y*rect.height);
            GUIUtility.RotateAroundPivot(angle, pivot);
        }
    }

    public void SetGUIMatrix(float scale, float time)
    {
        // Rotation is applied first, then the current scale, and only then the hover check, so a
        // newly started animation affects later frames rather than this one.
        SetGUIMatrix();
        SetScaleMatrix();
        CheckScaleMatrix(scale, time);
    }

    public void SetDepth()
    {
        GUI.depth = depth;
    }

    private void DrawContent()
    {
        SetDepth();
        SetGUIMatrix();

        switch (style)
        {
            case StyleType.image:
                if (content.image != null) // automatic scaling doesn't refresh history properly
                    GUI.DrawTexture(rect, content.image);
                break;

            default:
                GUI.Label(rect, content, Master2D.StyleEditor(this));
                break;
        }

        // Only a rotated draw changed GUI.matrix here, so the matrix is reset only in that case.
        if (rotation.angle != 0.0f)
            GUI.matrix = Matrix4x4.identity;
    }

    private void DrawIcon(Texture image, Vector2 pos, Color col)
    {
        // Centres the icon on a normalized point of rect; the colour set here stays on GUI.color
        // for later draws.
        Rect icon = new Rect(rect.x + pos.x * rect.width - image.width / 2, rect.y + pos.y * rect.height - image.height / 2, image.width, image.height);
        GUI.color = col;
        GUI.DrawTexture(icon, image);
    }

    private void DrawTable()
    {
        // Table lines are drawn in 30% white when there is at least one column or row;
        // UpdateArrays runs before the width and height arrays are read.
        if (tableSettings.columns > 0 || tableSettings.rows > 0)
        {
            GUI.color = new Color(1f, 1f, 1f, 0.3f);

            tableSettings.UpdateArrays();
            for (int ii = 0; ii < tableSettings.columnWidths.Length; ii++)
            {

                GUIStyle style = Master2D.lineStyle;
                float w = style.normal.background.width;
                // Each column line is a box as wide as the line texture, centred on the column's
                // normalized x, spanning normalized y 0 to 1.
                Vector2 p0 = new Vector2(tableSettings.columnWidths[ii], 1);
                Vector2 pp = Aspect.TransformFromRect(p0, rect);
                Vector2 p1 = new Vector2(tableSettings.columnWidths[ii], 0);
                Vector2 p = Aspect.TransformFromRect(p1, rect);

                Rect r = new Rect(p.x - w / 2, p.y, w, pp.y - p.y);
                GUI.Box(r, "", style);
            }

            for (int ii = 0; ii < tableSettings.rowHeights.Length; ii++)
            {
                GUIStyle style = Master2D.lineStyle;
                float h = style.normal.background.width;
                Vector2 p1 = new Vector2(0, tableSettings.rowHeights[ii]);
                Vector2 p = Aspect.TransformFromRect(p1, rect);
                Vector2 p2 = new Vector2(1, tableSettings.rowHeights[ii]);
                Vector2 pp = Aspect.TransformFromRect(p2, rect);

                Rect r = new Rect(p.x, p.y - h / 2, pp.x - p.x, h);
                GUI.Box(r, "", style);
            }
        }
    }

    private void DrawBorder()
    {
        // Selected, unlocked elements show the resize frame plus the icons for each non-none pivot
        // type. Locked ones get a red tint if selected, or a faint white one otherwise, which also
        // colours the border box.
        if (selected && !lockPosition)
        {
            GUI.Box(rect, "", Master2D.manipulatorStyle);
            if (rotation.type != PivotType.none)
                DrawIcon(Master2D.pivotIcon, rotation.pivot, Master2D.pivotColor);
            if (aspectSettings.anchor.anchorType != PivotType.none)
                DrawIcon(Master2D.anchorIcon, aspectSettings.anchor.anchorPoint, Master2D.anchorColor);
        }
        else
        {
            if (lockPosition)
            {
                if (selected)
                {
                    GUI.color = new Color(1, 0, 0, 0.4f);
                }
                else
                {
                    GUI.color = new Color(1, 1, 1, 0.2f);
                }
            }

            GUI.Box(rect, "", Master2D.borderStyle);
        }

        DrawTable();
    }

    private void DoRendering()
    {
        DrawContent();
        DrawBorder();
    }

    private void UpdateScaling()
    {
        Rect r = rect;
        // imageHistory is recorded even for a null image, so the autoScale check stops firing
        // until the image changes. A non-null image sets rect to its pixel size and keeps x and y.
        imageHistory = content.image;

        if (content.image != null) // automatic scaling doesn't refresh history properly
        {
            rect.width = imageHistory.width;
            rect.height = imageHistory.height;

            // adjust rect for correct coordinate transformation
            UpdateChildren(r, rect);
        }
    }

    /// <summary>
    /// Naming and auto-scaling run before the hide check, so hidden elements still track their
    /// identifier and image. A locked element skips interaction and the graphic refresh but is
    /// still drawn.
    /// </summary>
    private void ExecuteEditorMode()
    {
        // return if thumbnails are off
        if (Master2D.hide)
            return;

        // update mode
        if (autoName && identifier != idHistory)
            UpdateNaming();
        if (autoScale && imageHistory != content.image)
        {
            UpdateScaling();
        }
        if (hide)
            return;

        if (!lockPosition)
            DoInteraction();

        // drawing of editor stuff
        DoRendering();
        if (!lockPosition)
        {
            // update graphic
            RefreshGraphic();
        }
    }

    public void OnResolutionChanged(int oldWidth, int oldHeight)
    {
        #region convert rect
        // The stored screen size forms the old context and the current screen size the new one.
        Rect oldContext = new Rect(0, 0, screenWidth, screenHeight);
        Rect newContext = new Rect(0, 0, Screen.width, Screen.height);

        OnResolution(oldContext, newContext);
        #endregion
    }

    private void OnResolution(Rect oldContext, Rect newContext)
    {
        #region update rect
        Rect oldRect = rect;
        // Children are converted using this element's old and new rect as their contexts; the
        // current screen size is stored afterwards for the next change.
        rect = aspectSettings.ConvertRectToNewContext(rect, oldContext, newContext);
        UpdateChildren(oldRect, rect);
        #endregion

        #region screen info
        screenWidth = Screen.width;
        screenHeight = Screen.height;
        #endregion
    }

    private void UpdateChildren(Rect oldContext, Rect newContext)
    {
        // Only direct children are visited; deeper levels are reached because each child's
        // OnResolution calls UpdateChildren in turn. A child without Element2D stops propagation
        // into its own subtree.
        foreach (Transform tran in transform)
        {
            Element2D element = (Element2D)tran.GetComponent(typeof(Element2D));

            if (element != null)
                element.OnResolution(oldContext, newContext);
        }
    }

    public void SetRect(Rect r)
    {
        Rect oldRect = rect;

        rect = r;

        UpdateChildren(oldRect, rect);
    }

    void OnGUI()
    {
        if (!Application.isPlaying)
        {
            ExecuteEditorMode();
        }
    }
}
