using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty world with its own PlayerPrefs file.
public abstract class HostTest : IDisposable
{
	protected HostTest()
	{
		EngineHost.Reset();
		EngineHost.playerPrefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
	}

	public void Dispose() { EngineHost.Reset(); }

	// Starts a first scene built by the given action.
	protected static void StartScene(Action build)
	{
		EngineHost.AddScene("_Test", build);
		EngineHost.Start();
	}
}
