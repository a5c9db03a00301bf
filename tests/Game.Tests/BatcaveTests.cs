using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The batcave menu, its mission select, customize and training screens, and the game settings.
public class BatcaveTests : HostTest
{
	/// <summary>
	/// Parent for everything Make creates: null in the batcave scene, and the subscene's top object
	/// once Subscene has run.
	/// </summary>
	static Transform root;
	/// <summary>
	/// Passed to GameSettings when the batcave is built; the init-pass test sets it so the saved
	/// suit is rebuilt first.
	/// </summary>
	static bool runCustomizer;
	/// <summary>
	/// Set by the scene builders when their scene loads; the constructor clears menu, mission and
	/// custom so no test reads another's objects.
	/// </summary>
	static BatcaveMenuSystem menu;
	static BatcaveArea computer, training;
	static MissionMenu mission;
	static CustomizeMenu custom;
	static Renderer suit, preview;
	/// <summary>
	/// A small rect at the bottom-right, used for elements the tests never point at.
	/// </summary>
	static readonly Rect corner = new Rect(1000, 740, 10, 10);
	/// <summary>
	/// Centres of the weapons tab (700, 20, 100, 30) and of the back button (50, 700, 150, 40): 700
	/// + 50 = 750, 20 + 15 = 35, 50 + 75 = 125 and 700 + 20 = 720.
	/// </summary>
	static readonly Vector2 weaponsTab = new Vector2(750, 35), back = new Vector2(125, 720);

	// Waits for Languages' downloads, as the mission screen does.
	class Fetch : MonoBehaviour
	{
		public bool done;
		IEnumerator Start() { yield return Languages.WaitForTranslator(); done = true; }
	}

	public BatcaveTests()
	{
		// The screens' translations are fetched once a run, by the first script that asks, and a
		// reset during a fetch would leave Languages waiting for it for good; so they are fetched
		// to their end here (a failed fetch logs its error here), before the test's clean start.
		foreach (string subject in new[] { "missions", "customization", "weapons" }) Languages.GetTranslator(subject);
		Fetch fetch = new GameObject("Fetch").AddComponent<Fetch>();
		StepUntil(() => fetch.done);
		// The reset comes after the fetch, so the fetched tables survive while the scene state
		// does not.
		EngineHost.Reset();
		root = null;
		runCustomizer = false;
		menu = null;
		mission = null;
		custom = null;
		GameSettings.Load();
		// These statics persist across scenes and tests, so each test starts with an empty suit
		// map, no init pass, no loadout and no loading target.
		CustomizeMenu.materialMap = new List<MaterialMap>();
		CustomizeMenu.runAsInit = false;
		WeaponEditor.currentWeapons.Clear();
		WeaponEditor.mainSummary = "unarmed";
		MaterialEditor.running = false;
		LoadingScreen.scene = "";
	}

	static GameObject Make(string name, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		go.transform.parent = root;
		return go;
	}

	static T Add<T>(string name) where T : Component { return Make(name).AddComponent<T>(); }

	/// <summary>
	/// 44100 samples at 44100 Hz make a one-second silent clip.
	/// </summary>
	static AudioClip Silent(string name) { return AudioClip.Create(name, 44100, 1, 44100, false, false); }

	/// <summary>
	/// Drawn finds images by texture name, so each layout image is named after its element.
	/// </summary>
	static Texture2D Blank(string name)
	{
		Texture2D t = new Texture2D(8, 4);
		t.name = name;
		return t;
	}

	/// <summary>
	/// A 2x2 texture of one colour, whose hue and lightness the preset test reads back pixel by
	/// pixel.
	/// </summary>
	static Texture2D Pixels(Color colour)
	{
		Texture2D t = new Texture2D(2, 2);
		t.SetPixels(new[] { colour, colour, colour, colour });
		t.Apply();
		return t;
	}

	// A layout element showing an image named as itself.
	static Element2D El(string id, Rect rect)
	{
		Element2D e = IntroScene.Element(id, rect, null, Blank(id));
		e.transform.parent = root;
		return e;
	}

	static void Elements(Rect rect, params string[] ids) { foreach (string id in ids) El(id, rect); }

	/// <summary>
	/// Each clip is named sfx_ plus its registry name, which is the name Playing looks for.
	/// </summary>
	static void Sounds(params string[] names)
	{
		ManagedAudio audio = Add<ManagedAudio>("ManagedAudio");
		foreach (string name in names)
			audio.audioClips.Add(new AudioElement { name = name, clip = Silent("sfx_" + name) });
	}

