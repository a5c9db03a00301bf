/*
 * Draws health and, while shield is above zero, shield bars over a named bone, or this transform
 * if none matches, reading a CharacterStatus in this object or its children. It disables itself in
 * Start and draws only after being enabled again.
 */
using UnityEngine;

public class EnemyStatusBar : MonoBehaviour {
	
	public Texture2D backImage;
	public Texture2D frontImageHealth;
	public Texture2D frontImageShield;
	
	public GUIStyle focusRect;
	public float heightOffset;
	public float shieldOffset;
	
	public string connectToBone;
	
	public Vector2 pixelSize;
	
	Transform bone;
	CharacterStatus status;
	void Start ()
	{
		enabled = false;
		
		GameObject findBone = Utils.Find(gameObject, connectToBone);
		if(findBone != null)
		{
			bone = findBone.transform;
		}
		else
		{
			bone = transform;
		}
		
		status = transform.GetComponentInChildren<CharacterStatus>();
	}
	
	void DrawBar(Vector3 loc, Texture2D front, float frac)
	{
		GUI.depth = GUIDepthManager.GetDepth(GUIType.statusbar);
	
		// GUI y runs downward, so the bottom-up screen y is flipped; the rect is centred on loc
		// and the front texture is cut to frac of the width.
		Rect pos = new Rect(loc.x-pixelSize.x*0.5f,Screen.height - (loc.y-pixelSize.y*0.5f), pixelSize.x, pixelSize.y);
		GUI.DrawTexture(pos, backImage);
		pos.width = pos.width * frac;
		GUI.DrawTexture(pos, front);
	}
	
	
	void OnGUI () 
	{
		if(Event.current.type== EventType.Repaint && status.health > 0)
		{
			Vector3 pos = Camera.main.WorldToScreenPoint(bone.position);
			// Positive z means the bone is in front of the camera; behind it nothing is drawn.
			if(pos.z > 0)
			{
				pos.x = Mathf.Floor(pos.x);
				pos.y = Mathf.Floor(pos.y) + heightOffset;
				DrawBar(pos, frontImageHealth, Mathf.Clamp01(status.health/status.maxHealth));
					
				if(status.shield > 0)	
				{
					pos.y = Mathf.Floor(pos.y) + pixelSize.y + shieldOffset;
					DrawBar(pos, frontImageShield, Mathf.Clamp01(status.shield/status.maxShield));
				}
				
			}
		}
	}
}
