// Live count of enabled CagePanel instances.
public class CagePanel : Panel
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
