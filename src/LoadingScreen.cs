using System.Collections;
using System.Text;
using GameCenter.CookieSystem;
using UnityEngine;

/*
 This class handles a start/loading screens
 */
public class LoadingScreen : MonoBehaviour {
	
	// If false, then we are showing a loading screen
	// if true, then we are showing a starting screen
	// special changes are made for the starting screen (such as an empty
	// loading bar), and the story/background graphics change
	public bool isIntroScreen;

	// The name of the story GUI asset that contains the starting screen's
	// story (this can be different at the beginning of the game - ex.
	// Batcave start, Mission 1 start, Christmas event, etc)
	public string introStory;

	// If we're loading a regular old level, this contains the name of the level
	// and relevant information needed to use the loading graphics for the level
	public LevelSetting[] settings;

	// The image used as the loading bar fill (so we can have fancy transition
	// effects, instead of just a gui texture swap)
	public Texture2D barFill;

	// The image containing the frames for a movie for the loading screen
	// (to add extra life to the screen)
	public Texture2D movie;

	// The width of the given movie (in frames)
	public int movieWidth;

	// The height of the given movie (in frames)
	public int movieHeight;

	// The background texture shown on loading screens
	private Texture2D tex;

	// The cut-up frames of the given movie
	private Texture2D[] movieTex;

	// The story text
	private string mainText = "";

	// The text actually displayed (becomes more revealed overtime)
	private string realText;

	// The style of the title ("Mission info appears like this")
	public GUIStyle titleStyle;

	// The style of the transmission ("On screen: text appears like
	// this")
	public GUIStyle transmissionStyle;

	// The style the story text (the big description in the middle)
	// takes on
	public GUIStyle mainTextStyle;

	// The style the play button uses
	public GUIStyle playStyle;

	// The object that translates the story, etc.
	private Translator translator;

	// The clip that's played for the keyboard type effect
	private ManagedClip keyboardClip;

	// The clip that's played for the message opening sound
	private ManagedClip messageClip;

	// The clip that's played for the static background
	private ManagedClip staticClip;

	// The clip that's played for the static start
	private ManagedClip startClip;

	// True if we're finished scaling the story background into
	// place, false otherwise
	private bool scalingComplete;

	// True if we're currently fading out
	private bool fading;

	// The color used to show a transmission is being received/sent
	private Color transmissionColor;

	// The position we're scaling around
	private Vector2 scaleCenter;

	// The current scale we've reached
	private Vector2 scale;

	// The current frame of the movie we're at
	private int frame;

	// True if it's time to show the gui assets for this screen,
	// false otherwise (we don't want to show the level until we
	// set everything up)
	private bool initialized;

	// True if the player has clicked the screen, false
	// otherwise (we need to wait for that)
	private bool playerClicked;

	// Tf greater than 0: after a level has completed loading, wait this amount of seconds before executing the 
	// function. It is used for playing cinematics when loading a map. 
	public float fadeOutAfterSeconds = -1.0f;

	public string startScreenScene = "_MainMenu_Batcave";

	// How long to wait per character printed on the loading screen
	public float timePerCharacter = 0.1f;

	// How long wait per frame for the loading screen movie
	public float timePerFrame = 0.08f;

	// The frame to loop the end of the movie back to
	public int loopFrame = 12;

	// The name of the sound/sound alias for keyboard typing noises
	public string keyboardSnd = "messagetyping";

	// The name of the sound/sound alias for message opening noises
	public string messageSnd = "messageopen";

	// The name of the sound/sound alias for the static background noise
	public string staticSnd = "bgstatic";

	// The name of the sound/sound alias for the static start-up noise
	public string staticStartSnd = "startstatic";

	/// <summary>
	/// This is static, so every LoadingScreen shares it. RenderProgress and CountdownToFade stream or
	/// load this scene, and so does FadeOutAndGo on a loading screen; the intro screen goes on to
	/// startScreenScene once the player has clicked.
	/// </summary>
	public static string scene = "_Mission 1";

