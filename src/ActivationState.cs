/// <summary>
/// A two-value activate or deactivate choice; activate is the default 0.
/// </summary>
public enum ActivationState {
	activate,
	deactivate
}
