/*
 * Drives the main scene and its Director through the test Kit. Each test first resets every static
 * store that Kit.Reset clears, then taps handlers by the method names tk2d buttons send. It reads
 * the results from PlayerPrefs, Wallet, the sound helper, the alarm list and the current scene
 * name. Game time moves only through Engine.Frame and Engine.Run, so timed animations are checked
 * after a set number of seconds. The prefab of any scene or popup a tap may open is registered
 * before that tap.
 */
using System;
using System.IO;
using PriveLio;
using PriveLio.Store;
using UnityEngine;
using Xunit;

public class MainSceneTests
{
	// The Play scene's Director enters the main scene.
	static MainSceneHandler Enter()
	{
		Kit.Reset();
		// Kit.Reset does not clear this counter, so it is zeroed here; the first test then expects
		// exactly one load from entering.
		PromotionPlanner.LoadSchedulesCount = 0;
		Kit.Register<MainSceneHandler>("MainScene");
		new GameObject("Director").AddComponent<Director>();
		// The live handler is looked up only after one frame has run.
		Engine.Frame();
		return Kit.Live<MainSceneHandler>();
	}

	[Fact]
	public void EnterPlaysIntroAndLogoThenStartOpensLevelOneUntilClearedThenWorldMap()
	{
		var main = Enter();
		Kit.Register<PlaySceneHandler>("PlayScene");
		Kit.Register<WorldScene2Handler>("WorldScene2");
		Assert.True(BMSoundHelper.IsPlaying("intro_bgm"));
		Assert.Equal(1, PromotionPlanner.LoadSchedulesCount);
		// The shine starts at scale zero; after 2.5 seconds of game time it is at one and the
		// ribbon's alpha is 1 to three places.
		Assert.Equal(Vector3.zero, main.logoAni.shine.transform.localScale);
		Engine.Run(2.5f);
		Assert.Equal(Vector3.one, main.logoAni.shine.transform.localScale);
		Assert.Equal(1f, main.logoAni.ribbon.color.a, 3);

		// With level one not yet cleared, Start opens PlayScene and stores 1 as lastPlayed.
		Kit.Click(main, "OnClickStart");
		Assert.Equal("PlayScene", Scene.CurrentSceneName());
		Assert.Equal(1, PlayerPrefs.GetInt("lastPlayed"));

		// Once level one's record is cleared, the same button leads to WorldScene2 instead.
		Kit.Root.themes[0].levels[0].record.Cleared = true;
		Scene.ChangeTo("MainScene");
		Kit.Click(main, "OnClickStart");
		Assert.Equal("WorldScene2", Scene.CurrentSceneName());
	}

	[Fact]
	public void SettingsOpenAndCloseAndToggleAlarmsSfxAndBgm()
	{
		var main = Enter();
		// The noti toggle registers an alarm only when a reward start date exists (see the alarm
		// test below); a start of now gives the "just started" message.
		PlayerPrefs.SetString("REWARD_START", DateTime.Now.ToString());
		Kit.Click(main, "OnClickSetting");
		Engine.Run(0.5f);
		Assert.True(main.settingCurtain.activeSelf);
		Assert.Equal(Vector3.one, main.settingButtonsRoot.transform.localScale);
		Assert.True(main.noti.IsOn && main.sfx.IsOn && main.bgm.IsOn);

		// Each toggle flips noti and sends OnToggleNoti: off clears ReceiveNoti, on sets it and
		// registers exactly one alarm, and off again leaves no alarm.
		Kit.Toggle(main.noti, main, "OnToggleNoti");
		Assert.False(JPMAlarm.ReceiveNoti);
		Kit.Toggle(main.noti, main, "OnToggleNoti");
		Assert.True(JPMAlarm.ReceiveNoti);
		Assert.Equal("Get daily reward and collect sweet fruits! It has just started!", Assert.Single(Alarm.Registered).Value.message);
		Kit.Toggle(main.noti, main, "OnToggleNoti");
		Assert.Empty(Alarm.Registered);

		Kit.Toggle(main.sfx, main, "OnToggleSFX");
		Assert.Equal(0, PlayerPrefs.GetInt("EnableSFX"));
		Kit.Toggle(main.bgm, main, "OnToggleBGM");
		Assert.False(BMSoundHelper.IsPlaying("intro_bgm"));
		Kit.Toggle(main.bgm, main, "OnToggleBGM");
		Assert.True(BMSoundHelper.IsPlaying("intro_bgm"));

		// Tapping the curtain closes settings: after half a second the curtain is hidden and the
		// buttons root is back at scale zero.
		Kit.Click(main, "OnClickSettingCurtain");
		Engine.Run(0.5f);
		Assert.False(main.settingCurtain.activeSelf);
		Assert.Equal(Vector3.zero, main.settingButtonsRoot.transform.localScale);
	}

