/*
 * Tests for the shop popups, driven through the Kit, Wallet, Scene and Engine test helpers. The
 * helpers at the end build the scene objects the handlers look up. Booster puts a toggle button
 * two levels below its BoosterItem. Store builds seven store rows, and Tap points a row's
 * tk2dUIItem at a handler before clicking it. Each test starts with Kit.Reset, and some read saved
 * state back through Saved. The UncleBill and Share stubs decide whether a purchase, restore or
 * share succeeds, and the tests set their answers before the click they affect.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PriveLio;
using PriveLio.Store;
using UnityEngine;
using Xunit;

public class ShopPopupTests
{
	[Fact]
	public void PlayReadyShowsLevelAndPlaySpendsAndEquipsChosenBoosters()
	{
		Kit.Reset();
		var prefab = Kit.Register<PlayReadyPopupHandler>("PlayReadyPopup");
		var record = Kit.Root.gameData.record;
		// Unlocking all three keeps each BoosterItem's button usable; the second test shows a
		// locked item with its button hidden.
		record.LinerUnlocked = record.BombUnlocked = record.RainbowUnlocked = true;
		// The popup's boosters array holds the toggle buttons, each built by Booster two levels
		// below its BoosterItem.
		prefab.boosters = new[] { BOOSTER_ITEM_TYPE.LINER, BOOSTER_ITEM_TYPE.BOMB, BOOSTER_ITEM_TYPE.RAINBOW }
			.Select(t => Booster(prefab.transform, t).button.GetComponent<tk2dUIToggleButton>()).ToArray();
		Wallet.Gain("liner", 2, "t");
		Wallet.Gain("bomb", 1, "t");
		Wallet.Gain("rainbow", 1, "t");
		var level = Kit.Root.themes[0].levels[2];
		level.record.Grade = 2;
		// Only four missions are shown, so just the first four counts appear among the mission
		// texts checked below.
		level.numToGet = new[] { 1, 2, 3, 4, 5, 0 };

		// ShowPopup returns a function that is read for the popup's result after it has been
		// dismissed.
		var played = Kit.ShowPopup("PlayReadyPopup", level);
		var popup = Kit.Live<PlayReadyPopupHandler>();
		Assert.Equal("LEVEL 3", popup.title.text);
		// Grade 2 lights the first two of the four stars.
		Assert.Equal(new[] { true, true, false, false }, popup.stars.Select(s => s.activeSelf));
		Assert.All(popup.missions, m => Assert.True(m.activeSelf));
		Assert.Equal(new[] { "block_red", "block_yellow", "block_green", "block_blue" }, popup.missionIcons.Select(i => i.spriteName));
		Assert.Equal(new[] { "1", "2", "3", "4" }, popup.missionTexts.Select(t => t.text));
		Assert.Equal("2", popup.boosters[0].transform.parent.parent.GetComponent<BoosterItem>().countText.text);
		// Liner and rainbow are chosen and bomb is left off, so play takes liner from 2 to 1 and
		// rainbow from 1 to 0, while bomb stays at 1.
		Kit.Toggle(popup.boosters[0], popup, "OnToggleBooster");
		Kit.Toggle(popup.boosters[2], popup, "OnToggleBooster");
		Kit.Click(popup, "OnClickPlay");

		Assert.Equal(READY_RESULT.PLAY, played());
		Assert.Equal(new[] { 1, 1, 0 }, new[] { "liner", "bomb", "rainbow" }.Select(Wallet.GetItemCount));
		var closed = Kit.ShowPopup("PlayReadyPopup", level);
		// Reopening the same popup instance clears the toggles left from the last play.
		Assert.All(popup.boosters, b => Assert.False(b.IsOn));
		Kit.Click(popup, "OnClickClose");
		Assert.Equal(READY_RESULT.CLOSE, closed());

		// The next game begins with the chosen boosters on the board.
		var game = PlayKit.Start(level);
		var pieces = game.Boards.Select(b => b.PD).ToList();
		// The board holds one line piece and one rainbow piece, matching the two boosters spent,
		// and no bomb piece.
		Assert.Equal(new[] { 1, 0, 1 }, new[] { pieces.Count(p => p is LinePiece), pieces.Count(p => p is BombPiece), pieces.Count(p => p is RainbowPiece) });
	}

	[Fact]
	public void BoosterItemBuysThreeThroughBuyPopupOrOpensStoreWhenCoinsShort()
	{
		Kit.Reset();
		Store();
		Kit.Register<BuyPopupHandler>("BuyPopup");
		Kit.Root.gameData.record.BombUnlocked = true;
		Wallet.Gain("coin", 50, "t");
		// Rainbow stays locked because only bomb was unlocked, so its locked marker shows in place
		// of the button.
		var locked = Booster(null, BOOSTER_ITEM_TYPE.RAINBOW);
		Assert.True(locked.locked.activeSelf);
		Assert.False(locked.button.activeSelf);
		var bomb = Booster(null, BOOSTER_ITEM_TYPE.BOMB);
		// With no bombs owned, the item shows the plus sign instead of the count background.
		Assert.True(bomb.plus.gameObject.activeSelf);
		Assert.False(bomb.countBG.gameObject.activeSelf);

		bomb.button.GetComponent<tk2dUIItem>().SimulateClick();
		var buy = Kit.Live<BuyPopupHandler>();
		// Three bombs cost 60 coins and the player has 50, and the buy popup shows both values.
		Assert.Equal(new[] { "Wrapped Fruit", "60", "50" }, new[] { buy.title.text, buy.price.text, buy.coinText.text });
		// Buying without enough coins opens the store instead of charging.
		Kit.Click(buy, "OnClickBuy");
		var store = Kit.Live<StorePopupHandler>();
		UncleBill.AnswerPaid = true;
		// bankItems[0] is coin1, and a paid purchase adds 100 coins, taking 50 to 150; the buy
		// popup picks up the new balance when the store closes.
		Tap(store, "OnClickStoreItem", store.bankItems[0]);
		Kit.Click(store, "OnClickClose");
		Assert.Equal("150", buy.coinText.text);
		Kit.Click(buy, "OnClickBuy");

		// The second buy succeeds: 150 - 60 = 90 coins and three bombs, and the booster item
		// refreshes its count, hides the plus sign and turns its toggle on.
		Assert.Equal(3, Wallet.GetItemCount("bomb"));
		Assert.Equal(90, Wallet.GetItemCount("coin"));
		Assert.Equal("3", bomb.countText.text);
		Assert.False(bomb.plus.gameObject.activeSelf);
		Assert.True(bomb.button.GetComponent<tk2dUIToggleButton>().IsOn);
		// Closing a buy popup without buying returns CANCLE and leaves the coins unchanged.
		var cancelled = Kit.ShowPopup("BuyPopup", BUY_ITEM_TYPE.MOVE);
		Kit.Click(buy, "OnClickClose");
		Assert.Equal(BUY_RESULT.CANCLE, cancelled());
		Assert.Equal(90, Wallet.GetItemCount("coin"));
	}

	[Fact]
	public void StoreGrantsOnlyPaidItemsLikesSharesRestoresAndHidesOwnedAdfree()
	{
		Kit.Reset();
		Store();
		Wallet.Gain("coin", 50, "t");
		Scene.ShowPopup("StorePopup");
		var store = Kit.Live<StorePopupHandler>();
		Assert.Equal("50", store.coin.text);
		// Before AnswerPaid is set the purchase is not paid, so no coins are granted.
		Tap(store, "OnClickStoreItem", store.bankItems[1]);
		Assert.Equal(50, Wallet.GetItemCount("coin"));
		UncleBill.AnswerPaid = true;
		Tap(store, "OnClickStoreItem", store.bankItems[1]);
		// coin2 adds 550 here (50 + 550 = 600), and both attempts asked the billing stub for the
		// same product id.
		Assert.Equal("600", store.coin.text);
		Assert.Equal(new[] { "jewelmatch.coin2", "jewelmatch.coin2" }, UncleBill.AskedPriceIds);

		// Restore grants only adfree here: coins stay at 600 while adfree becomes 1.
		UncleBill.AnswerRestored = new[] { "jewelmatch.coin1", "jewelmatch.adfree" };
		Kit.Click(store, "OnClickRestore");
		Assert.Equal(new[] { 600, 1 }, new[] { "coin", "adfree" }.Select(Wallet.GetItemCount));
		Kit.Click(store, "OnClickClose");
		Scene.ShowPopup("StorePopup");
		// Once adfree is owned, its row is hidden on the next open, and the expected content
		// length scales with the six of seven rows still shown.
		Assert.False(store.bankItems[4].activeSelf);
		Assert.Equal(6 * 2.2f, store.scroll.ContentLength, 3);

		// Like pays 30 coins (600 to 630), shows the reward popup, persists Liked and hides its
		// row.
		Tap(store, "OnClickBankItem", store.bankItems[5]);
		Assert.Equal(630, Wallet.GetItemCount("coin"));
		Assert.True(Kit.Live<RewardPopupHandler>() != null);
		Assert.True(Saved().Liked);
		Assert.False(store.bankItems[5].activeSelf);
		Share.AnswerShared = true;
		// Share pays 30 more (660) once the share stub reports success, after which Director no
		// longer offers a share reward.
		Tap(store, "OnClickBankItem", store.bankItems[6]);
		Assert.Equal("660", store.coin.text);
		Assert.False(Director.EnableRewardOfShare());
		Assert.False(store.bankItems[6].activeSelf);
		Kit.Click(store, "OnClickClose");
		Scene.ShowPopup("StorePopup");
		Assert.False(store.bankItems[5].activeSelf || store.bankItems[6].activeSelf);
		// With like and share both spent, four rows remain: coin1 to coin4.
		Assert.Equal(4 * 2.2f, store.scroll.ContentLength, 3);
	}

	[Fact]
	public void ADFreePopupCountsExposuresUntilTheOfferEndsAndBuysAdfreeWhenPaid()
	{
		Kit.Reset();
		Kit.Register<ADFreePopupHandler>("ADFreePopup");
		// Two impressions is one of the counts at which the offer may appear; see the theory test
		// below.
		Context.BADManager.TotalImpressionCount = 2;
		for (int i = 0; i < 3; i++)
		{
			Assert.True(ADFreePopupHandler.IsChanceOfADFreePopup());
			var closed = Kit.ShowPopup("ADFreePopup", null);
			Kit.Click(Kit.Live<ADFreePopupHandler>(), "OnClickClose");
			// Closing without buying yields a null result.
			Assert.Null(closed());
		}
		Assert.False(ADFreePopupHandler.IsChanceOfADFreePopup());
		var saved = Saved();
		// Saved reloads the record, so both exposure counts are checked as persisted values; after
		// three showings the offer stops.
		Assert.Equal(new[] { 3, 3 }, new[] { saved.ADFreeDailyExposeCount, saved.ADFreeTotalExposeCount });
		Assert.True(PlayerPrefs.HasKey("RemoveAdsViewTime"));

		Scene.ShowPopup("ADFreePopup");
		var popup = Kit.Live<ADFreePopupHandler>();
		// An unpaid purchase grants nothing; a paid one grants adfree, destroys the ad manager and
		// leaves the scene unblocked.
		Kit.Click(popup, "OnClickBuy");
		Assert.Equal(0, Wallet.GetItemCount("adfree"));
		UncleBill.AnswerPaid = true;
		Kit.Click(popup, "OnClickBuy");
		Assert.Equal(1, Wallet.GetItemCount("adfree"));
		Assert.True(Context.BADManager.Destroyed);
		Assert.False(Scene.IsBlocked);
	}

	[Fact]
	public void DailyPopupGrantsOnePickSavesNextDateRevealsTheRestAndShowsBoosterReward()
	{
		Kit.Reset();
		var prefab = Kit.Register<DailyPopupHandler>("DailyPopup");
		prefab.dailyCells = new List<DailyCell>();
		// Each of the nine cells needs a collider and a tk2dUIItem, so that Tap can click it and
		// the popup can disable its collider.
		for (int i = 0; i < 9; i++)
		{
			var cell = Prefab.Build<DailyCell>("cell" + i);
			cell.transform.SetParent(prefab.transform, false);
			cell.gameObject.AddComponent<BoxCollider>();
			cell.gameObject.AddComponent<tk2dUIItem>();
			cell.gameObject.SetActive(true);
			prefab.dailyCells.Add(cell);
		}
		Kit.Register<RewardPopupHandler>("RewardPopup");
		Wallet.Gain("coin", 100, "t");

		Scene.ShowPopup("DailyPopup");
		var popup = Kit.Live<DailyPopupHandler>();
		var cells = popup.dailyCells;
		Assert.Equal("100", popup.coinText.text);
		// Six of the nine cells are coin cells, with these counts in any order.
		Assert.Equal(new[] { 10, 15, 20, 25, 30, 50 }, cells.Where(c => c.Type == DAILY_ITEM_TYPE.COIN).Select(c => c.RewardCount).OrderBy(n => n));
		Assert.NotEqual(new[] { DAILY_ITEM_TYPE.LINER, DAILY_ITEM_TYPE.BOMB, DAILY_ITEM_TYPE.RAINBOW }, cells.Take(3).Select(c => c.Type));
		Assert.All(cells, c => Assert.False(c.Opend));
		var pick = cells.First(c => c.Type == DAILY_ITEM_TYPE.COIN);
		// The pick credits its coins at once and disables every cell's collider.
		Tap(popup, "OnClickCell", pick.gameObject);
		int coins = 100 + pick.RewardCount;
		Assert.Equal(coins, Wallet.GetItemCount("coin"));
		Assert.All(cells, c => Assert.False(c.GetComponent<BoxCollider>().enabled));
		// The next claim date is stored as tomorrow, in the format parsed here.
		Assert.Equal(DateTime.Now.AddDays(1).Date, DateTime.ParseExact(PlayerPrefs.GetString("dailyRewardDate"), "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture).Date);
		// The shown coin total lags the wallet: after one second it matches the new balance, and
		// after four more all cells are revealed and the popup has closed.
		Engine.Run(1f);
		Assert.Equal(coins.ToString(), popup.coinText.text);
		Engine.Run(4f);
		Assert.All(cells, c => Assert.True(c.Opend));
		Assert.False(popup.gameObject.activeSelf);

		Scene.ShowPopup("DailyPopup");
		// A booster pick adds one of that item, keyed by the enum name in lower case, and shows a
		// reward popup after the reveal.
		pick = cells.First(c => c.Type != DAILY_ITEM_TYPE.COIN);
		Tap(popup, "OnClickCell", pick.gameObject);
		Assert.Equal(1, Wallet.GetItemCount(pick.Type.ToString().ToLower()));
		Engine.Run(5f);
		var reward = Kit.Live<RewardPopupHandler>();
		// Indexing by type minus one maps LINER, BOMB and RAINBOW to their icons, so these types
		// are taken as 1, 2 and 3.
		Assert.Equal(new[] { "h_orange", "bomb_red", "rainbow" }[(int)pick.Type - 1], reward.icon.spriteName);
		Kit.Click(reward, "OnClickOK");
		// Confirming the reward popup also closes the daily popup.
		Assert.False(popup.gameObject.activeSelf);
	}

	[Fact]
	public void WalletUseRefusesWhenShortAndChangesNothing()
	{
		Kit.Reset();
		Wallet.Gain("coin", 20, "t");
		// A request above the balance, or a negative amount, is refused and leaves the balance as
		// it was; spending the exact balance leaves zero.
		Assert.False(Wallet.Use("coin", 21));
		Assert.False(Wallet.Use("coin", -5));
		Assert.Equal(20, Wallet.GetItemCount("coin"));
		Assert.True(Wallet.Use("coin", 20));
		Assert.Equal(0, Wallet.GetItemCount("coin"));
	}

	/// <summary>
	/// Three ads is not an offer point; five ads with two earlier showings is; five ads is refused
	/// when adfree is already owned.
	/// </summary>
	[Theory]
	[InlineData(3, 0, false, false)]
	[InlineData(5, 2, false, true)]
	[InlineData(5, 0, true, false)]
	public void ADFreeOfferOnlyAtSecondOrFifthAdWhileShownAtMostThriceAndNotOwned(int ads, int shown, bool owned, bool offered)
	{
		Kit.Reset();
		Context.BADManager.TotalImpressionCount = ads;
		Kit.Root.gameData.record.ADFreeTotalExposeCount = shown;
		Wallet.Gain("adfree", owned ? 1 : 0, "t");
		Assert.Equal(offered, ADFreePopupHandler.IsChanceOfADFreePopup());
	}

	// A BoosterItem whose toggle button sits two levels below it, as PlayReadyPopup expects.
	static BoosterItem Booster(Transform parent, BOOSTER_ITEM_TYPE type)
	{
		var item = Prefab.Build<BoosterItem>("booster" + type);
		item.type = type;
		item.transform.SetParent(parent, false);
		// The extra slot makes the button's grandparent the BoosterItem, which the count lookup
		// through parent.parent relies on.
		var slot = new GameObject("slot").transform;
		slot.SetParent(item.transform, false);
		item.button.transform.SetParent(slot, false);
		item.button.AddComponent<tk2dUIItem>();
		item.button.AddComponent<tk2dUIToggleButton>();
		item.gameObject.SetActive(true);
		return item;
	}

	// StorePopup with coin1..coin4 and adfree from the catalogue, then like and share for 30 coins.
	static void Store()
	{
		var store = Kit.Register<StorePopupHandler>("StorePopup");
		store.bankItems = new List<GameObject>();
		for (int i = 0; i < 7; i++)
		{
			var go = new GameObject("item" + i);
			go.transform.SetParent(store.transform, false);
			// Each row's clickable tk2dUIItem sits on a child object, where Tap finds it with
			// GetComponentInChildren.
			new GameObject("button").AddComponent<tk2dUIItem>().transform.SetParent(go.transform, false);
			if (i < 5)
			{
				// Rows 0 to 3 take catalogue ids coin1 to coin4 and row 4 takes adfree; each
				// copies the first reward's key and count.
				var shop = Context.UncleBill.GetShopItemByID(i < 4 ? "coin" + (i + 1) : "adfree");
				var item = go.AddComponent<StoreItem>();
				item.storeKey = shop.id;
				item.itemKey = shop.rewards[0].itemId;
				item.rewardCount = shop.rewards[0].count;
			}
			else
			{
				// Row 5 is the like reward and row 6 the share reward, each paying 30 coins.
				var bank = go.AddComponent<BankItem>();
				bank.bankItemType = i == 5 ? BANK_ITEM_TYPE.LIKE : BANK_ITEM_TYPE.SHARE;
				bank.itemKey = "coin";
				bank.rewardCount = 30;
			}
			store.bankItems.Add(go);
		}
		Kit.Register<RewardPopupHandler>("RewardPopup");
	}

	static void Tap(Component target, string method, GameObject on)
	{
		// Inactive children are included, so a hidden row can still be clicked.
		var item = on.GetComponentInChildren<tk2dUIItem>(true);
		// Redirecting the target and method makes the click call the named handler on the given
		// component's object.
		item.sendMessageTarget = target.gameObject;
		item.SendMessageOnClickMethodName = method;
		item.SimulateClick();
	}

	static Data.Root.GameData.Record Saved()
	{
		// Reloading first means the returned record reflects what was saved, not only changes made
		// in memory.
		Kit.Reload();
		return Kit.Root.gameData.record;
	}
}
