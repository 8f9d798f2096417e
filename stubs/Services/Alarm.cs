// Stand-in for the device's local notifications (PriveLio.Alarm): kept in memory, never fire.
using System;
using System.Collections.Generic;

namespace PriveLio
{
	public static class Alarm
	{
		public static readonly Dictionary<int, (string title, string message, DateTime time, bool repeat)> Registered =
			new Dictionary<int, (string title, string message, DateTime time, bool repeat)>();
		private static int lastId;

		public static int Register(string title, string message, DateTime time, bool repeat)
		{
			lastId++;
			Registered[lastId] = (title, message, time, repeat);
			return lastId;
		}

		public static void UnRegister(int id)
		{
			Registered.Remove(id);
		}

		public static void AllUnRegister()
		{
			Registered.Clear();
		}
	}
}
