/*
 * Runs the player's combat, items, hazards and effects inside a hosted engine and checks what they
 * do. Each test builds a scene with Scene or StartScene, moves time forward with EngineHost.Step
 * or Run, and drives input through mouse, key, button and axis calls. It then checks health,
 * counters, drawn GUI, sounds and object state. Scene sets the shared fields player, prefabs,
 * combat and status before it runs each test's build callback, so the helpers that callback uses
 * can rely on them. Weapon adds each weapon's settings to the static WeaponEditor loadout in the
 * order of creation. Combat stays disabled until StartMoving is sent, so most tests send it before
 * they fire.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The player's combat and items: weapons and heat, projectiles, explosions, props, hazards, hits on
// the player, the batbot's animation and death, the shield, power-ups, effects and the controls.
public class CombatTests : HostTest
{
	/// <summary>
	/// Sound ids that Scene registers with ManagedAudio. The string is split on spaces, and each id
	/// gets a silent mono clip of 4410 samples at 44100 Hz, which is 0.1 s, named sfx_ plus the id.
	/// Any code that plays or checks a sound by one of these ids then finds it, and the shield test
	/// adds this 0.1 s length to its wait.
	/// </summary>
	const string Clips = "barrelroll barrelhit1 barrelhit2 batbotacidburn batbotconfirmhit batbotdeath batbotfiremissileheavy " +
		"batbotfirescatter batbothydraulic batbotlaserfencedamage batbotminigunfire batbotminigunspin batbotminigunspindown " +
		"batbotminigunspinup batbotnotifymessage batbotnotifytargetdisabled batbotnotifywaypoint batbotstep1 batbotstep2 dummydie " +
		"enemycapturewarp explosiongeneric0 explosiongeneric1 explosiongeneric2 explosiongeneric3 firecrackle freezerloop " +
		"groddmeleehit1 groddmeleehit2 groddmeleehit3 impactmelee impactmelee2 impactstone1 impactstone2 impactstone3 " +
		"invisibilityactivated invisibilitylooping lasergunfire1 lasergunfire2 laserspinup megajump megajumpland megarockettarget " +
		"rocketlaunchshort scatterbombsplit shieldactive shieldrecharging shieldrechargingloop shieldunavailable weaponcycle";
	/// <summary>
	/// Screen point used for every click, press and hold. The crosshair checks expect textures
	/// centred on it: a 32 by 16 texture is drawn at (512 - 16, 384 - 8) = (496, 376).
	/// </summary>
	static readonly Vector2 Centre = new Vector2(512, 384);

	/// <summary>
	/// Set by Scene before the build callback runs. Every helper below that parents or configures
	/// objects assumes Scene has already assigned these.
	/// </summary>
	GameObject player, prefabs;
	PlayerCombat combat;
	CharacterStatus status;

	/// <summary>
	/// xUnit makes a new instance for each test, so this constructor resets the static state a
	/// previous test could leave behind: the loadout, the mission stats, the difficulty, the
	/// customisation map, the pause flag and the cursor lock.
	/// </summary>
	public CombatTests()
	{
		WeaponEditor.currentWeapons.Clear();
		MissionStats.Reset(600f);
		GameSettings.difficulty = GameSettings.DifficultySetting.Normal;
		CustomizeMenu.materialMap.Clear();
		MouseManager.paused = false;
		Screen.lockCursor = true;
	}

	// The scene around the player: the camera (2 up, 5 back, looking along z), the sounds, the HUD,
	// and the player (layer Player, which its shots ignore) with its status, combat, targeting and
	// inventory. build adds the test's objects; prefabs go under an inactive holder.
	void Scene(Action build)
	{
		// Everything is created inside StartScene's callback, so the scene is complete before the
		// engine steps it for the first time.
		StartScene(() =>
		{
			GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(AudioListener), typeof(CameraShaker));
			cam.tag = "MainCamera";
			// With the default identity rotation, the ray through the screen centre runs along +z
			// at height 2, which is why targets and walls are placed at y = 2.
			cam.transform.position = new Vector3(0f, 2f, -5f);
			ManagedAudio audio = new GameObject("ManagedAudio").AddComponent<ManagedAudio>();
			foreach (string id in Clips.Split(' '))
				audio.audioClips.Add(new AudioElement { name = id, clip = AudioClip.Create("sfx_" + id, 4410, 1, 44100, false, false) });
			// Registers a rectangle for each named HUD element through IntroScene.Element, so the
			// HUD has a place to draw score, item and weapon texts.
			foreach (string e in ("SCORE,SCORETITLE,SCORENUMBER,MISSIONGOAL,ITEM TITLE,ITEM SLOT 1,WEAPON NAME,WEAPON STATE,WEAPONS TITLE," +
				"WEAPON SLOT 1,WEAPON SLOT 2,WEAPON SLOT 3,WEAPON SLOT EVEN 1,WEAPON SLOT EVEN 2,START_HELP_TEXT").Split(','))
				IntroScene.Element(e, new Rect(10, 10, 300, 40), null, null);
			new GameObject("Master2D").AddComponent<Master2D>();
			new GameObject("HUD").AddComponent<InGameHUD>().border = new Texture2D(4, 4);
			prefabs = new GameObject("Prefabs");
			// The holder is inactive, so template objects under it do not run their components or
			// get counted by FindObjectsOfType. Clones made from them by Instantiate are created
			// without this parent.
			prefabs.SetActive(false);
			player = new GameObject("Player", typeof(CharacterController));
			((CharacterController)player.collider).center = Vector3.up;
			player.tag = "Player";
			player.layer = 8;
			status = player.AddComponent<CharacterStatus>();
			status.characterType = CharacterType.player;
			status.health = status.maxHealth = 100f;
			player.AddComponent<Inventory>();
			combat = player.AddComponent<PlayerCombat>();
			// Mask of the player's own layer 8, so the player's shots pass through its own
			// CharacterController.
			combat.ignoreLayers = 1 << 8;
			player.AddComponent<TargetingSystem>();
			// The test's objects are added after the player, status and combat exist, so the build
			// callback can configure combat and attach things to player.
			build();
		});
		// One step lets the new components run their first-frame setup, such as reading the
		// loadout, before the test makes its first assertions.
		EngineHost.Step();
	}

	/// <summary>
	/// Creates a named object with the given component types and parents it under another object,
	/// keeping its world position.
	/// </summary>
	static GameObject Child(GameObject parent, string name, params Type[] parts)
	{
		GameObject c = new GameObject(name, parts);
		c.transform.parent = parent.transform;
		return c;
	}

	/// <summary>
	/// Creates a template under the inactive holder, for a component field that expects a prefab to
	/// clone.
	/// </summary>
	GameObject Prefab(string name, params Type[] parts) { return Child(prefabs, name, parts); }

	// A weapon under the player; its settings join the loadout (damage 10, no heat).
	T Weapon<T>(string id, params Type[] parts) where T : Weapon
	{
		// The id doubles as the object name and the weapon id. The shield collider is the player's
		// own controller.
		T w = Child(player, id, parts).AddComponent<T>();
		w.weaponID = id;
		w.shieldCollider = player.collider;
		// Settings are appended in creation order, so currentWeapons[0] belongs to the first
		// Weapon call. Several tests edit that entry after Scene returns to change damage or heat.
		WeaponEditor.currentWeapons.Add(new WeaponSettings { id = id, damage = 10, cooldownSize = 0 });
		return w;
	}

	/// <summary>
	/// A LineRenderer template with component T and an additive particle material, used for trails
	/// and beams whose colour or presence the tests read.
	/// </summary>
	GameObject Line<T>(string name) where T : Component
	{
		GameObject p = Prefab(name, typeof(LineRenderer), typeof(T));
		p.renderer.material = new Material(Shader.Find("Particles/Additive"));
		return p;
	}

	// A minigun with its flare, dust, bullet hole and trail; ten shots a second.
	MachineGun Gun()
	{
		MachineGun gun = Weapon<MachineGun>("MachineGun");
		Child(gun.gameObject, "Flare", typeof(MeshRenderer), typeof(Light));
		gun.dustPrefab = Prefab("Dust");
		gun.bulletHolePrefab = Prefab("BulletHole");
		gun.shotQuad = Line<MachineGunTrail>("Trail");
		// An interval of 0.1 s gives ten shots a second. The held-fire test relies on this to land
		// two hits in 0.15 s, and the glue test relies on it to count ten shots in 1 s.
		gun.repeatRate = 0.1f;
		return gun;
	}

	// A laser gun with its flare, dust, decal (a projector) and beam.
	LaserShot Laser()
	{
		LaserShot laser = Weapon<LaserShot>("Laser");
		GameObject flare = Child(laser.gameObject, "Flare", typeof(MeshRenderer), typeof(Light));
		laser.flare = flare.renderer;
		laser.flareLight = flare.light;
		laser.dustPrefab = Prefab("Dust");
		// The projector decal needs its own renderer material because the laser test reads the
		// decal's material colour while it fades.
		laser.decalPrefab = Prefab("Decal", typeof(MeshRenderer), typeof(Projector), typeof(LaserDecal));
		laser.decalPrefab.renderer.material = new Material(Shader.Find("Diffuse"));
		laser.shotQuad = Line<ParticleBeam>("Beam");
		return laser;
	}

	Sword Blade(string id)
	{
		Sword s = Weapon<Sword>(id, typeof(MeshRenderer), typeof(BoxCollider));
		// Both sound arrays point to the single registered impactmelee clip, so a swing or a hit
		// always finds a sound.
		s.swooshSounds = s.impactSounds = new[] { "impactmelee" };
		// A trigger collider reports overlaps with an enemy without pushing it. The sword test
		// moves the enemy into the blade by hand.
		s.collider.isTrigger = true;
		return s;
	}

	// An explosion prefab of the given range, without debris.
	GameObject Blast(float range)
	{
		Explosion e = Prefab("Explosion").AddComponent<Explosion>();
		e.range = range;
		// With no debris, each clone adds only an Explosion object, so counts from Explosions()
		// reflect blasts alone.
		e.numberOfDebris = 0;
		return e.gameObject;
	}

	/// <summary>
	/// FindObjectsOfType returns only active objects, so the templates under the inactive holder
	/// are not counted. Only explosions that are really in the scene are.
	/// </summary>
	static int Explosions() { return Object.FindObjectsOfType(typeof(Explosion)).Length; }

	// A rocket: a small box flying without gravity, exploding (range 2) where it is.
	T Rocket<T>() where T : Rocket
	{
		GameObject p = Prefab("Rocket", typeof(Rigidbody), typeof(BoxCollider), typeof(BulletControl));
		// With no gravity, the rocket's path comes only from its own thrust and steering, so where
		// it ends up depends on the rocket code under test.
		p.rigidbody.useGravity = false;
		((BoxCollider)p.collider).size = Vector3.one * 0.3f;
		T r = p.AddComponent<T>();
		r.destroyTime = 10f;
		r.explosionOffset = Vector3.zero;
		// Every rocket explodes with range 2 and no debris. The heat-seeker and super-missile
		// tests count these explosions.
		r.explosionPrefab = Blast(2f);
		r.decalPrefab = Prefab("RocketDecal");
		return r;
	}

	// The ground: its top at height 0, on layer Surface.
	static void Floor()
	{
		GameObject f = new GameObject("Floor", typeof(BoxCollider));
		f.layer = 10;
		// A 100 by 1 by 100 box centred 0.5 below the origin, so its top face is at y = 0 and it
		// spans -50 to 50 on x and z.
		f.transform.position = new Vector3(0f, -0.5f, 0f);
		f.transform.localScale = new Vector3(100f, 1f, 100f);
	}

	// The batbot's parts on the player: its model's animation with a property entry per clip, a
	// meshed zap location and the zap prefab, and, after the animation, its movement.
	BatbotAnimation Batbot()
	{
		Animation anim = Child(player, "Model", typeof(Animation), typeof(AnimationProperties)).animation;
		// Every clip has a length of 1 s. The mega jump test depends on this: four fifths of the
		// earthquake_jump clip is 0.8 s.
		foreach (string clip in ("stand run RunBackwards sidestep strafe_left Shoot_Rocket Shoot_Rocket_cut swordswing1 swordswing2 " +
			"swordswing1_cut swordswing2_cut Preperation_Minigun Preperation_Minigun_cut Shoot_Minigun Shoot_Minigun_cut Death " +
			"GetHit_LeftShoulder GetHit_RightShoulder GetHit_Heavy earthquake_jump").Split(' '))
			anim.AddClip(new AnimationClip { name = clip, length = 1f }, clip);
		// Reload runs after the clips are added, so the property entries cover every clip just
		// listed.
		anim.GetComponent<AnimationProperties>().Reload();
		BatbotAnimation bot = player.AddComponent<BatbotAnimation>();
		bot.zapPrefab = bot.laserZapPrefab = Prefab("Zap", typeof(ZapLocal));
		bot.zapPrefab.GetComponent<ZapLocal>().verticesPerLine = 3;
		Child(bot.zapPrefab, "Arc", typeof(LineRenderer));
		bot.zapLocation = Child(player, "ZapLocation", typeof(MeshFilter)).transform;
		// The zap location's mesh gets two vertices, giving the zap effect points to draw its arcs
		// between.
		bot.zapLocation.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.one } };
		bot.megaJumpSoundId = "megajump";
		bot.megaJumpPrefab = Prefab("Quake");
		// Movement is added after BatbotAnimation, as the overview comment above requires.
		// ignoreMesh is set on it.
		player.AddComponent<RobotMovement>().ignoreMesh = true;
		return bot;
	}

	/// <summary>
	/// Returns the first active ZapLocal, or null when none exists. The tests use the null case to
	/// check that a zap has ended.
	/// </summary>
	static ZapLocal Zap() { return (ZapLocal)Object.FindObjectOfType(typeof(ZapLocal)); }

	// A character tagged Enemy: a unit box at the position.
	static CharacterStatus Target(Vector3 at)
	{
		// A unit box collider lets the centre ray and overlap checks hit the target. The Enemy tag
		// is what the targeting and weapon code is expected to look for.
		GameObject go = new GameObject("Enemy", typeof(BoxCollider));
		go.tag = "Enemy";
		go.transform.position = at;
		CharacterStatus s = go.AddComponent<CharacterStatus>();
		s.health = s.maxHealth = 100f;
		return s;
	}

	static void Hold(bool down)
	{
		// Only changes the button state. The caller's Step or Run calls decide how long the fire
		// is held.
		if (down) EngineHost.MouseDown(Centre); else EngineHost.MouseUp(Centre);
	}

	static void Press(string button)
	{
		// Down for one step and up for one step, so code that waits for a press or a release sees
		// each of them once.
		EngineHost.Button(button, true);
		EngineHost.Step();
		EngineHost.Button(button, false);
		EngineHost.Step();
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		// Allows 0.001 of floating-point error in the distance, for positions that are computed
		// rather than set.
		Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);
	}

	// Where a launched shot bursts or first comes down to the ground.
	static Vector3 Landing(string shot)
	{
		GameObject go = GameObject.Find(shot);
		Vector3 at = go.transform.position;
		// Stops after 200 steps, once the shot is destroyed (a destroyed object compares equal to
		// null), or once its height is 0 or less. Position is read before each step, so after a
		// burst the last position seen before the object vanished is returned.
		for (int i = 0; i < 200 && go != null && at.y > 0f; i++)
		{
			at = go.transform.position;
			EngineHost.Step();
		}
		return at;
	}

	/// <summary>
	/// True while the registered clip for the id is running. The batbot test polls this every frame
	/// to catch short step sounds.
	/// </summary>
	static bool Playing(string clip) { return ManagedAudio.GetClip(clip).isRunning; }

	// A missing translation is logged by Languages; nothing else may be.
	static void AssertNoErrors()
	{
		Assert.All(EngineHost.errors, e => Assert.StartsWith("Error downloading translator", e));
	}

	[Fact]
	public void LoadoutFollowsTheFallbackOrderAndWaitsForStartMoving()
	{
		Scene(() =>
		{
			// All four blades exist as weapons, each adding its own settings in this order:
			// Rockets, Old, Laser, Sword.
			foreach (string id in new[] { "Rockets", "Old", "Laser", "Sword" }) Blade(id);
			// The loadout committed before the mission holds one weapon.
			WeaponEditor.currentWeapons.RemoveRange(1, 3);
			FallbackWeaponSettings fallback = new GameObject("Fallback").AddComponent<FallbackWeaponSettings>();
			fallback.fallbackSettings = new[] { new WeaponSettings { id = "Laser" }, null, new WeaponSettings { id = "Sword" }, new WeaponSettings { id = "Rockets" } };
		});
		// The expected names follow the fallback array and skip its null entry. Old is left out
		// because it appears in neither the remaining loadout nor the fallback.
		Assert.Equal(new[] { "Laser", "Sword", "Rockets" }, Array.ConvertAll(combat.allWeapons, w => w.setting.name));
		Assert.Same(combat.allWeapons[0], combat.currentWeapon);
		// Until StartMoving arrives, combat stays disabled even though a current weapon is already
		// chosen.
		Assert.False(combat.enabled);

		player.SendMessage("StartMoving");
		Assert.True(combat.enabled);
		AssertNoErrors();
	}

	[Fact]
	public void HeldFireShootsAlongTheCrosshairCountingShotsAndHits()
	{
		CharacterStatus enemy = null;
		// The enemy sits on the centre ray, 15 m ahead of the camera at the camera's height.
		Scene(() => { Gun(); enemy = Target(new Vector3(0f, 2f, 10f)); combat.defaultCrossHair = new Texture2D(32, 16); });
		player.SendMessage("StartMoving");
		Hold(true);
		EngineHost.Run(0.15f);
		// At 0.1 s between shots, 0.15 s of holding gives two shots of damage 10: 100 - 2 * 10 =
		// 80.
		Assert.Equal(80f, enemy.health);
		Assert.True(Playing("batbotconfirmhit"));

		// The enemy steps out of the line: two misses, then the release ends the fire.
		enemy.transform.position = new Vector3(5f, 2f, 10f);
		EngineHost.Run(0.2f);
		Hold(false);
		EngineHost.Run(0.5f);
		Assert.Equal(80f, enemy.health);
		// Two hits before the move plus two misses after it make 4 fired and 2 hit, so accuracy is
		// 2 / 4 = 0.5. The 0.5 s run after release adds no shots.
		Assert.Equal(4, MissionStats.bulletsFired);
		Assert.Equal(2, MissionStats.bulletsHit);
		Assert.Equal(4f, combat.shotsFired);
		Assert.Equal(0.5f, combat.accuracy);
		Assert.Equal(new Rect(496, 376, 32, 16), EngineHost.drawn.Find(d => d.texture == combat.defaultCrossHair).rect);
		AssertNoErrors();
	}

	[Fact]
	public void TheSightsTakeTheEnemyNearestTheCrosshairInFrontOfTheCamera()
	{
		CharacterStatus ahead = null;
		Scene(() =>
		{
			player.GetComponent<TargetingSystem>().fieldOfView = 30f;
			ahead = Target(new Vector3(3f, 2f, 10f));
			// Behind the camera, nearer its axis.
			Target(new Vector3(0.5f, 2f, -8f));
		});
		player.SendMessage("StartMoving");
		// Two steps give the targeting system time to scan after combat starts.
		EngineHost.Step(2);
		Assert.Same(ahead.gameObject, player.GetComponent<TargetingSystem>().closest);
		AssertNoErrors();
	}

	[Fact]
	public void NumberKeysAndTheScrollWheelSwitchWeapons()
	{
		Sword first = null, second = null;
		// Sword is weapon 0 and Laser is weapon 1, in creation order.
		Scene(() => { first = Blade("Sword"); second = Blade("Laser"); });
		player.SendMessage("StartMoving");
		// The weapon1 button selects the second weapon, so the button numbers count from zero.
		// Only the chosen weapon's renderer stays enabled.
		Press("weapon1");
		Assert.Same(second, combat.currentWeapon);
		Assert.True(second.renderer.enabled);
		Assert.False(first.renderer.enabled);
		Assert.True(Playing("weaponcycle"));
		EngineHost.Run(0.3f);
		// After 0.3 s the name of the newly selected weapon appears in the drawn text.
		Assert.Contains("Laser", EngineHost.drawnText);

		// There is no third weapon; a held scroll swaps once, past the end back to the first.
		Press("weapon2");
		Assert.Same(second, combat.currentWeapon);
		EngineHost.Axis("Mouse ScrollWheel", 1f);
		// The scroll axis is held at 1 for five steps but causes only one switch, wrapping from
		// the last weapon back to the first.
		EngineHost.Step(5);
		Assert.Same(first, combat.currentWeapon);
		AssertNoErrors();
	}

	[Fact]
	public void OverheatingBlocksFireForTheCooldownWithARedCrosshair()
	{
		Scene(() => { Blade("Sword").crossHair = new Texture2D(8, 8); combat.overheatedCrosshair = new Texture2D(16, 16); });
		WeaponSettings heat = WeaponEditor.currentWeapons[0];
		// With gain 10 on a size of 100 and no drop between shots, each shot adds a tenth of the
		// size.
		heat.cooldownSize = 100f;
		heat.cooldownGain = 10f;
		heat.cooldownDrop = 0f;
		heat.cooldownDuration = 1f;
		player.SendMessage("StartMoving");
		Hold(true);
		EngineHost.Run(0.3f);
		// The ninth shot reaches 90% of the size; the heat restarts from 0 under the block.
		Assert.Equal(9f, combat.shotsFired);
		Assert.False(combat.canFire);
		// A percentage of 0 while canFire is false shows that the heat was cleared when the block
		// began.
		Assert.Equal(0f, combat.GetWeaponCooldownPercentage(0));
		Assert.Contains("Sword Overheated", EngineHost.drawnText);
		GUIDraw cross = EngineHost.drawn.Find(d => d.texture == combat.overheatedCrosshair);
		// Only red is fixed at 1 with green and blue at 0. The alpha is taken from the drawn
		// colour, so it is allowed to vary.
		Assert.Equal(new Color(1f, 0f, 0f, cross.color.a), cross.color);

		// Held through the block, fire resumes once it ends.
		EngineHost.Run(0.6f);
		// 0.9 s into the 1 s block, no new shot has been fired.
		Assert.Equal(9f, combat.shotsFired);
		EngineHost.Run(0.4f);
		Assert.Contains("Sword Available", EngineHost.drawnText);
		Assert.True(combat.shotsFired > 9f);
		AssertNoErrors();
	}

	[Fact]
	public void SpinUpAndTheRepeatIntervalTimeTheShots()
	{
		CharacterStatus enemy = null;
		Scene(() =>
		{
			MachineGun gun = Gun();
			gun.spinupTime = 0.2f;
			gun.repeatRate = 0.5f;
			enemy = Target(new Vector3(0f, 2f, 10f));
		});
		// Damage 0 counts as 5; heat on a weapon of cooldown size 0 never blocks it.
		WeaponEditor.currentWeapons[0].damage = 0;
		WeaponEditor.currentWeapons[0].cooldownGain = 1000f;
		player.SendMessage("StartMoving");
		Hold(true);
		EngineHost.Run(0.1f);
		Hold(false);
		EngineHost.Run(0.3f);
		// 0.1 s of holding is shorter than the 0.2 s spin-up, so no shot is fired.
		Assert.Equal(0f, combat.shotsFired);

		Hold(true);
		// 0.25 s is past the 0.2 s spin-up, so exactly one shot lands.
		EngineHost.Run(0.25f);
		Hold(false);
		Assert.Equal(95f, enemy.health);
		// Pressed again at once: after the spin-up the shot waits out the rest of the interval.
		EngineHost.Step();
		Hold(true);
		// The third press starts about one step after the previous shot, which came about 0.2 s
		// into the second press. After 0.3 s the spin-up is over but the 0.5 s interval since that
		// shot is not, so the count stays at 1.
		EngineHost.Run(0.3f);
		Assert.Equal(1f, combat.shotsFired);
		EngineHost.Run(0.25f);
		// By 0.55 s the interval has passed, giving the second shot and 90 health.
		Assert.Equal(2f, combat.shotsFired);
		Assert.Equal(90f, enemy.health);
		AssertNoErrors();
	}

	[Fact]
	public void MachineGunHolesAWallAndItsTrailGoes()
	{
		GameObject wall = null;
		Scene(() =>
		{
			Gun();
			wall = new GameObject("Wall", typeof(BoxCollider));
			wall.transform.position = new Vector3(0f, 2f, 10f);
		});
		player.SendMessage("StartMoving");
		EngineHost.Click(Centre);
		Transform hole = wall.transform.Find("BulletHole(Clone)");
		// The wall is a unit box at z = 10, so the centre ray at height 2 meets its front face at
		// z = 9.5. The hole is parented to the wall and faces back along the surface normal, -z.
		Assert.Equal(new Vector3(0f, 2f, 9.5f), hole.position);
		Assert.Equal(new Vector3(0f, 0f, -1f), hole.forward);
		Object trail = Object.FindObjectOfType(typeof(MachineGunTrail));
		Assert.NotNull(trail);
		EngineHost.Run(0.1f);
		// The trail destroys itself within 0.1 s. A destroyed object compares equal to null here.
		Assert.True(trail == null);
		// Hitting a plain wall is not a character hit, so bulletsHit stays 0.
		Assert.Equal(0, MissionStats.bulletsHit);
		AssertNoErrors();
	}

	[Fact]
	public void LaserDamagesUpwardsWithAFadingDecalAndBeam()
	{
		CharacterStatus enemy = null;
		Scene(() => { Laser(); enemy = Target(new Vector3(0f, 2f, 10f)); });
		player.SendMessage("StartMoving");
		// Combat runs for a full second before the first laser shot.
		EngineHost.Run(1f);
		EngineHost.Click(Centre);
		// One laser shot of damage 10 leaves 90 health and counts one hit.
		Assert.Equal(90f, enemy.health);
		Assert.Equal(1, MissionStats.bulletsHit);
		LaserDecal decal = enemy.GetComponentInChildren<LaserDecal>();
		ParticleBeam beam = (ParticleBeam)Object.FindObjectOfType(typeof(ParticleBeam));
		EngineHost.Run(0.1f);
		// 0.1 s after the shot, the decal's red channel and projector size are part way through
		// their change and the beam's tint alpha is fading. After one more second the beam is gone
		// and the decal has nearly faded back.
		Assert.InRange(decal.renderer.material.color.r, 0.01f, 0.5f);
		Assert.InRange(decal.GetComponent<Projector>().orthographicSize, 0.26f, 0.64f);
		Assert.InRange(beam.renderer.material.GetColor("_TintColor").a, 0.3f, 0.49f);
		EngineHost.Run(1f);
		Assert.True(beam == null);
		Assert.True(decal.renderer.material.color.r > 0.8f);

		// Fifteen more shots: the sixteenth decal is the first again, fading in anew.
		Hold(true);
		// Fifteen held steps make sixteen shots with the first click, which is enough to bring the
		// first decal back into use.
		EngineHost.Step(15);
		Hold(false);
		EngineHost.Step();
		Assert.Equal(16f, combat.shotsFired);
		Assert.True(decal.renderer.material.color.r < 0.1f);
		AssertNoErrors();
	}

	[Fact]
	public void HeatSeekersSteerToTheTargetOrToAnEnemyTheyFind()
	{
		CharacterStatus enemy = null;
		Scene(() =>
		{
			HeatSeekingRocket rocket = Rocket<HeatSeekingRocket>();
			rocket.power = 100f;
			// Drag 5 against power 100 sets the rocket's cruising speed. The rocket looks for a
			// target on its own after 0.3 s of flight.
			rocket.rigidbody.drag = 5f;
			rocket.selfAcquireTime = 0.3f;
			Weapon<HeatSeekingLauncher>("Rockets").rocketPrefab = rocket.gameObject;
			enemy = Target(new Vector3(0f, 2f, 10f));
		});
		player.SendMessage("StartMoving");
		// Two steps let targeting pick up the enemy in sight before the click, so the rocket
		// starts with that target.
		EngineHost.Step(2);
		EngineHost.Click(Centre);
		// The target in sight steps aside; the rocket follows it and explodes once.
		enemy.transform.position = new Vector3(1.5f, 2f, 10f);
		EngineHost.Run(1.5f);
		// The rocket's damage is the weapon's setting of 10: 100 - 10 = 90. A single explosion
		// shows the rocket did not also burst on something else.
		Assert.Equal(90f, enemy.health);
		Assert.Equal(1, Explosions());

		// Out of sight the rocket flies at the aim point, then takes the enemy near its path.
		enemy.transform.position = new Vector3(2f, 2f, 8f);
		EngineHost.Step(2);
		EngineHost.Click(Centre);
		EngineHost.Run(0.4f);
		BulletControl control = (BulletControl)Object.FindObjectOfType(typeof(BulletControl));
		// The rocket's mask excludes only layer 8, so it can hit anything except the player.
		Assert.Equal(~(1 << 8), control.layerMask.value);
		EngineHost.Run(1f);
		// The second rocket also deals 10, giving 80.
		Assert.Equal(80f, enemy.health);
		AssertNoErrors();
	}

	[Fact]
	public void ASuperMissileExplodesALookAheadAfterSightingItsMark()
	{
		CharacterStatus enemy = null;
		Scene(() =>
		{
			RocketExtreme rocket = Rocket<RocketExtreme>();
			rocket.ignoreLayers = 1 << 8;
			Weapon<SuperMissileLauncher>("Missile").rocketPrefab = rocket.gameObject;
			// A trigger: the missile meets it only by its look-ahead ray.
			enemy = Target(new Vector3(0f, 2f, 10f));
			// Being a trigger, the enemy does not stop the missile physically. The hit has to come
			// from the missile's look-ahead ray.
			enemy.collider.isTrigger = true;
		});
		// A damage of 0 leaves the rocket its own 20.
		WeaponEditor.currentWeapons[0].damage = 0;
		player.SendMessage("StartMoving");
		EngineHost.Click(Centre);
		EngineHost.Run(2.5f);
		// The missile's own damage of 20 applies: 100 - 20 = 80, with one explosion.
		Assert.Equal(80f, enemy.health);
		Assert.Equal(1, Explosions());
		AssertNoErrors();
	}

	[Fact]
	public void AScatterGrenadeBurstsIntoFragmentsThatExplodeOnContact()
	{
		GameObject grenade = null;
		ScatterLauncher launcher = null;
		Scene(() =>
		{
			Floor();
			// No collider: only the look-ahead ray meets the ground.
			grenade = Prefab("Grenade", typeof(Rigidbody));
			ScatterGrenade g = grenade.AddComponent<ScatterGrenade>();
			g.primer = grenade.transform;
			g.explosionPrefab = Blast(1f);
			g.scatterCount = 4;
			g.launchSpeed = 3f;
			g.fragmentPrefab = Prefab("Fragment", typeof(Rigidbody), typeof(BoxCollider));
			((BoxCollider)g.fragmentPrefab.collider).size = Vector3.one * 0.2f;
			g.fragmentPrefab.AddComponent<ScatterFragment>().explosionPrefab = g.explosionPrefab;
			launcher = Weapon<ScatterLauncher>("Scatter");
			launcher.grenadePrefab = grenade;
			launcher.transform.position = Vector3.up;
		});
		// A copy thrown straight down at 5 m/s from 3 m above the floor, at z = 10.
		GameObject thrown = (GameObject)Object.Instantiate(grenade, new Vector3(0f, 3f, 10f), Quaternion.identity);
		thrown.rigidbody.velocity = new Vector3(0f, -5f, 0f);
		EngineHost.Run(0.6f);
		Assert.True(thrown == null);
		// After 0.6 s the grenade is gone, leaving one explosion and scatterCount = 4 fragments.
		Assert.Equal(1, Explosions());
		Assert.Equal(4, Object.FindObjectsOfType(typeof(ScatterFragment)).Length);
		EngineHost.Run(2f);
		// Each of the four fragments explodes on touching the floor: 1 + 4 = 5 explosions, and no
		// fragments remain.
		Assert.Equal(5, Explosions());
		Assert.Empty(Object.FindObjectsOfType(typeof(ScatterFragment)));
		// Aimed at a point on the ground, the grenade comes down there.
		launcher.OnMiss(new Vector3(0f, 0f, 8f));
		Assert.InRange(Landing("Grenade(Clone)").z, 7.5f, 8.5f);
		AssertNoErrors();
	}

	[Fact]
	public void TheGlueGunsPuddleStunsAnEnemyForItsStunTime()
	{
		GameObject glueGun = null;
		AIObject ai = null;
		GlueGunLauncher launcher = null;
		Scene(() =>
		{
			Floor();
			Gun();
			GlueBlob blob = Prefab("Blob", typeof(Rigidbody), typeof(BoxCollider)).AddComponent<GlueBlob>();
			((BoxCollider)blob.collider).size = Vector3.one * 0.2f;
			blob.explosionPrefab = Blast(1f);
			blob.puddlePrefab = Prefab("Puddle", typeof(Rigidbody), typeof(BoxCollider), typeof(GluePuddle));
			blob.puddlePrefab.tag = "GluePuddle";
			blob.puddlePrefab.rigidbody.isKinematic = true;
			blob.puddlePrefab.collider.isTrigger = true;
			((BoxCollider)blob.puddlePrefab.collider).size = Vector3.one * 4f;
			blob.puddlePrefab.GetComponent<GluePuddle>().stunTime = 1f;
			launcher = Weapon<GlueGunLauncher>("Glue");
			launcher.blobPrefab = blob.gameObject;
			launcher.transform.position = Vector3.up;
			glueGun = Prefab("GlueGun", typeof(GlueGun));
			new GameObject("Systems", typeof(RangeSystem), typeof(VisibilitySystem));
			GameObject enemy = new GameObject("Enemy", typeof(BoxCollider), typeof(AIObject), typeof(AIEyes), typeof(AIAsleep), typeof(AIDisabled), typeof(AnimationProperties));
			enemy.tag = "Enemy";
			enemy.transform.position = new Vector3(0f, 1f, 8f);
			// The enemy stretches 4 m tall around y = 1, so it reaches down into the ground and
			// stands in the puddle.
			enemy.transform.localScale = new Vector3(1f, 4f, 1f);
			ai = enemy.GetComponent<AIObject>();
		});
		// Picking up the glue gun item and pressing UseItem fires a blob through the glue
		// launcher.
		player.GetComponent<Inventory>().Pickup(glueGun, "GlueGun");
		Press("UseItem");
		EngineHost.Run(1f);
		// After 1 s the enemy is disabled by the puddle. After 1 more second, the puddle's
		// stunTime of 1, it is back to asleep.
		Assert.Equal(AIState.disabled, ai.state);
		EngineHost.Run(1f);
		Assert.Equal(AIState.asleep, ai.state);
		// Aimed at a point on the ground beside the enemy, the blob comes down there.
		launcher.OnMiss(new Vector3(4f, 0f, 8f));
		Assert.InRange(Landing("Blob(Clone)").z, 7.5f, 8.5f);

		// Fire pressed during a glue shot's delay goes on at the gun's own rate after it.
		launcher.delay = 0.2f;
		// Combat starts here. The earlier part of the test ran without StartMoving, using the item
		// alone.
		player.SendMessage("StartMoving");
		player.GetComponent<Inventory>().Pickup(glueGun, "GlueGun");
		Press("UseItem");
		Hold(true);
		EngineHost.Run(0.5f);
		float shots = combat.shotsFired;
		EngineHost.Run(1f);
		// Over a full second after the delay has passed, the held fire gives ten shots, matching
		// the machine gun's 0.1 s interval.
		Assert.Equal(10f, combat.shotsFired - shots);
		AssertNoErrors();
	}

	[Fact]
	public void TheSwordHurtsAnEnemyItTouchesWithinASwing()
	{
		Sword sword = null;
		CharacterStatus enemy = null;
		Scene(() =>
		{
			sword = Blade("Sword");
			// The blade sits 1 m in front of the player. The enemy starts 4 m beyond it and is
			// moved into it by hand.
			sword.transform.position = new Vector3(0f, 1f, 1f);
			enemy = Target(new Vector3(0f, 1f, 5f));
			// The kinematic rigidbody makes the trigger overlap between blade and enemy report
			// without physics pushing the enemy.
			enemy.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		});
		player.SendMessage("StartMoving");
		EngineHost.Click(Centre);
		enemy.transform.position = sword.transform.position;
		EngineHost.Run(0.1f);
		// One sword hit of damage 10 during the swing leaves 90.
		Assert.Equal(90f, enemy.health);

		// Out and back in after the swing's 0.6 s: no harm.
		enemy.transform.position = new Vector3(0f, 1f, 5f);
		EngineHost.Run(0.6f);
		enemy.transform.position = sword.transform.position;
		EngineHost.Run(0.1f);
		Assert.Equal(90f, enemy.health);
		AssertNoErrors();
	}

	[Fact]
	public void AnExplosionHurtsEachCharacterInReachOnceUnlessCoveredAndFadesItsEffects()
	{
		GameObject blast = null, crate = null;
		CharacterStatus twoBoxes = null, covered = null;
		DummyExplode dummy = null;
		Scene(() =>
		{
			Explosion e = Prefab("Explosion", typeof(Light)).AddComponent<Explosion>();
			e.pointLight = e.light;
			// reportHits makes the explosion count in MissionStats. The single hit recorded below
			// shows that the two-box character was counted once.
			e.reportHits = true;
			e.numberOfDebris = 2;
			e.debrisPrefab = Prefab("Debris", typeof(Rigidbody), typeof(ParticleEmitter), typeof(CleanupDebris));
			Child(e.gameObject, "Flash", typeof(Light), typeof(ParticleEmitter), typeof(ExplosionParticles)).light.intensity = 4f;
			Child(e.gameObject, "Scorch", typeof(Projector), typeof(ExplosionDecal)).GetComponent<Projector>().material = new Material(Shader.Find("Diffuse"));
			blast = e.gameObject;
			twoBoxes = Target(new Vector3(2f, 0f, 20f));
			// The arm adds a second collider to the same character 1 m to the side. Both are
			// within reach, but the damage is still applied once: 100 - 20 = 80.
			Child(twoBoxes.gameObject, "Arm", typeof(BoxCollider)).transform.localPosition = Vector3.right;
			covered = Target(new Vector3(0f, 0f, 24f));
			GameObject wall = new GameObject("Wall", typeof(BoxCollider));
			// The wall at z = 22 stands between the blast at z = 20 and the covered target at z =
			// 24, so that target stays at full health.
			wall.layer = 11;
			wall.transform.position = new Vector3(0f, 0f, 22f);
			crate = new GameObject("Crate", typeof(BoxCollider), typeof(Rigidbody));
			// The crate sits 2 m to the blast's left, so it is pushed toward -x.
			crate.transform.position = new Vector3(-2f, 0f, 20f);
			dummy = new GameObject("Dummy", typeof(BoxCollider), typeof(MeshFilter)).AddComponent<DummyExplode>();
			dummy.transform.position = new Vector3(0f, 0f, 18f);
			dummy.swapMesh = dummy.GetComponent<MeshFilter>();
			dummy.newMesh = new Mesh();
		});
		GameObject boom = (GameObject)Object.Instantiate(blast, new Vector3(0f, 0f, 20f), Quaternion.identity);
		EngineHost.Run(0.15f);
		Assert.Equal(80f, twoBoxes.health);
		Assert.Equal(100f, covered.health);
		Assert.Equal(1, MissionStats.bulletsHit);
		Assert.True(crate.rigidbody.velocity.x < -1f);
		Assert.Same(dummy.newMesh, dummy.swapMesh.sharedMesh);
		Object[] debris = Object.FindObjectsOfType(typeof(CleanupDebris));
		Assert.Equal(2, debris.Length);
		Light flash = boom.transform.Find("Flash").light;
		Projector scorch = boom.GetComponentInChildren<Projector>();
		// 0.15 s in, the scorch alpha and the flash intensity are part way through their fades.
		// After 1.85 s in total, the lights are at 0, the scorch alpha is at 1 and every emitter
		// has stopped.
		Assert.InRange(scorch.material.color.a, 0.3f, 0.7f);
		Assert.InRange(flash.intensity, 3f, 3.8f);
		EngineHost.Run(0.5f);
		Assert.False(flash.particleEmitter.emit);
		Assert.InRange(boom.light.intensity, 0.3f, 0.6f);
		EngineHost.Run(1.2f);
		Assert.Equal(0f, boom.light.intensity);
		Assert.Equal(0f, flash.intensity);
		Assert.Equal(1f, scorch.material.color.a);
		Assert.All(debris, d => Assert.False(((CleanupDebris)d).particleEmitter.emit));
		AssertNoErrors();
	}

	[Fact]
	public void PropsBreakOnImpactOrOnTimeAndPiecesComeLoose()
	{
		GameObject barrel = null, piece = null;
		Rigidbody limb = null;
		CharacterStatus near = null;
		Scene(() =>
		{
			Floor();
			barrel = new GameObject("Barrel", typeof(BoxCollider), typeof(Rigidbody), typeof(ExplodeOnImpact));
			barrel.transform.position = new Vector3(0f, 1f, 20f);
			// The barrel starts 1 m above the floor, falling at 12 m/s, so it hits the ground
			// almost at once. It still exists 0.3 s later and is gone by 0.7 s.
			barrel.rigidbody.velocity = Vector3.up * -12f;
			ObjectExplode props = barrel.AddComponent<ObjectExplode>();
			props.explosionPrefab = Blast(1f);
			props.destroyedPrefab = Prefab("Wreck");
			props.explosionRange = 5f;
			// The target is 3 m from the barrel, inside the 5 m explosion range, and loses 40
			// health.
			near = Target(new Vector3(3f, 1f, 20f));
			GameObject dummy = new GameObject("Dummy", typeof(DummyExplode), typeof(ObjectExplodeAfterSeconds));
			dummy.transform.position = new Vector3(10f, 1f, 20f);
			dummy.GetComponent<ObjectExplodeAfterSeconds>().secondsToExplode = 0.5f;
			limb = Child(dummy, "Limb", typeof(Rigidbody)).rigidbody;
			// With gravity off, the limb's velocity changes only through the push, so an unchanged
			// velocity 0.5 s later shows there was no second push.
			limb.useGravity = false;
			limb.transform.localPosition = Vector3.up;
			piece = Child(limb.gameObject, "Piece", typeof(JointBreak));
		});
		// The fall breaks the barrel after its switch time: an explosion of its damage and range,
		// and its wreck in its place.
		EngineHost.Run(0.3f);
		Assert.True(barrel);
		EngineHost.Run(0.4f);
		Assert.True(barrel == null);
		Assert.NotNull(GameObject.Find("Wreck(Clone)"));
		Assert.Equal(60f, near.health);

		// The dummy's countdown sent Die once: its limb was pushed once.
		Vector3 pushed = limb.velocity;
		Assert.True(pushed.y > 1f);
		EngineHost.Run(0.5f);
		Assert.Equal(pushed, limb.velocity);
		piece.SendMessage("OnJointBreak");
		// After OnJointBreak the piece is detached from its parent.
		Assert.Null(piece.transform.parent);
		AssertNoErrors();
	}

	[Fact]
	public void PoisonBarrelsBurstOnTheBatbotAndPoolsBurnWhileInside()
	{
		GameObject barrel = null;
		CharacterStatus bot = null;
		ParticleEmitter smoke = null;
		Scene(() =>
		{
			barrel = Prefab("PoisonBarrel", typeof(Rigidbody), typeof(BoxCollider));
			barrel.rigidbody.useGravity = false;
			PoisonBarrel poison = barrel.AddComponent<PoisonBarrel>();
			poison.useCyclicSpawner = true;
			poison.explosionPrefab = Blast(1f);
			poison.explosionDamage = 15f;
			poison.explosionRange = 3f;
			Child(barrel, "Drip", typeof(ParticleEmitter));
			bot = Target(new Vector3(0f, 1f, 23f));
			// The bot is placed 3 m ahead of the barrel spawn point. The barrel rolls at 5 m/s and
			// bursts on reaching it.
			bot.gameObject.layer = 12;
			PoisonPool pool = new GameObject("Pool", typeof(BoxCollider)).AddComponent<PoisonPool>();
			pool.collider.isTrigger = true;
			pool.damageType = DamageType.poison;
			pool.transform.position = new Vector3(10f, 1f, 0f);
			player.AddComponent<BatBotPoisonSmoke>();
			smoke = Child(player, "Smoke", typeof(ParticleEmitter)).particleEmitter;
			smoke.emit = false;
		});
		GameObject rolling = CyclicPrefabSpawner.GetCyclicPrefabSpawner().SpawnPrefab(barrel, new Vector3(0f, 1f, 20f), Quaternion.identity);
		rolling.rigidbody.velocity = Vector3.forward * 5f;
		EngineHost.Run(0.6f);
		// The barrel's explosionDamage of 15 applies: 100 - 15 = 85. The spawned barrel is
		// deactivated rather than destroyed, and its drip emitter is detached from it.
		Assert.Equal(85f, bot.health);
		Assert.False(rolling.active);
		Assert.Null(GameObject.Find("Drip").transform.parent);

		// Hurt on entering and every half second inside, smoking meanwhile.
		player.transform.position = new Vector3(10f, 0f, 0f);
		EngineHost.Run(1.2f);
		// In 1.2 s the player is hurt on entering and at 0.5 s and 1.0 s, so three hits make up
		// the 30 lost.
		Assert.Equal(70f, status.health);
		Assert.True(smoke.emit);
		player.transform.position = Vector3.zero;
		EngineHost.Run(1.5f);
		// Outside the pool no more health is lost, and the smoke stops.
		Assert.Equal(70f, status.health);
		Assert.False(smoke.emit);
		AssertNoErrors();
	}

	[Fact]
	public void TheBatbotPlaysEachModesClipAndZapsWhileLasered()
	{
		BatbotAnimation bot = null;
		Scene(() =>
		{
			Floor();
			bot = Batbot();
			Sword sword = Blade("Sword");
			sword.animationType = CombatMode.sword;
			sword.delay = 0.1f;
		});
		Animation anim = bot.GetComponentInChildren<Animation>();
		player.SendMessage("StartMoving");
		EngineHost.Key(KeyCode.W, true);
		// Holding W for three steps switches the model to the run clip. Releasing it for 0.5 s
		// brings back stand.
		EngineHost.Step(3);
		Assert.True(anim["run"].enabled);
		EngineHost.Key(KeyCode.W, false);
		EngineHost.Run(0.5f);
		Assert.False(anim["run"].enabled);
		Assert.True(anim["stand"].enabled);
		EngineHost.Click(Centre);
		// With animationType set to sword, a click plays a sword swing clip.
		Assert.True(anim["swordswing2"].enabled);
		status.Damage(1f, DamageType.laser);
		// Laser damage to the status plays one of the three get-hit clips.
		Assert.Contains(new[] { "GetHit_LeftShoulder", "GetHit_RightShoulder", "GetHit_Heavy" }, clip => anim[clip].enabled);

		// The zap lasts until half a second after the last laser hit.
		bot.LaserHitEffect();
		EngineHost.Run(0.3f);
		bot.LaserHitEffect();
		EngineHost.Run(0.4f);
		// The second hit at 0.3 s keeps the zap going: it is still on the zap location 0.4 s after
		// that hit, and gone 0.6 s after it.
		Assert.Same(bot.zapLocation, Zap().target);
		EngineHost.Run(0.2f);
		Assert.Null(Zap());

		// Stopped and off again at once, it keeps its steps; each right strafe plays backwards.
		anim["run"].wrapMode = anim["strafe_left"].wrapMode = WrapMode.Loop;
		foreach (KeyCode key in new[] { KeyCode.W, KeyCode.D })
		{
			EngineHost.Key(key, true);
			EngineHost.Run(0.3f);
			EngineHost.Key(key, false);
			EngineHost.Step(2);
			EngineHost.Key(key, true);
			EngineHost.Run(0.2f);
			bool stepped = false;
			// Polls for up to 90 steps for the step sound of the key being held: batbotstep2 for W
			// and batbotstep1 for D.
			for (int i = 0; i < 90; i++, EngineHost.Step()) stepped |= Playing(key == KeyCode.W ? "batbotstep2" : "batbotstep1");
			Assert.True(stepped, key.ToString());
			EngineHost.Key(key, false);
			EngineHost.Run(0.5f);
		}
		// After the D strafe, strafe_left runs at speed -1, so a right strafe is the left clip
		// played backwards.
		Assert.Equal(-1f, anim["strafe_left"].speed);

		// Forced to stand, it plays no other clip.
		player.SendMessage("ForceIdle");
		// W is held after ForceIdle, but run stays off.
		EngineHost.Key(KeyCode.W, true);
		EngineHost.Run(0.5f);
		Assert.True(anim["stand"].enabled);
		Assert.False(anim["run"].enabled);
		AssertNoErrors();
	}

	[Fact]
	public void LaserFencesCycleTheirBeamsHurtingTheBatbotOnlyWhileFiring()
	{
		DeadlyLaserFence deadly = null;
		BlockingLaserFence blocking = null;
		Scene(() =>
		{
			Batbot();
			deadly = new GameObject("Fence", typeof(BoxCollider)).AddComponent<DeadlyLaserFence>();
			deadly.transform.position = new Vector3(10f, 1f, 0f);
			deadly.startOffset = 0f;
			deadly.firingDuration = deadly.idleDuration = 1f;
			Child(deadly.gameObject, "Beam", typeof(MeshRenderer));
			blocking = new GameObject("Gate", typeof(BoxCollider)).AddComponent<BlockingLaserFence>();
			Child(blocking.gameObject, "Beam", typeof(MeshRenderer));
		});
		Renderer beam = deadly.GetComponentInChildren<Renderer>(), bar = blocking.GetComponentInChildren<Renderer>();
		// Both fences get their beam renderers explicitly. The deadly one starts with its beam
		// off.
		deadly.Initialize(new List<Renderer> { beam });
		blocking.Initialize(new List<Renderer> { bar });
		Assert.False(beam.enabled);
		player.transform.position = new Vector3(10f, 0f, 0f);
		EngineHost.Run(0.5f);
		// Before OnActivate, standing in the fence for 0.5 s does no harm.
		Assert.Equal(100f, status.health);
		deadly.OnActivate();
		EngineHost.Run(0.5f);
		Assert.True(beam.enabled);
		// 0.5 s into the first 1 s firing phase the batbot has lost between 20 and 30 health and a
		// zap is showing.
		Assert.InRange(status.health, 70f, 80f);
		Assert.NotNull(Zap());
		// By 1.2 s the fence is in its idle phase: the beam is off, and health stays the same
		// through 1.9 s.
		EngineHost.Run(0.7f);
		float health = status.health;
		Assert.False(beam.enabled);
		EngineHost.Run(0.7f);
		Assert.Equal(health, status.health);
		// Deactivated while firing, it goes dark and does no more harm.
		EngineHost.Run(0.2f);
		deadly.OnDeactivate();
		health = status.health;
		EngineHost.Run(0.5f);
		Assert.False(beam.enabled);
		Assert.Equal(health, status.health);

		blocking.OnActivate();
		Assert.True(bar.enabled);
		// An active blocking fence has its bar shown and a solid collider. A deactivated one has
		// the bar hidden and the collider turned into a trigger.
		Assert.False(blocking.collider.isTrigger);
		blocking.OnDeactivate();
		Assert.False(bar.enabled);
		Assert.True(blocking.collider.isTrigger);
		AssertNoErrors();
	}

	[Fact]
	public void HitsOnTheBatbotDamageByTypeAndDifficultyFlashAndTheShieldGrows()
	{
		GameSettings.difficulty = GameSettings.DifficultySetting.Easy;
		GameObject body = null, club = null;
		Light flash = null;
		Scene(() =>
		{
			Batbot();
			CharacterDamageModifier modifier = player.AddComponent<CharacterDamageModifier>();
			modifier.modifier_machinegun = 2f;
			modifier.modifier_sniper = 0.5f;
			body = Child(player, "Body", typeof(BoxCollider), typeof(BulletImpactCollider), typeof(MeleeImpactCollider));
			body.collider.isTrigger = true;
			body.GetComponent<MeleeImpactCollider>().hitPrefab = Prefab("Spark");
			flash = Child(player, "HitLight", typeof(Light)).light;
			player.AddComponent<FlashOnHit>().hitLight = flash;
			player.AddComponent<Shield>();
			club = new GameObject("Club", typeof(BoxCollider), typeof(Rigidbody));
			club.tag = "MeleeWeapon";
			club.rigidbody.isKinematic = true;
			club.transform.position = new Vector3(0f, 0f, 5f);
		});
		// Turret fire takes the type's modifier but not the difficulty's (0.6 on Easy).
		body.SendMessage("TurretHit", Vector3.zero);
		// Turret fire costs 6 here and is not scaled by difficulty. A hit lights the flash.
		Assert.Equal(94f, status.health, 3);
		Assert.True(flash.enabled);
		body.SendMessage("MachineGunHit", Vector3.zero);
		body.SendMessage("SniperRifleHit", Vector3.zero);
		// The machine gun hit (modifier 2) and the sniper hit (modifier 0.5) together take 6.9
		// more: 94 - 6.9 = 87.1.
		Assert.Equal(87.1f, status.health, 3);
		// One laser hit per half second.
		body.SendMessage("LaserHit");
		// The second laser hit comes within half a second of the first and is ignored, so 6 is
		// lost once.
		body.SendMessage("LaserHit");
		Assert.Equal(81.1f, status.health, 3);
		EngineHost.Run(0.6f);
		Assert.False(flash.enabled);
		body.SendMessage("LaserHit");
		// After 0.6 s a laser hit counts again, taking 6 more: 81.1 - 6 = 75.1. The flash has
		// switched off in the meantime.
		Assert.Equal(75.1f, status.health, 3);
		club.transform.position = body.transform.position;
		// Moving the MeleeWeapon-tagged club into the body's trigger costs 1.8 and spawns a spark.
		EngineHost.Step(3);
		Assert.Equal(73.3f, status.health, 3);
		Assert.NotNull(GameObject.Find("Spark(Clone)"));
		Assert.Equal(0f, status.shield);
		EngineHost.Run(0.5f);
		// The shield grows from 0 to 5 within half a second.
		Assert.Equal(5f, status.shield);
		AssertNoErrors();
	}

	[Fact]
	public void ADeadBatbotZapsThenItsRagdollTakesItsPoseAndMotion()
	{
		BatbotAnimation bot = null;
		CameraCircle circle = null;
		Scene(() =>
		{
			bot = Batbot();
			Child(player, "L_Foot Helper", typeof(MeshRenderer)).transform.localPosition = new Vector3(0.3f, 0.1f, 0f);
			GameObject ragdoll = Prefab("Ragdoll");
			Child(ragdoll, "L_Foot Helper", typeof(Rigidbody)).rigidbody.isKinematic = true;
			Child(ragdoll, "ZapLocation");
			DecoratePlayer decorate = new GameObject("Decorate").AddComponent<DecoratePlayer>();
			decorate.player = player;
			decorate.ragdollPrefab = ragdoll;
			circle = GameObject.FindWithTag("MainCamera").AddComponent<CameraCircle>();
		});
		// Put away after an earlier death, it comes back for this one.
		DecoratePlayer.instance.DestroyRagdoll();
		status.Damage(1000f);
		Assert.True(bot.GetComponentInChildren<Animation>()["Death"].enabled);
		EngineHost.Run(0.7f);
		ZapLocal zap = Zap();
		// 0.7 s after death the zap shows on the batbot's own zap location.
		Assert.Same(bot.zapLocation, zap.target);

		// Moving at 6 m/s when its ragdoll comes, 3 s after death.
		EngineHost.Run(2.25f);
		Transform foot = DecoratePlayer.ragdollObject.transform.Find("L_Foot Helper");
		// 2.95 s after death the ragdoll may still be parked above y = 500. The player moves 0.1 m
		// along z each step until the ragdoll appears, in at most 20 steps.
		for (int i = 0; i < 20 && foot.position.y > 500f; i++)
		{
			player.transform.position += Vector3.forward * 0.1f;
			EngineHost.Step();
		}
		Assert.Equal(player.transform.Find("L_Foot Helper").position, foot.position);
		// The ragdoll foot matches the player's foot helper position and carries that 0.1 m per
		// step movement as a velocity of 6 m/s along z.
		Assert.Equal(6f, foot.rigidbody.velocity.z, 2);
		Assert.True(DecoratePlayer.ragdollObject.active);
		Assert.All(player.GetComponentsInChildren<Renderer>(), r => Assert.False(r.enabled));
		EngineHost.Step();
		// One step later the zap has moved to the ragdoll's zap location, and the circling camera
		// centres on the ragdoll foot.
		Assert.Same(DecoratePlayer.ragdollObject.transform.Find("ZapLocation"), zap.target);
		Vector3 view = Vector3.zero, forward = Vector3.forward;
		circle.GetPositionAndLookVector(ref view, ref forward);
		Assert.Equal(foot.position, view);
		// Two poses of one moment carry no motion.
		TransformTreeFrame.ApplyTransformTreesToTransform(new TransformTreeFrame(player.transform), new TransformTreeFrame(player.transform), DecoratePlayer.ragdollObject.transform, 1f);
		Assert.Equal(Vector3.zero, foot.rigidbody.velocity);
		AssertNoErrors();
	}

	[Fact]
	public void AMegaJumpLandsAtFourFifthsOfItsClipHurtingWhatIsNearButNotTheIgnored()
	{
		GameObject item = null;
		CharacterStatus near = null, far = null, ignored = null;
		Scene(() =>
		{
			Batbot();
			item = Prefab("MegaJump", typeof(MegaJump));
			near = Target(new Vector3(0f, 1f, 10f));
			far = Target(new Vector3(0f, 1f, 20f));
			ignored = Target(new Vector3(5f, 1f, 0f));
			ignored.gameObject.layer = 9;
			combat.megaJumpIgnore = 1 << 9;
		});
		player.SendMessage("StartMoving");
		RobotMovement movement = player.GetComponent<RobotMovement>();
		player.GetComponent<Inventory>().Pickup(item, "MegaJump");
		Press("UseItem");
		Assert.False(movement.enabled);
		// The earthquake_jump clip is 1 s long, so the landing comes at 0.8 s: nothing is hurt at
		// 0.7 s, and the near target is down to 70 at 0.9 s.
		EngineHost.Run(0.7f);
		Assert.Equal(100f, near.health);
		EngineHost.Run(0.2f);
		Assert.Equal(70f, near.health);
		// The far target is 20 m away and out of reach. The ignored one is on layer 9, which
		// megaJumpIgnore masks out.
		Assert.Equal(100f, far.health);
		Assert.Equal(100f, ignored.health);
		Assert.False(movement.enabled);
		EngineHost.Run(1f);
		// Movement stays off during the jump and comes back once the clip is over.
		Assert.True(movement.enabled);
		AssertNoErrors();
	}

	[Fact]
	public void TheShieldStandsWhereTheBatbotAimsOnceAtATimeWhileItsBarDrainsAndRefills()
	{
		BatbotShield shield = null;
		Transform bar = null;
		Scene(() =>
		{
			Floor();
			PlayerStatusBar bars = player.AddComponent<PlayerStatusBar>();
			bars.head = Child(player, "Head").transform;
			bars.head.localPosition = Vector3.up * 2f;
			bars.shieldCastLayers = 1 << 10;
			bars.blueBar = bar = Child(player, "Blue", typeof(MeshRenderer)).transform;
			bar.renderer.material = new Material(Shader.Find("Diffuse"));
			bars.redBar = Child(player, "Red").transform;
			bars.fullRotation = new Vector3(0f, 0f, 90f);
			shield = Child(player, "Shield", typeof(MeshRenderer), typeof(BoxCollider)).AddComponent<BatbotShield>();
			shield.renderer.material = new Material(Shader.Find("Diffuse"));
			shield.activeTime = shield.cooldown = 1f;
		});
		EngineHost.Step();
		// After the first step, the shield is inactive and detached from the player.
		Assert.False(shield.gameObject.active);
		Assert.Null(shield.transform.parent);
		for (int use = 0; use < 2; use++)
		{
			Press("Use");
			EngineHost.Run(0.5f);
			Assert.True(shield.shielded);
			Assert.True(shield.renderer.enabled);
			// Within 0.5 s of Use, the shield stands on the ground 4 m ahead. The blue bar has
			// drained about halfway, to 45 of its 90 degrees.
			Near(new Vector3(0f, 0f, 4f), shield.transform.position);
			Assert.InRange(Quaternion.Angle(Quaternion.identity, bar.localRotation), 40f, 50f);
			// A second Use while the shield is up does not raise another one; it only shows the
			// ShieldActive message.
			Press("Use");
			Assert.Contains("ShieldActive", EngineHost.drawnText);
			// Down after its second, then recharging for the sound, the cooldown and the fade.
			EngineHost.Run(1.5f);
			Assert.False(shield.shielded);
			Assert.False(shield.renderer.enabled);
			Assert.InRange(Quaternion.Angle(Quaternion.identity, bar.localRotation), 5f, 45f);
			// The wait is the 0.1 s recharge clip plus 2 s, which covers the cooldown and the
			// fade. The bar then stands at the full 90 degrees, and the loop checks that a second
			// use behaves the same way.
			EngineHost.Run(ManagedAudio.GetClip("shieldrecharging").clip.length + 2f);
			Assert.Contains("ShieldRecharged", EngineHost.drawnText);
			Assert.Equal(90f, Quaternion.Angle(Quaternion.identity, bar.localRotation), 1);
		}
		AssertNoErrors();
	}

	[Fact]
	public void AForceFieldHurtsEnemiesInsideAndInvisibilityHidesTheBatbotUntilTheyExpire()
	{
		GameObject field = null, cloak = null;
		CharacterStatus enemy = null;
		Renderer body = null;
		Material suit = new Material(Shader.Find("Diffuse")), glass = new Material(Shader.Find("Diffuse"));
		PlayerEyesAndRange eyes = null;
		Scene(() =>
		{
			field = Prefab("ForceField", typeof(BoxCollider), typeof(ForceField));
			field.collider.isTrigger = true;
			// A 6 m trigger cube centred on the player, which holds the enemy 2 m ahead.
			field.transform.localScale = Vector3.one * 6f;
			field.GetComponent<ForceField>().duration = 0.8f;
			Child(field, "Bubble", typeof(MeshRenderer)).renderer.material = suit;
			cloak = Prefab("Invisibility", typeof(Invisibility));
			cloak.GetComponent<Invisibility>().duration = 1f;
			cloak.GetComponent<Invisibility>().invisibilityMaterial = glass;
			body = Child(player, "Body", typeof(MeshRenderer)).renderer;
			body.tag = "Main Character Model";
			body.sharedMaterial = suit;
			eyes = player.AddComponent<PlayerEyesAndRange>();
			Child(player, "AimTarget");
			enemy = Target(new Vector3(0f, 1f, 2f));
			enemy.gameObject.layer = 9;
			enemy.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		});
		Inventory inventory = player.GetComponent<Inventory>();
		inventory.Pickup(field, "ForceField");
		inventory.Pickup(cloak, "Invisibility");
		Press("UseItem");
		EngineHost.Run(0.7f);
		// Within the field's 0.8 s the enemy loses 20. Nothing more is lost after the field
		// expires, and the item leaves its slot.
		Assert.Equal(80f, enemy.health);
		EngineHost.Run(0.7f);
		Assert.Equal(80f, enemy.health);
		Assert.Single(inventory.currentSlots);

		Press("UseItem");
		// While invisible, the body wears only the glass material and the player's eyes are
		// inactive. After the 1 s duration, the suit and the eyes are back and the inventory is
		// empty.
		Assert.Equal(new[] { glass }, body.sharedMaterials);
		Assert.False(eyes.isActive);
		EngineHost.Run(1.1f);
		Assert.Equal(new[] { suit }, body.sharedMaterials);
		Assert.True(eyes.isActive);
		Assert.Empty(inventory.currentSlots);
		AssertNoErrors();
	}

	[Fact]
	public void CustomizedMaterialsAreCopiedOntoTheBatbotsRenderers()
	{
		Material body = new Material(Shader.Find("Reflective/Diffuse")) { name = "Body" }, custom = new Material(Shader.Find("Diffuse"));
		custom.color = Color.red;
		CustomizeMenu.materialMap.Add(new MaterialMap { materialToModify = "Body", materialToUse = custom });
		Cubemap cube = new Cubemap(4, TextureFormat.ARGB32, false);
		Renderer bot = null;
		StartScene(() =>
		{
			bot = new GameObject("Batbot", typeof(MeshRenderer)).renderer;
			bot.tag = "BatcaveBatbotCustom";
			bot.sharedMaterials = new[] { body, new Material(Shader.Find("Diffuse")) { name = "Eyes" } };
			new GameObject("Replacer").AddComponent<BatbotMaterialReplacement>().useMap = cube;
		});
		// StartScene is used without the combat scene. One step lets the replacer run.
		EngineHost.Step();
		// The renderer gets a modified copy of the Body material, tinted red and using the
		// cubemap. The Eyes material is untouched, and so is the original Body material asset.
		Assert.Equal(Color.red, bot.sharedMaterials[0].color);
		Assert.Same(cube, bot.sharedMaterials[0].GetTexture("_Cube"));
		Assert.Equal(Color.white, bot.sharedMaterials[1].color);
		Assert.Equal(Color.white, body.color);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void AnEnemysRagdollFallsInItsPoseZapsAndFades()
	{
		GameObject enemy = null, ragdoll = null;
		Scene(() =>
		{
			enemy = new GameObject("Enemy");
			enemy.transform.position = new Vector3(0f, 0f, 10f);
			GameObject root = Child(enemy, "Villain01");
			root.transform.localPosition = Vector3.up;
			Child(root, "Head").transform.localRotation = Quaternion.Euler(0f, 0f, 30f);
			enemy.transform.rotation = Quaternion.Euler(0f, 45f, 0f);
			ragdoll = Prefab("Ragdoll", typeof(RagdollControl));
			foreach (string part in new[] { "Head", "Body" })
				Child(ragdoll, part, typeof(Rigidbody), typeof(MeshRenderer)).renderer.material = new Material(Shader.Find("Diffuse"));
			Material zap = new Material(Shader.Find("Zap"));
			zap.SetColor("_Zap", new Color(1f, 1f, 1f, 0.2f));
			zap.SetColor("_Alpha", new Color(1f, 1f, 1f, 0.3f));
			ragdoll.GetComponent<RagdollControl>().zapMaterial = zap;
		});
		RagdollControl dead = RagdollControl.Create(enemy.transform, ragdoll, "Villain01");
		dead.AnimateDeath();
		Transform head = dead.transform.Find("Head");
		// The ragdoll is placed at the enemy's Villain01 root: (0, 0, 10) plus 1 up. It takes the
		// enemy's rotation and the head's 30 degree pose.
		Assert.Equal(new Vector3(0f, 1f, 10f), dead.transform.position);
		Assert.True(Quaternion.Angle(enemy.transform.rotation, dead.transform.rotation) < 0.01f);
		Assert.Equal(30f, head.localRotation.eulerAngles.z, 3);
		// The ragdoll starts already falling, at between 4 and 7 m/s downward.
		Assert.InRange(head.rigidbody.velocity.y, -7f, -4f);
		// Every part gets the zap material in front, with both alphas at 1, and its own arcs.
		Renderer[] parts = { head.renderer, dead.transform.Find("Body").renderer };
		Material[] zaps = Array.ConvertAll(parts, r => r.sharedMaterials[0]);
		Assert.All(parts, r => Assert.Equal(new[] { "Zap", "Diffuse" }, Array.ConvertAll(r.sharedMaterials, m => m.shader.name)));
		Assert.All(zaps, m => Assert.Equal(new[] { 1f, 1f }, new[] { m.GetColor("_Zap").a, m.GetColor("_Alpha").a }));
		EngineHost.Run(0.2f);
		// Both alphas fade from 1 back to the material's own 0.2 and 0.3 within 0.5 s. Each part
		// has three arcs, and they are gone after 1.1 s.
		Assert.All(zaps, m => Assert.InRange(m.GetColor("_Alpha").a, 0.3f, 0.7f));
		Assert.All(parts, r => Assert.Equal(3, r.GetComponentsInChildren<LineRenderer>().Length));
		EngineHost.Run(0.3f);
		Assert.All(zaps, m => Assert.Equal(new[] { 0.2f, 0.3f }, new[] { m.GetColor("_Zap").a, m.GetColor("_Alpha").a }));
		EngineHost.Run(0.6f);
		Assert.All(parts, r => Assert.Empty(r.GetComponentsInChildren<LineRenderer>()));
		AssertNoErrors();
	}

	[Fact]
	public void EnemyBeamsAndTrailsSpanTheirPointsAndMuzzlesFlash()
	{
		GameObject beam = null, trail = null;
		MuzzleFlash muzzle = null;
		Scene(() =>
		{
			beam = Line<LaserBeam>("Beam");
			trail = Prefab("Trail", typeof(MeshFilter), typeof(MeshRenderer), typeof(SniperTrail));
			trail.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.forward * -0.5f, Vector3.forward * 0.5f } };
			trail.renderer.material = new Material(Shader.Find("Diffuse"));
			muzzle = new GameObject("Muzzle", typeof(MeshRenderer), typeof(Light)).AddComponent<MuzzleFlash>();
			muzzle.muzzleFlash = muzzle.renderer;
			muzzle.muzzleFlashLight = muzzle.light;
			muzzle.renderer.material = new Material(Shader.Find("Diffuse"));
		});
		Vector3 from = new Vector3(0f, 1f, 10f), to = new Vector3(0f, 1f, 20f);
		// The texture repeats 0.2 times a metre.
		Assert.Equal(new Vector2(2f, 1f), LaserBeam.Create(beam, from, to).renderer.material.mainTextureScale);
		SniperTrail.Create(trail, from, to);
		EngineHost.Step();
		Transform sniper = ((SniperTrail)Object.FindObjectOfType(typeof(SniperTrail))).transform;
		// The trail mesh is 1 m long along z, so the trail sits at the midpoint z = 15, points
		// along +z and is scaled by the 10 m distance.
		Assert.Equal(new Vector3(0f, 1f, 15f), sniper.position);
		Assert.Equal(Vector3.forward, sniper.forward);
		Assert.Equal(10f, sniper.localScale.z, 3);
		muzzle.OnShoot();
		EngineHost.Step(2);
		// OnShoot turns on the flash and its light. Both are off again within 0.15 s.
		Assert.True(muzzle.renderer.enabled && muzzle.light.enabled);
		EngineHost.Run(0.15f);
		Assert.False(muzzle.renderer.enabled || muzzle.light.enabled);
		AssertNoErrors();
	}

	[Fact]
	public void FiresBurnOutEachWithItsOwnSoundAndEffectsPulse()
	{
		GameObject[] fires = new GameObject[2];
		FixedSpeedRandomDirectionEmitter sparks = null;
		Scene(() =>
		{
			for (int i = 0; i < 2; i++)
			{
				fires[i] = new GameObject("Fire", typeof(FireSmokeEffect));
				Child(fires[i], "Smoke", typeof(ParticleEmitter));
				Child(fires[i], "Glow", typeof(Light), typeof(FireFlicker));
			}
			DisableEffectAfterSeconds timer = fires[0].AddComponent<DisableEffectAfterSeconds>();
			timer.objectToDisable = fires[0];
			timer.secondsToRemoval = 0.5f;
			sparks = new GameObject("Sparks", typeof(ParticleEmitter)).AddComponent<FixedSpeedRandomDirectionEmitter>();
			sparks.particleEmitter.emit = false;
			sparks.directionScale = Vector3.one;
		});
		Transform smoke = fires[0].transform.Find("Smoke");
		AudioSource other = fires[1].GetComponent<AudioSource>();
		Light glow = fires[1].GetComponentInChildren<Light>();
		EngineHost.Run(1f);
		// After 1 s, the first fire's smoke is detached and stops emitting, and the other fire's
		// glow flickers away from intensity 1.
		Assert.Null(smoke.parent);
		Assert.False(smoke.particleEmitter.emit);
		Assert.NotEqual(1f, glow.intensity);
		EngineHost.Run(2.5f);
		Assert.True(fires[0] == null);
		Assert.True(other && other.isPlaying);
		// The first fire is destroyed after its 0.5 s timer and its burn-out. The other fire's own
		// audio source keeps playing at volume 0.7.
		Assert.Equal(0.7f, other.volume, 3);

		// A listener is added only to a scene without one.
		Object.DestroyImmediate(Camera.main.GetComponent<AudioListener>());
		AddListenerIfNeeded first = new GameObject("A").AddComponent<AddListenerIfNeeded>();
		new GameObject("B").AddComponent<AddListenerIfNeeded>();
		EngineHost.Step();
		// Only the first helper to run adds a listener, leaving exactly one in the scene.
		Assert.Same(first.gameObject, ((AudioListener)Object.FindObjectOfType(typeof(AudioListener))).gameObject);
		Assert.Single(Object.FindObjectsOfType(typeof(AudioListener)));
		sparks.Pulse();
		// One pulse emits 40 particles, each with a speed of 4.
		Assert.Equal(40, sparks.particleEmitter.particleCount);
		Assert.All(sparks.particleEmitter.particles, p => Assert.Equal(4f, p.velocity.magnitude, 3));
		AssertNoErrors();
	}

	[Fact]
	public void ACaptureFloatsItsPointsUpThenFadesThem()
	{
		Scene(() => new GameObject("Floater").AddComponent<Floater>().textPrefab = Prefab("Label", typeof(FloaterControl)));
		MissionStats.Capture(new Vector3(0f, 0f, 10f));
		EngineHost.Step(2);
		// Finds the drawn label reading 10 that lies right of x = 100, or returns null when it is
		// not drawn.
		Func<GUIDraw> label = () => EngineHost.drawn.Find(d => d.text == "10" && d.rect.x > 100f);
		float start = label().rect.y;
		EngineHost.Run(1f);
		// After 1 s the label has risen more than 10 pixels and is fully opaque. It is partly
		// faded at 1.8 s and gone at 2.1 s.
		Assert.True(label().rect.y < start - 10f);
		Assert.True(label().color.a >= 1f);
		EngineHost.Run(0.8f);
		Assert.InRange(label().color.a, 0.2f, 0.8f);
		EngineHost.Run(0.3f);
		Assert.Null(label());
		AssertNoErrors();
	}

	[Fact]
	public void KeyboardControlsMoveAlongTheCamerasFlattenedAxesFacingTheWay()
	{
		KeyboardControls walker = null;
		Scene(() =>
		{
			Floor();
			// The camera is pitched 30 degrees and turned 90 degrees, so its flattened forward is
			// +x and its left is +z.
			Camera.main.transform.rotation = Quaternion.Euler(30f, 90f, 0f);
			walker = new GameObject("Walker", typeof(CharacterController)).AddComponent<KeyboardControls>();
			((CharacterController)walker.collider).center = Vector3.up;
			walker.transform.position = new Vector3(5f, 0f, 0f);
			walker.targetCam = Camera.main.transform;
		});
		EngineHost.Key(KeyCode.W, true);
		EngineHost.Run(0.5f);
		Assert.Equal(MovementMode.running, walker.movementMode);
		// Half a second of W moves the walker about 5 m from x = 5 toward x = 10 and turns it to
		// face +x.
		Assert.InRange(walker.transform.position.x, 9.5f, 10.5f);
		Near(Vector3.right, walker.transform.forward);
		EngineHost.Key(KeyCode.W, false);
		EngineHost.Key(KeyCode.A, true);
		EngineHost.Run(0.5f);
		// Half a second of A moves it about 5 m along +z and turns it to face that way.
		Assert.InRange(walker.transform.position.z, 4.5f, 5.5f);
		Near(Vector3.forward, walker.transform.forward);
		AssertNoErrors();
	}

	[Fact]
	public void AnyKeyHandsControlToThePlayerAndDeathHandsItBack()
	{
		CameraControl control = null;
		CameraCircle circle = null;
		Camera3rdPersonRestricted follow = null;
		GameObject intro = null, controls = null;
		Scene(() =>
		{
			GameObject cam = Camera.main.gameObject;
			Child(player, "L_Foot Helper");
			circle = cam.AddComponent<CameraCircle>();
			follow = cam.AddComponent<Camera3rdPersonRestricted>();
			control = cam.AddComponent<CameraControl>();
			SwitchControls handover = cam.AddComponent<SwitchControls>();
			handover.cameraCircle = circle;
			handover.camera3rdRestricted = follow;
			handover.disable.Add(intro = new GameObject("Intro"));
			handover.enable.Add(controls = new GameObject("Controls"));
			controls.SetActive(false);
		});
		EngineHost.Step(2);
		Assert.Same(circle, control.currentScript);
		Assert.Contains("MoveHelpText", EngineHost.drawnText);
		// Before any key is pressed, the circling camera is in control, the move help text is
		// shown and combat is off.
		Assert.False(combat.enabled);
		EngineHost.Key(KeyCode.Space, true);
		EngineHost.Step();
		// Space enables combat, hides the intro object and shows the controls object. After 0.6 s
		// the restricted follow camera has taken over.
		Assert.True(combat.enabled);
		Assert.False(intro.active);
		Assert.True(controls.active);
		EngineHost.Run(0.6f);
		Assert.Same(follow, control.currentScript);
		status.Damage(1000f);
		EngineHost.Run(0.6f);
		// The player's death returns the camera to circling within 0.6 s.
		Assert.Same(circle, control.currentScript);
		AssertNoErrors();
	}
}
