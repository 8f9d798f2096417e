/*
 * Tests the reward popups and their saved state: daily spin, the seven-day reward with its
 * reminder, episode clear and purchase, reward and rate, message and gift, how-to-play, and the
 * quit, update, game center and ready popups. State is kept in PlayerPrefs keys and the wallet, so
 * tests write those keys directly to set a day or a past claim. The Day7 helper builds the named
 * children the popup looks up and stores the start time before opening it. It also shows the popup
 * with a close callback that registers the reminder. Kit.Reload checks that a result was saved.
 */
using System;
using System.Collections.Generic;
using PriveLio;
using PriveLio.Store;
using UnityEngine;
using Xunit;

public class RewardPopupTests
{
	[Fact]
	public void DailySpinLandsOnASegmentGrantsItAndShowsTheCountdown()
	{
		Kit.Reset();
		Kit.Register<WorldOverlayHandler>("WorldOverlay");
		Kit.Register<DailySpinPopupHandler>("DailySpinPopup");
		Scene.ShowOverlay("WorldOverlay");
		var mark = Kit.Live<WorldOverlayHandler>().dailySpinMark;
		Assert.True(mark.activeSelf);
		Kit.ShowPopup("DailySpinPopup", null);
		var spin = Kit.Live<DailySpinPopupHandler>();
		Assert.True(spin.buttonOn.activeSelf);
		Assert.False(spin.timer.activeSelf);

		// The seed is fixed so the spin result is repeatable.
		UnityEngine.Random.InitState(14);
		Kit.Click(spin, "OnClickSpin");
		Engine.Run(5f);

		// Segment 0 of ten 36-degree segments, the +5 moves item.
		Assert.Equal(0f, Mathf.DeltaAngle(0f, spin._Wheel.eulerAngles.z), 1);
		Assert.Equal("item_move", spin.itemIcon.spriteName);
		Assert.Equal("x1", spin.itemCount.text);
		Assert.Equal(1, Wallet.GetItemCount("timer_or_move"));
		// The spin time is saved as a "yyyyMMdd..." string and hides the world map's daily spin
		// mark.
		Assert.StartsWith(DateTime.Now.ToString("yyyyMMdd"), PlayerPrefs.GetString("DAILY_SPIN_TIME"));
		Assert.False(mark.activeSelf);
		Assert.True(spin.closeButton.activeSelf);

		Kit.Click(spin, "OnClickGet");
		Kit.ShowPopup("DailySpinPopup", null);
		Engine.Frame();
		Assert.True(spin.timer.activeSelf && spin.buttonOff.activeSelf && !spin.buttonOn.activeSelf);
		TimeSpan left = DateTime.Today.AddDays(1) - DateTime.Now;
		// Reopened on the same day, the popup shows a countdown to the next midnight, matched
		// within two seconds.
		Assert.InRange((left - TimeSpan.Parse(spin.timerText.text)).TotalSeconds, -2, 2);
	}

	[Fact]
	public void DailySpinIsFreeAgainFromMidnight()
	{
		Kit.Reset();
		Assert.True(Director.IsAvailableDailySpin());
		// A spin stored a minute before today's midnight is from yesterday, so a spin is free
		// again. One stored at midnight is today's, so it is not.
		PlayerPrefs.SetString("DAILY_SPIN_TIME", DateTime.Today.AddMinutes(-1).ToString("yyyyMMddHHmmss"));
		Assert.True(Director.IsAvailableDailySpin());
		PlayerPrefs.SetString("DAILY_SPIN_TIME", DateTime.Today.ToString("yyyyMMddHHmmss"));
		Assert.False(Director.IsAvailableDailySpin());
	}

