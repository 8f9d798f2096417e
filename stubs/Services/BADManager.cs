// Stand-in for the maker's ad manager (PriveLio.Context.BADManager): counts ads, shows none.
namespace PriveLio
{
	public class BADManager
	{
		public int TotalImpressionCount;
		public string LastPlacement;
		public bool Destroyed;

		public void ShowAd(string placement, bool force)
		{
			if (Destroyed)
			{
				return;
			}
			LastPlacement = placement;
			TotalImpressionCount++;
		}

		public void DestroyAdManager()
		{
			Destroyed = true;
		}
	}
}
