/// <summary>
/// Two laser zap colours, blue or red; blue is the default 0.
/// </summary>
public enum LaserZapType
{
	blue,
	red
}
