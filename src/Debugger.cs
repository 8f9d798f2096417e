using UnityEngine;

namespace PriveLio.Diagnostics
{
	public static class Debugger
	{
		// Logs an error when the condition is false; the game goes on.
		public static void Assert(bool condition, string message = null)
		{
			if (!condition)
			{
				Debug.LogError("Assert failed" + (message == null ? "." : " : " + message));
			}
		}
	}
}
