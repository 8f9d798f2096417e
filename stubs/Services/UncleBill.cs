// Stand-in for the maker's in-app billing (PriveLio.Store.UncleBill): answers unpaid, nothing leaves the process.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace PriveLio.Store
{
	public class UncleBill
	{
		// Set only by tests: AskForBuy answers paid, RestoreAllPurchases answers these price ids.
		public static bool AnswerPaid;
		public static string[] AnswerRestored;

		// What the game asked.
		public static readonly List<string> AskedPriceIds = new List<string>();
		public static int OpenStoreCount;

		private ShopItem[] catalogue;

		public static void OpenStore(string appId, bool review)
		{
			OpenStoreCount++;
		}

		public void AskForBuy(string priceId, bool consumable, Action<bool> callback)
		{
			AskedPriceIds.Add(priceId);
			if (callback != null)
			{
				callback(AnswerPaid);
			}
		}

		public void RestoreAllPurchases(Action<string[]> callback)
		{
			if (callback != null)
			{
				callback(AnswerRestored ?? new string[0]);
			}
		}

		public ShopItem GetShopItemByID(string id)
		{
			return Array.Find(Catalogue(), item => item.id == id);
		}

		public ShopItem GetShopItemByPriceID(string priceId)
		{
			return Array.Find(Catalogue(), item => item.priceId == priceId);
		}

		// The shop catalogue data file, src/Resources/Data/Shop.json.
		private ShopItem[] Catalogue()
		{
			if (catalogue == null)
			{
				TextAsset asset = Resources.Load("Data/Shop") as TextAsset;
				catalogue = asset != null ? JsonConvert.DeserializeObject<ShopItem[]>(asset.text) : new ShopItem[0];
			}
			return catalogue;
		}
	}
}