	/// <summary>
	/// Scans every AudioSource in the scene, whichever object it sits on.
	/// </summary>
	static bool Playing(string name)
	{
		foreach (AudioSource s in Object.FindObjectsOfType(typeof(AudioSource)))
			if (s.clip.name == "sfx_" + name && s.isPlaying) return true;
		return false;
	}

	static Camera Cam()
	{
		GameObject go = Make("Main Camera", typeof(Camera), typeof(AudioListener), typeof(CameraControl));
		// The tag is what lets Camera.main find this camera.
		go.tag = "MainCamera";
		return go.camera;
	}

	static GameObject Batbot(string tag)
	{
		// The open and stand clips are one second each; the customize test expects open to play
		// when the weapons tab opens.
		GameObject bot = Make("Batbot", typeof(MeshRenderer), typeof(Animation));
		bot.tag = tag;
		foreach (string clip in new[] { "open", "stand" })
			bot.animation.AddClip(new AnimationClip { name = clip, length = 1f }, clip);
		return bot;
	}

	static ComputerScreenContents Monitor()
	{
		ComputerScreenContents contents = Make("Monitor", typeof(MeshRenderer)).AddComponent<ComputerScreenContents>();
		contents.screen = contents.renderer;
		// The Particles/Additive material has the _TintColor whose alpha the screen-fade test
		// reads.
		contents.screen.sharedMaterial = new Material(Shader.Find("Particles/Additive"));
		return contents;
	}

	/// <summary>
	/// The area's rect is 200 square at y 100, so the computer (x 100), customize (400) and
	/// training (700) areas have their centres at (200, 200), (500, 200) and (800, 200).
	/// </summary>
	static BatcaveArea Area(string name, float x, BatcaveMenuSystem.Screen screen, string file)
	{
		BatcaveArea area = Make(name, typeof(Light)).AddComponent<BatcaveArea>();
		area.areaLight = area.light;
		// Intensity 2 is the lit level; the unfocus test expects above 1.5 while hovered and below
		// 0.2 after leaving.
		area.areaLight.intensity = 2f;
		area.element2D = El(name + " AREA", new Rect(x, 100, 200, 200));
		area.screen = screen;
		area.subsceneFile = file;
		return area;
	}

	static void Batcave()
	{
		Animation moves = Cam().gameObject.AddComponent<Animation>();
		foreach (string clip in new[] { "from_start_to_computer", "from_start_to_customize", "from_start_to_training", "from_computer_to_customize" })
			moves.AddClip(new AnimationClip { name = clip, length = 0.5f, wrapMode = WrapMode.ClampForever }, clip);
		Sounds("movecamera", "mouseoverarea", "mainmusic", "buttonpress", "buttonmouseover");
		SoundCollection sounds = Add<SoundCollection>("Sounds");
		sounds.Add("moveCamera", "movecamera");
		sounds.Add("mouseOverArea", "mouseoverarea");
		sounds.Add("mainMusic", "mainmusic");
		Add<GameSettings>("GameSettings").runCustomizer = runCustomizer;
		Batbot("BatcaveBatbotCustom");
		Add<Master2D>("Master2D");
		Buttons();

		computer = Area("COMPUTER", 100, BatcaveMenuSystem.Screen.Computer, "_MissionScreen");
		// Training has no subscene file: its screen is the BatcaveTrainingArea in this same scene,
		// marked Standalone.
		training = Area("TRAINING", 700, BatcaveMenuSystem.Screen.Training, "");
		training.subsceneIndex = (int)BatcaveArea.SubsceneIndex.Standalone;
		BatcaveTrainingArea trainer = Add<BatcaveTrainingArea>("Training");
		trainer.loadScene = "_Training";
		training.subsceneObject = trainer;
		// The back and play buttons have their centres at (175, 620) and (375, 620), where the
		// training test clicks.
		El("TRAINING BACK BUTTON", new Rect(100, 600, 150, 40));
		El("TRAINING PLAY BUTTON", new Rect(300, 600, 150, 40));
		Elements(corner, "TRAINING BACK BUTTON ARROW", "BACK BUTTON ICON");

		menu = Add<BatcaveMenuSystem>("Batcave");
		menu.anim = moves;
		menu.sounds = sounds;
		menu.computerArea = computer;
		menu.trainingArea = training;
		menu.customizeArea = Area("CUSTOMIZE", 400, BatcaveMenuSystem.Screen.Customize, "_Customize");
		menu.listeners = new[] { Monitor().gameObject };
	}

	static void Buttons()
	{
		ButtonLibrary buttons = Add<ButtonLibrary>("ButtonLibrary");
		buttons.smallButtonMouseOverAnim = new Texture2D(8, 64);
		buttons.smallButtonPressedAnim = new Texture2D(8, 64);
	}

