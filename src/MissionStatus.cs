/// <summary>
/// Mission states with explicit values: locked 0, finished 1, available 2.
/// </summary>
public enum MissionStatus
{
	locked = 0,
	finished = 1,
	available = 2
};
