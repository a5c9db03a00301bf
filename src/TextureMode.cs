using UnityEngine;

/// <summary>
/// Texture wrapping mode used in the generation of two dimensional textures.
/// </summary>
public enum TextureMode { wrapDistance,	wrapX , wrapY }
