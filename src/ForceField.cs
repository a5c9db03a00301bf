using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ForceField : ActivatedInventoryItem {
	public float damage = 10;
	public float damageInterval = 0.5f;

	private bool _firing;
	/// <summary>
	/// Setting this both toggles shield visibility and starts or stops the damage loop, so assign
	/// it rather than _firing.
	/// </summary>
	bool firing {
		get {
			return _firing;
		}
		set {
			_firing = value;
			
			//turn on the shield
			foreach(Renderer shieldRenderer in shieldRenderers){
				shieldRenderer.enabled = value;
			}
			
			if(_firing){
				StartCoroutine("DamagePenetrators");
			}else{
				StopCoroutine("DamagePenetrators");
			}
		}
	}
	
	Renderer[] shieldRenderers;
	Color baseColor;
	List<CharacterStatus> penetrators;
	Vector3 scale;
	
	protected override void OnAwake () {
		shieldRenderers = GetComponentsInChildren<Renderer>();
		// Requires at least one child Renderer, or indexing [0] throws.
		baseColor = shieldRenderers[0].material.color;
		penetrators = new List<CharacterStatus>();
		// Assigned after penetrators exists; the setter hides the shield and stops the damage
		// loop.
		firing = false;
		scale = transform.localScale;	
	}
	
	//ACTIVATE THE SHIELD!
	protected override void OnActivate(){
		firing = true;
		
		//SCALE SHIELD IN FROM 0
		StartCoroutine("ScaleIn");
		
		//TIMER UNTIL SHIELD EXPIRES
		Invoke("Expire", this.duration);
	}
	
	IEnumerator ScaleIn(){
		yield return 1;
	}
	
	//TIME TO REMOVE THE SHIELD
	void Expire(){
		
		//DISSOLVE THE SHIELD
		StartCoroutine("FadeOut");
	}
	
	IEnumerator FadeOut(){
		yield return 1;
		firing = false;
		Utils.SafeDestroy(gameObject);
	}
	
	CharacterStatus GetCharacterStatus(Collider c){
		
		//FIND THE ENEMY WITH STATUS
		LayerMask enemyLayerMask = Utils.GetLayer("Enemy");
		int enemyLayer = Utils.ToLayerNumber(enemyLayerMask);
		// Climbs from the hit collider to the parent on the Enemy layer, so colliders on child
		// bones count for that enemy.
		GameObject o = Utils.GetGameObjectWithLayerInParents(c.transform, enemyLayer);
		
		//IF WE FOUND A GAMEOBJECT WITH STATUS
		if (o != null){
			return o.GetComponentInChildren<CharacterStatus>();
		}
		
		//OTHERWISE NOTHING
		return null;
	}
	
	//WHEN A RIGIDBODY ENTERS SHIELD TRIGGER
	void OnTriggerEnter(Collider c){
		CharacterStatus s = GetCharacterStatus(c);
		if(s != null){
			// An enemy with several colliders entering is added once per collider and so is
			// damaged that many times each interval.
			penetrators.Add(s);
		}
	}
	
	//WHEN A RIGIDBODY LEAVES SHIELD TRIGGER
	void OnTriggerExit(Collider c){
		CharacterStatus s = GetCharacterStatus(c);
		if(s != null){
			penetrators.Remove(s);
		}
	}
	
	//DAMAGE OR REMOVE ALL IN THE TRIGGER
	IEnumerator DamagePenetrators(){
		yield return 1;
		while(true){
			
			//IF ANYONE DID ENTER!
			foreach(CharacterStatus s in penetrators){
				// Null check skips entries whose CharacterStatus was destroyed while still listed.
				if(s != null) s.Damage(damage);
				
			}
			// Every listed enemy takes damage once per damageInterval, e.g. 10 every 0.5s is 20
			// per second.
			yield return new WaitForSeconds(damageInterval);
		}
	}
}
