// Live count of enabled SpiralSnow instances.
public class SpiralSnow : Block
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
