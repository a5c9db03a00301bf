/// <summary>
/// An activate or deactivate choice in the same order as ActivationState; activate is 0.
/// </summary>
public enum PerformAction {
	activate,
	deactivate
}
