// Stand-in for the maker's promotion server (PriveLio.Store.PromotionPlanner): no server, no plan.
using System;

namespace PriveLio.Store
{
	public static class PromotionPlanner
	{
		public class Plan
		{
			public string name;
		}

		// Stays null: only a test may set a plan.
		public static Plan CurrentPlan;
		public static int LoadSchedulesCount;

		public static void LoadSchedules(Action<bool> callback)
		{
			LoadSchedulesCount++;
			if (callback != null)
			{
				callback(false);
			}
		}
	}
}
