// The start: does the engine player's part for the game's first scene, the intro screen, and no
// more. It builds the objects that scene holds (blank placeholder art, silent clips), steps frames,
// clicks once the story is typed, and prints once per second of game time the text drawn on screen
// and the scene that is loaded.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using GameCenter.CookieSystem;

public static class IntroScene
{
	public const string Name = "_Intro";
	public const string Story = "Commander #PLAYERNAME, the city needs you. Report to the batcave.";

	// The page the game runs in: its address gives the web root the translations are read from,
	// and its cookies give the player's name.
	public static void Page(string playerName)
	{
		string web = Path.Combine(AppContext.BaseDirectory, "web");
		EngineHost.absoluteURL = new Uri(Path.Combine(web, "index.html")).AbsoluteUri;
		Cookies.cookieString = "username=" + playerName;
	}

	public static void Build()
	{
		new GameObject("Main Camera", typeof(Camera), typeof(AudioListener)).tag = "MainCamera";
		new GameObject("Languages").AddComponent<Languages>();
		Element("INTRO_STORY", new Rect(0, 0, 0, 0), Story, null);
		Element("STORY_BG", new Rect(112, 84, 800, 600), null, Blank(8, 8));
		Element("PORTRAIT", new Rect(142, 114, 160, 200), null, null);
		Element("TRANSMISSION_TEXT", new Rect(332, 114, 550, 40), "TRANSMISSION", null);
		Element("MAIN_TEXT", new Rect(332, 174, 550, 480), null, null);
		Element("PLAY_BUTTON", new Rect(432, 620, 160, 40), null, null);
		new GameObject("Master2D").AddComponent<Master2D>();

		ButtonLibrary buttons = new GameObject("ButtonLibrary").AddComponent<ButtonLibrary>();
		buttons.smallButtonMouseOverAnim = Blank(8, 64);
		buttons.smallButtonPressedAnim = Blank(8, 64);

		ManagedAudio audio = new GameObject("ManagedAudio").AddComponent<ManagedAudio>();
		audio.audioClips = new List<AudioElement>();
		foreach (string clip in new[] { "messagetyping", "messageopen", "bgstatic", "startstatic", "buttonpress", "buttonmouseover" })
			audio.audioClips.Add(new AudioElement { name = clip, clip = Silent("sfx_" + clip, clip == "startstatic" ? 1f : 0.5f) });

		LoadingScreen screen = new GameObject("LoadingScreen").AddComponent<LoadingScreen>();
		screen.isIntroScreen = true;
		screen.introStory = "INTRO_STORY";
		screen.movie = Blank(16, 20);
		screen.movieWidth = 4;
		screen.movieHeight = 5;
		screen.timePerCharacter = 0.05f;
	}

	public static Element2D Element(string identifier, Rect rect, string text, Texture2D image)
	{
		GameObject go = new GameObject(identifier);
		go.tag = "Element2D";
		Element2D e = go.AddComponent<Element2D>();
		e.identifier = identifier;
		e.rect = rect;
		e.content.text = text ?? "";
		e.content.image = image;
		e.screenWidth = Screen.width;
		e.screenHeight = Screen.height;
		return e;
	}

	// Missing art: a blank placeholder texture.
	static Texture2D Blank(int width, int height) { return new Texture2D(width, height); }

	// Missing sound: a silent clip of the given length.
	static AudioClip Silent(string name, float length) { return AudioClip.Create(name, (int)(length * 44100), 1, 44100, false, false); }
}

public static class Program
{
	public static void Main()
	{
		EngineHost.AddScene(IntroScene.Name, IntroScene.Build);
		// The scene the intro goes on to is known to the player but not built here.
		EngineHost.AddScene("_MainMenu_Batcave", () => { });
		IntroScene.Page("Bruce");
		EngineHost.Start();
		float story = IntroScene.Story.Length * 0.05f + 6f;
		string last = null;
		for (int second = 1; second <= story + 3; second++)
		{
			EngineHost.Run(1f);
			string shown = string.Join(" | ", EngineHost.drawnText);
			if (shown != last) Console.WriteLine("[" + second + " s] " + EngineHost.loadedScene + ": " + shown);
			last = shown;
			if (second == (int)story) EngineHost.Click(new Vector2(512, 384));
		}
		Console.WriteLine("Scene loaded: " + EngineHost.loadedScene);
		foreach (string error in EngineHost.errors) Console.WriteLine("Error: " + error);
	}
}