	[Fact]
	public void ShareRewardsOncePerDayFeedbackMailsAndEscapeAsksToQuit()
	{
		var main = Enter();
		var reward = Kit.Register<RewardPopupHandler>("RewardPopup");
		Kit.Register<QuitPopupHandler>("QuitPopup");
		// Cleared so the later check sees only what OnClickFeedback sets.
		NativeInterface.FeedbackTo = null;

		Kit.Click(main, "OnClickShare");
		// Fetched again, since the registered prefab is not the instance shown.
		reward = Kit.Live<RewardPopupHandler>();
		// The first share of the day pays 30 coins, shows the coin reward popup and stores today
		// in lastShare.
		Assert.Equal(30, Wallet.GetItemCount("coin"));
		Assert.Equal("coins", reward.icon.spriteName);
		Assert.Equal("Congratulations!", reward.desc.text);
		Assert.Equal(DateTime.Now.Date, DateTime.Parse(PlayerPrefs.GetString("lastShare")).Date);
		Kit.Click(reward, "OnClickOK");
		Assert.False(reward.gameObject.activeSelf);

		// A second share on the same day still posts, so Posted holds two messages, but pays
		// nothing and leaves the popup closed.
		Kit.Click(main, "OnClickShare");
		Assert.Equal(30, Wallet.GetItemCount("coin"));
		Assert.False(reward.gameObject.activeSelf);
		Assert.Equal(new[] { "Enjoy the Jewel Match King!", "Enjoy the Jewel Match King!" }, PriveLio.Share.Posted);

		Kit.Click(main, "OnClickFeedback");
		Assert.Equal("contact@studio.example", NativeInterface.FeedbackTo);

		// One frame with Escape down is enough to open the quit popup.
		Input.PressKey(KeyCode.Escape);
		Engine.Frame();
		Assert.True(Kit.Live<QuitPopupHandler>().gameObject.activeSelf);
	}

	[Fact]
	public void DataSetSwitchCyclesABCAAndReloadsLevels()
	{
		var main = Enter();
		var seen = new string[3];
		for (int i = 0; i < 3; i++)
		{
			Kit.Click(main, "OnClickDataSelector");
			Data.Level first = Kit.Root.themes[0].levels[0];
			// Each tap moves to the next data set and reloads the levels; the trace records the
			// label, sprite, first level's first score target, its moves and the level count, e.g.
			// A to B gives 350, 25 and 30.
			seen[i] = main.dataSelector.text + "," + main.dataSetSprite.spriteName + "," + first.scoreToReach[0] + "," + first.allowedMoves + "," + Kit.Root.themes[0].levels.Length;
		}
		Assert.Equal(new[] { "Data Set : B,object_2_mushroom,350,25,30", "Data Set : C,object_3_mushroom,300,23,32", "Data Set : A,object_1_mushroom,300,25,30" }, seen);
		// Three taps from A come back to A, which is stored as the postfix.
		Assert.Equal("A", PlayerPrefs.GetString("DataContainer.Postfix"));
	}

