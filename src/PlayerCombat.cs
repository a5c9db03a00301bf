/*
 * Runs the player's weapon fire, weapon switching, overheating and crosshair. Start keeps only the
 * child weapons listed in WeaponEditor.currentWeapons, in that list's order, and gives each one a
 * Cooldown. A repeating timer then cools every weapon. Update turns mouse, scroll and number-key
 * input into the Shoot coroutine or a weapon change. Each shot raycasts from the screen centre and
 * adds heat through UpCooldown. Once heat passes the threshold, a block timer stops fire until
 * UpdateCooldowns sees it clear. NotifyHeatState then reports the change and restarts fire if the
 * button is still held.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 

public class PlayerCombat : MonoBehaviour, CombatScript{
	public Texture2D		defaultCrossHair;
	public Texture2D		overheatedCrosshair;
	public LayerMask 		ignoreLayers;	
	public LayerMask		megaJumpIgnore;
	
	private CombatMode		stanceMode;
	private CombatMode		actionMode;
	
	/// <summary>
	/// Entries are replaced with new Cooldown values rather than changed in place. Any change is
	/// written back under the same WeaponSettings key.
	/// </summary>
	private Dictionary<WeaponSettings, Cooldown>		cooldowns = new Dictionary<WeaponSettings, Cooldown> ();
		//stores the remaining time a weapon can fire, when one is used, AND whether it is overheated
	
	public Weapon[]			allWeapons;
	public Weapon 			currentWeapon;
	private float 			lastShot;
	public float			aimRange = 50;
	public float 			megaJumpRadius = 15;
	
	private float			_shotsHit;
	private float			_shotsFired;
	private bool 			_crosshairEnabled = true;
	

	private ManagedClip		snd_swapWeapon;
	private ManagedClip		snd_confirmHit;
	private ManagedClip		snd_weaponAvailable;
	private InGameHUD		hud;
	public bool			currentOverheated;
	private Translator		trans;
	
	public bool crosshairEnabled{
		get{ return _crosshairEnabled; }
		set{ _crosshairEnabled = value; }
	}

	public CombatMode combatMode{
		// Stance and action flags are combined with bitwise OR, so a pose and a firing animation
		// can both be active at once.
		get{ return stanceMode | actionMode; }
	}
	
	
	private TargetingSystem targetingSystem; //combat script needs to check for enemy hit 
	

	private bool					firingGlue;
	void Start(){
		//reference targeting system
		targetingSystem 	= GetComponent<TargetingSystem>();			//targeting system fires at crosshair and returns hit
		trans			= Languages.GetTranslator( "weapons" );
		
		// Update stays off until StartMoving enables the component. The cooldown timer started
		// below still runs in the meantime.
		enabled			= false;
		
		// initialize weapons array and order
		allWeapons 		= GetComponentsInChildren<Weapon>();
		List<Weapon> available	= new List<Weapon>();
		foreach( WeaponSettings cur in WeaponEditor.currentWeapons ){
			foreach (Weapon weapon in allWeapons) {
				if ( cur.id == weapon.weaponID ){ 
					available.Add( weapon );
					weapon.setting	= cur;
					// The weapon's display name is overwritten with its translated id.
					cur.name	= trans.Translate( cur.id );
				}
			}
		}
		allWeapons		= available.ToArray();
		
		//ready weapon cooldowns
		foreach( Weapon weap in allWeapons )
			cooldowns.Add( weap.setting, new Cooldown() );
		
		//start with first weapon in order
		if (allWeapons != null && allWeapons.Length > 0) {
			currentWeapon 		= allWeapons[0];
			currentWeapon.OnActivate();
		}
		
		snd_swapWeapon		= ManagedAudio.GetClip("weaponcycle");
		snd_confirmHit		= ManagedAudio.GetClip("batbotconfirmhit");
		snd_weaponAvailable     = ManagedAudio.GetClip("batbotnotifymessage");
		
		// The first call is after 0.1 s, then every 0.1 s, so cooldownDrop is removed ten times
		// per second.
		InvokeRepeating("UpdateCooldowns", .1f, .1f);
	}
	
	private IEnumerator FireGlueGun(){
		// Normal fire is stopped first, and firingGlue makes canFire false until the second wait
		// ends. Weapons with cooldownSize 0 are the exception, because canFire returns true for
		// them before it checks the glue flag.
		CancelShooting();
		firingGlue	= true;
		
		GlueGunLauncher glue	= GetComponentInChildren<GlueGunLauncher>();
		actionMode |= glue.animationType;
		yield return new WaitForSeconds( glue.delay );
		
		Ray ray					= Camera.main.ViewportPointToRay (new Vector2(.5f,.5f));								//site for ray
		RaycastHit hit;
		bool fired				= Physics.Raycast( ray, out hit,glue.range, ~ignoreLayers.value);						//raycast from crosshair
		Vector3 missPoint;
		
		if( fired ) glue.OnHit( hit );
		else{ 
			// A miss point is placed at aimRange along the ray, not at the glue range.
			missPoint	= ray.origin + ray.direction*aimRange;
			glue.OnMiss( missPoint );
		}
		actionMode 		= CombatMode.idle;
		yield return new WaitForSeconds( glue.delay );
		firingGlue		= false;
		// Normal fire resumes only if the button is still held, the cursor is locked, fire has not
		// resumed already and no cooldown blocks it.
		if( buttonDown && Screen.lockCursor && !shooting && canFire ){
			currentWeapon.OnStartFire();
			StartCoroutine("Shoot");
		}		
	}
	//**** Component methods
	
	//called from level to enable/disable the firing ability
	public void	SetInputState( bool on ){
		if( !on )
			CancelShooting();
		if( on )
			CheckResumeFire();
		
	}
	
	//this function is called when a Batbot regains control and if the mouse button is currently held down
	private bool CheckResumeFire(){
		bool resumed	= false;
		if( buttonDown && Screen.lockCursor && !shooting && canFire ){
			currentWeapon.OnStartFire();
			StartCoroutine("Shoot");
			resumed 	= true;
		}
		return 			resumed;
	}
	private void Die(){
		enabled	= false;
		StopCoroutine("Shoot");
		if( currentWeapon != null ) currentWeapon.OnStopFire();
		shooting 	= false;
	}
	public float accuracy{
		get
		{
			// If nothing has hit yet, 0 is returned rather than dividing; for example, 3 hits out
			// of 12 shots gives 0.25.
			if( _shotsHit == 0  || _shotsFired == 0) return 0;
			return _shotsHit/_shotsFired;
		}
	}
	public float shotsHit{
		get{ return _shotsHit; }
	}
	public float shotsFired{
		get{ return _shotsFired; }
	}
	
	public int weaponCount{
		get{ return allWeapons.Length; }
	}
	public float GetWeaponCooldownPercentage( int idx ){
		WeaponSettings setting	= allWeapons[idx].setting;
		Cooldown cool		= cooldowns[setting];
		if( setting.cooldownSize == 0 ) return 0;
		// The weapon reads full at 90% of cooldownSize. With size 10, a cdValue of 9 gives 9/9 =
		// 1, and Clamp01 caps anything higher.
		return Mathf.Clamp01( cool.cdValue/(setting.cooldownSize*.9f) );
	}
	public float GetWeaponCooldownWaitPercentage(int idx){
		WeaponSettings setting	= allWeapons[idx].setting;
		Cooldown cool 		= cooldowns[setting];
		if( setting.cooldownSize == 0 ) return 0;
		return Mathf.Clamp01(1 - cool.blockTimer.progress);
	}
	public bool canFire{
		get{
			// Weapons with no heat capacity can always fire, even while the glue gun is busy.
			if( currentWeapon.setting.cooldownSize == 0 ) return true;
			if( firingGlue ) return false;
			bool blocked = cooldowns[currentWeapon.setting].blockTimer;
			return !blocked;
		}
	}
	public void UpCooldown(){
		// Heat stays within 0 to cooldownSize. With size 10 and gain 3, successive shots give 3, 6
		// and 9, and 9 reaches the 90% threshold.
		float addCD	= Mathf.Clamp( cooldowns[currentWeapon.setting].cdValue + currentWeapon.setting.cooldownGain, 0, currentWeapon.setting.cooldownSize );
		cooldowns[currentWeapon.setting]	= new Cooldown( default(Timer), addCD );
		
		if( GetWeaponCooldownPercentage( System.Array.IndexOf( allWeapons, currentWeapon ) ) >= 1 ){
			// On overheat, heat is reset to 0 and a Timer for cooldownDuration blocks the weapon.
			// Fire stops until UpdateCooldowns reports that the block has cleared.
			cooldowns[currentWeapon.setting]	= new Cooldown( new Timer( currentWeapon.setting.cooldownDuration ), 0 ); //timer starts now
			CancelShooting();
		}
	}
	
	
	
	private void UpdateCooldowns(){
		if( currentWeapon == null ) return;
		//get the overheat state right before cools off
		bool overheated		= cooldowns[ currentWeapon.setting ].blockTimer;
		
		foreach( WeaponSettings set in WeaponEditor.currentWeapons){
			//cool it off
			float lastCoolValue		= Mathf.Clamp( cooldowns[set].cdValue - set.cooldownDrop, 0, set.cooldownSize );	//new cool amt
			// A blocked weapon keeps its stored heat value and is not cooled.
			if( !cooldowns[set].blockTimer )																	//only cool down if it's not overheated (updated prior)
				cooldowns[ set ]	= new Cooldown( cooldowns[ set ].blockTimer, lastCoolValue );
		}
		
		if( overheated != currentOverheated )
			NotifyHeatState( overheated );
		currentOverheated	= cooldowns[ currentWeapon.setting ].blockTimer;
	}
	
	private string			overheatedWeapon;
	private void NotifyHeatState( bool overheated ){
		if( overheated ){
			ManagedAudio.GetClip("shieldunavailable").PlayOnce();
			overheatedWeapon	= currentWeapon.weaponID;
			InGameHUD.instance.SetWeaponMessage( trans.Translate( currentWeapon.weaponID ) + " " + trans.Translate( "Overheated" ), true );	
		}
		else{
			// "Available" is shown only when the weapon that overheated is still selected;
			// otherwise the message is cleared.
			if( currentWeapon.weaponID == overheatedWeapon ){
				InGameHUD.instance.SetWeaponMessage( trans.Translate( currentWeapon.weaponID ) + " " + trans.Translate( "Available" ), false );	
				snd_weaponAvailable.PlayOnce();
			}else InGameHUD.instance.SetWeaponMessage( "", false );	
			
			// If the fire button is still held, firing resumes automatically once the weapon is
			// free.
			CheckResumeFire();
		}
	}
	


	private void StartMoving(){
		enabled = true;
	}


	//cue sound when the batbot hits an enemy
	private void ConfirmHitEnemy( RaycastHit hit ){
		// The sound is chosen by the tag on the hit object's root transform, so hits on child
		// colliders of an enemy also count.
		if( hit.transform.root.tag == "Enemy" ) snd_confirmHit.PlayOnce();
	}
	
	private bool shooting;
	/// <summary>
	/// scrollDir is static, so the last scroll sign is shared by every instance and survives
	/// between them.
	/// </summary>
	static int scrollDir;
	private bool buttonDown;
	private IEnumerator Shoot(){
		shooting	= true;
		// If the weapon is blocked at start, the coroutine only resets the flags at the end.
		if( currentWeapon != null && canFire )
		{
			if( currentWeapon.spinupTime > 0 )
				yield return new WaitForSeconds( currentWeapon.spinupTime );
			
			if( currentWeapon.animationMode == AnimMode.loop )
				actionMode |= currentWeapon.animationType;
			
			// The button is checked again after the spin-up and again after the rate wait, so a
			// release during either wait cancels the shot.
			if( Input.GetMouseButton(0) == false ){
				shooting = false;
				yield break;
			}
			if( Time.time - currentWeapon.lastShot < currentWeapon.repeatRate )
				yield return new WaitForSeconds( currentWeapon.repeatRate - (Time.time - currentWeapon.lastShot) );
			if( Input.GetMouseButton(0) == false  ){
				shooting = false;
				yield break;
			}
			
			while(true){	
				//fire
				actionMode |= currentWeapon.animationType;
				targetingSystem.isHit		= false;
				currentWeapon.OnPrepareShot();
				
				if( currentWeapon.delay > 0 )
					yield return new WaitForSeconds( currentWeapon.delay );
				if( currentWeapon.animationMode != AnimMode.loop )
					actionMode	= CombatMode.idle;
				
				Ray ray				= Camera.main.ViewportPointToRay( new Vector2(.5f,.5f) );									//site for ray
		
				RaycastHit hit;																												//initial ray usage
				bool fired			= Physics.Raycast( ray, out hit,currentWeapon.range, ~ignoreLayers.value);						//raycast from crosshair
				Vector3 missPoint;
				
				//shooting stuff, also adds munitions used to mission stats
				if( fired ){	
					currentWeapon.OnHit( hit );
					ConfirmHitEnemy( hit );
					// Only hits on objects with a CharacterStatus in their parent chain count
					// towards accuracy; other hits still call OnHit.
					CharacterStatus status	= Utils.GetComponentInParents<CharacterStatus>( hit.transform );
					if( status != null ){ 
						targetingSystem.isHit 		= true;
						_shotsHit++;
					}
				}
				else{
					targetingSystem.isHit 		= false;
					missPoint	= ray.origin + ray.direction*currentWeapon.range;
					currentWeapon.OnMiss( missPoint );
				}
				
				// Heat is added after the hit is resolved. If this shot overheats the weapon,
				// CancelShooting stops this coroutine here.
				UpCooldown ();
				
				currentWeapon.lastShot	= Time.time;
				_shotsFired++;
				MissionStats.BulletFired( currentWeapon.weaponName, 1 );
				if( currentWeapon.repeatRate > 0 ){
					// The pre-shot delay counts as part of the interval. With repeatRate 0.5 and
					// delay 0.2, it waits 0.3 more, for one shot every 0.5 s.
					yield return new WaitForSeconds( currentWeapon.repeatRate - (currentWeapon.delay) );
				}else{
					// With no repeat rate, the loop fires once per frame.
					yield return 1;
				}
			targetingSystem.isHit		= false;
			
			// The loop continues only while the left button is held and the weapon is not blocked.
			if( Input.GetMouseButton(0) && canFire )
				continue;
			else
				break;
			}
		}
		shooting						= false;
		targetingSystem.isHit			= false;
	}
	
	
	private static int Direction( float f ){
		if( f == 0 ) return 0;
		if( f > 0 ) return 1;
		return -1;
	}
	public void CancelShooting(){
		if( currentWeapon == null ) return;
		currentWeapon.OnStopFire();
		StopCoroutine("Shoot");
		shooting 				= false;
		targetingSystem.isHit		= false;
		
		actionMode				= CombatMode.idle;
	}
	
	private void MegaJumpImpact(){
		// Every collider in the radius is checked except the ignored layers. Each one carrying a
		// CharacterStatus takes 30 damage.
		Collider[] hits			= Physics.OverlapSphere( transform.position, megaJumpRadius, ~megaJumpIgnore.value );
		foreach( Collider d in hits ){
			CharacterStatus status	= d.GetComponent<CharacterStatus>();
			if( status != null ) status.Damage( 30 );
		}
	}
	
	public static int GetWeaponSwapInput(){
		int scrollSign	= 0;
		float mouseScroll		= Input.GetAxisRaw( "Mouse ScrollWheel" ) + Input.GetAxis( "WeaponSwap" );
		if( mouseScroll < 0 )	scrollSign	= -1;
		else if( mouseScroll > 0 )    	scrollSign	= 1;
		// A swap is returned only when the sign changes. Axis readings of 0.1, 0.1 and then 0 give
		// 1, 0 and 0, so holding the wheel or key swaps once.
		if( scrollSign != scrollDir){
			scrollDir	= scrollSign;
			return scrollSign;
		}else return 0;
	}
	
	private void GetWeaponPreselect(){
		int idx		= -1;
		// Buttons "weapon0" to "weapon2" are checked, and the first one pressed this frame wins.
		// An index past the weapon list is ignored.
		for( int i=0; i < 3; i++ ){
			string weapon	= "weapon" + i;
			if( Input.GetButtonDown( weapon ) ){
				idx		= i;
				break;
			}
		}
		if( idx < 0 || idx >= allWeapons.Length ) return;
		SetCurrentWeapon( idx );	
	}
	
	private void OnSwapWeapon( int scrollSign ){
		if( currentWeapon == null ) return;
		
		scrollDir		= scrollSign;
		
		int idx			= System.Array.IndexOf( allWeapons, currentWeapon );
		// The index is stepped by the scroll sign through Utils.CyclicAdd, bounded by the weapon
		// count.
		idx				= Utils.CyclicAdd( idx, scrollDir, allWeapons.Length );
		
		SetCurrentWeapon( idx );
	}
	
	private void SetCurrentWeapon( int weaponindex ){
		int idx			= System.Array.IndexOf( allWeapons, currentWeapon );
		if( idx == weaponindex )	
			return;	// no actual weapon changed
		// Fire is stopped before the swap, and CheckResumeFire below restarts it with the new
		// weapon if the button is still held.
		CancelShooting();
		
		if( currentWeapon != allWeapons[ weaponindex ] ){
			snd_swapWeapon.PlayOnce();
			currentWeapon.OnDeactivate();
			currentWeapon			= allWeapons[ weaponindex ];
			currentWeapon.OnActivate();
			InGameHUD.instance.SetMessage( trans.Translate( currentWeapon.weaponID ), Color.white );	
		}
		CheckResumeFire();
	}
	private bool wasPaused;
	void Update(){
		bool paused		= MouseManager.paused;
		// Reacts only on the frame the pause state changes: pausing stops fire, and unpausing may
		// resume it.
		if( paused != wasPaused ){
			if( paused )
				CancelShooting();
			else if( !paused )
				CheckResumeFire();
		}
		wasPaused	= MouseManager.paused;
		
		if( currentWeapon == null ) return;
		
		GetWeaponPreselect();
		
		int swap		= GetWeaponSwapInput();
		if( swap != 0f ) OnSwapWeapon( swap );
		
		if( Input.GetMouseButtonDown(0) ){
			buttonDown		= true;
			CheckResumeFire();
			// The unavailable sound plays whenever the click cannot fire, including during glue
			// fire.
			if( !canFire )
				ManagedAudio.GetClip("shieldunavailable").PlayOnce();		
		}
		if( Input.GetMouseButtonUp(0) ){
			buttonDown		= false;
			if( Screen.lockCursor ){
				// Only a machine gun has its coroutine stopped on release. Other weapons get
				// OnStopFire, and their Shoot loop ends at its next button check.
				if( currentWeapon is MachineGun ) CancelShooting();
				currentWeapon.OnStopFire();
			}
		}
	}
	void OnGUI() { 
		if( !crosshairEnabled ) return;
		GUI.depth 		= GUIDepthManager.GetDepth( GUIType.crosshair );
		
		Vector2 center 	= new Vector2( Screen.width/2 ,Screen.height/2);
		

		Texture2D crosshair	= defaultCrossHair;
		Color color		= new Color( 1,1,1,1 );
		if( currentWeapon != null && currentWeapon.crossHair != null ){
			// The overheated crosshair, tinted red with the HUD's overheat alpha, replaces the
			// weapon crosshair. This only happens for weapons that have their own crosshair.
			if( !currentOverheated ){
				color 	= new Color( 1,1,1,1 );
				crosshair	= currentWeapon.crossHair;
			}else{
				color	= new Color( 1,0,0,InGameHUD.instance.overheatedAlpha );
				crosshair	= overheatedCrosshair;
			}
		}
		
		if( crosshair != null )
		{	
			GUI.color 		= color;
			// The texture is centred on screen at its native pixel size.
			Rect rect 		= new Rect( center.x - crosshair.width*.5f, 
										center.y-crosshair.height*.5f,
										crosshair.width, 
										crosshair.height );

			GUI.DrawTexture( rect, crosshair );
		}
	}
}
