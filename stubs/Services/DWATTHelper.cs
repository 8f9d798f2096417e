// Stand-in for the analytics service (PriveLio.DWATTHelper): events kept as "category/action/label".
using System.Collections.Generic;

namespace PriveLio
{
	public static class DWATTHelper
	{
		public static readonly List<string> Events = new List<string>();

		public static void logEvent(string category, string action, string label)
		{
			Events.Add(category + "/" + action + "/" + label);
		}
	}
}
