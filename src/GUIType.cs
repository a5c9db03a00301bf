/// <summary>
/// Kinds of GUI element.  These include statusbar, crosshair, message, popup and hud.
/// </summary>
public enum GUIType {
	/// <summary>
	/// Kind of GUI element.
	/// </summary>
	statusbar,
	crosshair,
	message,
	popup,
	hud
}
