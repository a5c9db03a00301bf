/*
 * Places a HUD camera in a named Master2D rectangle every frame and hands its bars to the player's
 * status bar.
 */
using UnityEngine;

public class HUDCamera : MonoBehaviour {
	
	public string rectangle;
	public Transform redBar;
	public Transform blueBar;
	public int depth;
	
	void Start () {
		camera.depth = depth;
		PlayerStatusBar psb = GameObject.FindWithTag("Player").GetComponent<PlayerStatusBar>();
		psb.blueBar = blueBar;
		psb.redBar = redBar;
	}
	
	void Update () {
		Rect r = Master2D.Rectangle(rectangle);
		// GUI rectangles count y from the top and pixelRect counts from the bottom: screen height
		// 600, y 20 and height 100 give 480.
		r.y = Screen.height-r.y-r.height;
		camera.pixelRect = r;
	}
}
