using UnityEngine;

/// <summary>
/// The missions in play order, and loading them.
/// </summary>
public static class LevelManager
{
	/// <summary>
	/// Mission scene names in play order; GameSettings keeps one status per name and unlocks the
	/// first.
	/// </summary>
	public static readonly string[] levels = { "_Mission 1", "_Mission 2" };

	/// <summary>
	/// The mission after the loaded scene: the first one from outside the missions, and the end
	/// screen after the last.
	/// </summary>
	public static string nextLevel {
		get {
			int next = System.Array.IndexOf(levels, Application.loadedLevelName) + 1;
			return next < levels.Length ? levels[next] : "_EndScreen";
		}
	}

	public static void ReloadCurrentLevel()
	{
		LevelStatus.OnReloaded();
		Utils.LoadScene(Application.loadedLevelName);
	}

	public static void LoadLevel(int index)
	{
		Load(levels[index], false);
	}

	public static void LoadNextLevel(bool customizeFirst)
	{
		Load(nextLevel, customizeFirst);
	}

	/// <summary>
	/// A mission is entered through the loading screen, as the mission menu does; the customize
	/// scene, when first, goes on to the loading screen itself.
	/// </summary>
	static void Load(string level, bool customizeFirst)
	{
		LevelStatus.OnNewLevel();
		LoadingScreen.scene = level;
		Utils.LoadScene(customizeFirst ? "_Customize" : "_LoadingScreen");
	}
}
