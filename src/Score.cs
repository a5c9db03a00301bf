using UnityEngine;

/// <summary>
/// The player's score. Captures and bonuses add to the running level score, which is then
/// committed to the total or reset.
/// </summary>
public static class Score
{
	private static int total = 0;
	private static int level = 0;

	/// <summary>
	/// The committed total with the running level score on top, as the HUD shows it.
	/// </summary>
	public static int score {
		get { return total + level; }
	}

	public static int currentLevelScore {
		get { return level; }
	}

	public static void Add(int points)
	{
		level += points;
	}

	public static void Commit()
	{
		total += level;
		level = 0;
	}

	/// <summary>
	/// Drops the running level score; the committed total stays.
	/// </summary>
	public static void Reset()
	{
		level = 0;
	}

	/// <summary>
	/// Commits at once and hands back null, so a coroutine yielding on it goes on next frame.
	/// </summary>
	public static Coroutine CommitNull()
	{
		Commit();
		return null;
	}
}
