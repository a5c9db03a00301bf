/// <summary>
/// Wrapping mode of a style image: clamped or repeated.
/// </summary>
public enum StyleWrap { clamp, repeat }
