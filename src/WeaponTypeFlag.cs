/// <summary>
/// Coarse flags that identify many given specific weapon characteristics governing use.
/// Mostly used in the CTC system.
/// </summary>
[System.FlagsAttribute]
public enum WeaponTypeFlag {
	none		= 0x0,
	closeRange	= 0x1,
	highDamage	= 0x2,
	highAccuracy= 0x4,
 	longRange	= 0x8,
	/// <summary>
	/// all equals 0xF, the union of every single flag.
	/// </summary>
	all 		= closeRange|highDamage|highAccuracy|longRange
}
