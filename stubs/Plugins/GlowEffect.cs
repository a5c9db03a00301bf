// Stand-in of the GlowEffect image effect (an outside add-on of the engine's standard assets, not the project's own code), written from its callers in src/. Draws nothing.
using UnityEngine;

public class GlowEffect : MonoBehaviour
{
	// Would draw source with glow added into destination.
	public void AddGlow(RenderTexture source, RenderTexture destination)
	{
	}
}
