/*
 * Builds mission scenes in code and checks what goals, triggers and pools do in them. The
 * constructor first fetches the shared translators in a throwaway scene and resets the world.
 * Mission builds the common scene (camera, GUI layout, sounds, player, HUD, floor, AI systems) and
 * then runs the test's own action; Shooting and Boss add a minigun target or the Grodd fight on
 * top of it. The fields player, hud, held, status, combat and inventory are filled during that
 * build. Tests move time on with Step and Run and then check goal flags, drawn text, positions and
 * EngineHost.errors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The mission flow: the goal chain and its goals, roadblock waves, triggers, the barrel pool,
// pickups and the boss fight, in mission scenes built in code as the game's scenes hold them.
public class MissionTests : HostTest
{
	// A goal the test completes or fails, as the game's goals do themselves.
	class Objective : MissionGoal { public int done; public override void OnCompleted() { done++; } }

	// Counts the "Respawn" messages a pooled object gets.
	class Respawns : MonoBehaviour { public int count; void Respawn() { count++; } }

	// No translation tables ship, so each subject's download fails once (a logged error) and its
	// keys show as they are. The translators outlive the scenes; they are fetched before each
	// test, which then starts with no download pending and no error logged.
	class Fetch : MonoBehaviour
	{
		/// <summary>
		/// Set by the coroutine only after WaitForTranslator has finished for all four subjects;
		/// the constructor polls it.
		/// </summary>
		public static bool done;
		IEnumerator Start()
		{
			foreach (string s in new[] { "missions", "tutorial", "pickups", "weapons" }) Languages.GetTranslator(s);
			yield return Languages.WaitForTranslator();
			done = true;
		}
	}

	public MissionTests()
	{
		Fetch.done = false;
		StartScene(() => Add<Fetch>("Fetch"));
		// Each try sleeps 1 ms so real time passes between frames; after 10000 tries it stops
		// waiting anyway, and Reset then clears the fetch scene.
		for (int i = 0; !Fetch.done && i < 10000; i++) { Thread.Sleep(1); EngineHost.Step(); }
		EngineHost.Reset();
		// Paused state and difficulty are statics that a test can leave changed (the popup test
		// pauses the mouse), so they are set back here.
		MouseManager.paused = false;
		GameSettings.difficulty = GameSettings.DifficultySetting.Normal;
	}

	/// <summary>
	/// Filled in by Mission's build action, so they hold nothing until a Mission scene has been
	/// started.
	/// </summary>
	GameObject player, hud, held;
	CharacterStatus status;
	PlayerCombat combat;
	Inventory inventory;

	static T Add<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

	/// <summary>
	/// Writes the _running field, not the running property, so a goal can be running from the start
	/// without whatever the property does when set.
	/// </summary>
	static T Goal<T>(string name, bool running = false) where T : MissionGoal
	{
		T goal = Add<T>(name);
		goal._running = running;
		return goal;
	}

	static T At<T>(T c, float x, float y = 0, float z = 0) where T : Component
	{
		c.transform.position = new Vector3(x, y, z);
		return c;
	}

	// A trigger box of the given component.
	static T Trigger<T>(float x, float y = 0, float z = 0) where T : Component
	{
		T c = At(Add<T>(typeof(T).Name), x, y, z);
		c.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		return c;
	}

	// A prefab: out of play under an inactive holder, as assets are.
	GameObject Prefab(string name, params Type[] types)
	{
		// held is created inside Mission's build just before the test's own action, so Prefab
		// works in that action but not before Mission.
		GameObject p = new GameObject(name, types);
		p.transform.parent = held.transform;
		return p;
	}

	static CharacterStatus Dummy(float x, float y = 0, float z = 0)
	{
		// 100 health and a solid box collider; tests kill it with Damage(1000), and the shooting
		// tests take 15 off it.
		CharacterStatus d = At(Add<CharacterStatus>("Dummy"), x, y, z);
		d.gameObject.AddComponent<BoxCollider>();
		d.health = d.maxHealth = 100;
		return d;
	}

	static Element2D Element(string id, float x, float y, float w, float h)
	{
		return IntroScene.Element(id, new Rect(x, y, w, h), null, null);
	}

	/// <summary>
	/// Clips registered in every mission. Names starting with BattleBot become music_ clips and the
	/// rest sfx_; groddfalldead gets 44100 × 5 samples (five seconds at 44100 Hz) and every other
	/// clip 4410 (a tenth of a second).
	/// </summary>
	static readonly string[] clips = {
		"batbotnotifymessage", "buttonpress", "batbotnotifywaypoint", "alarm", "batbotconfirmhit", "batbotnotifytargetdisabled",
		"barrelroll", "barrelhit1", "barrelhit2", "BattleBot-mystery", "BattleBot-under-attack", "weaponcycle",
		"batbotminigunfire", "batbotminigunspin", "batbotminigunspinup", "batbotminigunspindown", "dummydie",
		"groddRoar", "groddGrunt", "groddfootstep1", "groddfootstep2", "groddfootstep3", "groddSwing",
		"groddchestbeat1", "groddchestbeat2", "groddchestbeat3", "groddfalldead" };

	// A mission scene: camera, GUI layout, sounds and music, the player, the HUD, a floor and the
	// enemies' systems, then the test's own objects.
	void Mission(Action more)
	{
		StartScene(() =>
		{
			// Tagged MainCamera so Camera.main finds it; the cut-scene test reads its
			// CameraControl.
			GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(AudioListener), typeof(CameraControl));
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(0, 1, -10);

			// The layout elements the HUD, popup, results and Grodd dialogue look up, all placed
			// on one 800 × 500 rectangle at (112, 84).
			foreach (string e in ("SCORE,SCORETITLE,SCORENUMBER,MISSIONGOAL,ITEM TITLE,ITEM SLOT 1,WEAPON NAME,WEAPON STATE,WEAPONS TITLE,"
				+ "WEAPON SLOT 2,MessagePopup,popupHeader,popupBody,popupPrompt,popupPicture,MISSION RESULTS,RESULT LINE,"
				+ "MISSION RESULTS HEADER,MISSION RESULT FOOTER,RESULT SUM,GRODD_TEXT_PORTRAIT,GRODD_TEXT_AREA,COMPASSBG").Split(','))
				Element(e, 112, 84, 800, 500);
			// Given an image so the cut-scene test can find the drawn conversation panel by its
			// texture.
			Element("GRODD_CONVERSATION_AREA", 112, 84, 800, 500).content.image = new Texture2D(8, 8);
			TableSettings table = Element("RESULT TABLE", 112, 84, 800, 500).tableSettings;
			table.columns = 3;
			table.rows = 3;
			// The 3 × 3 table's arrays are rebuilt after its column and row counts are set.
			table.UpdateArrays();
			// This button spans x 200–400 and y 620–670, so the results test's click at (300, 645)
			// lands on it.
			Element("RESULT MAIN MENU", 200, 620, 200, 50);
			Element("RESULT NEXT MISSION", 600, 620, 200, 50);
			Add<Master2D>("Master2D");
			ButtonLibrary buttons = Add<ButtonLibrary>("ButtonLibrary");
			buttons.smallButtonMouseOverAnim = buttons.smallButtonPressedAnim = new Texture2D(8, 64);
			new GameObject("Styles").AddComponent("PopupStyleContainer");

			ManagedAudio audio = Add<ManagedAudio>("ManagedAudio");
			foreach (string c in clips)
				audio.audioClips.Add(new AudioElement { name = c, clip = AudioClip.Create((c.StartsWith("BattleBot") ? "music_" : "sfx_") + c, c == "groddfalldead" ? 44100 * 5 : 4410, 1, 44100, false, false) });
			Add<GameMusic>("Music");

			// The player starts at x 20; tests move it to x 40, 30, 0 or -20 to enter triggers,
			// and back to 20 to leave them.
			player = At(Add<CharacterController>("Player"), 20).gameObject;
			player.tag = "Player";
			status = player.AddComponent<CharacterStatus>();
			status.health = status.maxHealth = 100;
			inventory = player.AddComponent<Inventory>();
			combat = player.AddComponent<PlayerCombat>();
			player.AddComponent<TargetingSystem>();
			player.AddComponent<RobotMovement>();
			// The eyes sit on a child object that points back to the player; Boss hands them to
			// Grodd's AI as its target.
			PlayerEyesAndRange eyes = Add<PlayerEyesAndRange>("Eyes");
			eyes.transform.parent = player.transform;
			eyes.rootObject = player;

			// Tagged HUD; the results and defeat tests check that it gets switched off.
			hud = new GameObject("HUD", typeof(Camera), typeof(NavigationSystem));
			hud.tag = "HUD";
			hud.AddComponent<InGameHUD>().border = new Texture2D(4, 4);

			// A 200 × 200 floor of two triangles at y 0, carrying the NavigationMesh the AI uses.
			MeshFilter floor = Add<MeshFilter>("Floor");
			floor.sharedMesh = new Mesh();
			floor.sharedMesh.vertices = new[] { new Vector3(-100, 0, -100), new Vector3(100, 0, -100), new Vector3(-100, 0, 100), new Vector3(100, 0, 100) };
			floor.sharedMesh.triangles = new[] { 0, 2, 3, 0, 3, 1 };
			floor.gameObject.AddComponent<NavigationMesh>();
			Add<FlockManager>("Flocks");
			Add<RangeSystem>("Range");
			Add<VisibilitySystem>("Visibility");
			// Made inactive before more() runs, so anything Prefab parents under it stays out of
			// play.
			held = new GameObject("Prefabs");
			held.SetActive(false);
			more();
		});
	}

	/// <summary>
	/// Puts every logged error into the failure message.
	/// </summary>
	static void NoErrors() { Assert.True(EngineHost.errors.Count == 0, string.Join("\n", EngineHost.errors)); }

	// Keys of a subject, as its table would give them (its translator is shared by every test).
	static void Translate(string subject, string pairs)
	{
		// pairs is the body of the JSON dictionary object, key-value pairs such as "Intro":"Reach
		// the exit"; the keys stay loaded for later tests because the translator is shared.
		Languages.GetTranslator(subject).LoadDictionary("{\"language\":\"english\",\"subject\":\"" + subject + "\",\"dictionary\":{" + pairs + "}}", subject);
	}

	[Fact]
	public void ARunningGoalCompletesUnlocksTheNextAndStopsAnother()
	{
		GoalImmortality first = null;
		Objective next = null;
		GoalTimer timer = null;
		Mission(() =>
		{
			timer = Goal<GoalTimer>("Timer", true);
			timer.duration = 1;
			first = Goal<GoalImmortality>("Immortal", true);
			first.target = status;
			next = Goal<Objective>("Next");
			first.unlocks.Add(next);
			first.deactivates.Add(timer);
		});
		// The immortality goal completes within the 2 s. As it does, it deactivates the one-second
		// timer before that timer's duration is out, so the timer ends neither running nor failed.
		EngineHost.Run(2f);

		Assert.True(status.immortal);
		Assert.True(first.completed);
		Assert.False(first.running);
		Assert.True(next.running);
		Assert.False(timer.running);
		Assert.False(timer.failed);
		NoErrors();
	}

	[Fact]
	public void PopupShowsTheDummiesAndTheirTimeUntilAClickDismissesIt()
	{
		GoalPopupMission1 popup = null;
		Mission(() =>
		{
			GoalKillAll kill = Goal<GoalKillAll>("KillAll");
			for (int i = 0; i < 3; i++) kill.targetRoots.Add(Dummy(i).gameObject);
			GoalTimer timer = Goal<GoalTimer>("Timer");
			timer.duration = 30;
			popup = Goal<GoalPopupMission1>("Popup", true);
			popup.headerText = "Training";
			popup.bodyText = "Destroy <<1>> dummies in <<2>> seconds";
			popup.zapIcon = new Texture2D(4, 4);
			MissionDummiesSettings settings = Add<MissionDummiesSettings>("Settings");
			settings.killAllDummies = kill;
			settings.goalTimer = timer;
			settings.targetPopup = popup;
		});
		// The popup pauses the mouse manager. Through MissionDummiesSettings, <<1>> becomes the
		// three dummies of the kill goal and <<2>> the timer's 30 s.
		EngineHost.Run(1f);
		Assert.True(MouseManager.paused);
		Assert.Contains("Training", EngineHost.drawnText);
		Assert.Contains("Destroy 3 dummies in 30 seconds", EngineHost.drawnText);

		// A click at (512, 300) dismisses it: the goal completes, the mouse is unpaused and the
		// header is no longer drawn.
		EngineHost.Click(new Vector2(512, 300));
		EngineHost.Run(0.5f);
		Assert.True(popup.completed);
		Assert.False(MouseManager.paused);
		Assert.DoesNotContain("Training", EngineHost.drawnText);
		NoErrors();
	}

	[Fact]
	public void HudShowsTheMissionThenTheDummiesLeftUntilTheDummyGoalStops()
	{
		Translate("tutorial", "\"Intro\":\"Reach the exit\",\"DummyCount\":\"<<1>> of <<2>> dummies\",\"Accuracy\":\"<<1>> %\",\"Time\":\"<<1>> s\"");
		GoalSetHUDMissionDescription intro = null;
		GoalSetHUDDummyMission dummies = null;
		GoalKillAll kill = null;
		CharacterStatus first = null;
		Mission(() =>
		{
			first = Dummy(0);
			kill = Goal<GoalKillAll>("KillAll");
			kill.targetRoots.Add(first.gameObject);
			kill.targetRoots.Add(Dummy(2).gameObject);
			GoalTimer timer = Goal<GoalTimer>("Timer", true);
			timer.duration = 30;
			intro = Goal<GoalSetHUDMissionDescription>("Intro");
			intro.missionIdentifier = "Intro";
			dummies = Goal<GoalSetHUDDummyMission>("Dummies");
			dummies.combat = combat;
			dummies.timer = timer;
			dummies.kills = kill;
		});
		EngineHost.Step();
		intro.running = true;
		EngineHost.Step();
		Assert.Contains("Reach the exit", EngineHost.drawnText);

		// With no shots fired the accuracy reads 0 %, the timer shows its full 30 s and both
		// dummies count as left.
		kill.running = dummies.running = true;
		EngineHost.Step();
		Assert.Contains("2 of 2 dummies\n0 %\n30 s", EngineHost.drawnText);
		// One dummy dead and one second gone: the line reads one of two and 29 s.
		first.Damage(1000);
		EngineHost.Run(1f);
		Assert.Contains("1 of 2 dummies\n0 %\n29 s", EngineHost.drawnText);

		// Stopped, it leaves the text to the next goal.
		dummies.running = intro.running = false;
		intro.running = true;
		EngineHost.Step(2);
		Assert.Contains("Reach the exit", EngineHost.drawnText);
		NoErrors();
	}

	[Fact]
	public void ConditionGoalsCompleteOrFailOnWhatTheyWatch()
	{
		CharacterStatus a = null, b = null;
		GoalKillAll kill = null;
		GoalTimer timer = null;
		GoalReachWaypoint waypoint = null;
		GoalMonitorHealth safe = null, lost = null;
		Mission(() =>
		{
			a = Dummy(0);
			b = Dummy(2);
			kill = Goal<GoalKillAll>("KillAll");
			kill.targetRoots.Add(a.gameObject);
			kill.targetRoots.Add(b.gameObject);
			timer = Goal<GoalTimer>("Timer", true);
			timer.duration = 10;
			timer.stopCondition = kill;
			safe = Goal<GoalMonitorHealth>("Safe", true);
			safe.status = status;
			safe.victoryCondition = kill;
			lost = Goal<GoalMonitorHealth>("Lost", true);
			lost.status = a;
			waypoint = Trigger<GoalReachWaypoint>(40);
			waypoint.gameObject.AddComponent<MeshRenderer>();
		});
		EngineHost.Step();
		kill.running = true;
		// a's death fails the monitor that watches it. With b still alive, kill-all stays open,
		// and so do the timer it stops and the player's monitor it wins.
		a.Damage(1000);
		EngineHost.Run(1f);
		Assert.True(lost.failed);
		Assert.False(kill.completed || timer.completed || safe.completed);

		// b's death completes kill-all; the timer and the safe monitor then complete rather than
		// fail, because kill-all is their stop and victory condition.
		b.Damage(1000);
		EngineHost.Run(1f);
		Assert.True(kill.completed && timer.completed && safe.completed);
		Assert.False(timer.failed || safe.failed);

		// The waypoint shows and counts only while it runs.
		Assert.False(waypoint.renderer.enabled);
		// Visiting the idle waypoint does not count; only stepping onto it again once it runs
		// completes it.
		At(player.transform, 40);
		EngineHost.Step(2);
		At(player.transform, 20);
		EngineHost.Step(2);
		Assert.False(waypoint.completed);
		waypoint.running = true;
		Assert.True(waypoint.renderer.enabled);
		At(player.transform, 40);
		EngineHost.Step(2);
		Assert.True(waypoint.completed);
		NoErrors();
	}

	// A mission whose player shoots a minigun at a dummy in front of the camera; its statistics
	// start with the scene, over a level time of 60 s.
	CharacterStatus Shooting(Action more)
	{
		CharacterStatus target = null;
		// currentWeapons is static, so it is cleared first. The minigun does 5 damage with no
		// cooldown, so each click fires one shot.
		WeaponEditor.currentWeapons.Clear();
		WeaponEditor.currentWeapons.Add(new WeaponSettings { id = "minigun", damage = 5, cooldownSize = 0 });
		Mission(() =>
		{
			MachineGun gun = new GameObject("Gun", typeof(MeshRenderer), typeof(Light)).AddComponent<MachineGun>();
			gun.transform.parent = player.transform;
			gun.weaponID = "minigun";
			gun.dustPrefab = Prefab("Dust");
			gun.bulletHolePrefab = Prefab("Hole");
			gun.shotQuad = Prefab("Trail", typeof(LineRenderer), typeof(MachineGunTrail));
			gun.shotQuad.renderer.sharedMaterial = new Material(Shader.Find("Trail"));
			target = Dummy(0, 1);
			Goal<GoalMissionStatsStart>("Stats", true).levelTime = 60;
			more();
		});
		EngineHost.Step();
		combat.enabled = true;
		return target;
	}

	// Clicks at the crosshair: hits, then a miss with the dummy moved away.
	void Fire(CharacterStatus target, int hits)
	{
		// For hits = 3 the loop clicks four times: at i = 0, 1 and 2 the shot hits, and at i = 3
		// the dummy is moved to x 5 first, so that shot misses.
		for (int i = 0; i <= hits; i++)
		{
			if (i == hits) At(target.transform, 5, 1);
			EngineHost.Click(new Vector2(512, 384));
		}
	}

	[Fact]
	public void ShotsAndHitsGiveTheAccuracyTheAccuracyGoalsJudge()
	{
		GoalMinimumAccuracy pass = null, fail = null;
		CharacterStatus target = Shooting(() =>
		{
			pass = Goal<GoalMinimumAccuracy>("Pass");
			pass.player = player;
			pass.minimumAccuracy = 0.75f;
			fail = Goal<GoalMinimumAccuracy>("Fail");
			fail.player = player;
			fail.minimumAccuracy = 0.8f;
		});
		// Four shots and three hits give an accuracy of 3 / 4 = 0.75, and 3 × 5 damage leaves the
		// dummy at 85.
		Fire(target, 3);
		Assert.Equal(0.75f, combat.accuracy);
		Assert.Equal(0.75f, MissionStats.accuracy);
		Assert.Equal(4, MissionStats.bulletsFired);
		Assert.Equal("minigun", MissionStats.favoriteWeapon);
		Assert.Equal(85f, target.health);

		// Both are judged as soon as they run, with no step: 0.75 meets the 0.75 minimum and falls
		// short of 0.8.
		pass.running = fail.running = true;
		Assert.True(pass.completed);
		Assert.True(fail.failed);
		NoErrors();
	}

	[Fact]
	public void ResultsAddTheTimeAndAccuracyBonusesAndMainMenuCompletes()
	{
		Objective play = null;
		GoalMissionStatsEnd results = null;
		CharacterStatus target = Shooting(() =>
		{
			play = Goal<Objective>("Play", true);
			results = Goal<GoalMissionStatsEnd>("Results");
			results.entries = new[] { new ResultTableEntry { type = DataType.time, text = "Time <<1>>" }, new ResultTableEntry { type = DataType.accuracy, text = "Accuracy <<1>>" } };
			play.unlocks.Add(results);
		});
		Fire(target, 3);
		// Stepping until 14.95 s of game time makes the results show a time of 15. 675 and 337 are
		// the time and accuracy bonuses the results should add to the score from before.
		int score = Score.score;
		while (Time.time < 14.95f) EngineHost.Step();

		// Completing play unlocks the results, which add both bonuses, zero the level score, hide
		// the HUD and pause the mouse until a button is clicked.
		play.completed = true;
		EngineHost.Step();
		Assert.Equal(score + 675 + 337, Score.score);
		Assert.Equal(0, Score.currentLevelScore);
		Assert.False(hud.active);
		Assert.True(MouseManager.paused);
		Assert.Contains("Time 15", EngineHost.drawnText);
		Assert.Contains("675", EngineHost.drawnText);
		Assert.Contains("Accuracy 75", EngineHost.drawnText);
		Assert.Contains("337", EngineHost.drawnText);

		// Clicking the main menu button completes the results and unpauses the mouse.
		EngineHost.Click(new Vector2(300, 645));
		Assert.True(results.completed);
		Assert.False(MouseManager.paused);
		NoErrors();
	}

	GoalMissionResult ResultText(bool fade)
	{
		GoalMissionResult result = null;
		Mission(() =>
		{
			result = Goal<GoalMissionResult>("Result");
			result.text = "Mission complete";
			result.rect = "RESULT SUM";
			result.useFade = fade;
		});
		EngineHost.Step();
		result.running = true;
		return result;
	}

	/// <summary>
	/// Alpha of the first drawn item whose text is exactly this.
	/// </summary>
	static float Shown(string text) { return EngineHost.drawn.Find(d => d.text == text).color.a; }

	[Fact]
	public void ResultTextFadesInHoldsFadesOutAndCompletes()
	{
		// With a fade, the text is at about half alpha at 0.5 s and near full at 1.5 s; by 2.5 s
		// it has faded out and the goal has completed.
		GoalMissionResult result = ResultText(true);
		EngineHost.Run(0.5f);
		Assert.InRange(Shown("Mission complete"), 0.4f, 0.6f);
		EngineHost.Run(1f);
		Assert.InRange(Shown("Mission complete"), 0.95f, 1f);
		Assert.False(result.completed);
		EngineHost.Run(1f);
		Assert.True(result.completed);
		Assert.Equal(0f, Shown("Mission complete"));
		NoErrors();
	}

	[Fact]
	public void ResultTextWithoutFadeShowsForItsHoldOnly()
	{
		// Without a fade, the text is fully opaque at once, and within 2.5 s it is gone and the
		// goal complete.
		GoalMissionResult result = ResultText(false);
		EngineHost.Run(0.5f);
		Assert.Equal(1f, Shown("Mission complete"));
		EngineHost.Run(2f);
		Assert.True(result.completed);
		Assert.Equal(0f, Shown("Mission complete"));
	}

	[Fact]
	public void LoadGoalFadesOutBeforeTheMenuWhichGoesOnToTheNextScene()
	{
		StartScene(() =>
		{
			// Runs from the start with a 0.5 s fade before the main menu loads.
			GoalLoadLevel load = Goal<GoalLoadLevel>("Load", true);
			load.action = LevelType.loadMainMenu;
			load.fadeTime = 0.5f;
		});
		EngineHost.AddScene("_MainMenu_Batcave", () => Add<LoadNextLevel>("Next"));
		EngineHost.AddScene("_After", () => { });
		List<string> seen = new List<string> { EngineHost.loadedScene };
		float menuAt = 0;
		// Sixty steps, each recording a change of loaded scene and the time of the first change.
		// The menu's LoadNextLevel moves on to _After, so the order is _Test, menu, _After, and
		// the first change lands between 0.5 and 0.6 s.
		for (int i = 0; i < 60; i++)
		{
			EngineHost.Step();
			if (seen[seen.Count - 1] == EngineHost.loadedScene) continue;
			seen.Add(EngineHost.loadedScene);
			if (menuAt == 0) menuAt = Time.time;
		}
		Assert.Equal(new[] { "_Test", "_MainMenu_Batcave", "_After" }, seen);
		Assert.InRange(menuAt, 0.5f, 0.6f);
		NoErrors();
	}

	[Fact]
	public void ChainFiresACompletionOnceRunsARestartedGoalAgainAndFailureSkipsTheUnlocks()
	{
		Objective a = null, both = null, next = null, f = null, x = null, onFail = null;
		StartScene(() =>
		{
			a = Goal<Objective>("A", true);
			both = Goal<Objective>("Both");
			next = Goal<Objective>("Next");
			a.unlocks.AddRange(new[] { both, next });
			a.deactivates.Add(both);
			f = Goal<Objective>("F", true);
			x = Goal<Objective>("X");
			onFail = Goal<Objective>("OnFail");
			f.unlocks.Add(x);
			f.unlockOnFailure.Add(onFail);
		});
		// Two completions call OnCompleted once. both is in a's unlocks and also in its
		// deactivations, and it ends up not running, while next runs.
		a.completed = true;
		a.completed = true;
		Assert.Equal(1, a.done);
		Assert.False(both.running);
		Assert.True(next.running);

		// Setting running again clears completed, so a second completion counts and done reaches
		// 2.
		a.running = true;
		Assert.False(a.completed);
		a.completed = true;
		Assert.Equal(2, a.done);

		// Failing stops f and runs only unlockOnFailure: onFail runs, x does not.
		f.failed = true;
		Assert.False(f.running);
		Assert.True(onFail.running);
		Assert.False(x.running);
	}

	[Fact]
	public void KillAllWithoutTargetsCompletesAtOnceDeathBeatsVictoryAndAnIdleMonitorIgnoresADeath()
	{
		GoalKillAll none = null;
		GoalMonitorHealth both = null, idle = null;
		Objective won = null, lost = null;
		Mission(() =>
		{
			none = Goal<GoalKillAll>("None");
			won = Goal<Objective>("Won");
			both = Goal<GoalMonitorHealth>("Both", true);
			both.status = status;
			both.victoryCondition = won;
			idle = Goal<GoalMonitorHealth>("Idle");
			idle.status = status;
			lost = Goal<Objective>("Lost");
			idle.unlockOnFailure.Add(lost);
		});
		EngineHost.Step();
		// With no target roots, kill-all completes the moment it is set running, with no step.
		none.running = true;
		Assert.True(none.completed);

		// won is already complete when the player dies, yet the running monitor fails instead of
		// completing; the idle monitor neither fails nor unlocks lost.
		won.completed = true;
		status.Damage(1000);
		EngineHost.Step(2);
		Assert.True(both.failed);
		Assert.False(both.completed);
		Assert.False(idle.failed);
		Assert.False(lost.running);
		NoErrors();
	}

	[Fact]
	public void StatsCountOnlyUntilFinishAndFavourTheHeaviestWeapon()
	{
		StartScene(() => { });
		// Reset(1f) starts with no weapon favoured, and the favourite shows as "none".
		MissionStats.Reset(1f);
		Assert.Equal("none", MissionStats.favoriteWeapon);
		// Laser once with 3 outweighs gun twice with 1 each (3 against 2), while bulletsFired
		// counts calls, 3 here.
		MissionStats.BulletFired("laser", 3);
		MissionStats.BulletFired("gun", 1);
		MissionStats.BulletFired("gun", 1);
		Assert.Equal("laser", MissionStats.favoriteWeapon);
		// Two seconds past the one-second level time, the time multiplier has fallen to 0.
		EngineHost.Run(2f);
		Assert.Equal(0f, MissionStats.timeMultiplier);

		// After Finish nothing counts: the gun shot, the hit and the capture leave every figure as
		// it was.
		MissionStats.Finish();
		MissionStats.BulletFired("gun", 5);
		MissionStats.BulletHit();
		MissionStats.Capture(Vector3.zero);
		Assert.Equal(3, MissionStats.bulletsFired);
		Assert.Equal(0, MissionStats.bulletsHit);
		Assert.Equal(0f, MissionStats.captures);
		Assert.Equal("laser", MissionStats.favoriteWeapon);
		Assert.Equal(0f, MissionStats.timeMultiplier);
	}

	GroddBattle battle;
	GameObject grodd;

	// The boss fight: the battle with Grodd's sounds, and Grodd with his animations (their events
	// sent to GroddAnimationEvents), disabled and standing still, with the player as his target.
	void Boss(Action more)
	{
		Mission(() =>
		{
			// Tagged GroddBattle; its SoundCollection takes only the grodd clips, each under its
			// own name.
			battle = Goal<GroddBattle>("Battle");
			battle.tag = "GroddBattle";
			battle.sounds = battle.gameObject.AddComponent<SoundCollection>();
			foreach (string c in clips)
				if (c.StartsWith("grodd")) battle.sounds.Add(new SoundData(c, c));
			grodd = At(Add<CharacterStatus>("Grodd"), 0, 0, 10).gameObject;
			grodd.GetComponent<CharacterStatus>().health = 100;
			battle.grodd = grodd;
			Animation anim = grodd.AddComponent<Animation>();
			// Five 0.5 s clamp-forever clips; death fires falldead at 0.3 s, and the defeat test
			// expects Grodd's fall sound to play after it.
			foreach (string c in new[] { "warcry", "death", "run", "hurt1", "hurt2" })
				anim.AddClip(new AnimationClip { name = c, length = 0.5f, wrapMode = WrapMode.ClampForever }, c);
			anim["death"].clip.AddEvent(new AnimationEvent { time = 0.3f, functionName = "falldead" });
			grodd.AddComponent<AnimationProperties>().propertyList = AnimationEntry.GetList(anim);
			// baseSpeed 0 keeps Grodd in place. The AI starts disabled, aimed at the player's eyes
			// and movement.
			grodd.AddComponent<AINavigation>().baseSpeed = 0;
			grodd.AddComponent<AIMovement>();
			grodd.AddComponent<AIGroddMeleeCombat>();
			grodd.AddComponent<AIEyes>();
			AIObject ai = grodd.AddComponent<AIObject>();
			ai.state = AIState.disabled;
			ai.realTargetEyes = ai.currentTargetEyes = player.GetComponentInChildren<PlayerEyesAndRange>();
			ai.targetNavigator = player.GetComponent<RobotMovement>();
			grodd.AddComponent<AIGroddDisabled>();
			grodd.AddComponent<AIGroddMelee>();
			grodd.AddComponent<AIGroddLeash>().patrolRange = 1;
			grodd.AddComponent<AIGroddDead>();
			grodd.AddComponent<GroddAnimationEvents>().parent = grodd;
			Add<CameraShaker>("Shaker");
			more();
		});
		EngineHost.Step();
	}

	[Fact]
	public void CutSceneTakesControlTypesGroddsWordsAndHandsBackOnAClick()
	{
		const string words = "I will crush you, little robot";
		GoalCutScene cut = null;
		CameraFixedSpot playerCam = null, cutCam = null;
		Boss(() =>
		{
			playerCam = Add<CameraFixedSpot>("PlayerCam");
			Camera.main.GetComponent<CameraControl>().startScript = playerCam;
			cutCam = At(Add<CameraFixedSpot>("CutCam"), 0, 5);
			cut = Goal<GoalCutScene>("Intro");
			cut.battle = battle;
			cut.cutSceneCameraScript = cutCam;
			cut.textID = words;
		});
		CameraControl ctrl = Camera.main.GetComponent<CameraControl>();
		// Length of the first drawn text that begins Grodd's line, that is, how much of it has
		// been typed so far.
		Func<int> typed = () => EngineHost.drawnText.Find(t => words.StartsWith(t)).Length;
		combat.enabled = true;
		cut.running = true;
		// After 4.3 s the cut scene has control: combat off, cursor free, the cut camera current,
		// and the conversation panel at its full 800 width and opaque.
		EngineHost.Run(4.3f);
		Assert.False(combat.enabled);
		Assert.False(Screen.lockCursor);
		Assert.Same(cutCam, ctrl.currentScript);
		GUIDraw panel = EngineHost.drawn.Find(d => d.texture == Master2D.GetElement2D("GRODD_CONVERSATION_AREA").content.image);
		Assert.Equal(800f, panel.rect.width, 1);
		Assert.Equal(1f, panel.color.a);
		int before = typed();
		// One more second types 8 to 10 more characters.
		EngineHost.Run(1f);
		Assert.InRange(typed() - before, 8, 10);

		// A click and then 1.5 s end the scene and hand back combat, the locked cursor and the
		// player's camera.
		EngineHost.Click(new Vector2(512, 384));
		EngineHost.Run(1.5f);
		Assert.True(cut.completed);
		Assert.True(combat.enabled);
		Assert.True(Screen.lockCursor);
		Assert.Same(playerCam, ctrl.currentScript);
		NoErrors();
	}

	[Fact]
	public void GroddLosesHisMeleeThenHisHealthAndDiesWhenDefeated()
	{
		MissionStateGroddPhaseMelee melee = null;
		MissionStateGroddPhasePlayerVictory victory = null;
		MissionStateGroddPhaseDefeated defeated = null;
		GameObject soldier = null;
		Boss(() =>
		{
			soldier = new GameObject("Soldier", typeof(AIEyes), typeof(AIGroddDisabled), typeof(AIGroddDead));
			soldier.tag = "Enemy";
			soldier.AddComponent<AIObject>().state = AIState.disabled;
			melee = Goal<MissionStateGroddPhaseMelee>("Melee");
			victory = Goal<MissionStateGroddPhasePlayerVictory>("PlayerVictory");
			defeated = Goal<MissionStateGroddPhaseDefeated>("Defeated");
			defeated.endStyle = MissionStateGroddPhaseDefeated.EndStyle.GroddDie;
			battle.unlocks.Add(melee);
			melee.unlocks.Add(victory);
			victory.unlocks.Add(defeated);
		});
		CharacterStatus health = grodd.GetComponent<CharacterStatus>();
		combat.enabled = true;
		// Starting the battle makes Grodd mortal and hostile with no step.
		battle.running = true;
		Assert.False(health.immortal);
		Assert.Equal(AIState.hostile, grodd.GetComponent<AIObject>().state);
		// 40 damage ends the melee phase and starts the victory phase; the Enemy-tagged soldier
		// still exists.
		health.Damage(40);
		EngineHost.Step(2);
		Assert.True(melee.completed);
		Assert.True(victory.running);
		Assert.True(soldier);

		// The remaining 60 damage starts the defeat: combat and the HUD go off and the soldier is
		// destroyed. Within a second the fall-dead sound plays on Grodd, and three seconds later
		// he is gone and the phase is complete.
		health.Damage(60);
		EngineHost.Step(2);
		Assert.True(defeated.running);
		Assert.False(combat.enabled);
		Assert.False(hud.active);
		Assert.False(soldier);
		EngineHost.Run(1f);
		Assert.Contains(grodd.GetComponents<AudioSource>(), s => s.clip.name == "sfx_groddfalldead" && s.isPlaying);
		EngineHost.Run(3f);
		Assert.False(grodd);
		Assert.True(defeated.completed);
		NoErrors();
	}

	// A roadblock whose group spawns an enemy prefab (a disabled AI) at its two spawn points (x and
	// x + 3), a wave of the given number of enemies per count.
	RoadblockManager Roadblock(float x, params int[] waves)
	{
		RoadblockManager manager = Add<RoadblockManager>("Roadblock");
		RoadblockSpawnGroup group = At(Add<RoadblockSpawnGroup>("Group"), x);
		// Two points at x and x + 3, children of the group.
		for (int i = 0; i < 2; i++) At(Add<SpawnPoint>("Point"), x + 3 * i).transform.parent = group.transform;
		GameObject enemy = Prefab("Enemy", typeof(AINavigation), typeof(AIEyes), typeof(AIGroddDisabled));
		enemy.AddComponent<AIObject>().state = AIState.disabled;
		// new int[n] only sets the count: ConvertAll maps each slot to the same enemy prefab, so a
		// wave of n spawns n copies.
		manager.waves = Array.ConvertAll(waves, n => new RoadblockWave { spawnSets = new[] { new SpawnSet { target = group, prefabsToSpawn = Array.ConvertAll(new int[n], i => enemy) } } });
		return manager;
	}

	[Fact]
	public void WaveGoalSpawnsEachWaveAtTheSpawnPointsInOneFlockAndCompletesAfterTheLast()
	{
		GoalWave goal = null;
		Mission(() =>
		{
			goal = Goal<GoalWave>("Wave");
			goal.manager = Roadblock(-10, 2, 2);
		});
		EngineHost.Step();
		goal.running = true;
		RoadblockSpawnGroup group = goal.manager.waves[0].spawnSets[0].target;
		List<FlockMember> spawned = new List<FlockMember>();
		// Within 2.5 s each wave fills the points at -10 and -7 with enemies aimed at the player.
		// Destroying them lets the next wave come, and 0.5 s after the last wave the goal
		// completes.
		for (int wave = 0; wave < 2; wave++)
		{
			EngineHost.Run(2.5f);
			Assert.False(goal.completed);
			Assert.Equal(new[] { -10f, -7f }, group.spawned.ConvertAll(e => e.transform.position.x));
			foreach (GameObject e in group.spawned)
			{
				Assert.Same(player, e.GetComponent<AIObject>().currentTarget);
				spawned.Add(e.GetComponent<AINavigation>());
				Object.Destroy(e);
			}
		}
		EngineHost.Run(0.5f);
		Assert.True(goal.completed);
		// The private flocks list, read by reflection, holds one flock whose members are the four
		// spawned enemies' AINavigation components in spawn order.
		List<Flock> flocks = (List<Flock>)typeof(FlockManager).GetField("flocks", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Object.FindObjectOfType(typeof(FlockManager)));
		Assert.Single(flocks);
		Assert.Equal(spawned, flocks[0].members, ReferenceEqualityComparer.Instance);
		NoErrors();
	}

	[Fact]
	public void RoadblockStartsOnceOnThePlayerWaitsForFreePointsAndEndsAWaveAtItsTimeOut()
	{
		RoadblockManager manager = null;
		Mission(() =>
		{
			manager = Roadblock(-10, 3, 1);
			manager.waves[0].timeOut = 4;
			manager.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			manager.gameObject.AddComponent<RoadblockTrigger>();
			Add<BoxCollider>("Crate").gameObject.AddComponent<Rigidbody>().isKinematic = true;
		});
		List<GameObject> spawned = manager.waves[0].spawnSets[0].target.spawned;
		// Nothing spawns before the player enters the trigger.
		EngineHost.Run(0.5f);
		Assert.Empty(spawned);

		At(player.transform, 0);
		EngineHost.Step(2);
		// A direct Spawn after the trigger has fired starts nothing more: one second on, only the
		// two points are filled.
		manager.Spawn();
		EngineHost.Run(1f);
		Assert.Equal(2, spawned.Count);
		// The third enemy of the three-enemy wave follows within 2.5 s. The count then holds until
		// the first wave's 4 s time-out brings the second wave's single enemy.
		EngineHost.Run(1.5f);
		Assert.Equal(3, spawned.Count);
		EngineHost.Run(1f);
		Assert.Equal(3, spawned.Count);
		EngineHost.Run(1f);
		Assert.Equal(4, spawned.Count);
		NoErrors();
	}

	[Fact]
	public void ActivatedCarSlideOpensItsGateAndPushesAndThePlayerBlowsUpTheCarsAndSwitchesABlockOnce()
	{
		GoalActivateObjects goal = null;
		GoalDeactivateRoadblock off = null;
		ActivatedObject block = null;
		CarSlide slide = null;
		GameObject gate = null;
		Rigidbody car = null;
		Mission(() =>
		{
			slide = Add<CarSlide>("Slide");
			slide.startDelay = 1;
			slide.forceDirection = Vector3.forward;
			slide.power = 10;
			slide.gate = gate = new GameObject("Gate");
			car = At(Add<Rigidbody>("Car"), 0, 0, 30);
			car.useGravity = false;
			slide.rigidBodies = new[] { car };
			goal = Goal<GoalActivateObjects>("Activate");
			goal.objectRoots.Add(slide.gameObject);
			car.gameObject.AddComponent<ObjectExplode>().destroyedPrefab = Prefab("Wreck");
			Trigger<TriggerCarExplosion>(-20).carsToExplode = new[] { car.gameObject };
			block = Add<ActivatedObject>("Block");
			Trigger<TriggerActivatedObjects>(-20).objectsToActivate = new[] { block };
			off = Goal<GoalDeactivateRoadblock>("Off");
			off.objectRoots.Add(block.gameObject);
		});
		EngineHost.Step();
		goal.running = true;
		// With startDelay 1 the gate is still active at 0.9 s; by 1.1 s it is gone and the car has
		// been pushed along +z.
		EngineHost.Run(0.9f);
		Assert.True(gate.active);
		EngineHost.Run(0.2f);
		Assert.False(gate.active);
		Assert.True(car.velocity.z > 0);
		// Stopping the goal deactivates the slide at once.
		goal.running = false;
		Assert.False(slide.activated);

		Vector3 at = car.transform.position;
		// At x -20 the player enters both triggers: the car explodes into a Wreck clone at its z,
		// and the block activates.
		At(player.transform, -20);
		EngineHost.Run(1f);
		Assert.False(car);
		Assert.Equal(at.z, GameObject.Find("Wreck(Clone)").transform.position.z, 0);
		Assert.True(block.activated);
		// The off goal deactivates the block, and leaving and re-entering the trigger does not
		// activate it again.
		off.running = true;
		Assert.False(block.activated);
		At(player.transform, 20);
		EngineHost.Step(2);
		At(player.transform, -20);
		EngineHost.Step(2);
		Assert.False(block.activated);
		NoErrors();
	}

	[Fact]
	public void LauncherReusesTheOldestBarrelOnceItsMaximumIsOutAfterTheDumpTookIt()
	{
		Mission(() =>
		{
			GameObject barrel = Prefab("Barrel", typeof(Rigidbody), typeof(BoxCollider), typeof(PoisonBarrel), typeof(ObjectExplodeAfterSeconds), typeof(Respawns));
			barrel.tag = "Barrel";
			BarrelLauncher launcher = Add<BarrelLauncher>("Launcher");
			launcher.barrelPrefab = barrel;
			launcher.size = new Vector3(4, 1, 1);
			launcher.direction = Vector3.forward;
			launcher.power = 1;
			launcher.recycleAfterInstances = 2;
			launcher.barrelsExplodeAfter = 100;
			// Across the 4-wide launcher, spawn indices 0, 1 and 3 land at x -1.8, -0.6 and 1.8,
			// 1.2 apart; power 1 along forward gives a z velocity of 1.
			launcher.waves = new[] { new BarrelWave { startAfter = 0.5f, spawnAt = new[] { 0, 3 } }, new BarrelWave { startAfter = 1, spawnAt = new[] { 1 } } };
			launcher.activated = true;
			((BoxCollider)Trigger<BarrelDump>(-1.8f, -2).collider).size = new Vector3(1, 2, 4);
		});
		// At 0.55 s the first wave's two barrels are out with the 100 s explosion time; by 1.15 s
		// the dump under the first one has made it inactive.
		EngineHost.Run(0.55f);
		GameObject[] barrels = GameObject.FindGameObjectsWithTag("Barrel");
		Assert.Equal(new[] { -1.8f, 1.8f }, Array.ConvertAll(barrels, b => (float)Math.Round(b.transform.position.x, 3)));
		Assert.Equal(1f, barrels[0].rigidbody.velocity.z, 3);
		Assert.Equal(100f, barrels[0].GetComponent<ObjectExplodeAfterSeconds>().secondsToExplode);
		GameObject first = barrels[0];
		EngineHost.Run(0.6f);
		Assert.False(first.active);

		// With the maximum of two out, the second wave reuses the oldest barrel: it is active
		// again at index 1's x, has had a second Respawn message, and only two barrels exist.
		EngineHost.Run(1f);
		Assert.True(first.active);
		Assert.Equal(-0.6f, first.transform.position.x, 3);
		Assert.Equal(2, first.GetComponent<Respawns>().count);
		Assert.Equal(2, GameObject.FindGameObjectsWithTag("Barrel").Length);
		NoErrors();
	}

	[Fact]
	public void PoolReplacesADestroyedSpawnAndRefusesAForeignObject()
	{
		StartScene(() => { });
		GameObject crate = new GameObject("Crate");
		// With a maximum of 1, a spawn destroyed outside the pool is replaced by a new object on
		// the next spawn. Destroy with the prefab itself, which the pool never spawned, throws
		// KeyNotFoundException.
		CyclicPrefabSpawner pool = CyclicPrefabSpawner.GetCyclicPrefabSpawner();
		pool.SetMaximum(crate, 1);
		GameObject first = pool.SpawnPrefab(crate, Vector3.zero, Quaternion.identity);
		Object.DestroyImmediate(first);
		GameObject second = pool.SpawnPrefab(crate, Vector3.one, Quaternion.identity);
		Assert.True(second);
		Assert.NotSame(first, second);
		Assert.Throws<KeyNotFoundException>(() => pool.Destroy(crate));
	}

	[Fact]
	public void PlayerTakesASpinningPickupAsItsCurrentItem()
	{
		PickupItem pickup = null;
		Mission(() =>
		{
			GameObject pak = Prefab("HealthPak", typeof(HealthPak));
			inventory.canContain.Add(pak);
			pickup = Trigger<PickupItem>(30);
			pickup.itemPrefab = pak;
			pickup.itemId = "HealthPak";
			pickup.gameObject.AddComponent<ItemPickupAnimator>();
		});
		// After 0.5 s the animator has turned the pickup about 25° around z.
		EngineHost.Run(0.5f);
		Assert.InRange(pickup.transform.eulerAngles.z, 24f, 26f);

		// At x 30 the player takes it: the pickup is destroyed, and a HealthPak instance with the
		// given id becomes the current item, parented to the player, with a pickup message drawn.
		At(player.transform, 30);
		EngineHost.Step(2);
		Assert.False(pickup);
		Assert.IsType<HealthPak>(inventory.currentItem);
		Assert.Same(player.transform, inventory.currentItem.transform.parent);
		Assert.Equal("HealthPak", inventory.currentItem.itemId);
		Assert.Contains("Picked up HealthPak", EngineHost.drawnText);
		NoErrors();
	}

	[Fact]
	public void InventoryRefusesAForeignItemAQueueBehindAnUnusedItemAndAFullInventory()
	{
		GameObject gadget = null, other = null;
		Mission(() =>
		{
			gadget = Prefab("Gadget", typeof(ActivatedInventoryItem));
			other = Prefab("Other", typeof(ActivatedInventoryItem));
			inventory.canContain.Add(gadget);
		});
		EngineHost.Step();
		// other is not in canContain. While a gadget is held unused no second one fits; after it
		// is activated one more can be queued, and then the inventory is full.
		Assert.False(inventory.CanPickup(other));
		Assert.True(inventory.CanPickup(gadget));
		inventory.Pickup(gadget, "Gadget");
		Assert.False(inventory.CanPickup(gadget));
		inventory.currentItem.Activate();
		Assert.True(inventory.CanPickup(gadget));
		inventory.Pickup(gadget, "Gadget");
		Assert.False(inventory.CanPickup(gadget));
		NoErrors();
	}

	[Fact]
	public void RunToSafetyEndsWithItsWaveOrWhenItsWaitRunsOut()
	{
		MissionStateGroddPhaseRunToSafety run = null;
		Boss(() =>
		{
			battle.waves = new[] { Roadblock(-10, 1), Roadblock(-20, 1) };
			run = Goal<MissionStateGroddPhaseRunToSafety>("RunToSafety");
			run.maxWaitTime = 3;
		});
		battle.running = true;
		run.running = true;
		// While the phase runs, Grodd is invulnerable and the first roadblock's one enemy spawns.
		// Destroying that enemy ends the phase within 1.5 s and makes Grodd vulnerable again.
		EngineHost.Run(1.5f);
		Assert.True(battle.GroddInvulnerable);
		List<GameObject> spawned = battle.waves[0].waves[0].spawnSets[0].target.spawned;
		Assert.Single(spawned);
		Object.Destroy(spawned[0]);
		EngineHost.Run(1.5f);
		Assert.True(run.completed);
		Assert.False(battle.GroddInvulnerable);

		// Run again with no enemy destroyed, the phase is still open at 3 s and completes by 5 s,
		// once its 3 s wait is out.
		run.running = true;
		EngineHost.Run(3f);
		Assert.False(run.completed);
		EngineHost.Run(2f);
		Assert.True(run.completed);
		NoErrors();
	}

	[Fact]
	public void GroddWinsWhenTheBatbotFallsAndRunsAwayAlongHisRunPositions()
	{
		MissionStateGroddPhaseVictory won = null;
		MissionStateGroddPhaseDefeated none = null, away = null;
		Boss(() =>
		{
			won = Goal<MissionStateGroddPhaseVictory>("Won");
			none = Goal<MissionStateGroddPhaseDefeated>("None");
			away = Goal<MissionStateGroddPhaseDefeated>("Away");
			away.cutSceneCameraScript = Add<CameraFixedSpot>("CutCam");
			away.runPositions.Add(new GroddRunPosition { position = new Vector3(0, 0, 10) });
			away.runPositions.Add(new GroddRunPosition { position = new Vector3(0, 5, 20), jumpTime = 1 });
		});
		// won waits while the player lives and completes within two steps of the player's health
		// being set to 0.
		won.running = true;
		EngineHost.Step(2);
		Assert.False(won.completed);
		status.health = 0;
		EngineHost.Step(2);
		Assert.True(won.completed);

		// With no run positions, the defeat completes at once.
		none.running = true;
		Assert.True(none.completed);
		// With two run positions, the second 5 up and reached by a 1 s jump, Grodd is still
		// running at 1.5 s and done by 3.5 s, standing exactly on the last position.
		away.running = true;
		EngineHost.Run(1.5f);
		Assert.False(away.completed);
		EngineHost.Run(2f);
		Assert.True(away.completed);
		Assert.Equal(new Vector3(0, 5, 20), grodd.transform.position);
		NoErrors();
	}
}
