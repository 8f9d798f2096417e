// Live count of enabled Snowman instances.
public class Snowman : Block
{
	public static int TotalCount { get; private set; }

	void OnEnable()
	{
		TotalCount++;
	}

	void OnDisable()
	{
		TotalCount--;
	}
}
