/*
 * Forwards camera pre-cull and post-render callbacks to the CharacterShadow component on the
 * parent transform.
 */
using UnityEngine;

[AddComponentMenu("")]
public class CharacterShadowHelper : MonoBehaviour {
	private CharacterShadow shadow;
	void Start ()
	{	
		shadow = (CharacterShadow)transform.parent.GetComponent( typeof(CharacterShadow) );
	}
	
	void OnPreCull ()
	{	
		shadow.OnPreCull ();
	}
	
	void OnPostRender ()
	{	
		shadow.OnPostRender ();
	}
}
