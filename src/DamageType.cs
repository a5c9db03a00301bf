/// <summary>
/// Eight damage kinds, numbered 0 to 7 in order; none is the default 0.
/// </summary>
public enum DamageType {
	none,
	melee,
	machinegun,
	sniper,
	explosion,
	poison,
	laser,
	sword
}