	// A subscene's root, with its own layout and buttons. The scene is the same when it stands
	// alone and when the batcave loads it.
	static void Subscene(string name)
	{
		// root is cleared first so the top object itself has no parent; everything made after it
		// goes under it.
		root = null;
		GameObject top = Make(name);
		top.tag = "BatcaveSubscene";
		root = top.transform;
		Add<Master2D>("Master2D");
		Buttons();
	}

	// Missions in cities A (available) and B (locked). The map is drawn at half size about the
	// screen's centre, so A shows at (512, 384) and B at (612, 384).
	static void MissionScreen()
	{
		Subscene("MissionScreen");
		Sounds("buttonmouseover", "buttonpress");
		mission = Add<MissionMenu>("MissionMenu");
		mission.batbotScan = mission.leftGraphMovie = mission.rightGraphMovie = new Texture2D(8, 4);
		// Clicking A at (512, 384) loads _LoadingScreen with _Mission 1 as its target, as a test
		// checks.
		mission.missions = new[]
		{
			new Mission { cityName = "A", pointerName = "PA", sceneName = "_Mission 1" },
			new Mission { cityName = "B", pointerName = "PB", sceneName = "_Mission 2" },
		};
		Elements(new Rect(0, 0, 1024, 768), "CITY", "CITY BACKGROUND");
		// The panels slide in from their own width; narrow ones end where they are placed.
		Elements(new Rect(0, 0, 10, 10), "CUSTOMIZE BG", "MISSION LINE");
		Elements(new Rect(462, 334, 100, 100), "A", "A HL", "A DIS");
		Elements(new Rect(662, 334, 100, 100), "B", "B HL", "B DIS");
		// Its centre (875, 70) is where the computer-to-customize test clicks.
		El("CUSTOMIZE BUTTON", new Rect(800, 50, 150, 40));
		El("BACK BUTTON", new Rect(50, 700, 150, 40));
		// Its centre (875, 720) is where the mission test clicks, which sets the difficulty to
		// Hard.
		El("DIFFICULTY BUTTON", new Rect(800, 700, 150, 40));
		Elements(corner, "MISSION TEXT", "MISSION INFO", "PA", "PA ICON", "PA TEXT", "PB", "PB ICON", "PB TEXT", "CUSTOMIZE TITLE", "CUSTOMIZE TEXT",
			"CUSTOMIZE BUTTON ARROW", "BATBOT SCAN", "LEFT GRAPH", "RIGHT GRAPH", "BACK BUTTON ARROW", "DIFFICULTY BUTTON LABEL", "DIFFICULTY BUTTON VALUE", "BAT MONITOR");
	}

	// An editor of a suit material of the given colour, with a full pattern and one without a
	// pattern, and two material sets.
	static MaterialEditor Editor(string name, string shader, Color colour, AudioClip click)
	{
		Material m = new Material(Shader.Find(shader));
		m.name = name;
		m.mainTexture = Pixels(colour);
		// Bumped Specular (SuitA) has a _BumpMap and Diffuse (SuitB) has none, so only SuitA gets
		// a normal map.
		if (m.HasProperty("_BumpMap")) m.SetTexture("_BumpMap", Pixels(new Color(0.5f, 0.5f, 1f, 1f)));
		MaterialEditor e = Add<MaterialEditor>(name);
		e.materialToChange = m;
		e.targetTag = "Suit";
		e.hueName = "HUE " + name;
		e.litName = "LIT " + name;
		e.triangle = e.normalOverlay = e.hilightOverlay = Blank("");
		e.buttonClick = e.sliderClick = e.sliderRelease = click;
		e.patterns = new[] { new PatternSet { pattern = Pixels(Color.white), normal = Pixels(new Color(0.8f, 0.5f, 0.9f, 1f)) }, new PatternSet() };
		// The second set's mainColor is the _Color that the preset test expects after applying
		// material 1.
		e.materialSettings = new[] { new MaterialSet(), new MaterialSet { mainColor = new Color(0.2f, 0.4f, 0.6f, 1f) } };
		Elements(corner, e.hueName, e.litName);
		return e;
	}

