/*
 * Runs a stationary turret once activated: each physics step checks whether the player is within
 * activationDistance, and crossing that boundary starts or stops the firing coroutines. While in
 * range the rotator turns toward the player with capped pitch, Shoot alternates waits with bursts
 * in which FireQuads raycasts both barrels every shotInterval, and PulseLight fades the range
 * light and drives barrel spin. barrelSpeed is shared by PulseLight, Die and FixedUpdate, which
 * decays it and spins the barrels by it. Die stops everything, throws the rotator off as a physics
 * body and destroys both after two seconds.
 */
using UnityEngine;
using System.Collections;

public class AITurret : ActivatedObject {
	
	
	public bool drawActivationSpere;
	// visual elements
	
	float defaultBarrelSpeed;
	
	public Transform rotator;
	public Transform barrelA;
	public Transform barrelB;
	
	public Renderer flareA;
	public Renderer flareB;

	public Light barrelLight;
	public Light rangeLight;
	float rangeLightIntensity;
	
	Vector3 toPlayer;
	
	public GameObject explosion;
	
	public ParticleEmitter smokeA;
	public ParticleEmitter smokeB;
	
	EnemyStatusBar statusBar;
	
	// Sounds				
	public string fireSoundId = "batbotminigunfiresingle";
	public string rangeSoundId = "turretinrange";
	ManagedClip fireSound;	
	ManagedClip rangeSound;
 	
	
	Transform player;
	Transform me;
	
	// behavior
	
	public float activationDistance = 50.0f;
	public float maxVerticalAngle = 20.0f;
	public float rotSpeed = 2.0f; // how fast the turret turns
	
	public float barrelSpeed = 2.0f;
	
	public float fireDelay = 2.0f; 
	public float fireDuration = 2.0f;
	public float flareTime = 0.05f;
	
	public float shotInterval = 0.2f;
	bool firing = false;
	
	public GameObject shotQuad;
	
	public LayerMask ignoreLayers;
	


	/// <summary>
	/// Keeps the inspector values as targets for spin and light, then zeroes the live values so the
	/// turret starts still and dark; the status bar stays hidden until OnActivate.
	/// </summary>
	protected override void Initialize ()
	{	
		me = transform;
		player = GameObject.FindWithTag("Player").transform;
		

		
		fireSound = ManagedAudio.GetClip(fireSoundId);
		rangeSound = ManagedAudio.GetClip(rangeSoundId);
		
		defaultBarrelSpeed = barrelSpeed;
		barrelSpeed = 0;
		
		
		rangeLightIntensity = rangeLight.intensity;
		rangeLight.intensity = 0;
		
		statusBar = gameObject.GetComponent<EnemyStatusBar>();
		
		statusBar.enabled = false;
	}

	protected override void OnActivate()
	{
		statusBar.enabled = true;
		StartCoroutine("PulseLight");
	}
	
	/// <summary>
	/// Each cycle ramps the light up while spinning the barrels, holds at full brightness until
	/// fireDelay expires, dims over fireDuration, then spins back up over another fireDelay.
	/// </summary>
	IEnumerator PulseLight()
	{
		while(true)
		{
			// look for player, pulse the sight when we get a lock on
			bool pause = true;
			float spinDir = barrelSpeed < 0 ? -1 : 1;
			Timer t = new Timer(fireDelay);
			
			for(;;)
			{
				
				
				// Adds a fifth of the stored intensity per frame, so from zero the light is full
				// after about five frames; spin steps by 0.5 in its current direction, clamped to
				// plus or minus defaultBarrelSpeed.
				if(rangeLight.intensity < rangeLightIntensity)
				{
					barrelSpeed += spinDir * 0.5f;
					if(spinDir > 0 && barrelSpeed > defaultBarrelSpeed)
					{
						barrelSpeed = defaultBarrelSpeed;
					}
					if(spinDir < 0 && barrelSpeed < -defaultBarrelSpeed)
					{
						barrelSpeed = -defaultBarrelSpeed;
					}
						
					rangeLight.intensity += (rangeLightIntensity*0.2f);
				}
				else
				{
					rangeLight.intensity = rangeLightIntensity;
					if(t.expired)
					{
						break;
					}
					// Only the first full-brightness frame zeroes the spin, so the barrels coast
					// to a stop while the timer runs out.
					if(pause)
					{
						pause = false;
						barrelSpeed = 0;
					}
				}
				
				yield return 0;
			}
			
			
			Timer dt = new Timer(fireDuration);
			
			// Losing 5% of the stored intensity per frame empties it in twenty frames; the light
			// is set to exactly zero once fireDuration ends.
			while(!dt.expired)
			{
				rangeLight.intensity -= (rangeLightIntensity*0.05f);
				yield return 0;
			}
			
			rangeLight.intensity = 0;
			
			Timer rt = new Timer(fireDelay);
			while(!rt.expired)
			{
				// Past a quarter of fireDelay, spin grows by a tenth of the default each frame
				// while FixedUpdate keeps scaling it by 0.95.
				if(rt.progress > 0.25)
				{
					barrelSpeed += (defaultBarrelSpeed * 0.1f);
					
				}
				if(rt.progress > 1)
				{
					barrelSpeed = defaultBarrelSpeed;
				}
				
				yield return 0;
			}
		}
	}
	
		
	
