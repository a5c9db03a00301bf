// Stand-in of the CharacterShadow blob-shadow add-on (an outside add-on, not the project's own code), written from its callers in src/. Draws nothing.
using UnityEngine;

public class CharacterShadow : MonoBehaviour
{
	// Called by CharacterShadowHelper from its camera's render callbacks.
	public void OnPreCull()
	{
	}

	public void OnPostRender()
	{
	}
}