	// The day-7 popup opened as the world map opens it, registering the reminder when closed.
	private static Day7RewardPopupHandler Day7(DateTime start)
	{
		var p = Kit.Register<Day7RewardPopupHandler>("Day7RewardPopup", 7);
		p.gameObject.AddComponent<PopupAnimation>();
		foreach (var day in p.daily)
		{
			foreach (var part in new[] { "NotOpened", "Today", "Opened", "PastNotOpened", "Count" })
			{
				new GameObject(part).transform.SetParent(day.transform, false);
			}
		}
		// The popup sets the today item's icon through a child named "Icon", so one is added.
		new GameObject("Icon").AddComponent<tk2dSprite>().transform.SetParent(p.todayItem.transform, false);
		PlayerPrefs.SetString("REWARD_START", start.ToString());
		// The callback runs when the popup closes and registers the next day's reminder.
		Scene.ShowPopup("Day7RewardPopup", null, r => JPMAlarm.RegisterDay7RewardAlarm());
		return Kit.Live<Day7RewardPopupHandler>();
	}

	[Fact]
	public void Day7FirstDayGrantsCoinsAndRegistersTheReminder()
	{
		Kit.Reset();
		var p = Day7(DateTime.Now);
		// Day 0 gives 30 coins, and its key is saved as "REWARD" at once.
		Assert.Equal(30, Wallet.GetItemCount("coin"));
		Assert.Equal("REWARD", PlayerPrefs.GetString("REWARD_0"));
		Assert.False(p.confirmButton.activeSelf);
		Engine.Run(1.5f);
		Assert.True(p.daily[0].transform.Find("Today").gameObject.activeSelf);
		Assert.Equal("coins_big", p.todayItem.transform.Find("Icon").GetComponent<tk2dSprite>().spriteName);
		// The confirm button appears only after the 1.5-second reveal.
		Assert.True(p.confirmButton.activeSelf);

		Kit.Click(p, "OnClickGet");
		var alarm = Assert.Single(Alarm.Registered);
		Assert.Equal("Get daily reward and collect sweet fruits! Only 6 days left!", alarm.Value.message);
		// The reminder is set about a day ahead and counts 6 days left. Its id is saved under
		// "Day7RewardAlarm".
		Assert.InRange((alarm.Value.time - DateTime.Now).TotalHours, 23.9, 24);
		Assert.Equal(alarm.Key, PlayerPrefs.GetInt("Day7RewardAlarm"));
	}

	[Fact]
	public void Day7MissedDayFailsForGoodAndTheStreakEndsAfterSevenDays()
	{
		Kit.Reset();
		PlayerPrefs.SetString("REWARD_TIME", DateTime.Now.AddDays(-2).ToString());
		PlayerPrefs.SetString("REWARD_0", "REWARD");
		// Starting two days and a minute ago makes today day 2. Day 1 was never claimed, so it is
		// saved as "FAIL" and shown as past.
		var p = Day7(DateTime.Now.AddDays(-2).AddMinutes(-1));
		Assert.Equal("FAIL", PlayerPrefs.GetString("REWARD_1"));
		Assert.True(p.daily[1].transform.Find("PastNotOpened").gameObject.activeSelf);
		Assert.True(p.daily[0].transform.Find("Opened").gameObject.activeSelf);
		// Day 2 gives one hammer, and the message counts 4 days left.
		Assert.Equal(1, Wallet.GetItemCount("hammer"));
		Assert.Equal("x1", p.itemCount.text);
		Kit.Click(p, "OnClickGet");
		Assert.Equal("Get daily reward and collect sweet fruits! Only 4 days left!", Assert.Single(Alarm.Registered).Value.message);

		// Opening the popup again on the same day gives nothing more.
		Scene.ShowPopup("Day7RewardPopup");
		Assert.Equal(1, Wallet.GetItemCount("hammer"));
		Assert.Equal(0, Wallet.GetItemCount("coin"));

		PlayerPrefs.SetString("REWARD_START", DateTime.Now.AddDays(-7).ToString());
		JPMAlarm.RegisterDay7RewardAlarm();
		// Seven days after the start, no reminder is registered and the reward has expired.
		// Opening marks day 6 as failed and grants nothing.
		Assert.Empty(Alarm.Registered);
		Assert.True(JPMAlarm.IsExpiredSevenDaysDailyReward());
		Scene.ShowPopup("Day7RewardPopup");
		Assert.Equal("FAIL", PlayerPrefs.GetString("REWARD_6"));
		Assert.Equal(1, Wallet.GetItemCount("hammer"));
	}

