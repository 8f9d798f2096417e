// Live count of enabled SnowPanel instances.
public class SnowPanel : Panel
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
