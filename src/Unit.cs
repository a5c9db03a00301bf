/// <summary>
/// Distance units, meters or feet; meters is the default 0.
/// </summary>
public enum Unit {
	meters,
	feet
}
