// The yeti of a yeti level (pooled prefab "Yeti"); Current is the one out on the board.
public class Yeti : BMRecycler
{
	public static Yeti Current { get; private set; }

	void OnEnable()
	{
		Current = this;
	}

	void OnDisable()
	{
		if (Current == this)
		{
			Current = null;
		}
	}
}
