/*
 * Runs a single-use shield cycle. Activate places and shows the shield, and IgnoreColliders waits
 * a frame and starts AnimateIn, which animates scale and shader values for activeTime and then
 * hides the shield. RechargeSound and FinishRecharge then play the recharge audio over cooldown
 * before the object deactivates. running stays true for the whole cycle, so an Activate during it
 * only plays the unavailable sound and a message; shielded is true only during the active phase
 * and picks which message is shown. remaining is replaced with a new Timer for the active phase
 * and again for the recharge phase.
 */
using UnityEngine;
using System.Collections;

public class BatbotShield : MonoBehaviour {
	
	public Timer remaining;
	public bool shielded=false;
	private bool running=false;
	
	public float scaleInTime = 0.3f;
	public float scaleBackTime = 0.2f;
	public float postFadeTime = 0.1f;
	
	public float topScale = 1.2f;
	
	public float scaleInAlpha = 0.6f;
	public float scaleBackAlpha = 0.8f;
	
	public float activeTime = 5.0f;
	public float cooldown = 5.0f;
	
	private Collider col;
	
	private ManagedClip clip_shieldSound;
	private ManagedClip clip_shieldUnavailable;
	private ManagedClip clip_recharge;
	private ManagedClip clip_rechargeLoop;
	
	public string shieldSound_id = "shieldactive";
	public string shieldUnavailable_id = "shieldunavailable";
	public string shieldRecharging_id = "shieldrecharging";
	public string shieldRechargingLoop_id = "shieldrechargingloop";
	public float chargeSoundVolume = 1.0F;
	
	Color baseColor;
	float baseRate;
	float baseUV;
	
	Translator trans;
	
	AudioSource rech;
		
	/// <summary>
	/// Caches the material's starting colour, _Rate and _UVScale, which the animation lerps from.
	/// </summary>
	void Awake() {		
		baseColor = renderer.material.color;
		baseRate = renderer.material.GetFloat("_Rate");
		baseUV = renderer.material.GetFloat("_UVScale");
	}
	
	/// <summary>
	/// Called once by the status bar that owns it: looks up the sounds and the HUD texts, then
	/// leaves the player's hierarchy, so a placed shield stays where it stands, and hides until
	/// Activate.
	/// </summary>
	public void Initialize() {
		clip_shieldSound = ManagedAudio.GetClip(shieldSound_id);
		clip_shieldUnavailable = ManagedAudio.GetClip(shieldUnavailable_id);
		clip_recharge = ManagedAudio.GetClip(shieldRecharging_id);
		clip_rechargeLoop = ManagedAudio.GetClip(shieldRechargingLoop_id);
		
		trans = Languages.GetTranslator("weapons");
		
		transform.parent = null;
		this.gameObject.SetActiveRecursively(false);
	}
	
	IEnumerator IgnoreColliders() {
		// Waits one frame after activation before caching the child collider and starting the
		// animation.
		yield return null;
		if(col == null) {
			col = this.GetComponentInChildren<Collider>();
		}
		StartCoroutine("AnimateIn");
	}

	public void Activate(Vector3 pos, Quaternion rot) {
		if(!running) {
			transform.position = pos;
			transform.rotation = rot;
			
			this.gameObject.SetActiveRecursively(true);
			Show(true);
			
			StartCoroutine("IgnoreColliders");
		}
		else {
			clip_shieldUnavailable.PlayOnce();
			if(shielded) {
				InGameHUD.instance.SetMessage(trans.Translate("ShieldActive"), Color.red);
			}
			else {
				InGameHUD.instance.SetMessage(trans.Translate("ShieldRecharging"), Color.red);
			}
		}
		
	}
	
	void Show(bool on) {
		foreach(Renderer r in GetComponentsInChildren<Renderer>()) r.enabled = on;
		foreach(Collider c in GetComponentsInChildren<Collider>()) c.enabled = on;
	}
	