	[Fact]
	public void EpisodeClearPaysTheEpisodeCoinsAndKeepsThatItPaid()
	{
		Kit.Reset();
		Kit.Register<EpisodeClearPopupHandler>("EpisodeClearPopup");
		var result = Kit.ShowPopup("EpisodeClearPopup", Kit.Root.themes[0].episodes[1]);
		// Episode 1 pays 100 coins as the popup opens, and the paid flag survives a reload.
		Assert.Equal(100, Wallet.GetItemCount("coin"));
		Kit.Click(Kit.Live<EpisodeClearPopupHandler>(), "OnClickOK");
		Assert.Null(result());
		Kit.Reload();
		Assert.True(Kit.Root.themes[0].episodes[1].record.GainedReward);
	}

	[Fact]
	public void EpisodePurchaseOpensTheStoreWhenShortElseUnlocksFor300Coins()
	{
		Kit.Reset();
		Kit.Register<EpisodePurchasePopupHandler>("EpisodePurchasePopup");
		Kit.Register<StorePopupHandler>("StorePopup").bankItems = new List<GameObject>();
		Kit.Root.themes[0].levels[0].record.Grade = 3;
		var result = Kit.ShowPopup("EpisodePurchasePopup", Kit.Root.themes[0].episodes[1]);
		var p = Kit.Live<EpisodePurchasePopupHandler>();
		// One level at grade 3 is set before the popup opens. The test expects the required star
		// count shown as 7.
		Assert.Equal("7", p.requireStarCountText.text);

		Wallet.Gain("coin", 299, "test");
		Kit.Click(p, "OnClickUnlock");
		Assert.NotNull(Kit.Live<StorePopupHandler>());
		// At 299 coins, Unlock opens the store and the popup stays open, so the result reads
		// "none".
		Assert.Equal("none", result());
		Scene.ClosePopup();

		Wallet.Gain("coin", 51, "test");
		Kit.Click(p, "OnClickUnlock");
		Assert.Equal(true, result());
		// At 350 coins the unlock costs 300, leaving 50. It returns true and opens the episode in
		// the saved record.
		Assert.Equal(50, Wallet.GetItemCount("coin"));
		Kit.Reload();
		Assert.True(Kit.Root.themes[0].episodes[1].record.IsOpened);
	}

	[Fact]
	public void RewardPopupShowsTheUnlockAndRatePopupRates()
	{
		Kit.Reset();
		Kit.Register<RatePopupHandler>("RatePopup");
		Kit.Register<RewardPopupHandler>("RewardPopup");
		var rated = Kit.ShowPopup("RatePopup", null);
		// The reward popup opens on top of the rate popup and is answered first.
		var reward = Kit.ShowPopup("RewardPopup", new RewardItem { Type = REWARD_ITEM_TYPE.HAMMER });
		var p = Kit.Live<RewardPopupHandler>();
		Assert.Equal("item_hammer", p.icon.spriteName);
		Assert.Equal("description_fork", p.itemName.spriteName);
		Assert.Equal("Item Unlocked!", p.titleName.text);
		Assert.Equal("Congratulations! You have\nunlocked a new booster!", p.desc.text);
		Kit.Click(p, "OnClickOK");
		Assert.Null(reward());

		int stores = UncleBill.OpenStoreCount;
		Kit.Click(Kit.Live<RatePopupHandler>(), "OnClickRate");
		Assert.Null(rated());
		// Rate opens the store once and saves that the player rated.
		Assert.Equal(stores + 1, UncleBill.OpenStoreCount);
		Kit.Reload();
		Assert.True(Kit.Root.gameData.record.Rated);
	}