	[Fact]
	public void MenuStartLogsAndLevelEditorEntersAsInstance()
	{
		Kit.Reset();
		Kit.Register<MenuSceneHandler>("MenuScene");
		Scene.ChangeTo("MenuScene");
		// Console output is captured only around the tap and restored before the assertion.
		TextWriter console = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		Kit.Click(Kit.Live<MenuSceneHandler>(), "OnClickStart");
		Console.SetOut(console);
		Assert.Contains("Start!!!", log.ToString());

		Kit.Register<LevelEditorSceneHandler>("LevelEditorScene");
		Scene.ChangeTo("LevelEditorScene");
		Assert.Same(Kit.Live<LevelEditorSceneHandler>(), LevelEditorSceneHandler.Instance);
	}

	[Fact]
	public void ShareRewardIsDueOnlyWhenLastShareIsMissingUnreadableOrOfAnEarlierDay()
	{
		Kit.Reset();
		// The reward is due with no lastShare, not for any time today (midnight or now), due again
		// for one second before midnight, and due for a string that does not parse.
		Assert.True(Director.EnableRewardOfShare());
		PlayerPrefs.SetString("lastShare", DateTime.Today.ToString());
		Assert.False(Director.EnableRewardOfShare());
		PlayerPrefs.SetString("lastShare", DateTime.Now.ToString());
		Assert.False(Director.EnableRewardOfShare());
		PlayerPrefs.SetString("lastShare", DateTime.Today.AddSeconds(-1).ToString());
		Assert.True(Director.EnableRewardOfShare());
		PlayerPrefs.SetString("lastShare", "not a date");
		Assert.True(Director.EnableRewardOfShare());
	}

	[Fact]
	public void AlarmsNeedAStartDateDay7OneLiveReminderByFirstUnclaimedDayDailyOnlyAfterSevenDays()
	{
		Kit.Reset();
		JPMAlarm.RegisterDay7RewardAlarm();
		JPMAlarm.RegisterDailyAlarm();
		// Without REWARD_START, neither call registers anything.
		Assert.Empty(Alarm.Registered);

		PlayerPrefs.SetString("REWARD_START", DateTime.Now.AddDays(-3).ToString());
		for (int i = 0; i < 3; i++) PlayerPrefs.SetString("REWARD_" + i, "REWARD");
		JPMAlarm.RegisterDay7RewardAlarm();
		JPMAlarm.RegisterDailyAlarm();
		// Started 3 days ago with days 0 to 2 claimed: a single alarm about a day from now, within
		// a minute, says 4 days are left, and the daily call adds none.
		var day7 = Assert.Single(Alarm.Registered).Value;
		Assert.Equal("Get daily reward and collect sweet fruits! Only 4 days left!", day7.message);
		Assert.Equal(DateTime.Now.AddDays(1), day7.time, TimeSpan.FromMinutes(1));

		for (int i = 3; i < 6; i++) PlayerPrefs.SetString("REWARD_" + i, "FAIL");
		JPMAlarm.RegisterDay7RewardAlarm();
		// With days 3 to 5 marked FAIL, registering again still leaves one alarm, now saying the
		// reward ends today.
		Assert.Equal("Get daily reward and collect sweet fruits! It ends today!", Assert.Single(Alarm.Registered).Value.message);

		PlayerPrefs.SetString("REWARD_START", DateTime.Now.AddDays(-7).ToString());
		JPMAlarm.RegisterDay7RewardAlarm();
		JPMAlarm.RegisterDailyAlarm();
		JPMAlarm.RegisterDailyAlarm();
		// After seven days, two daily calls still leave at most one alarm: before 18:00 it is at
		// 18:00 tomorrow (compared to the hour), from 18:00 on there is none.
		if (DateTime.Now.Hour < 18)
		{
			var daily = Assert.Single(Alarm.Registered).Value;
			Assert.Equal(DateTime.Today.AddDays(1).AddHours(18), daily.time.Date.AddHours(daily.time.Hour));
		}
		else
		{
			Assert.Empty(Alarm.Registered);
		}
	}
}
