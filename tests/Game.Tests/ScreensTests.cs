/*
 * Builds small scenes of the 2D layout classes and checks what they draw. Helpers create what a
 * scene needs inside the lambdas that StartScene or EngineHost.AddScene run: the element grid, the
 * button library, a camera, a player with weapons, the HUD, enemies with bars, and the loading and
 * pause scenes. The tests then feed frames, buttons, axes and mouse positions through EngineHost
 * and read back drawn, drawnText, loadedScene and errors. The pause tests share the hudObject,
 * pause and effect fields that StartPause's scene fills. Static state that outlives a test, such
 * as MouseManager.paused, WeaponEditor.currentWeapons and a cached style in Utils, is reset by the
 * tests that depend on it.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The 2D screens through the game's own classes: the layout, the button sounds, fades, the loading
// screen, the controls legend, the pause menu, the HUD, the enemy bars, the crosshair marker, the
// player's gauges and the minimap.
public class ScreensTests : HostTest
{
	// Runs the given code in each OnGUI pass, as a menu's script does.
	class Gui : MonoBehaviour
	{
		/// <summary>
		/// Must be set before the first OnGUI pass, which calls it without a null check.
		/// </summary>
		public Action draw;
		void OnGUI() { draw(); }
	}

	/// <summary>
	/// A Weapon with an empty OnHit, so the player can hold weapons without any hit effect.
	/// </summary>
	class Blaster : Weapon { public override void OnHit(RaycastHit hit) { } }

	// The legend's keys, then its captions.
	static readonly string[] Legend = { "MOUSE_MOVE", "MOUSE_BUTTON", "SPACEBAR", "KEY_P", "KEY_Q", "KEY_W", "KEY_S", "KEY_A", "KEY_D", "KEY_Z", "KEY_X", "CTRLKEY",
		"MOVE_TEXT", "FIRE_TEXT", "BOT_TEXT", "SHIELD_TEXT", "ITEM_TEXT", "SCROLL_TEXT", "PAUSE_TEXT", "QUIT_TEXT" };
	/// <summary>
	/// The five slot identifiers; which ones a HUD uses depends on the weapon count, as the theory
	/// test lists.
	/// </summary>
	static readonly string[] Slots = { "WEAPON SLOT 1", "WEAPON SLOT 2", "WEAPON SLOT 3", "WEAPON SLOT EVEN 1", "WEAPON SLOT EVEN 2" };
	/// <summary>
	/// The story of the mission the loading screen is set to, looked for among the drawn text.
	/// </summary>
	const string Story = "Gotham needs you.";

	// What a scene hands back to its test.
	GameObject hudObject;
	PauseScreen pause;
	ColorCorrectionEffect effect;

	// Every test runs in the page the translations come from.
	public ScreensTests() { IntroScene.Page("Bruce"); }

	// The translations and the given elements in a grid, each showing its identifier.
	static void Layout(params string[] ids)
	{
		new GameObject("Languages").AddComponent<Languages>();
		// Elements fill columns of 12 rows, 250 px apart, with rows 60 px apart, so index 13 sits
		// at (260, 70); Languages is created before the elements and Master2D after all of them.
		for (int i = 0; i < ids.Length; i++)
			IntroScene.Element(ids[i], new Rect(10 + i / 12 * 250, 10 + i % 12 * 60, 200, 50), ids[i], null);
		new GameObject("Master2D").AddComponent<Master2D>();
	}

	static Element2D LaidOut(string id, Rect rect, int width, int height)
	{
		// screenWidth and screenHeight record the resolution the rect was laid out at, from which
		// Master2D is expected to scale to the current screen.
		Element2D e = IntroScene.Element(id, rect, id, null);
		e.screenWidth = width;
		e.screenHeight = height;
		return e;
	}

	static void Buttons()
	{
		ButtonLibrary buttons = new GameObject("ButtonLibrary").AddComponent<ButtonLibrary>();
		buttons.smallButtonMouseOverAnim = new Texture2D(8, 64);
		buttons.smallButtonPressedAnim = new Texture2D(8, 64);
		// The button test counts AudioSources whose clip is named "sfx_" followed by one of these
		// names.
		Sounds("buttonmouseover", "buttonpress");
	}

	static void View() { new GameObject("Main Camera", typeof(Camera), typeof(AudioListener)).tag = "MainCamera"; }

	// The camera and the player, its combat holding weapons w0, w1, ... in that order.
	static TargetingSystem Player(int weapons)
	{
		View();
		GameObject player = new GameObject("Player");
		player.tag = "Player";
		player.AddComponent<Inventory>();
		player.AddComponent<PlayerCombat>();
		// currentWeapons is static, so it is cleared before each player is built; each child's
		// weaponID matches the settings id added with it: w0, w1 and so on.
		WeaponEditor.currentWeapons.Clear();
		for (int i = 0; i < weapons; i++)
		{
			WeaponEditor.currentWeapons.Add(new WeaponSettings { id = "w" + i });
			GameObject weapon = new GameObject("w" + i);
			weapon.transform.parent = player.transform;
			weapon.AddComponent<Blaster>().weaponID = "w" + i;
		}
		// TargetingSystem is added last, after the weapons exist.
		return player.AddComponent<TargetingSystem>();
	}

	static InGameHUD Hud(int weapons)
	{
		// The five weapon slots come first in the grid, followed by the score, mission, item and
		// weapon elements.
		Layout(Slots.Concat(new[] { "SCORE", "SCORETITLE", "SCORENUMBER", "MISSIONGOAL", "ITEM TITLE", "ITEM SLOT 1", "WEAPONS TITLE", "WEAPON NAME", "WEAPON STATE" }).ToArray());
		Sounds("weaponcycle");
		Player(weapons);
		InGameHUD hud = new GameObject("HUD").AddComponent<InGameHUD>();
		hud.border = new Texture2D(4, 4);
		hud.highlight = new Texture2D(4, 4);
		return hud;
	}

	// An enemy at the given point with health out of 30, and its 80 x 10 status bar.
	static EnemyStatusBar Enemy(Vector3 at, float health)
	{
		GameObject enemy = new GameObject("Enemy", typeof(BoxCollider));
		enemy.tag = "Enemy";
		enemy.transform.position = at;
		CharacterStatus status = enemy.AddComponent<CharacterStatus>();
		// Health is set against a maximum of 30, so 15 gives a half-full bar.
		status.health = health;
		status.maxHealth = 30f;
		EnemyStatusBar bar = enemy.AddComponent<EnemyStatusBar>();
		bar.backImage = new Texture2D(80, 10);
		bar.frontImageHealth = new Texture2D(80, 10);
		bar.pixelSize = new Vector2(80, 10);
		return bar;
	}

	// A loading screen for "_Mission 9": the intro's objects, the loading screen's own elements
	// and the mission's settings entry.
	static void StartLoading(bool streamed)
	{
		// LoadingScreen.scene names the mission to load; the settings hold a second entry, so the
		// story has to be chosen by that name.
		LoadingScreen.scene = "_Mission 9";
		EngineHost.AddScene("_Loading", () =>
		{
			IntroScene.Element("LOADING_TEXHOLDER", new Rect(0, 0, 0, 0), null, new Texture2D(4, 4));
			IntroScene.Element("BACKGROUND_IMAGE", new Rect(0, 0, 1024, 768), null, null);
			IntroScene.Element("BAR", new Rect(312, 700, 400, 20), null, null);
			// The <<1>> in the bar's text is expected to show the mission's name, as the
			// unstreamed test checks.
			IntroScene.Element("BAR_TEXT", new Rect(312, 700, 400, 20), "Loading <<1>>", null);
			IntroScene.Build();
			LoadingScreen screen = GameObject.Find("LoadingScreen").GetComponent<LoadingScreen>();
			screen.isIntroScreen = false;
			screen.settings = new[] { new LevelSetting { name = "_Mission 8", storyText = "Not this one." }, new LevelSetting { name = "_Mission 9", storyText = Story } };
		});
		// Only a streamed mission is registered as a scene; without it the screen is expected to
		// show the bar and no Play button.
		if (streamed) EngineHost.AddScene("_Mission 9", () => { });
		EngineHost.Start();
	}

	// The pause menu over a HUD object, with the legend on a child of the menu's object.
	void StartPause()
	{
		// paused is static and survives earlier tests, so it is cleared before the scene starts.
		MouseManager.paused = false;
		GameSettings.Load();
		EngineHost.AddScene("_Mission 1", () =>
		{
			Layout(Legend.Concat(new[] { "PAUSE_SCREEN", "PAUSE_TITLE", "PAUSE_RESUME", "PAUSE_HELP", "PAUSE_AUDIO", "PAUSE_MAINMENU" }).ToArray());
			Buttons();
			// The main camera carries the ColorCorrectionEffect whose ramp the pause menu swaps
			// for its own.
			effect = new GameObject("Main Camera", typeof(Camera)).AddComponent<ColorCorrectionEffect>();
			effect.gameObject.tag = "MainCamera";
			effect.textureRamp = new Texture2D(2, 2);
			hudObject = new GameObject("HUD");
			hudObject.tag = "HUD";
			pause = new GameObject("PauseScreen").AddComponent<PauseScreen>();
			pause.pauseRamp = new Texture2D(2, 2);
			GameObject legend = new GameObject("Legend");
			legend.transform.parent = pause.transform;
			legend.AddComponent<ControlsHelp>();
		});
		// An empty main-menu scene gives PAUSE_MAINMENU a scene to load.
		EngineHost.AddScene("_MainMenu_Batcave", () => { });
		EngineHost.Start();
		EngineHost.Step();
	}

	static void Press(string button)
	{
		// The button is down for one frame and up on the next: a single press and release.
		EngineHost.Button(button, true);
		EngineHost.Step();
		EngineHost.Button(button, false);
		EngineHost.Step();
	}

	/// <summary>
	/// Clicks the centre of the element's current rectangle, as Master2D reports it.
	/// </summary>
	static void Click(string id) { EngineHost.Click(Master2D.Rectangle(id).center); }

	/// <summary>
	/// Text and depth must both match one recorded draw.
	/// </summary>
	static bool Shown(string text, int depth) { return EngineHost.drawn.Exists(d => d.text == text && d.depth == depth); }

	static GUIDraw Drawn(Texture texture) { return EngineHost.drawn.Find(d => d.texture == texture); }

	static float FadeAlpha()
	{
		// The fade is recognised by its depth; with nothing drawn there, the alpha counts as 0.
		GUIDraw fade = EngineHost.drawn.Find(d => d.depth == Fader.fadeDepth);
		return fade == null ? 0f : fade.color.a;
	}

	static void AssertRect(Rect expected, Rect actual)
	{
		// Each side is compared to two decimal places.
		Assert.Equal(expected.x, actual.x, 2);
		Assert.Equal(expected.y, actual.y, 2);
		Assert.Equal(expected.width, actual.width, 2);
		Assert.Equal(expected.height, actual.height, 2);
	}

	// Only the missing translation tables (all but the loading screen's) log errors.
	static void AssertNoErrorsButMissingTranslations()
	{
		// An empty error list passes as well.
		Assert.All(EngineHost.errors, e => Assert.StartsWith("Error downloading translator", e));
	}

	[Fact]
	public void ElementsConvertFromTheResolutionTheyWereLaidOutAt()
	{
		// The screen is twice the 960 by 540 of the layout, so PANEL (480, 270, 96, 54) becomes
		// (960, 540, 192, 108).
		EngineHost.SetScreen(1920, 1080);
		StartScene(() =>
		{
			Element2D panel = LaidOut("PANEL", new Rect(480, 270, 96, 54), 960, 540);
			panel.aspectSettings.anchor.anchorPoint = new Vector2(0.5f, 0.5f);
			LaidOut("CHILD", new Rect(480, 270, 48, 27), 960, 540).transform.parent = panel.transform;
			// One element of each aspect type, laid out at half the width and a third of the height.
			foreach (AspectType type in Enum.GetValues(typeof(AspectType)))
				LaidOut(type.ToString(), new Rect(0, 0, 100, 100), 960, 360).aspectSettings.aspect.aspectType = type;
			new GameObject("Master2D").AddComponent<Master2D>();
		});

		AssertRect(new Rect(960, 540, 192, 108), Master2D.Rectangle("PANEL"));
		// CHILD, 48 by 27 inside the anchored panel, comes out at twice its size at the same
		// point.
		AssertRect(new Rect(960, 540, 96, 54), Master2D.Rectangle("CHILD"));
		// In the order scaleWithResolution, keepPixelSize, scaleHeight, scaleWidth, scaleHeightOnly, scaleWidthOnly.
		float[] widths = { 200, 100, 300, 200, 100, 200 }, heights = { 300, 100, 300, 200, 300, 100 };
		// The arrays are indexed by each type's integer value, so they follow the enum's order.
		foreach (AspectType type in Enum.GetValues(typeof(AspectType)))
			AssertRect(new Rect(0, 0, widths[(int)type], heights[(int)type]), Master2D.Rectangle(type.ToString()));
	}

	[Fact]
	public void TableCellsRowsAndStretchesSplitTheirElement()
	{
		StartScene(() =>
		{
			TableSettings table = IntroScene.Element("TABLE", new Rect(100, 100, 400, 200), null, null).tableSettings;
			// Column and row values are boundaries given as fractions of the element: column 1
			// spans 0.25 to 1 of 400 px (x 200 to 500), and row 0 spans 0 to 0.5 of 200 px (y 100
			// to 200).
			table.columnWidths = new[] { 0f, 0.25f, 1f };
			table.rowHeights = new[] { 0f, 0.5f, 1f };
			table.shrinkCellPixels = new Vector2(4, 2);
			new GameObject("Master2D").AddComponent<Master2D>();
		});

		// shrinkCellPixels takes 4 px off the width and 2 off the height, half on each side, so
		// (200, 100, 300, 100) becomes (202, 101, 296, 98).
		AssertRect(new Rect(202, 101, 296, 98), Master2D.Rectangle("TABLE", 1, 0));
		// A row covers the full width and is not shrunk: row 1 is y 200 to 300.
		AssertRect(new Rect(100, 200, 400, 100), Master2D.RectangleRow("TABLE", 1));
		// From the first cell's top left to the last cell's bottom right, rows and columns in any order.
		AssertRect(new Rect(102, 101, 396, 198), Master2D.RectangleStretch("TABLE", 1, 0, 1, 0));

		// The master answers again once its object is deactivated and activated.
		GameObject master = GameObject.Find("Master2D");
		master.active = false;
		master.active = true;
		AssertRect(new Rect(100, 200, 400, 100), Master2D.RectangleRow("TABLE", 1));
	}

	[Fact]
	public void ADuplicateIdentifierKeepsTheFirstElement()
	{
		Element2D copy = null;
		StartScene(() =>
		{
			IntroScene.Element("KEEP", new Rect(1, 1, 10, 10), null, null).persistent = true;
			copy = IntroScene.Element("KEEP", new Rect(2, 2, 10, 10), null, null);
			copy.persistent = true;
			IntroScene.Element("TWICE", new Rect(3, 3, 10, 10), null, null);
			IntroScene.Element("TWICE", new Rect(4, 4, 10, 10), null, null);
			new GameObject("Master2D").AddComponent<Master2D>();
		});
		// The extra copy is gone after the first frame.
		EngineHost.Step();

		// A persistent copy goes; any other copy is an error.
		Assert.False(copy);
		// KEEP keeps the rect of the first element made.
		AssertRect(new Rect(1, 1, 10, 10), Master2D.Rectangle("KEEP"));
		Assert.Contains(EngineHost.errors, e => e.Contains("Duplicate identifier 'TWICE' detected"));
	}

	[Fact]
	public void PixelPerfectHoverFollowsTheImagesAlpha()
	{
		bool over = false;
		StartScene(() =>
		{
			Texture2D city = new Texture2D(4, 1);
			// Only the left half of the 4-pixel image is opaque.
			city.SetPixels(new[] { Color.white, Color.white, Color.clear, Color.clear });
			city.Apply();
			IntroScene.Element("CITY", new Rect(100, 100, 200, 100), null, city);
			new GameObject("Master2D").AddComponent<Master2D>();
			new GameObject("Map").AddComponent<Gui>().draw = () => over = Master2D.OnPixelPerfectMouseOver("CITY", 0.01f);
		});

		// x 150 falls on pixel 1 of the image (opaque), x 250 on pixel 3 (clear), and x 50 lies
		// outside the element's span of 100 to 300.
		foreach ((float x, bool opaque) in new[] { (150f, true), (250f, false), (50f, false) })
		{
			EngineHost.MouseDrag(new Vector2(x, 150));
			EngineHost.Step();
			Assert.Equal(opaque, over);
		}
	}

	[Fact]
	public void HoveringAndThenPressingAButtonPlaysEachSoundOnce()
	{
		AudioListener listener = null;
		StartScene(() =>
		{
			Buttons();
			listener = new GameObject("Listener").AddComponent<AudioListener>();
			new GameObject("Menu").AddComponent<Gui>().draw = () => ButtonLibrary.SmallButton(new Rect(100, 100, 200, 50), new GUIContent("Go"));
		});
		// Counts the sources on the listener whose clip carries the given sound's name.
		Func<string, int> playing = clip => listener.GetComponents<AudioSource>().Count(s => s.clip.name == "sfx_" + clip);
		EngineHost.Step();

		EngineHost.MouseDrag(new Vector2(150, 120));
		// Three frames of hovering still give a single mouse-over sound.
		EngineHost.Step(3);
		Assert.Equal(1, playing("buttonmouseover"));
		Assert.Equal(0, playing("buttonpress"));

		// The press adds its own sound and does not repeat the mouse-over one.
		EngineHost.Click(new Vector2(150, 120));
		Assert.Equal(1, playing("buttonmouseover"));
		Assert.Equal(1, playing("buttonpress"));
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void AButtonThatGrowsOnHoverDrawsAtItsSizeBeforeTheMouseComesInTheCurrentSkin()
	{
		StartScene(() =>
		{
			IntroScene.Element("GO", new Rect(100, 100, 200, 50), "Go", null).style = StyleType.button;
			// The master's skin is gone, which counts as none.
			GUISkin gone = new GUISkin();
			// A destroyed skin compares equal to null under Unity's object equality, so Master2D
			// is expected to fall back to GUI.skin.
			GameObject.DestroyImmediate(gone);
			new GameObject("Master2D").AddComponent<Master2D>().gameSkin = gone;
			new GameObject("Menu").AddComponent<Gui>().draw = () => Master2D.Button("GO", 1.5f, 0.2f);
		});
		EngineHost.Step();
		// The mouse has not entered, so the button keeps its laid-out 200 by 50 instead of the 1.5
		// growth.
		AssertRect(new Rect(100, 100, 200, 50), EngineHost.drawn.Find(d => d.text == "Go").rect);
		Assert.Same(GUI.skin.button, Master2D.Style("GO"));
	}

	[Fact]
	public void ADropShadowButtonDrawsWithTheSameBlankTextureEveryFrame()
	{
		StartScene(() =>
		{
			IntroScene.Element("SHADOW", new Rect(100, 100, 200, 50), null, null);
			new GameObject("Master2D").AddComponent<Master2D>();
			new GameObject("Menu").AddComponent<Gui>().draw = () => Master2D.DropShadowButton("SHADOW", new Rect(100, 100, 200, 50), "Go", new GUIStyle(), false);
		});
		EngineHost.Step();
		// The texture of the last "Go" draw is taken on two frames and must be the same object
		// both times.
		Texture blank = EngineHost.drawn.Last(d => d.text == "Go").texture;
		EngineHost.Step();
		Assert.Same(blank, EngineHost.drawn.Last(d => d.text == "Go").texture);
	}

	[Fact]
	public void FadeToGoesOnFromTheCurrentAlphaWhileTimeStandsStill()
	{
		StartScene(() => { });
		// timeScale 0 stops scaled time, yet the fade is expected to move.
		Time.timeScale = 0f;
		Fader.Clear();
		Fader.FadeOut(1f);
		EngineHost.Run(0.5f);
		float half = FadeAlpha();
		Assert.InRange(half, 0.4f, 0.6f);

		// FadeTo starts from the current alpha of about 0.5, so two frames later the alpha is
		// still close to it.
		Fader.FadeTo(0.2f, 1f);
		EngineHost.Step(2);
		Assert.Equal(half, FadeAlpha(), 2);
		EngineHost.Run(1.1f);
		// After 1.1 s the fade has settled at 0.2.
		Assert.Equal(0.2f, FadeAlpha(), 3);
	}

	[Fact]
	public void LoadingScreenFadesInOnceTypesTheStoryAndPlayLoadsTheMission()
	{
		StartLoading(true);
		// The fade-in, the panel, the movie and the typing take under 5 s; the screen never darkens again.
		float last = 1f;
		// Over 300 frames the alpha may only fall, starting from a limit of 1.
		for (int i = 0; i < 300; i++)
		{
			EngineHost.Step();
			Assert.True(FadeAlpha() <= last);
			last = FadeAlpha();
		}
		Assert.Equal(0f, last);
		Assert.Contains(Story, EngineHost.drawnText);

		// A second Play during the fade-out changes nothing: the mission loads once the fade ends.
		Click("PLAY_BUTTON");
		Click("PLAY_BUTTON");
		EngineHost.Step(3);
		// Three frames after the clicks the fade is still running and the loading scene is still
		// loaded.
		Assert.Equal("_Loading", EngineHost.loadedScene);
		EngineHost.Run(0.5f);
		Assert.Equal("_Mission 9", EngineHost.loadedScene);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void AnUnstreamedMissionShowsTheBarWithItsName()
	{
		// The bar's skin without scrollbars outlives a test; here it is made from this test's skin.
		typeof(Utils).GetField("_empty", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		StartLoading(false);
		GUIStyle scrollbar = null;
		// An unrelated OnGUI records the skin's vertical scrollbar style for the last check.
		new GameObject("Other").AddComponent<Gui>().draw = () => scrollbar = GUI.skin.verticalScrollbar;
		EngineHost.Run(1f);
		Assert.Contains("Loading _Mission 9", EngineHost.drawnText);
		// No Play button appears for a mission that is not a registered scene.
		Assert.DoesNotContain("Play", EngineHost.drawnText);
		// Other GUI keeps the scrollbars of the skin the bar's was made from.
		Assert.NotSame(GUIStyle.none, scrollbar);
	}

	[Fact]
	public void TheLegendDrawsItsCaptionsAtDepthMinus10()
	{
		StartScene(() =>
		{
			Layout(Legend);
			new GameObject("Legend").AddComponent<ControlsHelp>();
		});
		EngineHost.Run(0.5f);
		// The first 12 legend entries are keys; only the 8 captions after them are checked.
		Assert.All(Legend.Skip(12), caption => Assert.True(Shown(caption, -10)));
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void PauseHidesTheHudAndMainMenuLeavesForTheBatcaveUnpaused()
	{
		StartPause();
		Press("Pause");
		Assert.True(MouseManager.paused);
		// Pausing deactivates the object tagged HUD and swaps the camera's ramp for the pause
		// menu's own.
		Assert.False(hudObject.active);
		Assert.Same(pause.pauseRamp, effect.textureRamp);
		Assert.True(Shown("Resume", -50));
		// The legend waits for Help.
		Assert.DoesNotContain("QUIT_TEXT", EngineHost.drawnText);

		Click("PAUSE_MAINMENU");
		// The scene change and the unpausing are checked after half a second.
		EngineHost.Run(0.5f);
		Assert.Equal("_MainMenu_Batcave", EngineHost.loadedScene);
		Assert.False(MouseManager.paused);
		AssertNoErrorsButMissingTranslations();
	}

	[Fact]
	public void PauseIsIgnoredWhileTheLegendIsUp()
	{
		StartPause();
		Press("Pause");
		Click("PAUSE_HELP");
		EngineHost.Run(0.5f);
		// Help brings up the legend's captions and hides the pause menu's buttons.
		Assert.True(Shown("QUIT_TEXT", -10));
		Assert.DoesNotContain("Resume", EngineHost.drawnText);

		// Pause is a key like any other: it closes the legend, and the game stays paused.
		Press("Pause");
		Assert.True(MouseManager.paused);
		Assert.Contains("Resume", EngineHost.drawnText);
		Assert.DoesNotContain("QUIT_TEXT", EngineHost.drawnText);
		AssertNoErrorsButMissingTranslations();
	}

	[Fact]
	public void ASwapMessageIsDrawnAndGoneFiveSecondsLater()
	{
		StartScene(() => Hud(2));
		EngineHost.Step();
		// The weapon button is pressed after StartMoving has reached the player.
		GameObject.FindWithTag("Player").SendMessage("StartMoving");

		Press("weapon1");
		// The message shows the new weapon's id, w1, at the depth GUIDepthManager gives messages.
		Assert.True(Shown("w1", GUIDepthManager.GetDepth(GUIType.message)));
		EngineHost.Run(5f);
		Assert.DoesNotContain("w1", EngineHost.drawnText);
		AssertNoErrorsButMissingTranslations();
	}

	[Theory]
	[InlineData("WEAPON SLOT 2")]
	[InlineData("WEAPON SLOT EVEN 1", "WEAPON SLOT EVEN 2")]
	[InlineData("WEAPON SLOT 1", "WEAPON SLOT 2", "WEAPON SLOT 3")]
	public void TheHudShowsASlotPerWeaponWithTheCurrentOneHighlighted(params string[] used)
	{
		InGameHUD hud = null;
		// There is one weapon per used slot, so one weapon uses WEAPON SLOT 2, two use the EVEN
		// slots and three use slots 1 to 3.
		StartScene(() => hud = Hud(used.Length));
		EngineHost.Step(2);

		foreach (string slot in Slots)
		{
			int i = Array.IndexOf(used, slot);
			// A slot's draw is found by its rectangle: the first used slot must show highlight,
			// later used slots border, and unused slots nothing.
			GUIDraw drawn = EngineHost.drawn.Find(d => d.rect == Master2D.Rectangle(slot));
			Assert.Same(i == 0 ? hud.highlight : i > 0 ? hud.border : null, drawn?.texture);
		}
	}

	[Fact]
	public void TheEnemyBarsFrontIsCutToTheHealth()
	{
		EnemyStatusBar bar = null;
		StartScene(() =>
		{
			View();
			bar = Enemy(new Vector3(0, 0, 10), 15f);
		});
		EngineHost.Step();
		// As the turret's activation switches it on.
		bar.enabled = true;
		EngineHost.Step();

		// Health 15 of 30 cuts the 80 px front to 40 while the back keeps 80.
		Assert.Equal(80f, Drawn(bar.backImage).rect.width, 3);
		Assert.Equal(40f, Drawn(bar.frontImageHealth).rect.width, 3);
	}

	[Fact]
	public void NoEnemyBarIsDrawnBehindTheCameraOrAtZeroHealth()
	{
		EnemyStatusBar[] bars = null;
		StartScene(() =>
		{
			View();
			bars = new[] { Enemy(new Vector3(0, 0, -10), 30f), Enemy(new Vector3(0, 0, 10), 0f) };
		});
		EngineHost.Step();
		foreach (EnemyStatusBar bar in bars) bar.enabled = true;
		EngineHost.Step();
		// An enemy behind the camera at z -10 and one at zero health draw nothing at all, not even
		// the back image.
		Assert.Empty(EngineHost.drawn);
	}

	[Fact]
	public void AfterStartMovingACentredEnemyGetsTheMarkerAndItsBar()
	{
		EnemyStatusBar bar = null;
		TargetingSystem sights = null;
		StartScene(() =>
		{
			bar = Enemy(new Vector3(0, 0, 10), 30f);
			sights = Player(1);
			sights.inSightsCrosshair = new Texture2D(16, 16);
		});
		EngineHost.Step();
		// Before StartMoving the bar stays off.
		Assert.False(bar.enabled);

		sights.SendMessage("StartMoving");
		EngineHost.Run(1f);
		GUIDraw marker = Drawn(sights.inSightsCrosshair);
		// The 16 px marker is centred on (512, 384), drawn at depth -1 and almost fully opaque
		// after 1 s.
		AssertRect(new Rect(504, 376, 16, 16), marker.rect);
		Assert.Equal(-1, marker.depth);
		Assert.True(marker.color.a > 0.9f);
		Assert.NotNull(Drawn(bar.backImage));
		AssertNoErrorsButMissingTranslations();
	}

	[Fact]
	public void GaugesFollowTheirElementAndTheRedBarTurnsToTheHealth()
	{
		Camera gauges = null;
		Transform red = null;
		StartScene(() =>
		{
			IntroScene.Element("GAUGES", new Rect(10, 20, 200, 100), null, null);
			new GameObject("Master2D").AddComponent<Master2D>();
			GameObject player = new GameObject("Player");
			player.tag = "Player";
			CharacterStatus status = player.AddComponent<CharacterStatus>();
			status.health = 50f;
			status.maxHealth = 100f;
			player.AddComponent<PlayerStatusBar>().fullRotation = new Vector3(0, 0, 90);
			GameObject shield = new GameObject("Shield", typeof(MeshRenderer));
			shield.renderer.sharedMaterial = new Material(Shader.Find("Diffuse"));
			shield.transform.parent = player.transform;
			shield.AddComponent<BatbotShield>();
			HUDCamera view = new GameObject("Gauges", typeof(Camera)).AddComponent<HUDCamera>();
			view.rectangle = "GAUGES";
			view.redBar = red = new GameObject("Red").transform;
			view.blueBar = new GameObject("Blue").transform;
			gauges = view.camera;
		});
		EngineHost.Step();
		// Camera pixel rects count from the bottom: with the element at y 20 and 100 high on a 768
		// px screen, y is 768 - 20 - 100 = 648.
		AssertRect(new Rect(10, 648, 200, 100), gauges.pixelRect);

		EngineHost.SetScreen(2048, 1536);
		EngineHost.Run(3f);
		// At 2048 by 1536 every value doubles, and y is 1536 - 40 - 200 = 1296.
		AssertRect(new Rect(20, 1296, 400, 200), gauges.pixelRect);
		// Health 50 of 100 turns the red bar to half of fullRotation's 90 degrees.
		Assert.True(Quaternion.Angle(Quaternion.Euler(0, 0, 45), red.localRotation) < 1f);
		AssertNoErrorsButMissingTranslations();
	}

	[Fact]
	public void TheMinimapPaintsALinkAndDrawsAMarkerTurnedAtItsMappedPoint()
	{
		StartScene(() => { });
		Waypoint from = new GameObject("From").AddComponent<Waypoint>();
		Waypoint to = new GameObject("To").AddComponent<Waypoint>();
		to.transform.position = new Vector3(100, 0, 100);
		from.next = to;
		MinimapControl minimap = MinimapControl.Create(new GameObject("HUD").transform);
		minimap.size = new Vector2(64, 64);
		minimap.SetMap(from);
		GameObject car = new GameObject("Car");
		car.transform.position = new Vector3(22, 0, 78);
		car.transform.rotation = Quaternion.Euler(0, 45, 0);
		minimap.Register(car.transform, Color.red, new Texture2D(8, 8));
		minimap.renderInGUI = true;
		minimap.guiRect = new Rect(0, 0, 128, 128);
		EngineHost.Step();

		// With a 15 % margin the map spans -7.5 to 107.5 both ways: the link is its diagonal.
		Assert.Equal(Color.white, minimap.map.GetPixel(32, 32));
		// (32, 8) lies off the diagonal and stays unpainted.
		Assert.NotEqual(Color.white, minimap.map.GetPixel(32, 8));
		// The car maps to (32, 32) from the top left; its 8 x 8 marker is turned by 45 degrees.
		GUIDraw marker = EngineHost.drawn.Find(d => d.color.Equals(Color.red));
		// An 8 by 8 square turned by 45 degrees has a bounding box of side 8√2, about 11.31, so
		// its half side is 4√2.
		float half = 4 * Mathf.Sqrt(2);
		AssertRect(new Rect(32 - half, 32 - half, 2 * half, 2 * half), marker.rect);

		// A track or road nodes 100 wide and 60 deep map as a square of 115 by 115.
		to.transform.position = new Vector3(100, 0, 60);
		minimap.SetMap(from);
		Assert.Equal(new Vector3(115, 0, 115), minimap.gameBounds.size);
		new GameObject("Node").AddComponent<RoadNode>().transform.position = new Vector3(100, 0, 60);
		// A RoadNode at the origin, with another node at (100, 0, 60), is expected to give the
		// same bounds as the waypoint track.
		minimap.SetMap(new GameObject("Node").AddComponent<RoadNode>());
		Assert.Equal(new Vector3(115, 0, 115), minimap.gameBounds.size);
	}
}
