/*
 * Spins the target about its vertical axis while the user drags inside the "BATBOT ROTATE AREA"
 * rectangle, drawing cursorIcon while hovering. The system cursor shows only when the pointer is
 * neither hovering nor dragging, and Escape forces it back. The component disables itself when
 * CustomizeMenu.runAsInit is set.
 */
using UnityEngine;

public class MenuControls : MonoBehaviour {
	public Texture2D cursorIcon;
	public GameObject target;
	private bool inside=false;
	private bool dragging=false;
	
	// Use this for initialization
	void Start () {
		if (CustomizeMenu.runAsInit)
		{
			this.enabled=false;
			return;
		}
		target.BroadcastMessage("SetControls", false, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnDrag(bool drag) {
		dragging=drag;
		Screen.showCursor=!dragging && !inside;
	}
	
	void OnHover(bool ins) {
		inside = ins;
		Screen.showCursor=!dragging && !inside;
	}
	
	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape) && !Screen.showCursor)
			Screen.showCursor=true;
	}
	
	void OnGUI() {
		if (dragging && Event.current.type==EventType.MouseUp)
			OnDrag(false);
		// Hover and press are checked outside Repaint, so each input event updates the state once.
		if (Event.current.type!=EventType.Repaint) {
			bool contains = Master2D.Rectangle("BATBOT ROTATE AREA").Contains(Event.current.mousePosition);
			if (contains!=inside)
				OnHover(!inside);
			if (contains && Event.current.type==EventType.MouseDown)
				OnDrag(true);
		}
		if (dragging && Event.current.type==EventType.MouseDrag) {
			// Scaled by frame time: a 10-pixel delta at 0.02 s turns -4 degrees.
			target.transform.Rotate(0, -Event.current.delta.x*Time.deltaTime*20, 0);
		}
		if (inside && !dragging) {
			Rect cursorRect = new Rect(Event.current.mousePosition.x-cursorIcon.width*0.5f, Event.current.mousePosition.y-cursorIcon.height*0.5f, cursorIcon.width, cursorIcon.height);
			GUI.DrawTexture(cursorRect, cursorIcon);
		}
	}
}
