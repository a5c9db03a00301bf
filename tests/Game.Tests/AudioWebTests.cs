/*
 * Exercises the sound registry, channel volumes, fades, the music crossfade and keyed sound
 * collections, then page-parameter parsing, translation tables and score submission, all driven
 * frame by frame through EngineHost. The helpers build a listener object and a ManagedAudio
 * holding the test's AudioElements inside a started scene, set both channels to a known scale, and
 * look clips up by name in the registry. StepUntil advances frames while background web replies
 * arrive, and fails after ten seconds. Most tests end by asserting that EngineHost.errors is
 * empty; the two that expect errors assert their exact messages or their count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using GameCenter.CookieSystem;
using UnityEngine;
using Xunit;

// Sound (named clips, the channels and the audio setting, fades, the music crossfade, keyed sounds,
// the OnDisable relay), translation tables read beside the page, and score submission to the
// scoreboard stand-in. Clip names and table subjects are this file's own, as the registry and the
// fetched tables outlive a test.
public class AudioWebTests : HostTest
{
	/// <summary>
	/// Identifies this file's game to the scoreboard; Scoring gives it to every WBScoring it
	/// creates.
	/// </summary>
	const string Game = "audioweb";

	/// <summary>
	/// The clip is 22050 mono samples at 44100 Hz, so it lasts half a second; that is why the tests
	/// run 0.6 s to see a one-shot source end.
	/// </summary>
	static AudioElement Element(string name, string clip, float volume = 1f)
	{
		return new AudioElement { name = name, clip = AudioClip.Create(clip, 22050, 1, 44100, false, false), baseVolume = volume };
	}

	// The listener's object and a ManagedAudio holding the elements, as a level holds them.
	static GameObject Audio(params AudioElement[] elements)
	{
		// PlayLooping puts its sources on this listener object, as the first test checks, so
		// callers keep it to count them.
		GameObject ears = new GameObject("Main Camera", typeof(AudioListener));
		new GameObject("ManagedAudio").AddComponent<ManagedAudio>().audioClips.AddRange(elements);
		return ears;
	}

	/// <summary>
	/// Both channels are set to full before the scene is built, so a source's volume equals its
	/// element's baseVolume; the listener object is captured by the callback and returned.
	/// </summary>
	static GameObject AudioScene(params AudioElement[] elements)
	{
		SetChannels(1f, 1f);
		GameObject ears = null;
		StartScene(() => ears = Audio(elements));
		return ears;
	}

	/// <summary>
	/// The channel a clip falls in comes from its name: a name ending in _music maps to the music
	/// channel, as the registry test shows.
	/// </summary>
	static void SetChannels(float sfx, float music)
	{
		Channels.SetVolumeForChannel("sfx", sfx);
		Channels.SetVolumeForChannel("music", music);
	}

	/// <summary>
	/// Returns null for a name the registry lacks, and for a repeated name the first element's
	/// clip.
	/// </summary>
	static ManagedClip Clip(string name) { return ManagedAudio.GetClip(name); }

	// Steps frames until the condition holds; web replies come on background tasks.
	static void StepUntil(Func<bool> condition)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!condition())
		{
			// The assertion sits inside the loop, so a condition that never holds fails the test
			// instead of hanging it.
			Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out");
			EngineHost.Step();
			// The sleep lets background reply tasks run between frames.
			Thread.Sleep(1);
		}
	}

	[Fact]
	public void PlayOnceAddsASourceWithTheClipsSettingsThatGoesWhenItEnds()
	{
		AudioElement step = Element("t_step", "sfx_step", 0.5f);
		step.basePitch = 1.2f;
		GameObject ears = AudioScene(step);
		GameObject target = new GameObject("Target");
		ManagedClip clip = Clip("t_step");

		// Volume 0.5 is the baseVolume times the full sfx channel, and pitch 1.2 is basePitch; the
		// rolloff factor of 0.1 is not set here, so it comes from PlayOnce.
		AudioSource src = clip.PlayOnce(target);
		Assert.Same(src, Assert.Single(target.GetComponents<AudioSource>()));
		Assert.True(src.isPlaying);
		Assert.Equal((0.5f, 1.2f, 0.1f, "sfx_step"), (src.volume, src.pitch, src.rolloffFactor, src.clip.name));
		// 0.6 s is longer than the half-second clip, so the one-shot source has ended and been
		// removed.
		EngineHost.Run(0.6f);
		Assert.Empty(target.GetComponents<AudioSource>());
		Assert.Empty(clip.sources);
		// A source destroyed with its object while it plays is forgotten.
		clip.PlayOnce(target);
		GameObject.Destroy(target);
		// Two frames let the destroy take effect and the clip drop the dead source.
		EngineHost.Step(2);
		Assert.Empty(clip.sources);

		// Without a target object, PlayOnce makes a temp_audio object at the position, and that
		// object goes when the clip ends.
		clip.PlayOnce(new Vector3(5f, 0f, 0f));
		Assert.Equal(new Vector3(5f, 0f, 0f), GameObject.Find("temp_audio").transform.position);
		EngineHost.Run(0.6f);
		Assert.Null(GameObject.Find("temp_audio"));

		// A loop goes on the listener's object until it is stopped and cleaned up.
		AudioSource loop = clip.PlayLooping();
		EngineHost.Run(0.6f);
		Assert.Same(loop, Assert.Single(ears.GetComponents<AudioSource>()));
		Assert.True(loop.isPlaying);
		clip.Stop();
		Assert.False(loop.isPlaying);
		// Stop leaves the component in place; CleanUp removes it, and the removal is seen after
		// the next frame.
		clip.CleanUp(loop);
		EngineHost.Step();
		Assert.Empty(ears.GetComponents<AudioSource>());
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void ToggleAudioCyclesOffSfxOnAndRewritesTheSourcesVolumes()
	{
		AudioScene(Element("t_hum", "sfx_hum", 0.5f), Element("t_theme", "theme_music"));
		// The channels start silent, but loading sound mode 2 restores both, so the sources begin
		// at 0.5 and 1.
		SetChannels(0f, 0f);
		PlayerPrefs.SetInt("sound", 2);
		GameSettings.Load();
		AudioSource hum = Clip("t_hum").PlayLooping(), theme = Clip("t_theme").PlayLooping();
		Assert.Equal((0.5f, 1f), (hum.volume, theme.volume));

		List<(int, float, float)> modes = new List<(int, float, float)>();
		// Starting from mode 2, ToggleAudio gives 0 (both silent), then 1 (only the sfx_hum source
		// at 0.5, since the theme_music clip is in the music channel), then 2 (both back to 0.5
		// and 1).
		for (int i = 0; i < 3; i++)
		{
			GameSettings.ToggleAudio();
			modes.Add((PlayerPrefs.GetInt("sound", -1), hum.volume, theme.volume));
		}
		Assert.Equal(new[] { (0, 0f, 0f), (1, 0.5f, 0f), (2, 0.5f, 1f) }, modes);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void FadeSingleSourceMovesTheRawVolumeToItsTargetAndTakesTheClipOutOfItsChannel()
	{
		AudioScene(Element("t_drone", "sfx_drone"));
		ManagedClip drone = Clip("t_drone");
		AudioSource src = drone.PlayLooping();
		// The cast exposes the channel's list of clips, which is used to check that the fade
		// removes the clip.
		List<ManagedAudioSet> channel = ((ChannelData)drone.channel).clips;
		Assert.Contains(drone, channel);

		// Fades the raw volume from 1 to 0 over 1 s, so after 0.5 s the volume is about 0.5.
		drone.channel.FadeSingleSource(drone, src, 0f, 1f);
		EngineHost.Run(0.5f);
		Assert.InRange(src.volume, 0.45f, 0.55f);
		EngineHost.Run(0.5f);
		// The extra frame lets the finished fade set the final value and take the clip out of the
		// channel's list.
		EngineHost.Step();
		Assert.Equal(0f, src.volume);
		Assert.DoesNotContain(drone, channel);
		Assert.Empty(EngineHost.errors);
	}

	// With the music channel at 0 (the sfx mode) the tracks fade to 0 as well.
	[Theory]
	[InlineData(1f)]
	[InlineData(0f)]
	public void GameMusicFadesTheLevelTrackInAndCrossfadesToTheBattleTrack(float music)
	{
		// A one-second fade, so the Run(1f) plus one Step below is enough for each fade to
		// complete.
		GameMusic.fadeTime = 1f;
		SetChannels(1f, music);
		StartScene(() =>
		{
			Audio(Element("BattleBot-mystery", "mystery_music"), Element("BattleBot-under-attack", "attack_music"));
			new GameObject("GameMusic").AddComponent<GameMusic>();
		});
		// Both tracks play from the start; the battle track waits at volume 0 until a crossfade
		// brings it in.
		AudioSource level = Clip(GameMusic.levelMusic).source, battle = Clip(GameMusic.battleMusic).source;
		Assert.True(level.isPlaying && battle.isPlaying);
		Assert.Equal(0f, battle.volume);
		EngineHost.Run(1f);
		EngineHost.Step();
		Assert.Equal(music, level.volume);

		GameMusic.PlayMusic(GameMusic.battleMusic);
		EngineHost.Run(1f);
		EngineHost.Step();
		Assert.Equal((0f, music), (level.volume, battle.volume));
		Assert.True(level.isPlaying && battle.isPlaying);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void SoundCollectionPlaysEveryEntryOfAKeyAndFadesItsLoopsOnTheChannelsScale()
	{
		// The music channel at 0.5 makes the loop's faded-in volume differ from its raw 1.
		SetChannels(1f, 0.5f);
		GameObject ears = null;
		SoundCollection sounds = null;
		StartScene(() =>
		{
			ears = Audio(Element("t_roar1", "sfx_roar1"), Element("t_roar2", "sfx_roar2"), Element("t_main", "main_music"));
			sounds = new GameObject("Sounds").AddComponent<SoundCollection>();
			// Two entries share the roar key, so Play starts both clips.
			sounds.Add(new SoundData("roar", "t_roar1"));
			sounds.Add(new SoundData("roar", "t_roar2"));
			sounds.Add(new SoundData("mainMusic", "t_main"));
		});
		EngineHost.Step();

		sounds.Play("roar");
		AudioSource[] roars = ears.GetComponents<AudioSource>();
		Assert.Equal(new[] { "sfx_roar1", "sfx_roar2" }, roars.Select(s => s.clip.name));
		Assert.All(roars, s => Assert.True(s.isPlaying));

		// The loop starts at 0 and fades over 0.4 s to 0.5, the music channel's scale for
		// main_music.
		sounds.PlayLooping("mainMusic", 0.4f);
		AudioSource main = sounds["mainMusic"].audioSource;
		Assert.Equal(0f, main.volume);
		EngineHost.Run(0.45f);
		Assert.Equal(0.5f, main.volume);

		sounds.StopLooping("mainMusic", 0.4f);
		EngineHost.Step();
		// One frame into the 0.4 s fade-out, the volume has only begun to fall from 0.5.
		Assert.InRange(main.volume, 0.4f, 0.5f);
		EngineHost.Run(0.45f);
		Assert.Equal(0f, main.volume);
		Assert.False(main.isPlaying);
		// Once the fade-out ends, the source is stopped and the entry no longer holds it.
		Assert.Null(sounds["mainMusic"].audioSource);

		// A loop started again during the fade-out plays on after it.
		sounds.PlayLooping("mainMusic");
		sounds.StopLooping("mainMusic", 0.4f);
		sounds.PlayLooping("mainMusic");
		AudioSource again = sounds["mainMusic"].audioSource;
		EngineHost.Run(0.45f);
		Assert.True(again.isPlaying);
		Assert.Same(again, sounds["mainMusic"].audioSource);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void LoadingASceneEmptiesTheSourcesOfClipsMadeInTheLastOne()
	{
		SetChannels(1f, 1f);
		// The wind clip is registered while _A is built; _B holds nothing.
		EngineHost.AddScene("_A", () => Audio(Element("t_wind", "sfx_wind")));
		EngineHost.AddScene("_B", () => { });
		EngineHost.Start();
		ManagedClip wind = Clip("t_wind");
		wind.PlayLooping();
		Assert.Single(wind.sources);

		// The registry keeps the clip across the load, but its list of sources is emptied.
		Application.LoadLevel("_B");
		EngineHost.Step();
		Assert.Empty(wind.sources);
		Assert.Empty(EngineHost.errors);
	}

	// A WBScoring object of this file's game, reporting to site, once its Start has read the cookies.
	static WBScoring Scoring(string site, string cookies)
	{
		// The cookie string is set before the object exists, so its Start reads it on the frame
		// stepped below.
		Cookies.cookieString = cookies;
		WBScoring scoring = new GameObject("WBScoring").AddComponent<WBScoring>();
		scoring.site = site;
		scoring.gameID = Game;
		EngineHost.Step();
		return scoring;
	}

	/// <summary>
	/// The key is held for one stepped frame and released without a step, so the next Step sees it
	/// up.
	/// </summary>
	static void Press(KeyCode key)
	{
		EngineHost.Key(key, true);
		EngineHost.Step();
		EngineHost.Key(key, false);
	}

	[Fact]
	public void KSubmitsTwoHundredAndTheDebugPanelShowsTheDumpAndCookies()
	{
		using ScoreboardServer server = new ScoreboardServer("tester");
		StartScene(() => { });
		WBScoring scoring = Scoring(server.site, "username=tester");

		// By default the debug keys do nothing and the panel stays hidden.
		Press(KeyCode.K);
		Press(KeyCode.Return);
		EngineHost.Step();
		// With debug off, neither key drew anything.
		Assert.Empty(EngineHost.drawn);
		scoring.debug = true;

		// K submits a score of 200.
		Press(KeyCode.K);
		StepUntil(() => scoring.submitCompleted);
		Assert.True(scoring.submitSucceeded);

		// The dump carries the cookie's user name and the score of 200, with the level and both
		// options at 0.
		string line = "username=tester&score=200&level=0&opt1=0&opt2=0";
		// L asks the server for the debug dump; it arrives on a background reply, hence the wait.
		Press(KeyCode.L);
		StepUntil(() => scoring.debugReport == line);
		Press(KeyCode.Return);
		EngineHost.Step();
		Assert.Contains(EngineHost.drawn, d => d.kind == "TextArea" && d.rect == new Rect(200, 0, 400, 600) && d.text == line);
		Assert.Contains(EngineHost.drawn, d => d.kind == "Label" && d.text == "username=tester");
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void RegistryRefusesPlaysPastItsLimitOrDistanceAndKeepsTheFirstElementOfAName()
	{
		AudioElement bell = Element("t_bell", "sfx_bell"), far = Element("t_far", "sfx_far");
		// With a limit of 1, the second PlayOnce is refused while the first source still plays.
		bell.limit = 1;
		// With the listener object at the origin, the positions at 25 are refused and the one at
		// 15 is accepted.
		far.minimumDistance = 20f;
		AudioScene(bell, far, Element("t_first", "sfx_first"), Element("t_first", "sfx_second"));
		Assert.NotNull(Clip("t_bell").PlayOnce());
		Assert.Null(Clip("t_bell").PlayOnce());

		GameObject distant = new GameObject("Distant");
		distant.transform.position = new Vector3(25f, 0f, 0f);
		Assert.Null(Clip("t_far").PlayOnce(distant));
		Assert.Null(Clip("t_far").PlayOnce(new Vector3(25f, 0f, 0f)));
		Assert.NotNull(Clip("t_far").PlayOnce(new Vector3(15f, 0f, 0f)));

		Assert.Null(Clip("t_none"));
		// GetClips keeps the order of the names and gives null for an unknown name.
		Assert.Equal(new[] { Clip("t_bell"), null, Clip("t_first") }, ManagedAudio.GetClips(new[] { "t_bell", "t_none", "t_first" }));
		Assert.Equal("sfx_first", Clip("t_first").clip.name);

		Assert.Same(Channels.GetChannel("music"), Channels.GetChannelFromClipName("x_music"));
		// A name without a known channel suffix gives null; this and the null-source fade below
		// leave exactly the one error checked last.
		Assert.Null(Channels.GetChannelFromClipName("x"));
		Assert.Null(Clip("t_bell").channel.FadeSingleSource(Clip("t_bell"), null, 0f, 1f));
		Assert.Equal(new[] { "x  is not recognized as Audio channel" }, EngineHost.errors);
	}

	// Ends once the translators' downloads have, as a screen waits for them.
	class TranslationWait : MonoBehaviour
	{
		public bool done;
		IEnumerator Start()
		{
			yield return Languages.WaitForTranslator();
			done = true;
		}
	}

	[Fact]
	public void PageParametersAndTranslationTablesFetchedBesideThePage()
	{
		IntroScene.Page("tester");
		string page = Application.absoluteURL;
		// absoluteAddress is the page URL with its trailing index.html cut off, the folder that
		// tables are fetched from.
		Assert.Equal(page.Substring(0, page.Length - "index.html".Length), Support.absoluteAddress);
		// An empty query, a query naming only another parameter, and a pair whose value holds a
		// second '=' all fall back to the default.
		foreach (string query in new[] { "", "?sound=on", "?language=a=b" })
		{
			EngineHost.absoluteURL = page + query;
			Assert.Equal("english", Support.GetParameter("language", "english"));
		}
		// The parameter is found after another one joined by '&'.
		EngineHost.absoluteURL = page + "?sound=on&language=klingon";
		Assert.Equal("klingon", Support.GetParameter("language"));
		// Restores the plain page URL before the tables are fetched.
		IntroScene.Page("tester");

		// Tables are read from web/lang/<language>/<subject>.json.txt beside the page.
		string folder = Path.Combine(AppContext.BaseDirectory, "web", "lang", "english");
		// <<1>> marks where TranslateReplace puts its argument, giving "Audio: on".
		File.WriteAllText(Path.Combine(folder, "audioweb.json.txt"), "{\"language\":\"english\",\"subject\":\"audioweb\",\"dictionary\":{\"Audio\":\"Audio: <<1>>\"}}");
		File.WriteAllText(Path.Combine(folder, "audiowebbroken.json.txt"), "{\"language\":");
		Languages.language = "english";
		StartScene(() => { });
		// The missing subject has no file, so its download fails.
		Translator table = Languages.GetTranslator("audioweb"), broken = Languages.GetTranslator("audiowebbroken"), missing = Languages.GetTranslator("audiowebmissing");
		TranslationWait wait = new GameObject("Wait").AddComponent<TranslationWait>();
		StepUntil(() => wait.done);

		Assert.Equal("Audio: on", table.TranslateReplace("Audio", "on"));
		// A key absent from the dictionary comes back unchanged.
		Assert.Equal("Volume", table.Translate("Volume"));
		// The broken and missing tables both leave their keys untranslated.
		Assert.Equal("Audio", broken.Translate("Audio"));
		Assert.Equal("Audio", missing.Translate("Audio"));
		Assert.Contains(EngineHost.errors, e => e.StartsWith("System.Exception: TextAsset") && e.Contains("audiowebbroken.json.txt' is invalid"));
		Assert.Contains(EngineHost.errors, e => e.StartsWith("Error downloading translator") && e.Contains("audiowebmissing"));
		// The third is the JSON decoder's report of where the broken table fails.
		Assert.Equal(3, EngineHost.errors.Count);
	}

	[Fact]
	public void ASubmitFailsForAnotherUserOrAClosedPortAndHashesWithTheGamesKey()
	{
		using ScoreboardServer server = new ScoreboardServer("tester");
		StartScene(() => { });

		// The page's cookie names someone else than the signed-in user: the signature fails.
		WBScoring scoring = Scoring(server.site, "username=mallory");
		scoring.SubmitScore(300);
		StepUntil(() => scoring.submitCompleted);
		Assert.False(scoring.submitSucceeded);

		// Nothing listens on a free port, so the request fails and the debug report records the
		// error.
		WBScoring closed = Scoring("http://127.0.0.1:" + ScoreboardServer.FreePort(), "username=tester");
		closed.SubmitScore(100);
		StepUntil(() => closed.submitCompleted);
		Assert.False(closed.submitSucceeded);
		Assert.Contains("error", closed.debugReport);

		// GetHash appends the game's key to its input and returns the lowercase hex SHA-256 of the
		// UTF-8 bytes.
		string hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("abc" + "YOUR_HASH_KEY"))).ToLowerInvariant();
		Assert.Equal(hash, Support.GetHash("abc"));
		Assert.Empty(EngineHost.errors);
	}
}