	IEnumerator Start() {
		// Getting the next level to load
		var nextScene = Application.loadedLevel + 1;

		// Find the settings for the next level
		// The scan stops at the first entry with an empty name, so later entries are never
		// matched. If the static scene is found, nextScene becomes that settings index instead of
		// the next build index.
		for(int i = 0, len = this.settings.Length; i < len; ++i) {
			// If this level's entry is empty, then ignore it as well as
			// anything following it
			if(this.settings[i].name.Equals("") == true) {
				break;
			}

			// If we've found a match, record the index
			if(scene.Equals(this.settings[i].name) == true) {
				nextScene = i;
				mainText = this.settings[i].storyText;
				break;
			}
		}

		// Get a hold of our translator
		translator = Languages.GetTranslator("loadingscreen");

		// Create all of our clips
		keyboardClip = ManagedAudio.GetClip(keyboardSnd);
		// Each clip is built from its alias at Start, so changing an alias field later has no
		// effect on this screen.
		messageClip = ManagedAudio.GetClip(messageSnd);
		staticClip = ManagedAudio.GetClip(staticSnd);
		startClip = ManagedAudio.GetClip(staticStartSnd);

		// Set all sound settings to match the settings for sounds
		var sfxVolume = Channels.GetVolumeForChannel("sfx");
		// The volume is copied once here, so setting changes made while the screen is open are not
		// picked up.
		keyboardClip.desiredVolume = sfxVolume;
		messageClip.desiredVolume = sfxVolume;
		staticClip.desiredVolume = sfxVolume;
		startClip.desiredVolume = sfxVolume;

		// If we're at the starting screen...
		if(isIntroScreen == true) {
			// Show the starting graphics & signal we're showing a pregame screen
			// and not a loading screen
			scale = new Vector2(0.0f, 0.0f);
			// Integer division here, so an odd screen size rounds the pivot down by half a pixel.
			scaleCenter = new Vector2(Screen.width / 2, Screen.height / 2);
			transmissionColor = new Color(0.0f, 1.0f, 0.0f, 1.0f);
			isIntroScreen = true;

			// Get the story out of the given intro
			var intro = Master2D.Content(introStory);

			// Replace #PLAYERNAME with the player's name
			Cookies.instance.Initialize();
			// The text is read once here, so a name change after Start is not reflected.
			mainText = intro.text.Replace("#PLAYERNAME", Cookies.instance.GetCookie("username"));


			// Audio crap
			keyboardClip.channel = Channels.GetChannel("sfx");
			messageClip.channel = Channels.GetChannel("sfx");
			staticClip.channel = Channels.GetChannel("sfx");

			// Play the startup sound
			startClip.channel = Channels.GetChannel("sfx");
			startClip.PlayOnce();

			// Wait for it to finish
			var timer = new Timer(startClip.clip.length);
			// The panel stays hidden until the startup static has finished, so the two sounds do
			// not overlap.
			while(timer.expired == false) {
				yield return null;
			}
		}else {
			// We're just looking at a loading screen, gogo
			tex = (Texture2D)Master2D.Content("LOADING_TEXHOLDER").image;
			// On loading screens the static plays on the music channel instead of sfx.
			staticClip.channel = Channels.GetChannel("music");
		}
		movieTex = Utils.SplitSpriteSheet(movieWidth, movieHeight, movie);
		// Drawing may begin: RenderStory waits for scalingComplete before the story itself.
		initialized = true;

		// Start the fade-in
		fading = true;
		// Forcing the fader to full first makes the fade-in always start from an opaque screen,
		// whatever state the previous scene left it in.
		Fader.Maxxed();
		yield return Fader.FadeIn(0.3f);
		fading = false;

		// Actually set everything up
		if(isIntroScreen == true) {
			// Scale the story background into place
			yield return StartCoroutine("ScaleIn");

			// Basically runs a bunch of other coroutines but
			// fades in colors as well
			scalingComplete = true;
			// This is not yielded, so the colour animation (2s in total) runs alongside the movie
			// instead of delaying it.
			StartCoroutine("AnimateTransmission");
			// The order matters here: the story text only starts typing once the full movie pass
			// has finished.
			yield return StartCoroutine("StartMovie");
			yield return StartCoroutine("MakeTextAppear");

			// Wait for the player's click, then go on to the start screen
			while(playerClicked == false) {
				yield return null;
			}
			StartCoroutine("FadeOutAndGo");
		} else {
			// Show the loading screen as normal
			StartCoroutine("Animation");
		}

	}

