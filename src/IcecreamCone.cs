/// <summary>
/// Tracks how many cone blocks are currently enabled, scene-wide.
/// </summary>
public class IcecreamCone : Block
{
	public static int TotalCount { get; private set; }

	private void OnEnable()
	{
		TotalCount++;
	}

	private void OnDisable()
	{
		TotalCount--;
	}
}