	// The weapons table has rows 60 high from (100, 100); slot n lies at (600, 100 n).
	static void Customize()
	{
		Subscene("Customize");
		// When the batcave loads this scene its camera is reused; standing alone, the scene makes
		// its own.
		if (!Camera.main) Cam();
		Sounds("buttonmouseover", "buttonpress");
		AudioClip click = Silent("sfx_click");
		// Tagged Suit to match the editors' targetTag.
		GameObject bot = Batbot("Suit");
		suit = bot.renderer;
		custom = Add<CustomizeMenu>("CustomizeMenu");
		custom.menu = Add<MenuControls>("MenuControls");
		custom.menu.cursorIcon = Blank("cursor");
		custom.menu.target = bot;
		custom.cameraTarget = Make("CameraTarget").transform;
		// The weapons tab zooms towards this target at z 10, so the test expects the camera past z
		// 5.
		custom.cameraTarget.position = new Vector3(0, 0, 10);
		custom.normalOverlay = Blank("");
		custom.buttonClick = custom.tabClick = custom.openChest = custom.cloink = custom.cachink = click;
		custom.presets.Add(new MaterialPreset { buttonRectName = "PRESET 1" });
		custom.materialA = Editor("SuitA", "Bumped Specular", Color.green, click);
		custom.materialB = Editor("SuitB", "Diffuse", Color.red, click);
		suit.sharedMaterials = new[] { custom.materialA.materialToChange, custom.materialB.materialToChange };

		WeaponEditor weapons = custom.weaponEditor = Add<WeaponEditor>("WeaponEditor");
		// Three slots, with slot 1 held by the forced weapon F, so the first free slot is 2.
		weapons.numberOfSlots = 3;
		weapons.forced = new[] { new WeaponSettings { id = "F" } };
		weapons.weapons = new WeaponSettings[6];
		for (int i = 0; i < 6; i++) weapons.weapons[i] = new WeaponSettings { id = "W" + i };
		weapons.installWeapon = weapons.weaponClick = click;
		weapons.weaponError = Silent("sfx_weaponerror");
		Element2D table = El("WEAPONS TABLE", new Rect(100, 100, 400, 360));
		table.tableSettings.columns = 2;
		table.tableSettings.rows = 6;
		// The table's arrays are rebuilt after its column and row counts change.
		table.tableSettings.UpdateArrays();
		for (int i = 1; i <= 3; i++) El("WEAPON SLOT " + i, new Rect(600, 100 * i, 80, 80));

		preview = Make("Preview", typeof(MeshRenderer)).renderer;
		MaterialRenderer icons = Make("Icons", typeof(Camera)).AddComponent<MaterialRenderer>();
		// The icon render textures take this size; the icon test checks 32 by 16.
		icons.textureSize = new Vector2(32, 16);
		icons.cleaner = preview;
		// The preview shows materialA as edited, which the icon test follows.
		icons.renders = new[] { new MaterialRenderData { target = preview, editor = custom.materialA } };

		El("BACK BUTTON", new Rect(50, 700, 150, 40));
		Elements(new Rect(700, 20, 100, 30), "WEAPONS TAB HIGH", "WEAPONS TAB LOW");
		Elements(new Rect(580, 20, 100, 30), "APPEARANCE TAB HIGH", "APPEARANCE TAB LOW");
		El("BATBOT ROTATE AREA", new Rect(100, 100, 400, 400));
		Elements(corner, "HELP TEXT", "MATERIALS BG", "PRESET BUTTONS", "PRESET TITLE", "PROGRESS MESSAGE", "PRESET 1");
		foreach (string s in new[] { "COLORS 1", "COLORS 2", "TEXTURES 1", "SHININESS 1", "SHININESS 2" })
			Elements(corner, s + " TITLE", s + " SEPARATOR");
	}

	// Registers the scenes, the given one first, and loads it.
	static void Open(string first)
	{
		Dictionary<string, Action> scenes = new Dictionary<string, Action>
		{
			{ "_MainMenu_Batcave", Batcave }, { "_MissionScreen", MissionScreen }, { "_Customize", Customize },
			{ "_LoadingScreen", () => { } }, { "_BatcaveTrainerObstacles", () => { } }, { "_Training", () => { } },
		};
		// The first scene is added before the rest because Start loads it.
		EngineHost.AddScene(first, scenes[first]);
		foreach (KeyValuePair<string, Action> s in scenes)
			if (s.Key != first) EngineHost.AddScene(s.Key, s.Value);
		EngineHost.Start();
		EngineHost.Step();
	}

	// Steps frames until the condition holds, giving downloads time between them.
	static void StepUntil(Func<bool> done)
	{
		for (Stopwatch wait = Stopwatch.StartNew(); !done() && wait.ElapsedMilliseconds < 20000; )
		{
			Thread.Sleep(1);
			EngineHost.Step();
		}
		// Checked again after the loop, so a timeout fails here.
		Assert.True(done());
	}

	// The batcave with its GUI on.
	static void OpenBatcave()
	{
		Open("_MainMenu_Batcave");
		// A zero delay turns the GUI on at once; the init pass instead waits before enabling it.
		menu.EnableAfter(0f);
		EngineHost.Step();
	}

