/// <summary>
/// A callback that receives the Eyes of an acquired target.
/// </summary>
public interface Targeter {
	void OnTargetAcquired(Eyes target);
}
