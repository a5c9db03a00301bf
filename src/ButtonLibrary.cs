/*
 * Draws immediate-mode GUI buttons whose background plays a sprite-sheet animation on hover and on
 * press, with a sound for each. Start copies the inspector settings into static fields and cuts
 * both sheets into frame arrays, so the static SmallButton overloads work only after one instance
 * has started. Every button shares that one instance, which holds a single frame counter, a single
 * pair of state flags and a single current rectangle. The button that last entered hover or press
 * owns the animation. The overloads resolve named rectangles through Master2D and all end in the
 * four-argument SmallButton.
 */
using UnityEngine;
using System.Collections;
using System;

public class ButtonLibrary : MonoBehaviour {
	
	public Texture2D smallButtonMouseOverAnim;
	public Texture2D smallButtonPressedAnim;
	public GUIStyle textStyle;
	public GUIStyle textStyleMouseOver;
	public GUIStyle textStylePressed;
	
	public int mouseOverWidth = 1;
	public int mouseOverHeight = 8;
	public int pressedWidth = 1;
	public int pressedHeight = 8;
	public float mouseOverFrequency = 0.1f;
	public float pressedFrequency = 0.1f;
	public string pressSound = "buttonpress";
	public string mouseOverSound = "buttonmouseover";
	
	private static Texture2D[] mouseOver;
	private static Texture2D[] pressed;
	private static int moWidth;
	private static int moHeight;
	private static int pWidth;
	private static int pHeight;
	private static float moFreq;
	private static float pFreq;
	
	public static GUIStyle style;
	public static GUIStyle moStyle;
	public static GUIStyle pStyle;
	
	private static ButtonLibrary instance;
	
	/// <summary>
	/// Rectangle of the button that owns the running animation; SetNormal resets state only when
	/// the same rectangle asks.
	/// </summary>
	private Rect? currentRect = null;
	
	private bool isPressed;
	private bool isHovering;
	
	/// <summary>
	/// Index into whichever frame array is being drawn; the coroutines write it and DrawBGTexAnim
	/// reads it.
	/// </summary>
	private int frame;
	
	private ManagedClip moClip;
	private ManagedClip pClip;
	
	public static ButtonLibrary Instance {
		get {
			return instance;
		}
	}
	
	void Start () {
		if (Instance != null)
		{
			// An instance already registered is kept, but this one still copies its own settings
			// into the statics below.
			instance = Instance;
		}
		else
		{
			instance = this;
		}		
		
		moClip = ManagedAudio.GetClip(mouseOverSound);
		pClip = ManagedAudio.GetClip(pressSound);
		
		moFreq = mouseOverFrequency;
		pFreq = pressedFrequency;
		moWidth = mouseOverWidth;
		moHeight = mouseOverHeight;
		pWidth = pressedWidth;
		pHeight = pressedHeight;
		mouseOver = Utils.SplitSpriteSheet(moWidth, moHeight, smallButtonMouseOverAnim);
		pressed = Utils.SplitSpriteSheet(pWidth, pHeight, smallButtonPressedAnim);
		
		style = textStyle;
		moStyle = textStyleMouseOver;
		pStyle = textStylePressed;
		
		currentRect = null;
	}

	
	
	public static bool SmallButton(string s, GUIContent content)
	{
		Rect r = Master2D.Rectangle(s);
		return SmallButton(r, r, content, false);
	}
	
	public static bool SmallButton(string s, GUIContent content, bool forceHighlight)
	{
		Rect r = Master2D.Rectangle(s);
		return SmallButton(r, r, content, forceHighlight);
	}
	
	public static bool SmallButton(Rect r, GUIContent content)
	{
		return SmallButton(r, r, content, false);
	}
	
	public static bool SmallButton(string s, string click, GUIContent content)
	{
		return SmallButton(Master2D.Rectangle(s), Master2D.Rectangle(click), content, false);
	}
	
	public static bool SmallButton(Rect r, Rect click, GUIContent content)
	{
		return SmallButton(r, click, content, false);
	}
	
	private static void DrawBGTexAnim(Rect r, Texture[] tex)
	{
		GUI.DrawTexture(r, tex[instance.frame]);
	}
	
	/// <summary>
	/// On Repaint it only draws. It picks pressed, hover or idle art, calls the matching Set method
	/// and returns false. On every other event it places an invisible GUI.Button over click and
	/// returns that result, so clicks come from input events, not repaints. r is where the art goes
	/// and click is the hit area. forceHighlight draws the button as hovered without the mouse.
	/// </summary>
	public static bool SmallButton(Rect r, Rect click, GUIContent content, bool forceHighlight)
	{
		if(Event.current.type == EventType.Repaint)
		{
			bool mouseOver = click.Contains(Event.current.mousePosition) || forceHighlight;
			bool pressed = mouseOver && Input.GetMouseButton(0);
			
			if(pressed)
			{
				instance.SetPressed(r);
				DrawBGTexAnim(r, ButtonLibrary.pressed);
				GUI.Label(r, content, pStyle);
			}else if(mouseOver)
			{
				instance.SetHover(r);
				DrawBGTexAnim(r, ButtonLibrary.mouseOver);
				GUI.Label(r, content, moStyle);
			}else
			{
				instance.SetNormal(r);
				// The idle look is the first hover frame, shown still.
				GUI.DrawTexture(r, ButtonLibrary.mouseOver[0]);
				GUI.Label(r, content, style);
			}
		}else
		{
			return GUI.Button(click, "", GUIStyle.none);
		}
		
		return false;
	}
	
	IEnumerator AnimatePress()
	{
		// With the default 1×8 sheet, frame steps through 0 to 7. Each step is held until a new
		// 0.03 timer expires while time is not paused, and the last frame then stays.
		for(int i = 0; i < pWidth*pHeight; i++)
		{
			TimerReal timeOut = new TimerReal(0.03f);
			frame = i;
			while(Time.timeScale == 0.0f || !timeOut.expired)
				yield return null;
		}
	}
	
	IEnumerator AnimateHover()
	{
		for(int i = 0; i < moWidth*moHeight; i++)
		{
			TimerReal timeOut = new TimerReal(0.02f);
			frame = i;
			while(Time.timeScale == 0.0f || !timeOut.expired)
				yield return null;
		}
	}	

	private void SetHover(Rect r)
	{
		if(!isHovering)
		{
			currentRect = r;
			StopCoroutine("AnimatePress");
			if(!isPressed)
			{
				moClip.PlayOnce();
				StartCoroutine("AnimateHover");
			}
			else
				frame = moWidth*moHeight-1;
			isHovering = true;
			isPressed = false;
		}
	}
	
	private void SetPressed(Rect r)
	{
		if(!isPressed)
		{
			currentRect = r;
			StopCoroutine("AnimateHover");
			pClip.PlayOnce();
			StartCoroutine("AnimatePress");
			isPressed = true;
			isHovering = false;
		}
	}
	
	private void SetNormal(Rect r)
	{
		if(isPressed || isHovering)
		{
			// Buttons not under the mouse also call this on every repaint; the rectangle check
			// keeps them from stopping the hovered button's animation.
			if(currentRect == r)
			{
				currentRect = null;
				StopCoroutine("AnimateHover");
				StopCoroutine("AnimatePress");
				isPressed = false;
				isHovering = false;
			}
		}
	}
}
