/// <summary>
/// Picks whether an animation plays once or loops; once is the default.
/// </summary>
public enum AnimMode {
	once,
	loop
}