	/// <summary>
	/// There is always at least 1s before fading out. A non-positive fadeOutAfterSeconds, like the
	/// -1 default, adds no extra wait.
	/// </summary>
	IEnumerator CountdownToFade() {
		// Wait a bit for safety
		var timer = new Timer(1.0f);
		while(timer.expired == false) {
			yield return null;
		}

		// Wait for a bit, so the mission cinematics can play before we switch maps
		if (this.fadeOutAfterSeconds > 0) {
			// With fadeOutAfterSeconds 3, the screen fades after 4s plus the 0.3s fade.
			timer = new Timer(this.fadeOutAfterSeconds);
			while(timer.expired == false) {
				yield return null;
			}
		}

		// Start fading out
		fading = true;
		yield return Fader.FadeOut(0.3f);

		// Let the next scene set itself up
		Utils.LoadScene(scene);
	}

	/// <summary>
	/// GUI.color is global state, so it is reset after the label to keep later controls from taking
	/// the transmission tint.
	/// </summary>
	void RenderTransmission(string name) {
		// Show the transmission is being received
		GUI.color = transmissionColor;

		// Translate the text & show it in the given style
		var t = translator.Translate(Master2D.Content(name).text);
		GUI.Label(Master2D.Rectangle(name), t, transmissionStyle);

		// Reset the gui color
		GUI.color = Color.white;
	}

	/// <summary>
	/// param is passed to TranslateReplace together with the content text, e.g. the scene name on
	/// the loading bar.
	/// </summary>
	void RenderTitle(string name, string param) {
		// Translate the given RDF entry (aka the mission's name)
		var t = translator.TranslateReplace(Master2D.Content(name).text, param);
		GUI.Label(Master2D.Rectangle(name), t, titleStyle);
	}

	void RenderMainText(string name) {
		// Render the main story
		GUI.Label(Master2D.Rectangle(name), realText, mainTextStyle);
	}

	void RenderProgress() {
		// The value runs from 0 to 1. The play button only appears once the scene has fully
		// streamed in.
		var prog = Application.GetStreamProgressForLevel(scene);

		// If the level is done loading...
		if(prog >= 1.0f) {
			// Create a button for them to continue on!
			if(ButtonLibrary.SmallButton("PLAY_BUTTON", new GUIContent(translator.Translate("Play"))) == true && fading == false) {
				// Start fading out
				StartCoroutine("FadeOutAndGo");
			}
		}else {
			// Otherwise, show the loading bar with the current progress value
			Master2D.Image("BAR");

			// Render the actual bar
			Utils.SimpleStatBar(Master2D.Rectangle("BAR"), barFill, prog, DrainDirection.left);

			// Render the text on that bar
			RenderTitle("BAR_TEXT", scene);
		}
	}

	void RenderStory() {
		// Apply the current scale
		GUIUtility.ScaleAroundPivot(scale, scaleCenter);

		// Render the background
		Master2D.Image("STORY_BG");

		// Put everything back into a normal state
		GUI.matrix = Matrix4x4.identity;

		// Ignore all story renders until we've set everything up
		if(scalingComplete == true) {
			// Next, show the current frame of the movie
			GUI.DrawTexture(Master2D.Rectangle("PORTRAIT"), movieTex[frame]);

			// Render the transmission text
			RenderTransmission("TRANSMISSION_TEXT");

			// And the main story
			RenderMainText("MAIN_TEXT");
		}
	}

	IEnumerator Animation() {
		// Scale the story background into place
		yield return StartCoroutine("ScaleIn");

		// Basically runs a bunch of other coroutines but
		// fades in colors as well
		scalingComplete = true;
		StartCoroutine("AnimateTransmission");
		yield return StartCoroutine("StartMovie");
		yield return StartCoroutine("MakeTextAppear");
	}

	IEnumerator AnimateTransmission() {
		// Animate the colors from green to black
		{
			var timer = new Timer(1.0f);
			while(timer.expired == false) {
				// The green channel falls with the ratio, e.g. ratio 0.25 gives green 0.75.
				transmissionColor = new Color(0.0f, 1.0f - timer.progress, 0.0f, 1.0f);
				yield return null;
			}
		}

		// Then from green to red
		{
			var timer = new Timer(0.5f);
			while(timer.expired == false) {
				// Red rises as green falls, e.g. ratio 0.5 gives (0.5, 0.5, 0).
				transmissionColor = new Color(timer.progress, 1.0f - timer.progress, 0.0f, 1.0f);
				yield return null;
			}
		}

		// Then finally from red to black
		{
			var timer = new Timer(0.5f);
			while(timer.expired == false) {
				transmissionColor = new Color(1.0f - timer.progress, 0.0f, 0.0f, 1.0f);
				yield return null;
			}
		}
	}

