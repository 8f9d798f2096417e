// Stand-in for Unity's engine (UnityEngine): editor attributes (no effect here) and WWW.UnEscapeURL.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class ContextMenu : Attribute
	{
		public readonly string menuItem;

		public ContextMenu(string itemName)
		{
			menuItem = itemName;
		}
	}

	public class WWW
	{
		// URL decoding: '+' is a space, %XX escapes are decoded.
		public static string UnEscapeURL(string s)
		{
			return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));
		}
	}
}