	[Fact]
	public void MessagePopupReturnsTheButtonNameAndGiftPopupReturnsTrueForAPushGift()
	{
		Kit.Reset();
		Kit.Register<MessagePopupHandler>("MessagePopup");
		Kit.Register<GiftPopupHandler>("GiftPopup");
		// The text is split on commas into title, content and button label. A single label gives
		// the one-button layout.
		var message = Kit.ShowPopup("MessagePopup", "No coins,Get more,OK,ENOUGH");
		var m = Kit.Live<MessagePopupHandler>();
		Assert.True(m.mono.activeSelf && !m.duo.activeSelf);
		Assert.Equal("No coins|Get more|OK", m.txtTitle.text + "|" + m.txtContent.text + "|" + m.txtButton.text);
		var ok = new GameObject("OK").AddComponent<tk2dUIItem>();
		// The click goes through a tk2dUIItem that sends OnClick to the popup, which returns the
		// button's name.
		ok.sendMessageTarget = m.gameObject;
		ok.SendMessageOnClickMethodName = "OnClick";
		ok.SimulateClick();
		Assert.Equal("OK", message());

		var msg = new ControlCenter.Msg { desc = "A%20gift", amount = "5", item = "Fork" };
		var gift = Kit.ShowPopup("GiftPopup", new object[] { (int)GIFT_TYPE.PUSH_GIFT, msg });
		var g = Kit.Live<GiftPopupHandler>();
		// The description is URL-decoded, so "%20" becomes a space.
		Assert.Equal("A gift|5|Fork", g.pushGiftDescription.text + "|" + g.pushGiftItemCount.text + "|" + g.pushGiftItemName.text);
		Assert.True(g.pushGift.activeSelf && !g.promotionGift.activeSelf && !g.btnOk.activeSelf);
		Engine.Run(0.8f);
		// The OK button appears only after 0.8 seconds.
		Assert.True(g.btnOk.activeSelf);
		Kit.Click(g, "Get");
		Assert.Equal(true, gift());
	}

	[Fact]
	public void HowToPlayPagesToTheLastPageThenCloses()
	{
		Kit.Reset();
		var prefab = Kit.Register<HowToPlayPopupHandler>("HowToPlayPopup", 5);
		prefab.scrollArea.AddComponent<BoxCollider>();
		var text = new GameObject("Button").transform;
		text.SetParent(prefab.buttons[1].transform, false);
		// The popup looks up "Button/text" under the second button to change its label, so that
		// path is built here.
		new GameObject("text").AddComponent<tk2dSprite>().transform.SetParent(text, false);
		var result = Kit.ShowPopup("HowToPlayPopup", null);
		var p = Kit.Live<HowToPlayPopupHandler>();
		Assert.Equal("15", p.pageText.spriteName);
		// The back button is hidden on the first page.
		Assert.False(p.buttons[0].activeSelf);
		for (int i = 0; i < 4; i++)
		{
			Kit.Click(p, "OnClickNext");
		}
		Assert.Equal("55", p.pageText.spriteName);
		// After four Next presses on five pages, the last page shows, the Next label becomes
		// close_text, and the popup is still open.
		Assert.Equal("close_text", p.buttons[1].transform.Find("Button/text").GetComponent<tk2dSprite>().spriteName);
		Assert.Equal("none", result());
		Kit.Click(p, "OnClickNext");
		Assert.Null(result());
	}

	[Fact]
	public void QuitUpdateGameCenterAndReadyPopupsReturnWhatTheirButtonsSay()
	{
		Kit.Reset();
		Kit.Register<QuitPopupHandler>("QuitPopup");
		Kit.Register<UpdatePopupHandler>("UpdatePopup");
		Kit.Register<GameCenterPopupHandler>("GameCenterPopup");
		Kit.Register<ReadyPopupHandler>("ReadyPopup");
		var quit = Kit.ShowPopup("QuitPopup", null);
		NativeInterface.QuitCalled = false;
		// Quit calls the native quit but leaves the popup up. Close then returns RESUME.
		Kit.Click(Kit.Live<QuitPopupHandler>(), "OnClickQuit");
		Assert.True(NativeInterface.QuitCalled);
		Kit.Click(Kit.Live<QuitPopupHandler>(), "OnClickClose");
		Assert.Equal(QUIT_RESULT.RESUME, quit());

		var update = Kit.ShowPopup("UpdatePopup", null);
		Kit.Click(Kit.Live<UpdatePopupHandler>(), "OnClickOK");
		Assert.Null(update());
		foreach (string name in new[] { "GameCenterPopup", "ReadyPopup" })
		{
			var closed = Kit.ShowPopup(name, null);
			Assert.True(GameObject.Find(name).activeSelf);
			// Closing these two from the scene returns null.
			Scene.ClosePopup();
			Assert.Null(closed());
		}
	}
}
