using System;
using System.Collections.Generic;

// Popups shown one after another: at once when no popup is open, else after the open ones close.
public static class PopupQueue
{
	private class Entry
	{
		public string name;
		public object param;
		public Action<object> callback;
	}

	private static readonly Queue<Entry> queue = new Queue<Entry>();

	public static int Count
	{
		get { return queue.Count; }
	}

	public static void Show(string name, object param = null, Action<object> callback = null)
	{
		queue.Enqueue(new Entry { name = name, param = param, callback = callback });
		ShowNext();
	}

	// Called by Scene after a popup closed.
	internal static void ShowNext()
	{
		while (queue.Count > 0 && Scene.PopupCount == 0)
		{
			Entry next = queue.Dequeue();
			Scene.ShowPopup(next.name, next.param, next.callback);
		}
	}

	internal static void Clear()
	{
		queue.Clear();
	}
}