	/// <summary>
	/// Also caches toPlayer, which CalculateForward reads, so this must run before CalculateForward
	/// in FixedUpdate.
	/// </summary>
	bool GetRange()
	{
		toPlayer = player.position - me.position;
		float dist = toPlayer.magnitude;
	
		return dist < activationDistance;
	}
	
	/// <summary>
	/// Disabling the component stops FixedUpdate, but WrapUp, started just before, keeps running
	/// because coroutines continue on a disabled behaviour.
	/// </summary>
	void Die()
	{
		FireSound(false);
		StopCoroutine("Shoot");
		StopCoroutine("FireQuads");
		StopCoroutine("PulseLight");
		rangeLight.enabled = false;
		
		smokeB.emit = false;
		smokeA.emit = false;
		
		barrelSpeed = 0;
		defaultBarrelSpeed = 0;
		
		Instantiate(explosion, transform.position, Quaternion.identity);
		Instantiate(explosion, rotator.position, Quaternion.identity);
	
		// Unparenting lets the rotator's new Rigidbody fly free of the base.
		rotator.parent = null;
		rotator.gameObject.AddComponent<Rigidbody>();
		rotator.rigidbody.AddForce(Vector3.up*40);
		rotator.rigidbody.AddTorque(Random.onUnitSphere*40);
		
		
		StartCoroutine("WrapUp");
		Flare(false);
		
		enabled = false;
		
	}
	
	IEnumerator WrapUp()
	{
		yield return new WaitForSeconds(2);
		
		Instantiate(explosion, transform.position, Quaternion.identity);
		Instantiate(explosion, rotator.position, Quaternion.identity);

		Utils.SafeDestroy(rotator.gameObject);
		Utils.SafeDestroy(gameObject);
	}
	
	/// <summary>
	/// Besides toggling, rolls each flare to a random angle about its local x axis so successive
	/// flashes look different.
	/// </summary>
	void Flare(bool on)
	{
		barrelLight.enabled = on;
		flareA.enabled = on;
		flareB.enabled = on;
		
		Vector3 rot;
		rot = flareA.transform.localRotation.eulerAngles;
		rot.x = Random.Range(0.0f, 180.0f);
		flareA.transform.localRotation = Quaternion.Euler(rot);
		
		rot = flareB.transform.localRotation.eulerAngles;
		rot.x = Random.Range(0.0f, 180.0f);
		flareB.transform.localRotation = Quaternion.Euler(rot);
		
		
	}
	
	/// <summary>
	/// Fires one volley at once and then every shotInterval until the timer expires; 2 seconds at
	/// 0.2 gives about ten volleys.
	/// </summary>
	IEnumerator FireQuads(float fireDuration)
	{
		Timer t = new Timer(fireDuration);
		while(!t.expired)
		{
			DoFire();
										
			yield return new WaitForSeconds(shotInterval);
		}
	}
	
	/// <summary>
	/// Flips each volley so only one barrel's hit sends TurretHit, even when both barrels hit;
	/// trails are drawn for both.
	/// </summary>
	bool side = false;
	void DoFire()
	{
		Vector3 sourceA, sourceB;
		sourceA = flareA.transform.position;
		sourceB = flareB.transform.position;
		
		
		RaycastHit hitA, hitB;
	
		// Inverting the mask makes ignoreLayers excluded layers; a miss draws the trail out to
		// full range along the barrel.
		bool didHitA = Physics.Raycast(sourceA, barrelA.forward, out hitA, activationDistance, ~ignoreLayers.value);
		bool didHitB = Physics.Raycast(sourceB, barrelB.forward, out hitB, activationDistance, ~ignoreLayers.value);
		
		
		
		if(didHitA)
		{
			MachineGunTrail.Create(shotQuad, sourceA, hitA.point);
		}
		else
		{
			MachineGunTrail.Create(shotQuad, sourceA, barrelA.position + barrelA.forward * activationDistance);
		}
		
		if(didHitB)
		{
			MachineGunTrail.Create(shotQuad, sourceB, hitB.point);
		}
		else
		{
			MachineGunTrail.Create(shotQuad, sourceB, barrelB.position + barrelB.forward * activationDistance);
		}
		
		side = !side;
		
		if(didHitA && side)
		{
			hitA.collider.SendMessage("TurretHit", hitA.point, SendMessageOptions.DontRequireReceiver);	
		}
		if(didHitB && !side)
		{
			hitB.collider.SendMessage("TurretHit", hitB.point, SendMessageOptions.DontRequireReceiver);	
		}
		
	}
	

	
	AudioSource fireSrc;
	
