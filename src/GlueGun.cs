using UnityEngine;

public class GlueGun : ActivatedInventoryItem {

	protected GlueGunLauncher gg;
	protected PlayerCombat pc;
		
	//PUT TO SLEEP ON ACTIVATION
	protected override void OnActivate(){
		player.SendMessage("FireGlueGun");
		
		//DESTROY GLUEGUN MODEL
		Utils.SafeDestroy(gameObject);
	}
	
	//FIRE THE GLUE GUN!
	void Fire(){
		
		//GLUE GUN HITDATA
		Camera cam = Camera.main;
		Ray r = cam.ViewportPointToRay(new Vector2(0.5f, 0.5f));
		RaycastHit hit;
		// Casts from the screen centre, ignoring the layers in pc.ignoreLayers, up to the glue gun
		// range.
		bool hitGlueGun = Physics.Raycast(r, out hit, this.gg.range, ~pc.ignoreLayers.value);
		// On a miss, the launch point sits aimRange along the aim ray.
		Vector3 launchPoint = r.origin + r.direction * pc.aimRange;
		
		//HIT OR MISS
		if(hitGlueGun){
			gg.OnHit(hit);
		}else{
			gg.OnMiss(launchPoint);
		}
	}
	
	//AFTER EXPIRE
	void Expire(){
		Utils.SafeDestroy(gameObject);
	}
}
