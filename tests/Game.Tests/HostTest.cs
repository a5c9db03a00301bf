using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty world with its own PlayerPrefs file.
public abstract class HostTest : IDisposable
{
	readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");

	protected HostTest()
	{
		EngineHost.Reset();
		EngineHost.playerPrefsPath = prefs;
	}

	public void Dispose()
	{
		// A translation table fetched in the test's last frame counts itself done in the next
		// one; the tables outlive the reset.
		EngineHost.Step();
		EngineHost.Reset();
		File.Delete(prefs);
	}

	// A ManagedAudio with silent one-second clips under the given names. The clip registry outlives
	// a test and the first clip of a name wins, so every test registers shared names alike.
	protected static void Sounds(params string[] names)
	{
		ManagedAudio audio = new GameObject("ManagedAudio").AddComponent<ManagedAudio>();
		foreach (string name in names)
			audio.audioClips.Add(new AudioElement { name = name, clip = AudioClip.Create("sfx_" + name, 44100, 1, 44100, false, false) });
	}

	// Starts a first scene built by the given action.
	protected static void StartScene(Action build)
	{
		EngineHost.AddScene("_Test", build);
		EngineHost.Start();
	}
}