	IEnumerator AnimateIn() {
		running = true;
		shielded = true;
		clip_shieldSound.PlayOnce();
		var timer = remaining = new Timer(activeTime);
		// counter counts down separately by frame time, so loop below is the elapsed seconds since
		// the shield appeared.
		var counter = timer.remaining;
		var oversize = scaleInTime + scaleBackTime + postFadeTime;
		
		Color inColor = baseColor;
		Color outColor = baseColor;
		Color inT = baseColor;
		Color outT = baseColor;
		
		var inSize = Vector3.one * topScale;
		var outSize = Vector3.one * topScale;
		
		inColor.a *= scaleInAlpha;
		outColor.a *= scaleBackAlpha;
		
		inT.a = baseColor.a;
		outT.a = baseColor.a;
		
		while(!timer.expired) {
			yield return null;
			counter -= Time.deltaTime;
			
			float loop = activeTime - counter;
			
			if(loop < scaleInTime) {
				// First phase shrinks from topScale to 1 while raising _Rate to three times its
				// base; with scaleInTime 0.3 and loop 0.15, tf is 0.5 and the scale is 1.1.
				var tf = loop / scaleInTime;
				
				transform.localScale = Vector3.Lerp(inSize, Vector3.one, tf);				
				renderer.material.SetColor("_innerColor", Color.Lerp(inColor, outColor, tf));
				renderer.material.SetFloat("_Rate", Mathf.Lerp (baseRate, baseRate*3, tf));
				
			}
			else if(loop < scaleInTime + scaleBackTime) {
				var tf = (loop - scaleInTime) / scaleBackTime;
				// Second phase grows back to topScale, fades the inner colour to the base colour
				// and doubles _UVScale.
				transform.localScale = Vector3.Lerp(Vector3.one, outSize, tf);
				
				renderer.material.SetColor("_innerColor", Color.Lerp(outColor, outT, tf));
				renderer.material.SetFloat("_UVScale", Mathf.Lerp (baseUV, baseUV*2.0f, tf));
			}
			else if(loop < scaleInTime + scaleBackTime + postFadeTime) {
				var tf = (loop - scaleInTime - scaleBackTime) / postFadeTime;
				transform.localScale = Vector3.Lerp(outSize, Vector3.one, tf);
				renderer.material.SetColor("_innerColor", Color.Lerp(outT, Color.clear, tf));
			}
			else if(loop < oversize) {
				renderer.material.SetFloat("_Rate", Mathf.Lerp (baseRate*3, baseRate*0.5f, (loop - scaleInTime - scaleBackTime - postFadeTime)/(oversize - scaleInTime - scaleBackTime - postFadeTime)));
			}
		}
		
		// Hide; deactivating the object here would end this coroutine
		Show(false);
		// Cleared so the next activation looks the collider up again.
		col = null;
		
		// Handle recharge timing
		yield return new WaitForSeconds(0.1f);
		shielded = false;
		
		yield return null;
		
		StartCoroutine("RechargeSound");
	}
	
	void OnCollisionEnter(Collision c) {
		Debug.Log (c.collider.gameObject.name);
	}
	
	
	IEnumerator RechargeSound() {
		// Spans the recharge clip, the cooldown and one extra second, matching the recharge
		// sequence that follows.
		remaining = new Timer(clip_recharge.clip.length + cooldown + 1f);
		clip_recharge.PlayOnce();
		yield return new WaitForSeconds(clip_recharge.clip.length);		
		rech = clip_rechargeLoop.PlayLooping();
		// FinishRecharge starts only after the one-shot clip ends, so the cooldown counts from the
		// start of the loop.
		StartCoroutine("FinishRecharge");
	}
	
	IEnumerator FinishRecharge() {
		yield return new WaitForSeconds(cooldown);
		// Prompt finish recharging and fade out recharging sound
		
		StopCoroutine("RechargeSound");
		
		// Yielded so CleanUp frees the looping source only after the fade.
		yield return clip_rechargeLoop.channel.FadeSingleSource(clip_rechargeLoop, rech, 1.0f, 0.0f, 1.0f);
		
		clip_rechargeLoop.CleanUp(rech);
		
		// Let the player know by message
		InGameHUD.instance.SetMessage(trans.Translate("ShieldRecharged"), Color.white);
		ManagedAudio.GetClip("batbotnotifymessage").PlayOnce();
		
		running = false;
		// Clearing running lets the next Activate succeed, and that call reactivates the object.
		this.gameObject.active = false;
	}
}