	// Points at an area and clicks it, then waits for the camera's move and the area's screen.
	static void Enter(BatcaveArea area)
	{
		Vector2 at = area.element2D.rect.center;
		// Hovering first focuses the area, so the click that follows is taken as choosing it.
		EngineHost.MouseUp(at);
		EngineHost.Step();
		EngineHost.Click(at);
		// One second covers the 0.5 s camera move and the load of the area's screen.
		EngineHost.Run(1f);
	}

	// Waits for the mission screen's translations, then for its panels to slide in.
	static void MissionScreenShown()
	{
		// The mission menu is enabled only once its translations have arrived.
		StepUntil(() => mission.enabled);
		EngineHost.Run(1f);
	}

	static void Drop(Vector2 from, Vector2 to)
	{
		EngineHost.MouseDown(from);
		EngineHost.MouseDrag(to);
		EngineHost.MouseUp(to);
		EngineHost.Step();
	}

	static string[] Loadout() { return WeaponEditor.currentWeapons.ConvertAll(w => w.id).ToArray(); }

	static bool Drawn(string image) { return EngineHost.drawn.Exists(d => d.texture != null && d.texture.name == image); }

	static void AssertColor(Color expected, Color actual)
	{
		// Only r, g and b are compared, to 2 decimals; alpha is ignored.
		Assert.Equal(expected.r, actual.r, 2);
		Assert.Equal(expected.g, actual.g, 2);
		Assert.Equal(expected.b, actual.b, 2);
	}

