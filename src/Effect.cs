/// <summary>
/// Holds a single effect, Pulse, which is therefore also the default value.
/// </summary>
public enum Effect {
	Pulse,
}