	IEnumerator ScaleIn() {
		// The last frame of the loop can end with a ratio below 1, so the scale is set to exactly
		// 1 afterwards.
		var timer = new Timer(0.75f);
		float progress = 0.0f;
		while(timer.expired == false) {
			progress = timer.progress;
			scale.x = progress;
			scale.y = progress;
			yield return null;
		}

		// Make sure it's actually at 100%
		scale.x = 1.0f;
		scale.y = 1.0f;
	}

	IEnumerator StartMovie() {
		// Play the movie, with the message opening sound on the fifth frame
		for(int i = 0; i < movieWidth * movieHeight; ++i) {
			// The movie has movieWidth * movieHeight frames, e.g. 4x5 = 20 frames, which is 1.6s
			// at 0.08s each. The opening sound needs at least 6 frames to ever play.
			frame = i;
			if(frame == 5) {
				messageClip.PlayOnce();
			}
			yield return new WaitForSeconds(timePerFrame);
		}

		// Once we're done, start the looping animation sequence + the static background
		var src = staticClip.PlayLooping();
		// The source starts silent so FadeSingleSource can raise it from zero rather than jumping
		// in at full volume.
		src.volume = 0.0f;

		// Fade static in over 0.8 seconds (but make it a relative amount of
		// the overall volume)
		staticClip.channel.FadeSingleSource(staticClip, src, 0.8f, 1.0f);
		StartCoroutine("LoopMovie");
	}

	/// <summary>
	/// This runs for as long as the component lives, after StartMovie's single pass.
	/// </summary>
	IEnumerator LoopMovie() {
		for(;;) {
			// loopFrame must be below movieWidth * movieHeight. Otherwise the inner loop never
			// runs, the outer loop never yields, and the frame hangs. With loopFrame 12 and a 4x5
			// movie, frames 12 to 19 repeat, about 0.64s per cycle at 0.08s each.
			for(int i = loopFrame; i < movieWidth * movieHeight; ++i) {
				// Show the given frame & delay for a bit
				frame = i;
				yield return new WaitForSeconds(timePerFrame);
			}
		}
	}

	IEnumerator MakeTextAppear() {
		// Play the typing noise
		var typeSrc = keyboardClip.PlayLooping();

		// The actual text will appear over time
		var realText = new StringBuilder("", mainText.Length);
		// Each character waits before it is appended, so the full text takes Length *
		// timePerCharacter, e.g. 300 chars at 0.1s = 30s. Empty text skips the loop and stops the
		// typing sound at once.
		for(int i = 0; i < mainText.Length; ++i) {
			yield return new WaitForSeconds(timePerCharacter);
			realText.Append(mainText[i]);
			// The local builder shadows the field, so this is the only point where OnGUI sees the
			// new text.
			this.realText = realText.ToString();
		}

		// All done
		keyboardClip.CleanUp(typeSrc);
	}

	IEnumerator FadeOutAndGo() {
		// Fade out the scene
		fading = true;
		// Setting fading before the fade starts stops the play button from launching this
		// coroutine a second time.
		yield return Fader.FadeOut(0.3f);

		// Load the new map, or the start screen after the intro
		Utils.LoadScene(isIntroScreen ? startScreenScene : LoadingScreen.scene);
	}

	/// <summary>
	/// Clicks are only recorded on the intro screen.
	/// </summary>
	void Update () {
		// Are we viewing a start screen?
		if(isIntroScreen == true && Input.GetMouseButtonDown(0)) {
			// Allow fading out now
			playerClicked = true;
		}
	}

	void OnGUI() {
		// If nothing has been set up yet then DO NOT SHOW ANYTHING
		if(initialized == false) {
			// Drawing waits for initialized, so half-set-up assets are never shown.
			return;
		}

		// If this is the loading screen
		if(isIntroScreen == false) {
			// Render the loading screen image
			GUI.DrawTexture(Master2D.Rectangle("BACKGROUND_IMAGE"), tex);

			// Render the loading bar
			RenderProgress();
		}

		// Render the story as a background on both loading/start screens
		RenderStory();
	}
}
