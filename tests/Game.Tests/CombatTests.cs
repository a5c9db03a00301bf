using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The player's combat and items: weapons and heat, projectiles, explosions, props, hazards, hits on
// the player, the batbot's animation and death, the shield, power-ups, effects and the controls.
public class CombatTests : HostTest
{
	const string Clips = "barrelroll barrelhit1 barrelhit2 batbotacidburn batbotconfirmhit batbotdeath batbotfiremissileheavy " +
		"batbotfirescatter batbothydraulic batbotlaserfencedamage batbotminigunfire batbotminigunspin batbotminigunspindown " +
		"batbotminigunspinup batbotnotifymessage batbotnotifytargetdisabled batbotnotifywaypoint batbotstep1 batbotstep2 dummydie " +
		"enemycapturewarp explosiongeneric0 explosiongeneric1 explosiongeneric2 explosiongeneric3 firecrackle freezerloop " +
		"groddmeleehit1 groddmeleehit2 groddmeleehit3 impactmelee impactmelee2 impactstone1 impactstone2 impactstone3 " +
		"invisibilityactivated invisibilitylooping lasergunfire1 lasergunfire2 laserspinup megajump megajumpland megarockettarget " +
		"rocketlaunchshort scatterbombsplit shieldactive shieldrecharging shieldrechargingloop shieldunavailable weaponcycle";
	static readonly Vector2 Centre = new Vector2(512, 384);

	GameObject player, prefabs;
	PlayerCombat combat;
	CharacterStatus status;

	public CombatTests()
	{
		WeaponEditor.currentWeapons.Clear();
		MissionStats.Reset(600f);
		GameSettings.difficulty = GameSettings.DifficultySetting.Normal;
		Screen.lockCursor = true;
	}