	/// <summary>
	/// Releases any current loop first, so a second true call replaces the sound instead of
	/// layering it, and false just silences it.
	/// </summary>
	void FireSound(bool on)
	{
		if(fireSrc != null)
		{
			fireSound.CleanUp(fireSrc);	
			fireSrc = null;
		}
		
		if(on)
		{
			fireSrc = fireSound.PlayLooping(gameObject);
			
		}
	}
	
	/// <summary>
	/// Each burst lasts fireDuration with the flare visible only for the first flareTime seconds;
	/// between bursts it waits fireDelay and then the reset leadDelay again.
	/// </summary>
	IEnumerator Shoot()
	{
		Timer leadDelay = new Timer(fireDelay);
		Timer fireInterval = new Timer(fireDuration);
		while(true)
		{			
			
			while(!leadDelay.expired)
			{
				
				yield return 0;	
				
			}
			
			fireInterval.Reset();
			float flareMarker = flareTime;
			Flare(true);
			FireSound(true);
			smokeA.emit = true;
			smokeB.emit = true;
			StartCoroutine("FireQuads", fireDuration);
			
			while(!fireInterval.expired)
			{
				if(flareMarker > 0)
				{
					flareMarker -= Time.deltaTime;
					if(flareMarker <= 0)
					{
						Flare(false);
					}
				}
				yield return 0;
			}		
		
			smokeB.emit = false;
			smokeA.emit = false;
			Flare(false);
			FireSound(false);

			yield return new WaitForSeconds(fireDelay);
			leadDelay.Reset();
		}
	}


	void FixedUpdate () 
	{
		if(activated == false)
			return;
		
		// A 5% decay per step, 2.0 becoming 1.9, stops the barrels unless PulseLight keeps adding
		// spin.
		barrelSpeed *= 0.95f;
		

		bool inRange = GetRange();

		// firing mirrors the last range check, so coroutines start or stop only when it changes;
		// entering range restarts PulseLight so its cycle begins alongside Shoot.
		if(inRange != firing)
		{
	
						
			firing = inRange;
			if(firing)
			{
				StopCoroutine("PulseLight");
				StartCoroutine("PulseLight");
				StartCoroutine("Shoot");
			}
			else
			{
			
				StopCoroutine("Shoot");
				StopCoroutine("FireQuads");
				Flare(false);
				FireSound(false);
				smokeA.emit = false;
				smokeB.emit = false;
			}
			
		}		
		
		if(firing)
		{
			CalculateForward(toPlayer);
		}
		
		barrelA.Rotate(0, 0, barrelSpeed * Time.deltaTime);
		barrelB.Rotate(0, 0, barrelSpeed * Time.deltaTime);
	}
	
	/// <summary>
	/// Turns part way toward the player, then caps pitch: a direction more than maxVerticalAngle
	/// off its horizontal projection is slerped from flat by maxVerticalAngle/ang, so 40 degrees
	/// with a 20 cap uses t 0.5 and lands at 20.
	/// </summary>
	void CalculateForward(Vector3 toPlayer)
	{	
		
		Vector3 desiredForward = Vector3.Slerp(rotator.forward, toPlayer, Time.deltaTime * rotSpeed);
		Vector3 flatForward = Utils.FlattenY(desiredForward);
		float ang = Vector3.Angle(flatForward, desiredForward);
	
		if(ang > maxVerticalAngle)
		{				
			rotator.forward = Vector3.Slerp(flatForward, desiredForward, maxVerticalAngle/ang);
		}
		else
		{
			rotator.forward = desiredForward;// slerp the forward wrt time.
		}
		
	}
	
	void OnDrawGizmos () 
	{
	
		if(drawActivationSpere == false)
			return;
		
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere (transform.position, activationDistance);
		
	}
}
