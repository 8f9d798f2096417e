using System;
using UnityEngine;

namespace PriveLio
{
	// Item counts by id, kept in PlayerPrefs under "PriveLio.Wallet.<id>".
	public static class Wallet
	{
		private const string KeyPrefix = "PriveLio.Wallet.";

		// Called after every change with the item and the change (negative when used).
		public static Action<InventoryItem, int> itemChangedCallback;

		public static int GetItemCount(string id)
		{
			return PlayerPrefs.GetInt(KeyPrefix + id, 0);
		}

		public static InventoryItem Get(string id)
		{
			if (!PlayerPrefs.HasKey(KeyPrefix + id))
			{
				return null;
			}
			return new InventoryItem { id = id, count = GetItemCount(id) };
		}

		public static void Gain(string id, int count, string reason)
		{
			Change(id, count);
		}

		public static void Gain(ShopItem item, string reason)
		{
			foreach (ShopItem.Package package in item.rewards)
			{
				Gain(package.itemId, package.count, reason);
			}
		}

		// Refuses (false, nothing changed) when the stock is short.
		public static bool Use(string id, int count, string reason = null)
		{
			if (count < 0 || GetItemCount(id) < count)
			{
				return false;
			}
			Change(id, -count);
			return true;
		}

		public static void Save()
		{
			PlayerPrefs.Save();
		}

		private static void Change(string id, int delta)
		{
			PlayerPrefs.SetInt(KeyPrefix + id, GetItemCount(id) + delta);
			if (itemChangedCallback != null)
			{
				itemChangedCallback(Get(id), delta);
			}
		}
	}
}
