// Stand-in for Unity's engine (UnityEngine): Time, Input (keys pressed by the host), Debug (to the console).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public static class Time
	{
		public static float time
		{
			get { return (float)Engine.now; }
		}

		public static float deltaTime { get; internal set; }

		/// <summary>
		/// This advances by deltaTime each frame here, while in Unity it follows the wall clock.
		/// </summary>
		public static float realtimeSinceStartup { get; internal set; }

		public static int frameCount { get; internal set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

		// Host call: the key counts as pressed down during the next frame only.
		public static void PressKey(KeyCode key)
		{
			pressed.Add(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key);
		}

		internal static void BeginFrame()
		{
			down.Clear();
			down.UnionWith(pressed);
			pressed.Clear();
		}

		internal static void Clear()
		{
			down.Clear();
			pressed.Clear();
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(Str(message));
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("[Warning] " + Str(message));
		}

		public static void LogError(object message)
		{
			Console.WriteLine("[Error] " + Str(message));
		}

		public static void LogException(Exception exception)
		{
			LogError(exception);
		}

		static string Str(object message)
		{
			return message == null ? "Null" : message.ToString();
		}
	}
}
