/// <summary>
/// Three data categories with explicit values: time 0, accuracy 1, captures 2.
/// </summary>
public enum DataType
{
	time = 0,
	accuracy = 1,
	captures = 2
};