	[Fact]
	public void HoverLightsTheComputerAndAClickFliesToTheMissionScreenAndBack()
	{
		OpenBatcave();
		EngineHost.MouseUp(computer.element2D.rect.center);
		EngineHost.Step();
		Assert.True(computer.areaLight.enabled);
		Assert.True(Playing("mouseoverarea"));

		EngineHost.Click(computer.element2D.rect.center);
		AnimationState move = menu.anim["from_start_to_computer"];
		Assert.True(move.enabled && move.speed > 0f);
		Assert.True(Playing("movecamera"));
		EngineHost.Run(1f);
		Assert.True(mission);
		// HandleSelf is false when the screen runs joined to the batcave rather than alone.
		Assert.False(mission.HandleSelf);
		Assert.Equal(BatcaveMenuSystem.Screen.Start, mission.LastScreen);

		mission.TargetScreen = BatcaveMenuSystem.Screen.Start;
		EngineHost.Step(2);
		// The return plays the same camera clip backwards.
		Assert.True(move.enabled && move.speed < 0f);
		EngineHost.Run(1f);
		// The mission screen has been unloaded, so its destroyed component compares false.
		Assert.False(mission);

		// The mission screen asking for its own screen loads again, joined to the batcave.
		Enter(computer);
		mission.TargetScreen = BatcaveMenuSystem.Screen.Computer;
		EngineHost.Run(1f);
		Assert.False(mission.HandleSelf);
		Assert.Equal(BatcaveMenuSystem.Screen.Computer, mission.LastScreen);

		// No camera move joins the computer to the training screen: the screens switch in place.
		mission.TargetScreen = BatcaveMenuSystem.Screen.Training;
		EngineHost.Step(2);
		Assert.False(mission);
		// The training screen records the computer as the screen it was reached from.
		Assert.Equal(BatcaveMenuSystem.Screen.Computer, training.subsceneObject.LastScreen);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void CloseOnTheStandaloneMissionScreenGoesToTheTrainer()
	{
		Open("_MissionScreen");
		MissionScreenShown();
		EngineHost.Key(KeyCode.Escape, true);
		EngineHost.Run(1f);
		// Standing alone, the mission screen closes to the trainer obstacle scene instead of a
		// camera move.
		Assert.Equal("_BatcaveTrainerObstacles", EngineHost.loadedScene);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void MissionScreenShowsTheCitiesAndClickingAnAvailableOneLoadsIt()
	{
		Open("_MissionScreen");
		MissionScreenShown();
		// After the slide-in, city A is drawn almost fully opaque.
		Assert.True(EngineHost.drawn.Find(d => d.texture != null && d.texture.name == "A").color.a > 0.8f);

		EngineHost.MouseUp(new Vector2(512, 384));
		EngineHost.Step();
		Assert.True(Drawn("A HL"));
		EngineHost.MouseUp(new Vector2(612, 384));
		EngineHost.Step();
		Assert.False(Drawn("A HL"));
		Assert.True(Drawn("B DIS"));
		// B is locked, so hovering it shows the disabled image and the Locked text.
		Assert.Contains("Locked", EngineHost.drawnText);

		EngineHost.Click(new Vector2(875, 720));
		Assert.Equal(GameSettings.DifficultySetting.Hard, GameSettings.Difficulty);

		EngineHost.Click(new Vector2(512, 384));
		EngineHost.Run(1f);
		Assert.Equal("_LoadingScreen", EngineHost.loadedScene);
		Assert.Equal("_Mission 1", LoadingScreen.scene);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void TrainingGoesBackToItsLastScreenOrLoadsTheTrainingScene()
	{
		OpenBatcave();
		Enter(training);
		BatcaveTrainingArea trainer = (BatcaveTrainingArea)training.subsceneObject;
		Assert.False(trainer.HandleSelf);

		// The back button sets the target screen, and the next frame starts the camera clip
		// backwards.
		EngineHost.Click(new Vector2(175, 620));
		Assert.Equal(BatcaveMenuSystem.Screen.Start, trainer.TargetScreen);
		EngineHost.Step();
		Assert.True(menu.anim["from_start_to_training"].speed < 0f);
		EngineHost.Run(1f);

		Enter(training);
		EngineHost.Click(new Vector2(375, 620));
		// 1.5 s lets the play button's load of the training scene finish.
		EngineHost.Run(1.5f);
		Assert.Equal("_Training", EngineHost.loadedScene);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void CustomizeOpensTheWeaponsTabAndNextSavesTheSuitAndLoadout()
	{
		// A loadout saved earlier, which the weapons editor starts from.
		WeaponEditor.currentWeapons.AddRange(new[] { new WeaponSettings { id = "F" }, new WeaponSettings { id = "W3" } });
		Open("_Customize");
		Assert.False(custom.weaponEditor.enabled);

		EngineHost.Click(weaponsTab);
		Assert.True(custom.weaponEditor.enabled);
		Assert.True(custom.menu.target.animation.IsPlaying("open"));
		EngineHost.Run(1f);
		Assert.True(Camera.main.transform.position.z > 5f);

		// A preset at full lightness, its pattern and material past the editor's lists.
		custom.materialA.ApplyPresetData(0.6f, 1f, 2, 2);
		EngineHost.Run(1f);
		EngineHost.Click(back);
		EngineHost.Run(2f);
		Assert.Equal("_LoadingScreen", EngineHost.loadedScene);
		// The saved suit string under _m splits into two parts on '?'.
		Assert.Equal(2, PlayerPrefs.GetString("_m").Split('?').Length);
		Assert.Equal("colorLight", CustomizeMenu.appearanceTextParam1);
		Assert.Equal(new[] { "F", "W3" }, Loadout());
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void InitPassRebuildsTheSavedSuitThenEnablesTheBatcave()
	{
		CustomizeMenu.materialMap.Add(new MaterialMap { materialToModify = "SuitA", hueShift = 0.25f, lightnessShift = -0.1f, currentMaterial = 1 });
		// Presets leave the highlight with no pattern, and with no material set where they give no effect.
		CustomizeMenu.materialMap.Add(new MaterialMap { materialToModify = "SuitB", hueShift = 0.5f, currentPattern = -1, currentMaterial = -1 });
		// Save stores the map, and the map is then cleared, so only the init pass can refill it
		// from the stored settings.
		GameSettings.Save();
		CustomizeMenu.materialMap = new List<MaterialMap>();
		runCustomizer = true;
		Open("_MainMenu_Batcave");
		StepUntil(() => CustomizeMenu.materialMap.Count == 2 && CustomizeMenu.materialMap[0].materialToUse != null);
		MaterialMap a = CustomizeMenu.materialMap.Find(m => m.materialToModify == "SuitA");
		Assert.Equal(0.25f, a.hueShift, 3);
		Assert.Equal(-0.1f, a.lightnessShift, 3);
		Assert.Equal(1, a.currentMaterial);
		// The init pass leaves no subscene behind once it finishes.
		Assert.False(GameObject.FindWithTag("BatcaveSubscene"));

		EngineHost.MouseUp(computer.element2D.rect.center);
		EngineHost.Step();
		// Hover has no effect yet because the GUI is enabled after a delay; 0.3 s later it is.
		Assert.False(computer.areaLight.enabled);
		EngineHost.Run(0.3f);
		Assert.True(computer.areaLight.enabled);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void IconsAreRenderTexturesAndThePreviewFollowsTheEditedSuit()
	{
		Open("_Customize");
		foreach (MaterialSet set in custom.materialA.materialSettings)
			Assert.True(set.icon is RenderTexture icon && icon.width == 32 && icon.height == 16);
		Texture original = custom.materialA.materialToChange.mainTexture;
		Assert.Same(original, preview.sharedMaterial.mainTexture);

		custom.materialA.ApplyPresetData(0.6f, 0.5f, 0, 0);
		EngineHost.Step();
		// running stays true while the suit texture is rebuilt, and the preview swaps to the new
		// texture once it ends.
		Assert.True(MaterialEditor.running);
		EngineHost.Run(1f);
		Assert.False(MaterialEditor.running);
		Assert.NotSame(original, preview.sharedMaterial.mainTexture);
		Assert.Same(custom.materialA.newMaterial.mainTexture, preview.sharedMaterial.mainTexture);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void WeaponsGoToTheFirstFreeSlotOrWhereTheyAreDropped()
	{
		Open("_Customize");
		EngineHost.Click(weaponsTab);
		// A click on the first cell puts W0 in the first free slot, slot 2, since F holds slot 1.
		EngineHost.Click(new Vector2(300, 130));
		// Row two spans y 160 to 220; W1 is dropped at (640, 340), inside slot 3 at (600, 300, 80,
		// 80).
		Drop(new Vector2(300, 190), new Vector2(640, 340));
		custom.weaponEditor.Commit();
		Assert.Equal(new[] { "F", "W0", "W1" }, Loadout());
		Assert.Equal("equipped", WeaponEditor.mainSummary);

		// The next visit restores the loadout into an editor that stays off until its tab is opened.
		Utils.LoadScene("_Customize");
		EngineHost.Step(3);
		Assert.False(custom.weaponEditor.enabled);
		custom.weaponEditor.Commit();
		Assert.Equal(new[] { "F", "W0", "W1" }, Loadout());
		Assert.Equal("equipped", WeaponEditor.mainSummary);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void DraggingInTheRotateAreaTurnsTheBatbot()
	{
		Open("_Customize");
		EngineHost.MouseUp(new Vector2(300, 300));
		EngineHost.Step();
		Assert.False(Screen.showCursor);
		Assert.True(Drawn("cursor"));

		EngineHost.MouseDown(new Vector2(300, 300));
		EngineHost.MouseDrag(new Vector2(310, 300));
		EngineHost.Step();
		// A 10-pixel drag turns by -10 × frameTime × 20 degrees; eulerAngles wraps into 0 to 360,
		// so 360 is subtracted.
		Assert.Equal(-10f * EngineHost.frameTime * 20f, custom.menu.target.transform.eulerAngles.y - 360f, 3);

		EngineHost.Key(KeyCode.Escape, true);
		EngineHost.Step();
		Assert.True(Screen.showCursor);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void CameraMoverZoomsToItsTargetAndBack()
	{
		CustomizeCameraMover mover = null;
		StartScene(() =>
		{
			mover = Add<CustomizeCameraMover>("Mover");
			mover.target = Make("Target").transform;
			mover.target.position = new Vector3(0, 0, 10);
			Cam().GetComponent<CameraControl>().startScript = mover;
		});
		mover.Zoom(true);
		// Eight seconds is enough for the zoom to settle within 0.1 of the target's z.
		EngineHost.Run(8f);
		Assert.Equal(10f, Camera.main.transform.position.z, 1);
		mover.Zoom(false);
		EngineHost.Run(8f);
		Assert.Equal(0f, Camera.main.transform.position.z, 1);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void ComputerScreenFadesOutForTheMissionScreenAndBackInForOthers()
	{
		ComputerScreenContents contents = null;
		StartScene(() => contents = Monitor());
		EngineHost.Run(1.1f);
		// The mission screen fades the monitor out; any other scene fades it back in.
		contents.SendMessage("MovingToScene", "_MissionScreen");
		EngineHost.Run(1.1f);
		Assert.True(contents.screen.material.GetColor("_TintColor").a < 0.05f);
		contents.SendMessage("MovingToScene", "_Customize");
		EngineHost.Run(1.1f);
		Assert.True(contents.screen.material.GetColor("_TintColor").a > 0.95f);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void FinishingAMissionStoresTheNextOneUnlocked()
	{
		EngineHost.AddScene("_Mission 1", () => { });
		EngineHost.Start();
		GameSettings.Finish();
		// The entry holds the mission's status and the hash of its key followed by that status:
		// "2;" plus the hash of "Normal_Mission 22".
		Assert.Equal("2;" + Support.GetHash("Normal_Mission 22"), PlayerPrefs.GetString("Normal_Mission 2"));

		EngineHost.Reset();
		GameSettings.Load();
		// After a reset, Load checks the hash and reads status 2 back as available.
		Assert.Equal(MissionStatus.available, GameSettings.GetMissionStatus("_Mission 2"));
	}

	[Fact]
	public void ABadHashDropsTheStoredStatus()
	{
		// The stored hash 0 does not match, so Load drops the entry and the mission stays locked.
		PlayerPrefs.SetString("Normal_Mission 2", "2;0");
		GameSettings.Load();
		Assert.Equal(MissionStatus.locked, GameSettings.GetMissionStatus("_Mission 2"));
		GameSettings.Difficulty = GameSettings.DifficultySetting.Hard;
		Assert.Equal("Hard", PlayerPrefs.GetString("difficulty"));
		// Setting the difficulty saves the settings, which writes the dropped entry again as
		// status 0 with its hash.
		Assert.Equal("0;" + Support.GetHash("Normal_Mission 20"), PlayerPrefs.GetString("Normal_Mission 2"));
	}

	[Fact]
	public void UnfocusFadesTheAreaLightOut()
	{
		OpenBatcave();
		EngineHost.MouseUp(computer.element2D.rect.center);
		// Half a second of hover brings the light near its full intensity of 2.
		EngineHost.Run(0.5f);
		Assert.True(computer.areaLight.intensity > 1.5f);
		EngineHost.MouseUp(Vector2.zero);
		EngineHost.Run(0.4f);
		Assert.True(computer.areaLight.intensity < 0.2f);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void HslRoundTripsAColourWithMoreBlueThanGreen()
	{
		// Blue is above green here, which is the case the round trip checks.
		Color c = new Color(0.8f, 0.2f, 0.4f, 1f);
		AssertColor(c, new HSLAColor(c).ToRGB());
	}

	[Fact]
	public void PresetsSetHueAndLightnessAndAPresetWithoutPatternChangesNothing()
	{
		Open("_Customize");
		MaterialEditor editor = custom.materialA;
		// Hue 0.6 and lightness 0.5 with pattern 0 and material 1; every pixel of the rebuilt
		// texture should carry that hue and lightness.
		editor.ApplyPresetData(0.6f, 0.5f, 0, 1);
		EngineHost.Run(1f);
		Color[] pixels = ((Texture2D)suit.sharedMaterials[0].mainTexture).GetPixels();
		foreach (Color p in pixels)
		{
			Assert.Equal(0.6f, new HSLAColor(p).hue, 2);
			Assert.Equal(0.5f, new HSLAColor(p).lightness, 2);
		}
		AssertColor(editor.materialSettings[1].mainColor, suit.sharedMaterials[0].GetColor("_Color"));

		// Pattern 1 is the empty PatternSet, so the texture stays as it was.
		editor.ApplyPresetData(0.1f, 0.9f, 1, 1);
		EngineHost.Run(1f);
		Assert.Equal(pixels, ((Texture2D)suit.sharedMaterials[0].mainTexture).GetPixels());

		// The suit's own hue and lightness give the suit as it was.
		editor.ApplyPresetData(1f / 3f, 0.5f, 0, 1);
		EngineHost.Run(1f);
		// Green has hue 1/3 and lightness 0.5, so these values give back the original green.
		AssertColor(Color.green, ((Texture2D)suit.sharedMaterials[0].mainTexture).GetPixels()[0]);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void DroppingOnAForcedSlotPlaysTheErrorClip()
	{
		Open("_Customize");
		EngineHost.Click(weaponsTab);
		// Row three (y 220 to 280) is dropped at (640, 140) on slot 1, which holds the forced F.
		Drop(new Vector2(300, 250), new Vector2(640, 140));
		Assert.True(Playing("weaponerror"));
		custom.weaponEditor.Commit();
		Assert.Equal(new[] { "F" }, Loadout());
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void ComputerToCustomizeAndBackPlaysTheClipForwardThenReversed()
	{
		OpenBatcave();
		Enter(computer);
		MissionScreenShown();
		// The centre of the mission screen's customize button.
		EngineHost.Click(new Vector2(875, 70));
		AnimationState move = menu.anim["from_computer_to_customize"];
		// The move starts only after the mission screen has handed over, so this waits for it.
		StepUntil(() => move.enabled);
		Assert.True(move.speed > 0f);
		StepUntil(() => custom && !custom.HandleSelf);
		Assert.Equal(BatcaveMenuSystem.Screen.Computer, custom.LastScreen);

		EngineHost.Click(back);
		// Back from customize plays the same clip reversed, returning to the mission screen.
		StepUntil(() => move.speed < 0f);
		StepUntil(() => mission && !mission.HandleSelf);
		Assert.Equal(BatcaveMenuSystem.Screen.Customize, mission.LastScreen);
		Assert.Empty(EngineHost.errors);
	}
}
