using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The shared services (Score, LevelManager, Timer, TimerReal, HSLTexture, BumpTexture,
// Utils.SafeDestroy) through the game's own callers.
public class ServicesTests : HostTest
{
	// A mission objective that the test completes, as the game's goals complete themselves.
	class Objective : MissionGoal { }

	static T Goal<T>(string name) where T : MissionGoal { return new GameObject(name).AddComponent<T>(); }

	// The mission's start: stats reset, then the objective runs.
	static void MissionStart(Objective objective)
	{
		GoalMissionStatsStart start = Goal<GoalMissionStatsStart>("Start");
		start.unlocks.Add(objective);
		start._running = true;
	}

	static AudioClip Silent(string name) { return AudioClip.Create(name, 4410, 1, 44100, false, false); }

	static Texture2D Pixels(params Color[] colors)
	{
		Texture2D t = new Texture2D(colors.Length, 1);
		t.SetPixels(colors);
		t.Apply();
		return t;
	}

	// A translation the page doesn't serve is logged as an error by Languages; nothing else may be.
	static void AssertNoErrorsButMissingTranslations()
	{
		Assert.All(EngineHost.errors, e => Assert.StartsWith("Error downloading translator", e));
	}

	// Two enemies that report their capture, as the mission's scene holds them.
	static List<CharacterStatus> Enemies()
	{
		List<CharacterStatus> enemies = new List<CharacterStatus>();
		for (int i = 0; i < 2; i++)
		{
			CharacterStatus enemy = new GameObject("Enemy").AddComponent<CharacterStatus>();
			enemy.reportHits = true;
			enemies.Add(enemy);
		}
		return enemies;
	}

	// A mission with two enemies, both captured once it runs; its objective's completion runs a
	// committing score goal, its failure a resetting one.
	static Objective ScoreMission(ScoreAction action)
	{
		Objective objective = null;
		List<CharacterStatus> enemies = null;
		StartScene(() =>
		{
			Sounds("batbotconfirmhit", "batbotnotifytargetdisabled");
			enemies = Enemies();
			objective = Goal<Objective>("Objective");
			GoalHandleScore score = Goal<GoalHandleScore>("Score");
			score.action = action;
			(action == ScoreAction.commitScore ? objective.unlocks : objective.unlockOnFailure).Add(score);
			MissionStart(objective);
		});
		EngineHost.Step();

		foreach (CharacterStatus enemy in enemies) enemy.Damage(1000f);
		return objective;
	}

	[Fact]
	public void CommittingTheScoreKeepsTheMissionsCaptures()
	{
		int level = Score.currentLevelScore, total = Score.score - level;
		Objective objective = ScoreMission(ScoreAction.commitScore);
		int captures = 2 * (int)(10 * GameSettings.GetScoreModifier());
		Assert.Equal(2f, MissionStats.captures);
		Assert.Equal(level + captures, Score.currentLevelScore);

		// The objective done, the score goal commits the level score to the total.
		objective.completed = true;
		Assert.Equal(0, Score.currentLevelScore);
		Assert.Equal(total + level + captures, Score.score);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void ResettingTheScoreDropsTheMissionsCaptures()
	{
		int total = Score.score - Score.currentLevelScore;
		Objective objective = ScoreMission(ScoreAction.resetScore);
		Assert.True(Score.currentLevelScore > 0);

		// The objective failed, the score goal drops the level score.
		objective.failed = true;
		Assert.Equal(0, Score.currentLevelScore);
		Assert.Equal(total, Score.score);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void NextMissionOnTheResultsScreenLoadsTheMissionTheFinishUnlocked()
	{
		Objective objective = null;
		EngineHost.AddScene("_Mission 1", () =>
		{
			new GameObject("GameSettings").AddComponent<GameSettings>();
			foreach (string e in new[] { "MISSION RESULTS", "RESULT LINE", "MISSION RESULTS HEADER", "MISSION RESULT FOOTER", "RESULT TABLE", "RESULT SUM" })
				IntroScene.Element(e, new Rect(112, 84, 800, 500), null, null);
			IntroScene.Element("RESULT MAIN MENU", new Rect(200, 620, 200, 50), null, null);
			IntroScene.Element("RESULT NEXT MISSION", new Rect(600, 620, 200, 50), null, null);
			new GameObject("Master2D").AddComponent<Master2D>();
			ButtonLibrary buttons = new GameObject("ButtonLibrary").AddComponent<ButtonLibrary>();
			buttons.smallButtonMouseOverAnim = new Texture2D(8, 64);
			buttons.smallButtonPressedAnim = new Texture2D(8, 64);
			Sounds("buttonmouseover", "buttonpress");

			objective = Goal<Objective>("Objective");
			GoalMissionStatsEnd results = Goal<GoalMissionStatsEnd>("Results");
			objective.unlocks.Add(results);
			GoalLoadLevel next = Goal<GoalLoadLevel>("NextMission");
			next.action = LevelType.loadNext;
			results.unlockOnFailure.Add(next);
			MissionStart(objective);
		});
		EngineHost.AddScene("_LoadingScreen", () => { });
		EngineHost.AddScene("_Customize", () => { });
		EngineHost.Start();
		EngineHost.Step();
		Assert.Equal(MissionStatus.locked, GameSettings.GetMissionStatus("_Mission 2"));

		// The last objective done, the results screen opens and finishes the mission.
		objective.completed = true;
		Assert.Equal(MissionStatus.available, GameSettings.GetMissionStatus("_Mission 2"));

		// Its Next Mission button: the goal after it fades out and loads the next mission.
		EngineHost.Step();
		EngineHost.Click(new Vector2(700, 645));
		EngineHost.Run(1f);
		Assert.Equal("_Customize", EngineHost.loadedScene);
		Assert.Equal("_Mission 2", LoadingScreen.scene);
		AssertNoErrorsButMissingTranslations();
	}

	[Fact]
	public void GoalTimerFailsWhenItsTimeRunsOut()
	{
		GoalTimer timer = null;
		Objective lost = null;
		StartScene(() =>
		{
			Objective stop = Goal<Objective>("ReachExit");
			lost = Goal<Objective>("Lost");
			timer = Goal<GoalTimer>("Timer");
			timer.duration = 2f;
			timer.stopCondition = stop;
			timer.unlockOnFailure.Add(lost);
			timer._running = true;
		});

		EngineHost.Run(1.9f);
		Assert.True(timer.running);
		Assert.False(timer.failed);
		Assert.False(lost.running);

		EngineHost.Run(0.2f);
		Assert.True(timer.failed);
		Assert.False(timer.completed);
		Assert.False(timer.running);
		Assert.True(lost.running);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void ChoosingAPatternRecoloursTheSuitAndBendsItsNormals()
	{
		// Normals in red, green, blue: flat is (0, 0, 1), bent is (0.6, 0, 0.8).
		Color red = Color.red, flat = new Color(0.5f, 0.5f, 1f, 1f), bent = new Color(0.8f, 0.5f, 0.9f, 1f);
		Material suit = null;
		Renderer body = null;
		MaterialEditor editor = null;
		StartScene(() =>
		{
			IntroScene.Element("HUE BAR", new Rect(100, 100, 256, 16), null, null);
			IntroScene.Element("LIT BAR", new Rect(100, 140, 256, 16), null, null);
			new GameObject("Master2D").AddComponent<Master2D>();

			suit = new Material(Shader.Find("Bumped Specular"));
			suit.name = "Suit";
			suit.mainTexture = Pixels(red, red, red, red);
			suit.SetTexture("_BumpMap", Pixels(flat, flat, flat, flat));
			GameObject player = new GameObject("Player", typeof(MeshRenderer));
			player.tag = "Player";
			body = player.renderer;
			body.sharedMaterial = suit;

			editor = new GameObject("MaterialEditor").AddComponent<MaterialEditor>();
			editor.materialToChange = suit;
			editor.targetTag = "Player";
			editor.hueName = "HUE BAR";
			editor.litName = "LIT BAR";
			editor.triangle = new Texture2D(8, 8);
			editor.normalOverlay = new Texture2D(4, 4);
			editor.hilightOverlay = new Texture2D(4, 4);
			editor.buttonClick = Silent("sfx_click");
			editor.sliderClick = Silent("sfx_slider");
			editor.sliderRelease = Silent("sfx_release");
			// The last pixel is masked out; the third is outside the pattern (alpha 0).
			editor.mask = Pixels(Color.white, Color.white, Color.white, Color.black);
			Color inPattern = Color.white, outside = new Color(1f, 1f, 1f, 0f);
			editor.patterns = new[] { new PatternSet { pattern = Pixels(inPattern, inPattern, outside, inPattern), normal = Pixels(bent, bent, bent, bent) } };
		});
		EngineHost.Step();

		// A preset, as the customize menu applies it: green (hue 1/3) at the suit's own lightness
		// (the red suit's brightest, 0.5).
		editor.ApplyPresetData(1f / 3f, 0.5f, 0, -1);
		EngineHost.Run(1f);
		Assert.False(MaterialEditor.running);

		Color[] colour = ((Texture2D)body.material.mainTexture).GetPixels();
		Assert.Equal(1f / 3f, new HSLAColor(colour[0]).hue, 2);
		Assert.Equal(1f / 3f, new HSLAColor(colour[1]).hue, 2);
		AssertColor(Color.green, colour[0]);
		AssertColor(red, colour[2]);
		AssertColor(red, colour[3]);

		Color[] normals = ((Texture2D)body.material.GetTexture("_BumpMap")).GetPixels();
		AssertColor(bent, normals[0]);
		AssertColor(bent, normals[2]);
		AssertColor(flat, normals[3]);

		// The shared material stays as it was, the base for later edits.
		AssertColor(red, ((Texture2D)suit.mainTexture).GetPixels()[0]);
		Assert.Empty(EngineHost.errors);
	}

	static void AssertColor(Color expected, Color actual)
	{
		Assert.Equal(expected.r, actual.r, 2);
		Assert.Equal(expected.g, actual.g, 2);
		Assert.Equal(expected.b, actual.b, 2);
	}

	class PressMe : MonoBehaviour
	{
		public static readonly Rect area = new Rect(100, 100, 200, 50);
		void OnGUI() { ButtonLibrary.SmallButton(area, new GUIContent("Go")); }
	}

	// The pressed sheet's frame i (1 x 8 frames, frame 0 at the top) is blue with green i * 32.
	static Texture2D PressedSheet()
	{
		Texture2D sheet = new Texture2D(8, 64);
		for (int y = 0; y < 64; y++)
			for (int x = 0; x < 8; x++)
				sheet.SetPixel(x, y, new Color(0f, (7 - y / 8) * 32 / 255f, 1f, 1f));
		sheet.Apply();
		return sheet;
	}

	// The pressed frame the button shows, or -1 for another image.
	static int ShownPressedFrame()
	{
		GUIDraw d = EngineHost.drawn.Find(g => g.kind == "Texture" && g.rect.x == PressMe.area.x && g.rect.y == PressMe.area.y);
		Color c = ((Texture2D)d.texture).GetPixel(0, 0);
		return c.b > 0.99f ? (int)Math.Round(c.g * 255f / 32f) : -1;
	}

	[Fact]
	public void HeldButtonPlaysThePressedSheetInRealTime()
	{
		StartScene(() =>
		{
			// Game time runs at half speed; the button animates in real time.
			new GameObject("SlowMotion").AddComponent<EnableTimeScale>().targetTimeScale = 0.5f;
			ButtonLibrary buttons = new GameObject("ButtonLibrary").AddComponent<ButtonLibrary>();
			buttons.smallButtonMouseOverAnim = new Texture2D(8, 64);
			buttons.smallButtonPressedAnim = PressedSheet();
			Sounds("buttonmouseover", "buttonpress");
			new GameObject("Menu").AddComponent<PressMe>();
		});
		EngineHost.Step();
		Assert.Equal(-1, ShownPressedFrame());

		// A frame every 0.03 s: every second 1/60 s step, up to the sheet's last frame.
		EngineHost.MouseDown(new Vector2(150, 120));
		List<int> shown = new List<int>();
		for (int i = 0; i < 18; i++)
		{
			EngineHost.Step();
			shown.Add(ShownPressedFrame());
		}
		Assert.Equal(new[] { 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 7, 7 }, shown);
		Assert.True(Time.time < 8 * 0.03f);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void UsingAHealthPakHealsAndLeavesTheQueuedItemCurrent()
	{
		Inventory inventory = null;
		CharacterStatus status = null;
		GameObject healthPak = null, megaJump = null;
		StartScene(() =>
		{
			Sounds("batbotnotifymessage", "batbotnotifywaypoint");
			foreach (string e in new[] { "SCORE", "SCORETITLE", "SCORENUMBER", "MISSIONGOAL", "ITEM TITLE", "ITEM SLOT 1", "WEAPON NAME", "WEAPON STATE" })
				IntroScene.Element(e, new Rect(10, 10, 300, 40), null, null);
			new GameObject("Master2D").AddComponent<Master2D>();

			GameObject player = new GameObject("Player");
			player.tag = "Player";
			status = player.AddComponent<CharacterStatus>();
			status.health = 10f;
			status.maxHealth = 100f;
			inventory = player.AddComponent<Inventory>();
			// The player's combat waits for StartMoving; the HUD reads its (empty) weapons.
			player.AddComponent<PlayerCombat>().enabled = false;
			new GameObject("HUD").AddComponent<InGameHUD>().border = new Texture2D(4, 4);

			// The items' prefabs. (Children of an inactive holder would keep them out of play as
			// assets are, but the stand-in's Instantiate gives a copy of a child its original's
			// parent, so the copy would never wake.)
			healthPak = new GameObject("HealthPak");
			healthPak.AddComponent<HealthPak>();
			megaJump = new GameObject("MegaJump");
			megaJump.AddComponent<MegaJump>();
			inventory.canContain.Add(healthPak);
			inventory.canContain.Add(megaJump);
		});
		EngineHost.Step();

		// As PickupItem does; a second pickup is queued behind the unused first.
		GameObject first = inventory.Pickup(healthPak, "HealthPak");
		first.GetComponent<ActivatedInventoryItem>().itemId = "HealthPak";
		GameObject second = inventory.Pickup(megaJump, "MegaJump");
		second.GetComponent<ActivatedInventoryItem>().itemId = "MegaJump";
		Assert.Same(second.GetComponent<MegaJump>(), inventory.nextItem);

		EngineHost.Button("UseItem", true);
		EngineHost.Step();
		EngineHost.Button("UseItem", false);
		EngineHost.Run(0.5f);

		Assert.Equal(35f, status.health, 3);
		Assert.False(first);
		Assert.Same(second.GetComponent<MegaJump>(), inventory.currentItem);
		Assert.True(inventory.nextItem == null);
		Assert.Equal(new[] { second }, inventory.currentSlots);
		Assert.Contains("MegaJump Available", EngineHost.drawnText);
		AssertNoErrorsButMissingTranslations();
	}
}