	// The scene around the player: the camera (2 up, 5 back, looking along z), the sounds, the HUD,
	// and the player (layer Player, which its shots ignore) with its status, combat, targeting and
	// inventory. build adds the test's objects; prefabs go under an inactive holder.
	void Scene(Action build)
	{
		StartScene(() =>
		{
			GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(AudioListener), typeof(CameraShaker));
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(0f, 2f, -5f);
			ManagedAudio audio = new GameObject("ManagedAudio").AddComponent<ManagedAudio>();
			foreach (string id in Clips.Split(' '))
				audio.audioClips.Add(new AudioElement { name = id, clip = AudioClip.Create("sfx_" + id, 4410, 1, 44100, false, false) });
			foreach (string e in "SCORE SCORETITLE SCORENUMBER MISSIONGOAL ITEM_TITLE ITEM_SLOT_1 WEAPON_NAME WEAPON_STATE WEAPONS_TITLE WEAPON_SLOT_1 WEAPON_SLOT_2 WEAPON_SLOT_3 WEAPON_SLOT_EVEN_1 WEAPON_SLOT_EVEN_2".Split(' '))
				IntroScene.Element(e.Replace('_', ' '), new Rect(10, 10, 300, 40), null, null);
			new GameObject("Master2D").AddComponent<Master2D>();
			new GameObject("HUD").AddComponent<InGameHUD>().border = new Texture2D(4, 4);
			prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			player = new GameObject("Player", typeof(CapsuleCollider));
			player.tag = "Player";
			player.layer = 8;
			status = player.AddComponent<CharacterStatus>();
			player.AddComponent<Inventory>();
			combat = player.AddComponent<PlayerCombat>();
			combat.ignoreLayers = 1 << 8;
			player.AddComponent<TargetingSystem>();
			build();
		});
		EngineHost.Step();
	}

	GameObject Prefab(string name, params Type[] parts)
	{
		GameObject p = new GameObject(name, parts);
		p.transform.parent = prefabs.transform;
		return p;
	}

	// A weapon under the player; its settings join the loadout (damage 10, no heat).
	T Weapon<T>(string id, params Type[] parts) where T : Weapon
	{
		GameObject go = new GameObject(id, parts);
		go.transform.parent = player.transform;
		T w = go.AddComponent<T>();
		w.weaponID = id;
		w.shieldCollider = player.collider;
		WeaponEditor.currentWeapons.Add(new WeaponSettings { id = id, damage = 10, cooldownSize = 0 });
		return w;
	}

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
		new GameObject("Flare", typeof(MeshRenderer), typeof(Light)).transform.parent = gun.transform;
		gun.dustPrefab = Prefab("Dust");
		gun.bulletHolePrefab = Prefab("BulletHole");
		gun.shotQuad = Line<MachineGunTrail>("Trail");
		gun.repeatRate = 0.1f;
		return gun;
	}

	// A laser gun with its flare, dust, decal (a projector) and beam.
	LaserShot Laser()
	{
		LaserShot laser = Weapon<LaserShot>("Laser");
		GameObject flare = new GameObject("Flare", typeof(MeshRenderer), typeof(Light));
		flare.transform.parent = laser.transform;
		laser.flare = flare.renderer;
		laser.flareLight = flare.light;
		laser.dustPrefab = Prefab("Dust");
		laser.decalPrefab = Prefab("Decal", typeof(MeshRenderer), typeof(Projector), typeof(LaserDecal));
		laser.decalPrefab.renderer.material = new Material(Shader.Find("Diffuse"));
		laser.shotQuad = Line<ParticleBeam>("Beam");
		return laser;
	}

	Sword Blade(string id)
	{
		Sword s = Weapon<Sword>(id, typeof(MeshRenderer), typeof(BoxCollider));
		s.swooshSounds = s.impactSounds = new[] { "impactmelee" };
		s.collider.isTrigger = true;
		return s;
	}

	// A character tagged Enemy: a unit box at the position.
	static CharacterStatus Target(Vector3 at, float health = 100f)
	{
		GameObject go = new GameObject("Enemy", typeof(BoxCollider));
		go.tag = "Enemy";
		go.transform.position = at;
		CharacterStatus s = go.AddComponent<CharacterStatus>();
		s.health = s.maxHealth = health;
		return s;
	}

	static void Hold(bool down)
	{
		if (down) EngineHost.MouseDown(Centre); else EngineHost.MouseUp(Centre);
	}

	static void Press(string button)
	{
		EngineHost.Button(button, true);
		EngineHost.Step();
		EngineHost.Button(button, false);
		EngineHost.Step();
	}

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
			foreach (string id in new[] { "Rockets", "Old", "Laser", "Sword" }) Blade(id);
			// The loadout committed before the mission holds one weapon.
			WeaponEditor.currentWeapons.RemoveRange(1, 3);
			FallbackWeaponSettings fallback = new GameObject("Fallback").AddComponent<FallbackWeaponSettings>();
			fallback.fallbackSettings = new[] { new WeaponSettings { id = "Laser" }, null, new WeaponSettings { id = "Sword" }, new WeaponSettings { id = "Rockets" } };
		});
		Assert.Equal(new[] { "Laser", "Sword", "Rockets" }, Array.ConvertAll(combat.allWeapons, w => w.setting.name));
		Assert.Same(combat.allWeapons[0], combat.currentWeapon);
		Assert.False(combat.enabled);

		player.SendMessage("StartMoving");
		Assert.True(combat.enabled);
		AssertNoErrors();
	}

	[Fact]
	public void HeldFireShootsAlongTheCrosshairCountingShotsAndHits()
	{
		CharacterStatus enemy = null;
		Scene(() => { Gun(); enemy = Target(new Vector3(0f, 2f, 10f)); combat.defaultCrossHair = new Texture2D(32, 16); });
		player.SendMessage("StartMoving");
		Hold(true);
		EngineHost.Run(0.15f);
		Assert.Equal(80f, enemy.health);
		Assert.True(Playing("batbotconfirmhit"));

		// The enemy steps out of the line: two misses, then the release ends the fire.
		enemy.transform.position = new Vector3(5f, 2f, 10f);
		EngineHost.Run(0.2f);
		Hold(false);
		EngineHost.Run(0.5f);
		Assert.Equal(80f, enemy.health);
		Assert.Equal(4, MissionStats.bulletsFired);
		Assert.Equal(2, MissionStats.bulletsHit);
		Assert.Equal(4f, combat.shotsFired);
		Assert.Equal(0.5f, combat.accuracy);
		Assert.Equal(new Rect(496, 376, 32, 16), EngineHost.drawn.Find(d => d.texture == combat.defaultCrossHair).rect);
		AssertNoErrors();
	}

	[Fact]
	public void NumberKeysAndTheScrollWheelSwitchWeapons()
	{
		Sword first = null, second = null;
		Scene(() => { first = Blade("Sword"); second = Blade("Laser"); });
		player.SendMessage("StartMoving");
		Press("weapon1");
		Assert.Same(second, combat.currentWeapon);
		Assert.True(second.renderer.enabled);
		Assert.False(first.renderer.enabled);
		Assert.True(Playing("weaponcycle"));
		EngineHost.Run(0.3f);
		Assert.Contains("Laser", EngineHost.drawnText);

		// There is no third weapon; a held scroll swaps once, past the end back to the first.
		Press("weapon2");
		Assert.Same(second, combat.currentWeapon);
		EngineHost.Axis("Mouse ScrollWheel", 1f);
		EngineHost.Step(5);
		Assert.Same(first, combat.currentWeapon);
		AssertNoErrors();
	}

	[Fact]
	public void OverheatingBlocksFireForTheCooldownWithARedCrosshair()
	{
		Scene(() => { Blade("Sword").crossHair = new Texture2D(8, 8); combat.overheatedCrosshair = new Texture2D(16, 16); });
		WeaponSettings heat = WeaponEditor.currentWeapons[0];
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
		Assert.Equal(0f, combat.GetWeaponCooldownPercentage(0));
		Assert.Contains("Sword Overheated", EngineHost.drawnText);
		GUIDraw cross = EngineHost.drawn.Find(d => d.texture == combat.overheatedCrosshair);
		Assert.Equal(new Color(1f, 0f, 0f, cross.color.a), cross.color);

		// Held through the block, fire resumes once it ends.
		EngineHost.Run(0.6f);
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
		Assert.Equal(0f, combat.shotsFired);

		Hold(true);
		EngineHost.Run(0.25f);
		Hold(false);
		Assert.Equal(95f, enemy.health);
		// Pressed again at once: after the spin-up the shot waits out the rest of the interval.
		EngineHost.Step();
		Hold(true);
		EngineHost.Run(0.3f);
		Assert.Equal(1f, combat.shotsFired);
		EngineHost.Run(0.25f);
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
		Assert.Equal(new Vector3(0f, 2f, 9.5f), hole.position);
		Assert.Equal(new Vector3(0f, 0f, -1f), hole.forward);
		Object trail = Object.FindObjectOfType(typeof(MachineGunTrail));
		Assert.NotNull(trail);
		EngineHost.Run(0.1f);
		Assert.True(trail == null);
		Assert.Equal(0, MissionStats.bulletsHit);
		AssertNoErrors();
	}

	[Fact]
	public void LaserDamagesUpwardsWithAFadingDecalAndBeam()
	{
		CharacterStatus enemy = null;
		Scene(() => { Laser(); enemy = Target(new Vector3(0f, 2f, 10f)); });
		player.SendMessage("StartMoving");
		EngineHost.Run(1f);
		EngineHost.Click(Centre);
		Assert.Equal(90f, enemy.health);
		Assert.Equal(1, MissionStats.bulletsHit);
		LaserDecal decal = enemy.GetComponentInChildren<LaserDecal>();
		ParticleBeam beam = (ParticleBeam)Object.FindObjectOfType(typeof(ParticleBeam));
		EngineHost.Run(0.1f);
		Assert.InRange(decal.renderer.material.color.r, 0.01f, 0.5f);
		Assert.InRange(decal.GetComponent<Projector>().orthographicSize, 0.26f, 0.64f);
		Assert.InRange(beam.renderer.material.GetColor("_TintColor").a, 0.3f, 0.49f);
		EngineHost.Run(1f);
		Assert.True(beam == null);
		Assert.True(decal.renderer.material.color.r > 0.8f);

		// Fifteen more shots: the sixteenth decal is the first again, fading in anew.
		Hold(true);
		EngineHost.Step(15);
		Hold(false);
		EngineHost.Step();
		Assert.Equal(16f, combat.shotsFired);
		Assert.True(decal.renderer.material.color.r < 0.1f);
		AssertNoErrors();
	}
}
