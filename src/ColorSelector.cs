/// <summary>
/// An internal selector for none, hue or lightness, with explicit values 0 to 2.
/// </summary>
internal enum ColorSelector
{
    none = 0,
    hue = 1,
    lightness = 2
}
