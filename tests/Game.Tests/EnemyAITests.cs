/*
 * Builds small Unity scenes through the host's StartScene and drives them frame by frame with
 * EngineHost.Step, Run and the Until helper to check how enemies, the player, the HUD compass and
 * the road network behave. Most tests go through World, which lays out a floor mesh and ground,
 * the sounds, an inactive prefab root, the player, whatever the test adds, then the main camera
 * and the Systems object holding VisibilitySystem and RangeSystem. The Enemy helper gives every
 * enemy the same component set, and a set callback tunes it inside scene setup, before the scene
 * wakes. Fields such as player, prefabs and log are assigned only inside those setup lambdas, so
 * they are valid once World has returned. Nearly every test ends by requiring EngineHost.errors to
 * be empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The enemy AI and what it runs on: states, sight and range, the fighters, navigation, flocking,
// damage, the spike ball, the turret, the HUD compass, the player's movement and the road lanes.
public class EnemyAITests : HostTest
{
	// A state script that records its Enter and Exit and the OnHit and Die messages.
	class Probe : MonoBehaviour, AIStateScript
	{
		/// <summary>
		/// implementsState returns this field, so setting it before the scene wakes decides which
		/// state the probe answers for; it defaults to hostile, and the state test sets one probe
		/// to idle.
		/// </summary>
		public AIState state = AIState.hostile;
		/// <summary>
		/// Enemy points the test's log field at the first Probe's list, and the state test gives
		/// the second probe that same list, so both record into one ordered log.
		/// </summary>
		public List<string> log = new List<string>();
		public AIState implementsState { get { return state; } }
		public void Enter() { log.Add("enter " + state); }
		public void Exit() { log.Add("exit " + state); }
		/// <summary>
		/// OnHit and Die are private, so they are reached only through SendMessage by name; their
		/// entries show that the message reached this object.
		/// </summary>
		void OnHit() { log.Add("OnHit"); }
		void Die() { log.Add("Die"); }
	}

	/// <summary>
	/// Clip names handed to Sounds and later looked up by name in Sources and Playing; the pieces
	/// are joined with leading spaces so one Split on ' ' yields each name.
	/// </summary>
	static readonly string[] sounds = ("assriflefire1 sniperriflefire impactmelee impactmelee2 batbotminigunfiresingle turretinrange batbotconfirmhit"
		+ " batbotnotifytargetdisabled batbotlaserfencedamage impactstone1 impactstone2 impactstone3 groddmeleehit1 groddmeleehit2 groddmeleehit3"
		+ " enemycapturewarp batbotstep1 batbotstep2 batbothydraulic batbotdeath enemymove laserfire").Split(' ');

	/// <summary>
	/// Assigned inside World's setup lambda and null until it runs; xUnit builds a new instance for
	/// each test, so no scene object carries over between tests.
	/// </summary>
	GameObject player, prefabs, trail, beam, sniperTrail, effect;
	/// <summary>
	/// Stays null unless the enemy has a Probe (see Enemy).
	/// </summary>
	List<string> log;

	/// <summary>
	/// GameSettings.difficulty is static and the Hard test changes it, so each new instance sets it
	/// back to Normal before its test runs.
	/// </summary>
	public EnemyAITests() { GameSettings.difficulty = GameSettings.DifficultySetting.Normal; }

	// A mesh with the bounds of a unit cube.
	static Mesh Cube()
	{
		// Only two vertices and no triangles: setting vertices recalculates the bounds to span
		// -0.5 to 0.5 on each axis, which is all a cube is needed for here.
		Mesh m = new Mesh();
		m.vertices = new[] { -0.5f * Vector3.one, 0.5f * Vector3.one };
		return m;
	}

	// A child object with the given components; a renderer gets a material, a mesh filter a cube.
	static GameObject Part(string name, Transform parent, Vector3 at, params Type[] components)
	{
		// The components are added in the order given.
		GameObject go = new GameObject(name, components);
		// With a null parent the object sits at the scene root, so its localPosition is also its
		// world position.
		go.transform.parent = parent;
		go.transform.localPosition = at;
		// The renderer check runs after construction, so only objects given a renderer type get a
		// material.
		if (go.renderer != null) go.renderer.sharedMaterial = new Material(Shader.Find("Diffuse"));
		if (go.GetComponent<MeshFilter>() != null) go.GetComponent<MeshFilter>().sharedMesh = Cube();
		return go;
	}

	// A template under the inactive prefab root: its clones are active.
	GameObject Prefab(string name, params Type[] components) { return Part(name, prefabs.transform, Vector3.zero, components); }

	/// <summary>
	/// Places a box collider of the given size on the named layer; callers use "Surface" for
	/// walkable ground, "Obstacle" for blockers and "Default" for walls and triggers.
	/// </summary>
	static BoxCollider Box(string name, Vector3 at, Vector3 size, string layer, params Type[] components)
	{
		BoxCollider box = Part(name, null, at, components).AddComponent<BoxCollider>();
		box.size = size;
		box.gameObject.layer = LayerMask.NameToLayer(layer);
		return box;
	}

	// A walkable grid of n×n cells of the given size from corner, leaving out the cells skip picks.
	static void Floor(Vector3 corner, int n, float size, Func<int, int, bool> skip)
	{
		// Vertices and triangle indices for every kept cell go into one mesh; cells share no
		// vertices, each adds its own four.
		List<Vector3> v = new List<Vector3>();
		List<int> t = new List<int>();
		for (int x = 0; x < n; x++)
			for (int z = 0; z < n; z++)
			{
				// A skipped cell adds nothing, leaving a hole in the grid that paths must go
				// round.
				if (skip(x, z)) continue;
				// The indices are added before the cell's vertices, so v.Count is still the base
				// index of the four about to be added; AddRange enumerates the Select at once,
				// before v changes.
				t.AddRange(new[] { 0, 2, 3, 0, 3, 1 }.Select(i => i + v.Count));
				// Corner c maps to (x + c%2, z + c/2): for cell (2, 3) with size 8 from the origin
				// this gives (16,0,24), (24,0,24), (16,0,32), (24,0,32), and triangles 0-2-3 and
				// 0-3-1 wind clockwise seen from above, so they face up.
				for (int c = 0; c < 4; c++) v.Add(corner + new Vector3(x + c % 2, 0, z + c / 2) * size);
			}
		Mesh mesh = new Mesh();
		mesh.vertices = v.ToArray();
		mesh.triangles = t.ToArray();
		// The navigation object holds the grid mesh in its MeshFilter and gets NavigationMesh only
		// after that mesh is assigned.
		GameObject go = Part("Navigation", null, Vector3.zero, typeof(MeshFilter));
		go.GetComponent<MeshFilter>().sharedMesh = mesh;
		go.AddComponent<NavigationMesh>();
	}

	// Looping one-second clips under the given names, with their properties.
	static void Animate(GameObject go, string clips)
	{
		Animation anim = go.AddComponent<Animation>();
		// Each name serves as both the clip's name and its key in the Animation, so tests can
		// query IsPlaying and the indexer with the same string.
		foreach (string c in clips.Split(' ')) anim.AddClip(new AnimationClip { name = c, length = 1f, wrapMode = WrapMode.Loop }, c);
		// Reload runs after every clip has been added.
		go.AddComponent<AnimationProperties>().Reload();
	}

	// The common scene: an 80 m floor with its mesh on a wider "Surface" ground, the sounds, the
	// prefabs, the player at the given place, what the test adds, then the camera (at (40, 10, 0),
	// looking along +z) and the sight and range systems.
	void World(Vector3 at, Action add)
	{
		// Everything below runs inside the scene setup; fields and locals set here are read by the
		// test once World returns.
		StartScene(() =>
		{
			// Ten cells of 8 m make the walkable floor run from 0 to 80 on x and z; several tests
			// place the player beyond z 80 to put it off the mesh.
			Floor(Vector3.zero, 10, 8f, (x, z) => false);
			// A 200 m slab centred on the floor with its top at y 0, reaching from -60 to 140, so
			// there is ground under positions off the mesh; its layer matches the surfaceLayers
			// Enemy gives AINavigation.
			Box("Ground", new Vector3(40, -0.5f, 40), new Vector3(200, 1, 200), "Surface");
			Sounds(sounds);
			prefabs = new GameObject("Prefabs");
			// With the root inactive, the templates below it stay dormant and are not counted by
			// Count, which finds only active objects; a clone made from one has no inactive parent
			// and so is active.
			prefabs.SetActive(false);
			trail = Prefab("Trail", typeof(LineRenderer), typeof(MachineGunTrail));
			beam = Prefab("Beam", typeof(LineRenderer), typeof(LaserBeam));
			sniperTrail = Prefab("SniperTrail", typeof(MeshFilter), typeof(MeshRenderer), typeof(SniperTrail));
			effect = Prefab("Effect");

			// The player carries movement, status, eyes-and-range, impact and animation components
			// together, so tests can drive each through the same object.
			player = Part("Player", null, at, typeof(CharacterController), typeof(RobotMovement), typeof(CharacterStatus),
				typeof(PlayerEyesAndRange), typeof(BulletImpactCollider), typeof(BatbotAnimation));
			player.tag = "Player";
			player.layer = LayerMask.NameToLayer("Player");
			player.GetComponent<CharacterController>().center = Vector3.up;
			CharacterStatus status = player.GetComponent<CharacterStatus>();
			status.characterType = CharacterType.player;
			// Tests measure damage against this starting 100.
			status.health = status.maxHealth = 100;
			// The machine gun test waits for the enemy's target to become an object named
			// AimTarget.
			Part("AimTarget", player.transform, 1.5f * Vector3.up);
			// A melee trigger on the player's layer; the kinematic rigidbody lets its trigger
			// collider raise contact events without physics moving it.
			GameObject melee = Part("Melee", player.transform, Vector3.up, typeof(Rigidbody), typeof(MeleeImpactCollider));
			melee.layer = player.layer;
			melee.rigidbody.isKinematic = true;
			melee.GetComponent<MeleeImpactCollider>().hitPrefab = effect;
			BoxCollider hitbox = melee.AddComponent<BoxCollider>();
			hitbox.isTrigger = true;
			// The hitbox is a 0.6 m cube centred 1 m up on the player.
			hitbox.size = 0.6f * Vector3.one;
			BatbotAnimation look = player.GetComponent<BatbotAnimation>();
			look.zapPrefab = Prefab("Zap", typeof(ZapLocal));
			look.zapLocation = Part("Chest", player.transform, Vector3.up, typeof(MeshFilter)).transform;
			// These clip names are the ones the player's animation code is given to play.
			Animate(player, "Death stand run RunBackwards sidestep strafe_left GetHit_LeftShoulder GetHit_RightShoulder GetHit_Heavy");

			// The test's own objects are created before the camera and the Systems object, so
			// those two come last in setup.
			add();
			// Tagged MainCamera so Camera.main finds it; several tests turn it afterwards to steer
			// the player or the compass.
			Part("Camera", null, new Vector3(40, 10, 0), typeof(Camera), typeof(AudioListener)).tag = "MainCamera";
			new GameObject("Systems", typeof(VisibilitySystem), typeof(RangeSystem));
		});
	}

	// An enemy facing +z on layer "Enemy", idle and asleep scripts and the given ones, sleepRange
	// 100, eyes seeing 50 m within 60° each side, the gun aiming true, its body a child renderer.
	AIObject Enemy(Vector3 at, AIState state, params Type[] scripts)
	{
		// Every enemy carries this base set; Enemy adds the test's scripts after it.
		GameObject e = Part("Enemy", null, at, typeof(CapsuleCollider), typeof(AIObject), typeof(AIEyes), typeof(AINavigation),
			typeof(AIMovement), typeof(CharacterStatus), typeof(AIAim), typeof(AIIdle), typeof(AIAsleep));
		// Null entries are skipped because the machine gun theory passes a null movement type for
		// its combined-combat cases.
		foreach (Type t in scripts) if (t != null) e.AddComponent(t);
		e.tag = "Enemy";
		e.layer = LayerMask.NameToLayer("Enemy");
		e.GetComponent<CapsuleCollider>().center = Vector3.up;
		AIObject ai = e.GetComponent<AIObject>();
		ai.state = state;
		ai.sleepRange = 100;
		e.GetComponent<AIEyes>().viewingRange = 50;
		// The 0.5 is the cosine of the 60° noted above.
		e.GetComponent<AIEyes>().viewingAngle = 0.5f;
		e.GetComponent<AINavigation>().surfaceLayers = Utils.GetLayer("Surface");
		e.GetComponent<AIMovement>().randomDirectionOffset = 0;
		AIAim aim = e.GetComponent<AIAim>();
		aim.accuracy = 1;
		aim.hitRange = 0;
		// The gun sits 1.6 m up and 0.6 m forward; for the enemy at y 10 in the path test this
		// puts it at 11.6 m, level with the aim point.
		aim.gunPosition = Part("Gun", e.transform, new Vector3(0, 1.6f, 0.6f)).transform;
		Part("Villain01", e.transform, Vector3.zero);
		// This child's MeshRenderer is what tests read as ai.renderers[0] to see whether the enemy
		// is shown.
		Part("Body", e.transform, Vector3.zero, typeof(MeshRenderer));
		Animate(e, "stand walk run fall rise attack attackloop death attack1 attack2 attack3 hurt1 hurt2");
		// GetComponent returns the first Probe, so with two probes log is the first one's list.
		if (e.GetComponent<Probe>() != null) log = e.GetComponent<Probe>().log;
		return ai;
	}

	// The common scene with one enemy, which set finishes before the scene wakes.
	AIObject World(Vector3 at, Vector3 enemy, AIState state, Action<AIObject> set, params Type[] scripts)
	{
		// The enemy is created inside the setup lambda and written to this local, which is read
		// once World has returned.
		AIObject ai = null;
		// The test's set callback runs on the new enemy before the camera and Systems are created.
		World(at, () => set(ai = Enemy(enemy, state, scripts)));
		return ai;
	}

	/// <summary>
	/// Moves the player directly and runs 0.1 s by default so the sight and range systems see the
	/// new position before the next assertion.
	/// </summary>
	void Put(Vector3 at, float seconds = 0.1f)
	{
		player.transform.position = at;
		EngineHost.Run(seconds);
	}

	/// <summary>
	/// The player's status, not an enemy's; enemy tests read their own CharacterStatus instead.
	/// </summary>
	CharacterStatus Health { get { return player.GetComponent<CharacterStatus>(); } }

	// Steps frames until the condition holds, for at most the given seconds; whether it came to hold.
	static bool Until(Func<bool> condition, float seconds = 10f)
	{
		// The condition is checked before each step and time grows by one frameTime per step, so a
		// condition already true costs no frames.
		for (float t = 0; t < seconds && !condition(); t += EngineHost.frameTime) EngineHost.Step();
		// The final check counts a condition that became true on the last allowed step.
		return condition();
	}

	/// <summary>
	/// FindObjectsOfType returns only active objects, so the templates under the inactive prefab
	/// root are left out and only live clones are counted.
	/// </summary>
	static int Count<T>() { return Object.FindObjectsOfType(typeof(T)).Length; }

	// The sources of the named clip.
	static IEnumerable<AudioSource> Sources(string name)
	{
		// Sources are matched by clip reference, so every source playing that clip counts,
		// whatever object it is on.
		AudioClip clip = ManagedAudio.GetClip(name).clip;
		return ((AudioSource[])Object.FindObjectsOfType(typeof(AudioSource))).Where(s => s.clip == clip);
	}

	// How many sources play the named clip.
	static int Playing(string name) { return Sources(name).Count(s => s.isPlaying); }

	// Whether a coroutine has ended, as one that waits on it sees.
	static Func<bool> Ended(Coroutine c)
	{
		// done is set by a separate coroutine that yields on c, so it turns true only after that
		// coroutine resumes, which can take one more step after c ends.
		bool done = false;
		Coroutines.Run(Wait(c, () => done = true));
		return () => done;
	}

	static IEnumerator Wait(Coroutine c, Action then)
	{
		// Yielding a Coroutine suspends until that coroutine has finished.
		yield return c;
		then();
	}

	[Fact]
	public void StatesShowHideFallRiseAndDie()
	{
		// The player is 60 m from the enemy, past its 50 m sight, so the enemy stays idle while
		// its states are switched by hand.
		AIObject ai = World(new Vector3(40, 0, 70), new Vector3(40, 0, 10), AIState.idle,
			e => e.GetComponent<AIDead>().ragdoll = Prefab("Ragdoll", typeof(RagdollControl)), typeof(AIDead), typeof(AIDisabled));
		// One step lets the scene wake before the body renderer, eyes and stand clip are checked.
		EngineHost.Step();
		Renderer body = ai.renderers[0];
		Assert.True(body.enabled && ai.eyes.isActive && ai.anim.IsPlaying("stand"));

		// Asleep hides the body and turns the eyes off at once, without any frames in between.
		ai.AttemptStateSwitch(AIState.asleep);
		Assert.False(body.enabled || ai.eyes.isActive);

		ai.AttemptStateSwitch(AIState.disabled);
		// One second into disabled the fall clip still plays; by 1.6 s the rise clip has started.
		EngineHost.Run(1f);
		Assert.True(body.enabled && ai.anim.IsPlaying("fall") && !ai.anim.IsPlaying("rise"));
		EngineHost.Run(0.6f);
		Assert.True(ai.anim.IsPlaying("rise"));

		// Die switches the state to dead at once; the fall plays, and after 1.1 s in all the enemy
		// is destroyed.
		ai.SendMessage("Die");
		Assert.Equal(AIState.dead, ai.state);
		EngineHost.Run(0.5f);
		Assert.True(ai.anim.IsPlaying("fall"));
		EngineHost.Run(0.6f);
		// Unity's overloaded equality makes a destroyed object compare equal to null.
		Assert.True(ai == null);
		// The Ragdoll template sits under the inactive root, so the one object counted is a live
		// clone.
		Assert.Equal(1, Count<RagdollControl>());
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void AnEnemyWakesInRangeAndTurnsOnThePlayerItSees()
	{
		// The player starts 65 m from the enemy, past its sleepRange of 20, so it sleeps hidden;
		// three steps are run before checking that.
		AIObject ai = World(new Vector3(40, 0, 5), new Vector3(40, 0, 70), AIState.asleep, e => e.sleepRange = 20, typeof(Probe));
		EngineHost.Step(3);
		Assert.False(ai.renderers[0].enabled);
		// The sight and range systems run on after their object is switched off and on.
		GameObject systems = GameObject.Find("Systems");
		systems.SetActive(false);
		systems.SetActive(true);
		// At z 55 the player is 15 m away, inside the 20 m sleep range, so the enemy wakes to
		// idle; it faces +z and the player is behind it, outside the cone, so it does not turn
		// hostile.
		Put(new Vector3(40, 0, 55));
		Assert.Equal(AIState.idle, ai.state);
		Assert.True(ai.renderers[0].enabled);
		// At 30 m the player is out of range again and the enemy goes back to sleep.
		Put(new Vector3(40, 0, 40));
		Assert.Equal(AIState.asleep, ai.state);

		// In sight but off the mesh: the enemy waits until the player can be reached.
		Put(new Vector3(40, 0, 85));
		Assert.Same(player, ai.currentTarget);
		Assert.Equal(AIState.idle, ai.state);
		// At z 78 the player is back on the floor, 8 m away, and the enemy turns hostile; only the
		// hostile probe's Enter has been logged.
		Put(new Vector3(40, 0, 78));
		Assert.Equal(AIState.hostile, ai.state);
		Assert.Equal(new[] { "enter hostile" }, log);

		// Unsubscribed, the player leaves the enemy's range; subscribed again, it comes back in.
		RangeEntity range = player.GetComponent<PlayerEyesAndRange>();
		// Unsubscribing sends the enemy to sleep without running any frames.
		RangeSystem.instance.UnsubscribeActivator(range);
		Assert.Equal(AIState.asleep, ai.state);
		RangeSystem.instance.SubscribeActivator(range);
		// After resubscribing, 0.1 s is enough for the enemy to leave sleep.
		EngineHost.Run(0.1f);
		Assert.NotEqual(AIState.asleep, ai.state);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void AMeleeEnemyHitsThePlayerWithTheCapsuleOfItsWeapon()
	{
		// The player stands 1.5 m in front, inside the meleeRange of 2, so the enemy attacks
		// without moving.
		AIMeleeCombat melee = World(new Vector3(40, 0, 41.5f), new Vector3(40, 0, 40), AIState.idle, ai =>
		{
			ai.GetComponent<AIHostileMeleeMovement>().meleeRange = 2;
			AIMeleeCombat m = ai.GetComponent<AIMeleeCombat>();
			// The weapon sits 1 m forward and 1 m up; its radius and height are set here, and the
			// capsule it later carries is checked below.
			m.weapon = Part("Weapon", ai.transform, new Vector3(0, 1, 1));
			m.weapon.tag = "MeleeWeapon";
			m.radius = 0.3f;
			m.height = 1;
		}, typeof(AIHostileMeleeMovement), typeof(AIMeleeCombat)).GetComponent<AIMeleeCombat>();
		Assert.True(Until(() => Health.health < 100));
		// The first hit takes the player from 100 to exactly 97.
		Assert.Equal(97, Health.health);
		Assert.NotNull(melee.weapon.GetComponent<CapsuleCollider>());
		Assert.True(melee.animation.IsPlaying("attack"));

		// Stopped and started again mid-swing, it swings on.
		melee.StopFighting();
		// Restarted with a null target right after stopping, while the attack clip is still
		// running.
		melee.StartFighting(null);
		EngineHost.Run(3f);
		Assert.True(Health.health < 97);
		Assert.Empty(EngineHost.errors);
	}

	[Theory]
	[InlineData(typeof(AIMachineGunShooting), typeof(AIHostileRangedMovement), true)]
	[InlineData(typeof(AIHostileMachineGunCombat), null, true)]
	[InlineData(typeof(AIMachineGunShooting), typeof(AIHostileRangedMovement), false)]
	[InlineData(typeof(AIHostileMachineGunCombat), null, false)]
	public void MachineGunnersFireSalvosAndAimAtTheFakeEyesOfAnInvisiblePlayer(Type gun, Type movement, bool animated)
	{
		// The player stands 20 m ahead of the enemy, inside its 50 m sight and cone, and at the
		// shootRange of 20 set for the ranged-movement cases.
		AIObject ai = World(new Vector3(40, 0, 40), new Vector3(40, 0, 20), AIState.idle, e =>
		{
			// In the unanimated cases the Animation is removed before the scene wakes, so the
			// shooters run without one.
			if (!animated) Object.DestroyImmediate(e.GetComponent<Animation>());
			// dynamic lets one lambda set the same-named fields on both shooter types.
			dynamic shooter = e.GetComponent(gun);
			shooter.shotQuad = trail;
			shooter.reloadTime = 0.5f;
			if (movement != null) ((dynamic)e.GetComponent(movement)).shootRange = 20f;
		}, movement, gun);
		// The first salvo leaves the player at exactly 90.
		Assert.True(Until(() => Health.health <= 90));
		Assert.Equal(90, Health.health);
		Assert.True(Count<MachineGunTrail>() > 0);
		Assert.True(Playing("assriflefire1") > 0);

		PlayerEyesAndRange eyes = player.GetComponent<PlayerEyesAndRange>();
		eyes.isActive = false;
		// With the eyes inactive and fake eyes set, the enemy is expected to switch its target to
		// an AimTarget object that carries FakeEyes.
		eyes.SetFakeEyes();
		Assert.True(Until(() => ai.currentTarget.name == "AimTarget"));
		Assert.NotNull(ai.currentTarget.GetComponent<FakeEyes>());

		// Once fighting has stopped, the player's return to sight leaves the navigation unfocused.
		if (ai.combat == null) return;
		ai.combat.StopFighting();
		eyes.isActive = true;
		EngineHost.Run(0.2f);
		// focus is a private AINavigation field, so it is read by reflection; it must be null
		// after the player is visible again.
		Assert.Null(typeof(AINavigation).GetField("focus", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ai.navigation));
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void ALaserEnemyHoldsABeamOnThePlayerForItsAttackTime()
	{
		World(new Vector3(40, 0, 40), new Vector3(40, 0, 20), AIState.idle, ai =>
		{
			AIHostileLaserMovement run = ai.GetComponent<AIHostileLaserMovement>();
			// The player is 20 m away, at both the flee and the shoot range.
			run.fleeRange = run.shootRange = 20;
			run.fleeTime = 0.5f;
			run.attackTime = 1.2f;
			AIHostileLaserCombat laser = ai.GetComponent<AIHostileLaserCombat>();
			laser.beamPrefab = beam;
			laser.shotSound = "laserfire";
		}, typeof(AIHostileLaserMovement), typeof(AIHostileLaserCombat));
		// Waits for a beam to appear, then for every beam to be gone.
		Assert.True(Until(() => Count<LaserBeam>() > 0));
		Assert.True(Until(() => Count<LaserBeam>() == 0));
		// A hit every half second of the 1.2 s attack.
		Assert.Equal(70, Health.health);
		EngineHost.Run(0.3f);
		// Running 0.3 s more shows no further hit lands after the beam is gone.
		Assert.Equal(70, Health.health);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void ASniperTakesTheBestCoverShootsAndDucks()
	{
		CoverSpot good = null, bad = null;
		// The player starts at z 100, past the floor, while setup adds a wall at z 45 with a spot
		// on each side: the good one at z 43.5, the bad one at z 46.5.
		AIObject ai = World(new Vector3(40, 0, 100), new Vector3(36, 0, 36), AIState.idle, e =>
		{
			AIHostileSniperCombat rifle = e.GetComponent<AIHostileSniperCombat>();
			rifle.capsule = e.GetComponent<CapsuleCollider>();
			rifle.duckedHeight = 1;
			rifle.shotQuad = sniperTrail;
			rifle.impact = effect;
			Transform wall = Box("Cover", new Vector3(40, 0.5f, 45), new Vector3(4, 1, 1), "Obstacle", typeof(Obstacle)).transform;
			good = Part("Spot", wall, new Vector3(0, -0.5f, -1.5f), typeof(CoverSpot)).GetComponent<CoverSpot>();
			bad = Part("Spot", wall, new Vector3(0, -0.5f, 1.5f), typeof(CoverSpot)).GetComponent<CoverSpot>();
		}, typeof(AIHostileSniperMovement), typeof(AIHostileSniperCombat));
		EngineHost.Step(3);
		// At (40, 0, 60) the player is on the floor about 24 m ahead of the enemy, and the wall
		// lies between the player and the z 43.5 spot.
		Put(new Vector3(40, 0, 60));
		Assert.True(Until(() => Health.health < 100));
		// One shot costs 15, leaving 85.
		Assert.Equal(85, Health.health);
		// Only the spot with the wall between it and the player is reserved, and the enemy ends
		// within 2 m of it.
		Assert.True(good.reserved && !bad.reserved);
		Assert.True(Vector3.Distance(ai.transform.position, good.position) < 2);
		EngineHost.Run(0.5f);
		// Half a second later the capsule has shrunk to the duckedHeight of 1.
		Assert.Equal(1, ai.GetComponent<CapsuleCollider>().height);

		// Taking cover restarts its one shooting loop: one shot in the next 4.5 s. Out of the
		// hostile state it shoots no more.
		ai.SendMessage("OnCover");
		EngineHost.Run(4.5f);
		// A second 15 lands within the 4.5 s, taking the player to 70.
		Assert.Equal(70, Health.health);
		ai.AttemptStateSwitch(AIState.asleep);
		EngineHost.Run(5f);
		// Five seconds asleep bring no further loss.
		Assert.Equal(70, Health.health);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void TheBossFightsOnceTheBattleStartsRunsToItsLeashAndFadesWhenDead()
	{
		GroddBattle battle = null;
		GameObject[] hands = null;
		// The player is 1.5 m from the boss, inside its meleeRange of 2.
		AIObject ai = World(new Vector3(40, 0, 41.5f), new Vector3(40, 0, 40), AIState.idle, e =>
		{
			e.GetComponent<AIGroddMelee>().meleeRange = 2;
			hands = new[] { Part("Hand", e.transform, new Vector3(-1, 1, 0)), Part("Hand", e.transform, new Vector3(1, 1, 0)) };
			e.GetComponent<AIGroddMeleeCombat>().weapons = hands;
			battle = new GameObject("Battle").AddComponent<GroddBattle>();
			battle.tag = "GroddBattle";
			battle.grodd = e.gameObject;
		}, typeof(AIGroddMelee), typeof(AIGroddMeleeCombat), typeof(AIGroddLeash), typeof(AIGroddDead), typeof(AIGroddDisabled));
		// A second after setup the boss is hostile, but its hands have no colliders while the
		// battle is not running.
		EngineHost.Run(1f);
		Assert.Equal(AIState.hostile, ai.state);
		Assert.Null(hands[0].GetComponent<CapsuleCollider>());

		battle.running = true;
		// Once running is set, the hands get capsules and the MeleeGrodd tag, and one of the three
		// attack clips plays.
		Assert.True(Until(() => hands[0].GetComponent<CapsuleCollider>() != null));
		Assert.All(hands, h => Assert.Equal("MeleeGrodd", h.tag));
		// This overload of Assert.Contains passes if the predicate holds for any of the three clip
		// names.
		Assert.Contains(new[] { "attack1", "attack2", "attack3" }, ai.anim.IsPlaying);

		// Stopped and started again mid-swing, or as its swing fades out, it fights on.
		ai.combat.StopFighting();
		// Restarted at once after stopping, mid-swing.
		ai.combat.StartFighting(null);
		EngineHost.Run(2f);
		Assert.NotNull(hands[0].GetComponent<CapsuleCollider>());
		ai.combat.StopFighting();
		// This time the hand colliders are allowed to go before fighting starts again, and they
		// must come back.
		Assert.True(Until(() => hands[0].GetComponent<CapsuleCollider>() == null));
		ai.combat.StartFighting(null);
		Assert.True(Until(() => hands[0].GetComponent<CapsuleCollider>() != null));

		battle.SetGroddState(AIState.leash);
		Assert.True(Until(() => ai.GetComponent<AIGroddLeash>().Completed));
		// The patrol point is looked up by name once the leash has completed.
		Vector3 patrol = GameObject.Find("GroddPatrolPoint").transform.position;
		Assert.True(Vector3.Distance(ai.transform.position, patrol) < 2);
		// It ran to a point at least its patrolRange of 20 from the player.
		Assert.True(Vector3.Distance(patrol.FlattenY(), player.transform.position.FlattenY()) > 20);

		// The renderer is kept before death because the boss's own reference goes when it is
		// destroyed.
		Renderer body = ai.renderers[0];
		battle.SetGroddState(AIState.dead);
		Assert.True(ai.anim.IsPlaying("death"));
		EngineHost.Run(4f);
		// After 4 s the body's alpha is below 0.05, and once the dead script completes the
		// renderer is destroyed.
		Assert.True(body.material.color.a < 0.05f);
		Assert.True(Until(() => ai.GetComponent<AIGroddDead>().Completed));
		Assert.True(body == null);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void AnEnemyGoesRoundAnObstacleToItsWaypoint()
	{
		// The block covers x 38 to 42 and z 38 to 42, straight between the enemy at x 30 and the
		// goal at x 50 on the same z.
		AIObject ai = World(new Vector3(10, 0, 10), new Vector3(30, 0.5f, 40), AIState.idle,
			e => Box("Block", new Vector3(40, 0.5f, 40), new Vector3(4, 3, 4), "Obstacle", typeof(Obstacle)));
		EngineHost.Step();
		Navigator goal = SimpleWaypoint.Create(new Vector3(50, 0, 40));
		Func<bool> arrived = Ended(ai.motion.SetWaypoint(goal, AIMoveType.run));
		float detour = 0;
		// The assertion inside the loop fails at once if the enemy comes within 2 m of the block's
		// centre on both axes.
		Assert.True(Until(() =>
		{
			Vector3 p = ai.transform.position;
			Assert.False(Mathf.Abs(p.x - 40) < 2 && Mathf.Abs(p.z - 40) < 2, "inside the obstacle at " + p);
			// detour keeps the largest sideways offset from z 40; more than 2 means the enemy left
			// the straight line by more than the block's half-width.
			detour = Mathf.Max(detour, Mathf.Abs(p.z - 40));
			return arrived();
		}));
		Assert.True(detour > 2);
		Assert.True(Vector3.Distance(ai.transform.position, goal.position) < 2);
		// The enemy starts 0.5 m up and must end on the floor at y 0, to three decimals.
		Assert.Equal(0, ai.transform.position.y, 3);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void FlockMembersWithinInfluenceRangeMoveApart()
	{
		AINavigation[] members = null;
		RoadblockManager roadblock = null;
		RoadblockSpawnGroup group = null;
		World(new Vector3(40, 0, 70), () =>
		{
			new GameObject("FlockManager").AddComponent<FlockManager>();
			Transform flock = new GameObject("Flock").AddComponent<FlockCreator>().transform;
			// Two bare navigation members start 1 m apart, at x 40 and 41 on z 10.
			members = new[] { 40f, 41f }.Select(x => Part("Member", flock, new Vector3(x, 0, 10), typeof(AINavigation)).GetComponent<AINavigation>()).ToArray();
			foreach (AINavigation m in members)
			{
				m.SetSpeeds(1, 1);
				m.isActive = true;
			}

			// A roadblock that sends two melee enemies from spawn points a metre apart at the player.
			AIObject rusher = Enemy(Vector3.zero, AIState.idle, typeof(AIHostileMeleeMovement), typeof(AIMeleeCombat));
			// Moving the configured enemy under the inactive root makes it a template for the
			// roadblock.
			rusher.transform.parent = prefabs.transform;
			rusher.GetComponent<AIHostileMeleeMovement>().meleeRange = 2;
			rusher.GetComponent<AIMeleeCombat>().weapon = Part("Weapon", rusher.transform, Vector3.forward);
			group = Part("Group", null, new Vector3(40, 0, 40), typeof(RoadblockSpawnGroup)).GetComponent<RoadblockSpawnGroup>();
			Part("Spawn", group.transform, Vector3.zero, typeof(SpawnPoint));
			// The second spawn point is 1 m right of the first.
			Part("Spawn", group.transform, Vector3.right, typeof(SpawnPoint));
			roadblock = new GameObject("Roadblock").AddComponent<RoadblockManager>();
			SpawnSet set = new SpawnSet { target = group, prefabsToSpawn = new[] { rusher.gameObject, rusher.gameObject } };
			roadblock.waves = new[] { new RoadblockWave { spawnSets = new[] { set } } };
		});
		// The spawned rushers run from z 40 to the player at z 70.
		roadblock.Spawn();
		EngineHost.Run(6f);
		// After 6 s the members are 2.2 to 2.5 m apart, and each has moved outward from its start.
		Assert.InRange(Vector3.Distance(members[0].position, members[1].position), 2.2f, 2.5f);
		Assert.True(members[0].position.x < 40 && members[1].position.x > 41);
		Assert.True(group.spawned.All(e => Vector3.Distance(e.transform.position, player.transform.position) < 3));
		// Both rushers reach within 3 m of the player but stay more than 1.5 m apart.
		Assert.True(Vector3.Distance(group.spawned[0].transform.position, group.spawned[1].transform.position) > 1.5f);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void AMovingEnemyWalksOrRunsWithOneLoopOfItsMoveSound()
	{
		// The player is about 32 m away and behind the +z-facing enemy, so the enemy stays idle
		// and moves only where it is sent.
		AIObject ai = World(new Vector3(10, 0, 10), new Vector3(40, 0, 20), AIState.idle,
			e => e.GetComponent<AIMovementAnimation>().moveSound = "enemymove", typeof(AIMovementAnimation));
		EngineHost.Run(0.5f);
		Assert.True(ai.anim.IsPlaying("stand"));
		Navigator goal = SimpleWaypoint.Create(new Vector3(40, 0, 40));
		foreach (AIMoveType pace in new[] { AIMoveType.walk, AIMoveType.run })
		{
			ai.motion.SetWaypoint(goal, pace);
			EngineHost.Run(1f);
			// The enum name is used as the clip name, so walk and run must match clips given in
			// Enemy.
			Assert.True(ai.anim[pace.ToString()].weight > 0.9f);
			// Single fails on zero or on more than one source, so switching pace must not start a
			// second move sound.
			Assert.True(ai.GetComponents<AudioSource>().Single().loop);
		}
		EngineHost.Run(3f);
		Assert.True(ai.anim["stand"].weight > 0.9f);
		// Once the enemy has reached the goal, stand takes over and no AudioSource is left on it.
		Assert.Empty(ai.GetComponents<AudioSource>());
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void DamageTakesTheShieldFirstThenHealthAndKillsOnce()
	{
		// The player is 65 m away, out of sight, so only the hit can make the enemy hostile.
		AIObject ai = World(new Vector3(40, 0, 75), new Vector3(40, 0, 10), AIState.idle, e => { }, typeof(Probe), typeof(AIWakeOnHit));
		EngineHost.Step();
		CharacterStatus status = ai.GetComponent<CharacterStatus>();
		status.shield = 5;
		// The shield of 5 takes part of the 12, so only the remaining 7 reaches health, which must
		// end at 23.
		status.Damage(12);
		Assert.Equal(0, status.shield);
		Assert.Equal(23, status.health);
		Assert.Equal(StatusMode.hit, status.statusMode);
		// The hit woke the enemy on the player.
		Assert.Equal(new[] { "OnHit", "enter hostile" }, log);
		Assert.Same(player, ai.currentTarget);
		EngineHost.Run(0.25f);
		Assert.Equal(StatusMode.idle, status.statusMode);

		status.Damage(30);
		// The first 30 takes health from 23 past zero; the second lands on a dead enemy and must
		// not raise a second Die or a second notify sound.
		status.Damage(30);
		Assert.Equal(StatusMode.dead, status.statusMode);
		Assert.Equal(1, Playing("batbotnotifytargetdisabled"));
		Assert.Single(log, "Die");
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void ASpikeBallRollsAtThePlayerInRangeAndExplodesWhenItDies()
	{
		AISpikeBall ball = null;
		World(new Vector3(40, 0, 70), () =>
		{
			// The ball sits 30 m from the player, past its activationDistance of 20.
			ball = Part("Ball", null, new Vector3(40, 0.5f, 40), typeof(Rigidbody), typeof(CapsuleCollider), typeof(AISpikeBall)).GetComponent<AISpikeBall>();
			ball.GetComponent<CapsuleCollider>().height = 1;
			ball.activationDistance = 20;
			ball.explosion = effect;
		});
		EngineHost.Run(0.5f);
		// Half a second on, the ball has not rolled and no impact sound has played.
		Assert.Equal(40, ball.transform.position.z, 2);
		Assert.Equal(0, Playing("impactmelee") + Playing("impactmelee2"));

		// At z 55 the player is 15 m from the ball, inside its range.
		player.transform.position = new Vector3(40, 0, 55);
		Assert.True(Until(() => Playing("impactmelee") + Playing("impactmelee2") > 0, 3));
		Assert.True(ball.transform.position.z > 50);
		ball.SendMessage("Die");
		EngineHost.Step();
		// The ball is destroyed one step after Die, and its explosion appears as a clone of the
		// Effect template.
		Assert.True(ball == null);
		Assert.NotNull(GameObject.Find("Effect(Clone)"));
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void ATurretFiresOnThePlayerInRangeAndFallsApartWhenItDies()
	{
		AITurret turret = null;
		World(new Vector3(40, 0, 10), () =>
		{
			GameObject t = Part("Turret", null, new Vector3(40, 0, 40), typeof(CharacterStatus), typeof(EnemyStatusBar), typeof(AITurret));
			// Turned 180° so it faces -z towards the player, who starts 30 m off, past its
			// activationDistance of 20.
			t.transform.rotation = Quaternion.Euler(0, 180, 0);
			turret = t.GetComponent<AITurret>();
			turret.rotator = Part("Rotator", t.transform, Vector3.up).transform;
			turret.barrelA = Part("BarrelA", turret.rotator, -0.3f * Vector3.right).transform;
			turret.barrelB = Part("BarrelB", turret.rotator, 0.3f * Vector3.right).transform;
			turret.flareA = Part("Flare", turret.barrelA, Vector3.forward, typeof(MeshRenderer)).renderer;
			turret.flareB = Part("Flare", turret.barrelB, Vector3.forward, typeof(MeshRenderer)).renderer;
			turret.barrelLight = Part("Light", t.transform, Vector3.zero, typeof(Light)).light;
			turret.rangeLight = Part("Light", t.transform, Vector3.zero, typeof(Light)).light;
			turret.smokeA = Part("Smoke", t.transform, Vector3.zero, typeof(ParticleEmitter)).particleEmitter;
			turret.smokeB = Part("Smoke", t.transform, Vector3.zero, typeof(ParticleEmitter)).particleEmitter;
			turret.explosion = effect;
			turret.shotQuad = trail;
			turret.activationDistance = 20;
			turret.barrelSpeed = 100;
			turret.fireDelay = turret.fireDuration = 0.5f;
			// The trigger spans x 33 to 47 and z 17 to 21 and activates the turret when the player
			// enters it.
			BoxCollider zone = Box("Zone", new Vector3(40, 1, 19), new Vector3(14, 2, 4), "Default", typeof(TriggerActivatedObjects));
			zone.isTrigger = true;
			zone.GetComponent<TriggerActivatedObjects>().objectsToActivate = new ActivatedObject[] { turret };
		});
		// Health is raised far above any damage in the test so the player outlives every burst.
		Health.health = 1e6f;
		EngineHost.Run(0.5f);
		// At (45, 0, 21) the player is inside the trigger and about 19.6 m from the turret, inside
		// its range.
		Put(new Vector3(45, 0, 21));
		Assert.True(turret.activated);
		Assert.True(Until(() => Health.health < 1e6f && Count<MachineGunTrail>() > 0));

		// Each pass the range light comes on, dims once the fire delay is over, and the barrels spin
		// up before it comes on again.
		Light light = turret.rangeLight;
		Assert.True(Until(() => light.intensity >= 1));
		Assert.True(Until(() => light.intensity <= 0));
		Quaternion spin = turret.barrelA.localRotation;
		Assert.True(Until(() => light.intensity >= 1));
		Assert.True(Quaternion.Angle(spin, turret.barrelA.localRotation) > 1);
		// (5, 0, -19) is the direction from the turret at (40, 0, 40) to the player at (45, 0,
		// 21), so the rotator is aimed at the player.
		Assert.True(Vector3.Angle(turret.rotator.forward, new Vector3(5, 0, -19)) < 1);

		// The next round fires as the light dims: one burst of fireDuration, a DoFire (two trails)
		// each shotInterval, under one fire sound; it ends as the light goes dark, and the rest is
		// quiet.
		trail.GetComponent<MachineGunTrail>().trailDuration = 10;
		int trails = Count<MachineGunTrail>();
		HashSet<AudioSource> sources = new HashSet<AudioSource>();
		Assert.True(Until(() => turret.smokeA.emit));
		Assert.True(light.intensity < 1);
		// Every source playing the fire clip during the burst is collected; Single then requires
		// that one source covers the whole burst.
		Assert.True(Until(() => { sources.UnionWith(Sources("batbotminigunfiresingle")); return !turret.smokeA.emit; }));
		Assert.Equal(0f, light.intensity);
		Assert.Single(sources);
		Assert.True(Until(() => light.intensity >= 1));
		// Three DoFire calls of two trails each, one per barrel, in one burst.
		Assert.Equal(2 * 3, Count<MachineGunTrail>() - trails);

		Transform rotator = turret.rotator;
		turret.SendMessage("Die");
		// Die detaches the rotator from the turret, and 2.1 s later both are destroyed.
		Assert.Null(rotator.parent);
		EngineHost.Run(2.1f);
		Assert.True(turret == null && rotator == null);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void TheCompassPointsAtTheWaypointAndFollowsTheChain()
	{
		NavigationSystem compass = null;
		Renderer needle = null;
		World(new Vector3(40, 0, 5), () =>
		{
			// The COMPASSBG element gives the rectangle the compass camera is laid out from.
			IntroScene.Element("COMPASSBG", new Rect(900, 20, 100, 100), null, null);
			new GameObject("Master2D").AddComponent<Master2D>();
			new GameObject("Initializer").AddComponent<Initializer>();
			compass = Part("HUD", null, Vector3.zero, typeof(Camera), typeof(NavigationSystem)).GetComponent<NavigationSystem>();
			compass.tag = "HUD";
			needle = Part("Needle", compass.transform, Vector3.zero, typeof(MeshRenderer)).renderer;
			needle.tag = "Compass";
			BoxCollider a = Box("A", new Vector3(40, 1, 20), new Vector3(4, 2, 4), "Default", typeof(NavigationWaypoint));
			BoxCollider b = Box("B", new Vector3(70, 1, 40), new Vector3(4, 2, 4), "Default", typeof(NavigationWaypoint));
			a.isTrigger = b.isTrigger = true;
			a.GetComponent<NavigationWaypoint>().setAsActive = true;
			a.GetComponent<NavigationWaypoint>().linksTo = b.GetComponent<NavigationWaypoint>();
		});
		// The camera faces +x, while waypoint A lies straight along +z from the player, 90° to the
		// camera's left, so the needle points along -x.
		Camera.main.transform.rotation = Quaternion.Euler(0, 90, 0);
		EngineHost.Run(1.5f);
		Assert.True(needle.enabled);
		Assert.True(Vector3.Distance(needle.transform.forward, -Vector3.right) < 0.01f);
		Assert.Equal(new Rect(900, 648, 100, 100), compass.camera.pixelRect);

		// Standing on A for 2 s reaches it, and the compass object is switched off.
		Put(new Vector3(40, 0, 20), 2f);
		Assert.False(compass.gameObject.activeInHierarchy);
		// Showing it again brings the compass back for A's link, B, with the needle fully opaque
		// after 2 s.
		compass.ShowCurrentWaypoint();
		Assert.True(compass.gameObject.activeInHierarchy);
		EngineHost.Run(2f);
		Assert.True(needle.material.color.a > 0.9f);
		Assert.True(Vector3.Distance(needle.transform.forward, new Vector3(-0.8f, 0, 0.6f)) < 0.01f);

		// Shown again within half a second of a hide settling, the compass stays.
		compass.HideCurrentWaypoint();
		// 0.7 s after the hide the compass is shown again, and 1.5 s later it is still active.
		EngineHost.Run(0.7f);
		compass.ShowCurrentWaypoint();
		EngineHost.Run(1.5f);
		Assert.True(compass.gameObject.activeInHierarchy);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void ThePlayerRunsWhereTheCameraLooks()
	{
		World(new Vector3(20, 0, 40), () => { });
		RobotMovement robot = player.GetComponent<RobotMovement>();
		// Camera and player both face +x, so forward input drives the player along +x only.
		Camera.main.transform.rotation = player.transform.rotation = Quaternion.Euler(0, 90, 0);
		EngineHost.Step();
		// StartMoving is sent before the axis input is set.
		player.SendMessage("StartMoving");
		EngineHost.Axis("Vertical", 1);
		EngineHost.Run(1f);
		// One second of running carries the player from x 20 to between 29.5 and 30.1, with z
		// unchanged at 40.
		Assert.InRange(player.transform.position.x, 29.5f, 30.1f);
		Assert.Equal(40, player.transform.position.z, 2);
		Assert.Equal(MovementMode.running, robot.movementMode);
		Assert.Equal(MoveDirection.forwards, robot.moveDirection);
		Assert.Empty(EngineHost.errors);
	}

	// A road net under a RoadMesh with its RoadNavigation: node 0 at the origin joined to the others,
	// set up by centre; each node prepared and the lanes generated for node 0.
	static RoadNavigation Roads(out RoadNode[] nodes, Action<RoadNode> centre, params Vector3[] ends)
	{
		RoadNavigation nav = null;
		// Slot 0 is the centre; slot i + 1 holds the node built at ends[i].
		RoadNode[] n = new RoadNode[ends.Length + 1];
		StartScene(() =>
		{
			nav = new GameObject("Road", typeof(RoadMesh), typeof(RoadNavigation)).GetComponent<RoadNavigation>();
			for (int i = 0; i < n.Length; i++)
				n[i] = Part("Node", nav.transform, i == 0 ? Vector3.zero : ends[i - 1], typeof(RoadNode)).GetComponent<RoadNode>();
			// Only the centre lists neighbours; the end nodes start with none.
			n[0].neighbours = n.Skip(1).ToArray();
			centre(n[0]);
		});
		// Each pass runs over every node before the next pass starts: Init, then Expand, then
		// CalculateConnects with each node's index.
		foreach (RoadNode r in n) r.Init();
		foreach (RoadNode r in n) r.Expand();
		for (int i = 0; i < n.Length; i++) n[i].CalculateConnects(i);
		// Lanes are generated from the centre node once every node is prepared.
		nav.GenerateNavigation(n[0]);
		nodes = n;
		return nav;
	}

	static IEnumerable<NavigationConnection> Lanes(RoadNavigation nav)
	{
		// Every connection of every navigation point under the road, flattened into one sequence.
		return nav.GetComponentsInChildren<NavigationPoint>().SelectMany(p => p.neighbours);
	}

	[Fact]
	public void ACrossRoadGetsLanePointsAndWaypointsNumberTheirRing()
	{
		// Three ends at 30 m on the -x, +x and +z sides of the centre.
		RoadNavigation nav = Roads(out RoadNode[] nodes, c => { }, new Vector3(-30, 0, 0), new Vector3(30, 0, 0), new Vector3(0, 0, 30));
		Assert.Equal(new[] { "Cross-road 0", "End Point 1", "End Point 2", "End Point 3" }, nodes.Select(n => n.name));
		Transform root = nav.transform.Find("Navigation Points");
		NavigationPoint[] points = root.GetComponentsInChildren<NavigationPoint>();
		Assert.Equal(6, points.Length);
		Assert.All(points, p => Assert.NotEmpty(p.neighbours));
		// Each connection's lane indices must fall within the lane counts of its source and
		// destination.
		Assert.All(Lanes(nav), c => Assert.True(c.sourceLane < c.source.laneCount && c.destinationLane < c.destination.laneCount));
		Assert.Equal(3, new SpanningTree<RoadNode>(nodes[0]).children.Count);

		// One waypoint at each end: ring[0] at (-30, 0, 0), ring[1] at (30, 0, 0), ring[2] at (0,
		// 0, 30), linked 0→1→2→0.
		Waypoint[] ring = nodes.Skip(1).Select(n => Part("W", null, n.transform.position, typeof(Waypoint)).GetComponent<Waypoint>()).ToArray();
		for (int i = 0; i < 3; i++) ring[i].next = ring[(i + 1) % 3];
		ring[1].Renumber();
		ring[1].Orient();
		// Numbering from ring[1] follows next, so ring[1] becomes 0, ring[2] 1 and ring[0] 2.
		Assert.Equal(new[] { "Waypoint 2", "Waypoint 0", "Waypoint 1" }, ring.Select(w => w.name));
		// Orient turns ring[1] towards its next: from (30, 0, 0) to (0, 0, 30) is (-30, 0, 30),
		// which normalises to (-0.707, 0, 0.707).
		Assert.True(Vector3.Distance(ring[1].transform.forward, new Vector3(-0.707f, 0, 0.707f)) < 0.01f);
		Assert.Equal(new[] { ring[1], ring[2], ring[0] }, ring[1].ObtainAllNodes());

		nav.Clean();
		// Clean removes the Navigation Points child.
		Assert.Null(nav.transform.Find("Navigation Points"));
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void RoadRules()
	{
		// On a one-way cross-road each point links only to the next one round it.
		Roads(out RoadNode[] nodes, c => c.connectivity = RoadConnectivity.oneWay, new Vector3(-30, 0, 0), new Vector3(30, 0, 0), new Vector3(0, 0, 30));
		List<NavigationPoint> cross = nodes[0].GetDataList<NavigationPoint>("Navigation Point");
		// Among destinations that are points of the same cross-road, each point reaches exactly
		// one.
		Assert.All(cross, p => Assert.Single(p.neighbours.Select(c => c.destination).Where(cross.Contains).Distinct()));

		// Internal lanes of a four-lane cross-road stay within each point's lanes.
		EngineHost.Reset();
		RoadNavigation nav = Roads(out nodes, c => c.laneCount = 4, new Vector3(-30, 0, 0), new Vector3(30, 0, 0), new Vector3(0, 0, 30), new Vector3(0, 0, -30));
		Assert.All(Lanes(nav), c => Assert.True(c.sourceLane >= 0 && c.sourceLane < c.source.laneCount
			&& c.destinationLane >= 0 && c.destinationLane < c.destination.laneCount, c.source.name + " lane " + c.sourceLane));

		// Init drops repeats and the node itself, Expand adds only missing links, and a spanning
		// tree visits a triangle's nodes once.
		RoadNode a = nodes[1], b = nodes[2], c3 = nodes[3];
		// a lists b twice, itself, and c3; b lists only c3, and c3 lists nothing.
		a.neighbours = new[] { b, b, a, c3 };
		b.neighbours = new[] { c3 };
		c3.neighbours = new RoadNode[0];
		RoadNode[] triangle = { a, b, c3 };
		foreach (RoadNode r in triangle) r.Init();
		for (int i = 0; i < 2; i++)
			foreach (RoadNode r in triangle) r.Expand();
		// After Init and two Expand passes each of the three nodes has exactly the two others,
		// whatever its starting list held.
		Assert.All(triangle, r => Assert.Equal(2, r.neighbourData.Count));
		// One non-empty line per node means the tree holds each of the three nodes once.
		Assert.Equal(3, new SpanningTree<RoadNode>(a).ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void StatesSwitchOnceExitBeforeEnterAndPollEverySighting()
	{
		AIObject ai = World(new Vector3(40, 0, 85), new Vector3(40, 0, 10), AIState.idle, e =>
		{
			// With sleepRange 50, the player at z 85 is 75 m off, while z 50 later is 40 m off and
			// inside it.
			e.sleepRange = 50;
			Probe[] probes = e.GetComponents<Probe>();
			probes[0].state = AIState.idle;
			// Both probes now write to the same list, the first one's, so the log shows Exit and
			// Enter across both in order.
			probes[1].log = log;
		}, typeof(Probe), typeof(Probe), typeof(AIDead));
		EngineHost.Step();
		ai.AttemptStateSwitch(AIState.idle);
		ai.AttemptStateSwitch(AIState.leash);
		ai.AttemptStateSwitch(AIState.hostile);
		// No script here answers for leash, so that switch leaves nothing in the log; hostile
		// exits idle before it enters hostile.
		Assert.Equal(new[] { "enter idle", "exit idle", "enter hostile" }, log);
		// A fighting enemy whose poll of a sighting has not yet seen the switch, released from a
		// forced leash, goes idle and polls the next sighting (below).
		ai.AttemptStateSwitch(AIState.idle);
		ai.OnTargetAcquired(player.GetComponent<PlayerEyesAndRange>());
		ai.AttemptStateSwitch(AIState.hostile);
		AIObject.ForceAllLeashed(true);
		AIObject.ForceAllLeashed(false);
		// After the forced leash is lifted the enemy is idle, not hostile.
		Assert.Equal(AIState.idle, ai.state);

		// Every sighting of a player off the mesh is polled until the player can be reached.
		for (int i = 0; i < 2; i++)
		{
			ai.AttemptStateSwitch(AIState.idle);
			// At z 85 the player is off the 80 m floor; at z 75 it is back on it, and each time
			// the enemy turns hostile.
			Put(new Vector3(40, 0, 85));
			ai.OnTargetAcquired(player.GetComponent<PlayerEyesAndRange>());
			Put(new Vector3(40, 0, 75));
			Assert.Equal(AIState.hostile, ai.state);
		}

		// Dying while asleep takes effect once the player comes into range.
		ai.AttemptStateSwitch(AIState.asleep);
		ai.SendMessage("Die");
		// A Die sent while asleep leaves the state at asleep.
		Assert.Equal(AIState.asleep, ai.state);
		Put(new Vector3(40, 0, 50));
		// With the player 40 m off, inside the 50 m sleep range, the enemy wakes straight into
		// dead, and 1.5 s later it is destroyed.
		Assert.Equal(AIState.dead, ai.state);
		EngineHost.Run(1.5f);
		Assert.True(ai == null);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void EnemiesSeeOnlyWithinRangeInsideTheConeAndPastNoWall()
	{
		BoxCollider wall = null;
		AIObject ai = World(new Vector3(40, 0, 75), new Vector3(40, 0, 10), AIState.idle,
			e => wall = Box("Wall", new Vector3(40, 1, 30), new Vector3(4, 4, 1), "Default"), typeof(Probe));
		// Each spot stays hidden: z 75 is 65 m off, past the 50 m sight; (60, 0, 10) is 20 m
		// straight to the side, outside the 60° cone; z 40 is 30 m ahead but behind the wall.
		foreach (Vector3 unseen in new[] { new Vector3(40, 0, 75), new Vector3(60, 0, 10), new Vector3(40, 0, 40) })
			Put(unseen, 0.3f);
		Assert.Equal(AIState.idle, ai.state);
		// With the wall's collider off, the last spot is in plain sight and the enemy turns
		// hostile.
		wall.enabled = false;
		EngineHost.Run(0.3f);
		Assert.Equal(AIState.hostile, ai.state);

		// A prey unsubscribed leaves the sight of the idle enemy; subscribed again, it is seen anew.
		ai.AttemptStateSwitch(AIState.idle);
		Eyes eyes = player.GetComponent<PlayerEyesAndRange>();
		VisibilitySystem.instance.UnsubscribePrey(eyes);
		// Unsubscribed and subscribed again with no frame between, the player is still picked up
		// as a new sighting.
		VisibilitySystem.instance.SubscribePrey(eyes);
		EngineHost.Run(0.3f);
		Assert.Equal(AIState.hostile, ai.state);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void WaitsHoldWhileTheTargetIsInRange()
	{
		AIObject ai = World(new Vector3(40, 0, 75), new Vector3(40, 0, 5), AIState.idle, e => { });
		EngineHost.Step();
		// The target starts 2 m in front of the enemy at z 5, inside the melee range of 3.
		Navigator target = SimpleWaypoint.Create(new Vector3(40, 0, 7));
		ai.motion.SetMeleeTarget(target, 3, AIMoveType.stand);
		Func<bool> ended = Ended(ai.motion.WhileInMelee(target));
		EngineHost.Run(1f);
		Assert.False(ended());
		// Moved to z 9 the target is 4 m off, past 3, so the melee wait ends.
		target.position = new Vector3(40, 0, 9);
		EngineHost.Run(0.3f);
		Assert.True(ended());

		// At range 10 the wait holds between 4 and 14.
		foreach (float leave in new[] { 3f, 20f })
		{
			// At z 15 the target is 10 m off, the range set below.
			target.position = new Vector3(40, 0, 15);
			ai.motion.SetRangedTarget(target, 10, AIMoveType.stand, false);
			ended = Ended(ai.motion.WhileAtRange(target));
			EngineHost.Run(1f);
			Assert.False(ended());
			// Leaving by 3 puts it at z 8, 3 m off and under 4; leaving by 20 puts it at z 25, 20
			// m off and over 14; both end the wait.
			target.position = new Vector3(40, 0, 5 + leave);
			EngineHost.Run(0.3f);
			Assert.True(ended());
		}

		// A retreat the mesh edge cuts short marks the enemy stuck, until the target is past 1.4×.
		target.position = new Vector3(40, 0, 9);
		// The target is 4 m off and range 20 asks for a retreat, but the floor edge at z 0 lies 5
		// m behind the enemy, so the enemy is marked stuck.
		ai.motion.SetRangedTarget(target, 20, AIMoveType.stand, true);
		Assert.True(ai.motion.isStuck);
		target.position = new Vector3(40, 0, 40);
		// At z 40 the target is 35 m off, past 1.4 × 20 = 28; calling WhileAtRange clears isStuck
		// without running any frames.
		ai.motion.WhileAtRange(target);
		Assert.False(ai.motion.isStuck);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void PathsAreShortestAndMissesLandAwayFromTheAimPoint()
	{
		BoxCollider wall = null;
		// The gun 11.6 m up, level with the aim point on the face of a wall.
		AIObject ai = World(new Vector3(10, 0, 10), new Vector3(40, 10, 20), AIState.idle, e =>
		{
			// A ring of cells round a hole, and a cell on its own.
			Floor(new Vector3(100, 0, 0), 3, 1f, (x, z) => x == 1 && z == 1);
			// The 3 × 3 grid at x 100 has its centre cell removed, leaving a ring; the lone cell
			// at x 110 is joined to nothing.
			Floor(new Vector3(110, 0, 0), 1, 1f, (x, z) => false);
			wall = Box("Wall", new Vector3(40, 10, 40.5f), new Vector3(40, 20, 1), "Default");
			// The mark sits at (40, 10, 40), on the wall's near face, and its AimTarget 1.6 m
			// above it matches the gun's 11.6 m height.
			e.currentTargetEyes = Part("Mark", null, new Vector3(40, 10, 40), typeof(EyesBase)).GetComponent<EyesBase>();
			Part("AimTarget", e.currentTargetEyes.objectRoot.transform, 1.6f * Vector3.up);
		});
		// Both ends lie on the z 0 to 1 row of the ring, with the cell at x 101 between them.
		Navigator from = SimpleWaypoint.Create(new Vector3(100.5f, 0, 0.5f)), to = SimpleWaypoint.Create(new Vector3(102.5f, 0, 0.5f));
		List<AStarNode> path = AINavigation.aStar.GetPath(from.currentPolygon, to.currentPolygon, from);
		Assert.Same(to.currentPolygon, path.Last());
		// Every polygon on the path lies in that row, the two-cell-shorter way round the hole.
		Assert.All(path, p => Assert.True(((NavigationPolygon)p).playerPosition.z < 1));
		Assert.Null(AINavigation.aStar.GetPath(from.currentPolygon, SimpleWaypoint.Create(new Vector3(110.5f, 0, 0.5f)).currentPolygon, from));
		// With no travel layers the path fails even between reachable cells.
		from.travelLayers = 0;
		Assert.Null(AINavigation.aStar.GetPath(from.currentPolygon, to.currentPolygon, from));

		AIAim aim = ai.GetComponent<AIAim>();
		// With accuracy 0, each of the 20 shots must miss, landing on the wall between 2 and 4 m
		// from the aim point.
		aim.accuracy = 0;
		for (int i = 0; i < 20; i++)
		{
			Assert.True(aim.GetAim(out Vector3 gun, out Vector3 at, out Collider hit));
			Assert.Same(wall, hit);
			Assert.InRange(Vector3.Distance(at, new Vector3(40, 11.6f, 40)), 1.999f, 4.001f);
		}
		Assert.Empty(EngineHost.errors);
	}

	class Member : FlockMember
	{
		/// <summary>
		/// A flock member with a fixed position and a range of 10, whose repulse forces add up in
		/// force.
		/// </summary>
		public Vector3 at, force;
		public bool active = true;
		public Vector3 desiredVelocity { get { return Vector3.zero; } }
		public Vector3 position { get { return at; } }
		public float influenceRange { get { return 10; } }
		public bool isActive { get { return active; } }
		public void ApplyQueueForce(Vector3 f) { }
		public void ApplyRepulseForce(Vector3 f) { force += f; }
	}

	[Fact]
	public void FlockRepulsionFallsOffWithDistanceAndSkipsInactiveMembers()
	{
		// a sits at the origin, b 5 m along x, and the inactive member 1 m from a.
		Member a = new Member(), b = new Member { at = new Vector3(5, 0, 0) }, off = new Member { at = Vector3.right, active = false };
		Flock flock = new Flock();
		foreach (Member m in new[] { a, off, b }) flock.AddMember(m);
		flock.DoUpdate();
		// The two active members are pushed apart with equal and opposite force; the inactive one,
		// closest to a, adds nothing and receives nothing.
		Assert.Equal(-0.25f, a.force.x, 4);
		Assert.Equal(0.25f, b.force.x, 4);
		Assert.Equal(Vector3.zero, off.force);
	}

	[Fact]
	public void ImmortalsTakeNoDamageAndHardRaisesOnlyEnemyHealth()
	{
		// The difficulty is set before World so the enemy is built under Hard; the constructor
		// sets it back for later tests.
		GameSettings.difficulty = GameSettings.DifficultySetting.Hard;
		AIObject ai = World(new Vector3(40, 0, 75), new Vector3(40, 0, 10), AIState.idle, e => { });
		EngineHost.Step();
		CharacterStatus status = ai.GetComponent<CharacterStatus>();
		// Under Hard the enemy starts with 45 while the player keeps 100.
		Assert.Equal(45, status.health);
		Assert.Equal(100, Health.health);
		status.immortal = true;
		status.Damage(100);
		// Damage of 100 leaves an immortal enemy's health at 45.
		Assert.Equal(45, status.health);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void ThePlayerLeavesTheMeshOnlyWhereAllowedAndStopsOnDeathOrWithoutInput()
	{
		RobotMovement robot = null;
		World(new Vector3(70, 0, 40), () =>
		{
			// The trigger runs from x 78 to 92, past the floor's 80 m edge.
			Box("Bridge", new Vector3(85, 1, 40), new Vector3(14, 2, 10), "Default", typeof(BatBotIgnoreNavmesh)).isTrigger = true;
			robot = player.GetComponent<RobotMovement>();
		});
		Camera.main.transform.rotation = player.transform.rotation = Quaternion.Euler(0, 90, 0);
		EngineHost.Step();
		player.SendMessage("StartMoving");
		EngineHost.Axis("Vertical", 1);
		// Facing +x, 1.5 s of running carries the player from x 70 past 82 while inside the
		// trigger.
		EngineHost.Run(1.5f);
		Assert.True(robot.ignoreMesh);
		Assert.True(player.transform.position.x > 82);

		// Each way of stopping, death and turned-off input, must freeze the player;
		// SetInputState(true) then moves it again, even after Die.
		foreach (Action stop in new Action[] { () => player.SendMessage("Die"), () => robot.SetInputState(false) })
		{
			stop();
			float x = player.transform.position.x;
			EngineHost.Run(0.2f);
			Assert.Equal(x, player.transform.position.x);
			robot.SetInputState(true);
			EngineHost.Run(0.1f);
			Assert.True(player.transform.position.x > x);
		}
		// At x 60 the player is out of the trigger and back under the mesh's limits.
		Put(new Vector3(60, 0, 40));
		Assert.False(robot.ignoreMesh);
		Assert.Empty(EngineHost.errors);
	}
}
