// Stand-in for the device's share sheet (what Director.Share hands to): answers not shared.
using System;
using System.Collections.Generic;

namespace PriveLio
{
	public static class Share
	{
		// Set only by tests: the share answers done.
		public static bool AnswerShared;
		public static readonly List<string> Posted = new List<string>();

		public static void Post(string message, Action<bool> callback)
		{
			Posted.Add(message);
			if (callback != null)
			{
				callback(AnswerShared);
			}
		}
	}
}
