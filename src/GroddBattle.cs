/*
 * Mission goal that scripts the Grodd fight. Lazily cached properties find Grodd's status, AI and
 * behaviour components, while helpers drive his roar, facing, focus and AI state. Start makes
 * Grodd immortal and sets the wave index to -1; OnActivate lifts that, sets completed and switches
 * Grodd's lights to groddLightOn.
 */
using UnityEngine;
using System.Collections;

public class GroddBattle : MissionGoal {

	public RoadblockManager[] waves;
	public GameObject grodd;
	public SoundCollection sounds;
	public bool groddLightOn;

	protected CharacterStatus batbotStatus;
	protected CharacterStatus groddStatus;
	protected AIObject groddAI;
	protected AIGroddMelee groddHostile;
	protected AIGroddLeash groddLeash;
	protected AIGroddDead groddDead;

	/// <summary>
	/// A value of -1 after Start means no wave has spawned yet; SpawnNextWave advances it before
	/// indexing.
	/// </summary>
	protected int currentWave;

	protected Light[] groddLights;

	public bool fightOver;

	/// <summary>
	/// Cached after the first successful lookup; while nothing is found, the search repeats on each
	/// access.
	/// </summary>
	public CharacterStatus BatbotStatus { get {
		if(batbotStatus == null) {
			batbotStatus = GameObject.FindWithTag("Player").GetComponentInChildren<CharacterStatus>();
		} 
		return batbotStatus;
	}}
	public CharacterStatus GroddStatus { get {
		if(groddStatus == null) {
			groddStatus = grodd.GetComponentInChildren<CharacterStatus>();
		}
		return groddStatus;
	}}
	public Vector3 GroddPosition { get {
		return grodd.transform.position;
	} 
		set {
		grodd.transform.position = value;
	}}
	/// <summary>
	/// Not cached: each get or set searches for the Player-tagged object again.
	/// </summary>
	public Vector3 BatbotPosition { get {
		return GameObject.FindWithTag("Player").transform.position;
	} 
		set {
		GameObject.FindWithTag("Player").transform.position = value;
	}}
	public AIObject GroddAI { get {
		if(groddAI == null) {
			groddAI = grodd.GetComponentInChildren<AIObject>();
		}
		return groddAI;
	}}

	public AIGroddMelee GroddHostile { get {
		if(groddHostile == null) {
			groddHostile = grodd.GetComponentInChildren<AIGroddMelee>();
		}
		return groddHostile;
	}}
	public AIGroddLeash GroddLeash { get {
		if(groddLeash == null) {
			groddLeash = grodd.GetComponentInChildren<AIGroddLeash>();
		}
		return groddLeash;
	}}
	public AIGroddDead GroddDead { get {
		if(groddDead == null) {
			groddDead = grodd.GetComponentInChildren<AIGroddDead>();
		}
		return groddDead;
	}}

	private bool fakeImmortal;

	public bool GroddInvulnerable { get {
			return fakeImmortal;
		}
		set {
			fakeImmortal = value;
		}
	}

	public Light[] GroddLights { get {
		if(groddLights == null) {
			groddLights = grodd.GetComponentsInChildren<Light>();
		}
		return groddLights;
		}
	}

	public bool Started { get {
		return completed;
		}
	}

	public IEnumerator WaitForAnimTime(string animation, float normalizedTime) {
		// The target is clamped to 0..1, then polled each frame until the named clip's normalized
		// time reaches it; 0.5 resumes the caller about halfway through.
		normalizedTime = Mathf.Clamp01(normalizedTime);

		while(GroddAI.anim[animation].normalizedTime < normalizedTime) {
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Starts the roar but returns a coroutine that ends at the given point of warcry, not the
	/// fade-out one.
	/// </summary>
	public Coroutine GroddRoar(float normalizedTime) {
		GroddRoar();
		return this.StartCoroutine(WaitForAnimTime ("warcry",normalizedTime));
	}
	public Coroutine GroddRoar() {
		sounds.Play("groddRoar");
		return Utils.PlayAndFadeOutAnimation(GroddAI.anim,"warcry",0.3f,0.3f);
	}

	public void GroddFacePoint(Vector3 p) {
		grodd.transform.LookAt(p,Vector3.up);
	}

	public void GroddNoGround() {
		GroddAI.navigation.isActive = false;
	}

	public void GroddFocusOnTarget() {
		GroddAI.navigation.FocusOn(GroddAI.targetNavigator.connectedGameObject);
	}

	public void GroddFocusOff() {
		GroddAI.navigation.FocusOff();
	}

	public void GroddDie() {
		SetGroddState(AIState.dead);
	}

	public void SetGroddState(AIState state) {
		GroddAI.AttemptStateSwitch(state);
	}

	public void SpawnNextWave() {
		// Pre-increment: from -1, the first call spawns waves[0]; check HasMoreWaves first, or the
		// index passes the array end.
		waves[++currentWave].Spawn();
	}

	public bool HasMoreWaves { get {
		return currentWave < waves.Length-1;
	}}

	public bool WaveComplete() {
		// A negative index means nothing has spawned, so it counts as done and the first wave may
		// start.
		if(currentWave < 0) {
			return true;
		}
		return waves[currentWave].isFinished;
	}

	public override void OnActivate() {
		GroddStatus.immortal = false;
		completed = true;
		foreach(Light light in GroddLights) {
			light.enabled = groddLightOn;
		}
	}

	void Start() {
		GroddStatus.immortal = true;
		currentWave = -1;
		
	}
}
