using UnityEngine;

/// <summary>
/// Owns the mouse lock (Screen.lockCursor), which the player's weapons need to fire. The main
/// lock is on in play; a cut scene inverts it for its length, and a pause releases the mouse
/// until it ends.
/// </summary>
public static class MouseManager
{
	private static bool mainLock = true;
	private static bool _paused = false;

	public static bool paused {
		get { return _paused; }
		set {
			_paused = value;
			Apply();
		}
	}

	public static void InvertMainLock()
	{
		mainLock = !mainLock;
		Apply();
	}

	private static void Apply()
	{
		Screen.lockCursor = mainLock && !_paused;
	}
}
