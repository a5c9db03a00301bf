// Stand-in of the ColorCorrectionEffect image effect (an outside add-on of the engine's standard assets, not the project's own code), written from its callers in src/. Draws nothing.
using UnityEngine;

public class ColorCorrectionEffect : ImageEffectBase
{
	public Texture textureRamp;
}
