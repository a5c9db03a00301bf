/// <summary>
/// Two laser kinds, deadly or blocking; deadly is the default 0.
/// </summary>
public enum LaserType
{
	deadly,
	blocking
}
