/*
 * Tests the result and in-play popups: clear with its stars, booster unlocks and rate prompt,
 * continue and fail, pause, and the goals ribbon. Popups open through Kit.ShowPopup, which returns
 * a function the test calls later to read the popup's result. Buttons are pressed by naming the
 * handler method. Engine.Run gives popup animations time to finish before the assertions. Each
 * test resets the kit first, and RegisterPlay sets up a full play scene for the continue, fail and
 * pause test.
 */
using System;
using System.Collections.Generic;
using Data;
using PriveLio;
using UnityEngine;
using Xunit;

public class ResultPopupTests
{
	static ClearPopupHandler Clear(int index, int score, int grade, out Func<object> result)
	{
		Kit.Register<ClearPopupHandler>("ClearPopup", 3);
		Kit.Register<RewardPopupHandler>("RewardPopup");
		Kit.Register<RatePopupHandler>("RatePopup");
		// The reward and rate popups are registered as well, because pressing Next may open
		// either.
		result = Kit.ShowPopup("ClearPopup", new ClearInfo { level = Kit.Root.themes[0].levels[index], score = score, currGrade = grade });
		return Kit.Live<ClearPopupHandler>();
	}

	[Fact]
	public void ClearPopupShowsResultUnlocksBoosterAndReturnsChoice()
	{
		Kit.Reset();
		// With the stored best equal to this score, the new-best mark shows. The later score of 99
		// leaves it hidden.
		Kit.Root.themes[0].levels[5].record.Score = 1234;
		ClearPopupHandler clear = Clear(5, 1234, 2, out Func<object> result);
		Assert.Equal("Level 6", clear.title.text);
		Assert.Equal("1,234", clear.scoreText.text);
		Assert.True(clear.newBest.activeSelf);
		Engine.Run(3f);

		// Grade 2 shows two of the three stars after the 3-second animation.
		Assert.Equal(new[] { true, true, false }, Array.ConvertAll(clear.stars, s => s.gameObject.activeSelf));
		Assert.Equal(Color.white, clear.stars[1].color);
		Assert.True(clear.buttons[2].buttonCollider.enabled && !Scene.IsBlocked);
		// Clearing index 5 (Level 6) gives one hammer and, with no rate prompt due, one ad
		// impression.
		Assert.Equal(1, Wallet.GetItemCount("hammer"));
		Assert.Equal(1, Context.BADManager.TotalImpressionCount);
		Kit.Click(clear, "OnClickNext");
		Assert.Equal(CLEAR_RESULT.NEXT_LEVEL, result());
		var reward = Kit.Live<RewardPopupHandler>();
		Assert.Equal("item_hammer", reward.icon.spriteName);
		Kit.Click(reward, "OnClickOK");

		// The clear handler is reused for each showing. Replay and the level button return their
		// results without granting another hammer.
		foreach (var (method, expected) in new[] { ("OnClickReplay", CLEAR_RESULT.REPLAY), ("OnClickLevel", CLEAR_RESULT.CLOSE) })
		{
			result = Kit.ShowPopup("ClearPopup", new ClearInfo { level = Kit.Root.themes[0].levels[5], score = 99, currGrade = 1 });
			Assert.False(clear.newBest.activeSelf);
			Engine.Run(3f);
			Kit.Click(clear, method);
			Assert.Equal(expected, result());
		}
		Assert.Equal(1, Wallet.GetItemCount("hammer"));
		Assert.Null(Kit.Live<RewardPopupHandler>());
	}

	[Theory]
	[InlineData(7, "timer_or_move", "MoveUnlocked")]
	[InlineData(9, "hmissile", "HMissileUnlocked")]
	[InlineData(14, "vmissile", "VMissileUnlocked")]
	[InlineData(18, "liner", "LinerUnlocked")]
	[InlineData(20, "rainbow", "RainbowUnlocked")]
	[InlineData(23, "bomb", "BombUnlocked")]
	[InlineData(6, null, null)]
	[InlineData(24, null, null)]
	public void BoosterUnlocksAtItsLevelIndexOnly(int index, string item, string flag)
	{
		Kit.Reset();
		ClearPopupHandler clear = Clear(index, 100, 1, out _);
		Engine.Run(3f);
		Kit.Click(clear, "OnClickNext");

		Kit.Root.Initialize();
		foreach (string id in new[] { "hammer", "timer_or_move", "hmissile", "vmissile", "liner", "rainbow", "bomb" })
		{
			Assert.Equal(id == item ? 1 : 0, Wallet.GetItemCount(id));
		}
		// Reflection checks every Unlocked flag on the record except those starting with Cross or
		// Swap. Only the flag that matches the row may be set.
		foreach (var field in typeof(Root.GameData.Record).GetFields())
		{
			if (field.Name.EndsWith("Unlocked") && !field.Name.StartsWith("Cross") && !field.Name.StartsWith("Swap"))
			{
				Assert.Equal(field.Name == flag, field.GetValue(Kit.Root.gameData.record));
			}
		}
		Assert.Equal(item != null, Kit.Live<RewardPopupHandler>() != null);
	}

	[Theory]
	[InlineData(12, 3, false, true)]
	[InlineData(12, 2, false, false)]
	[InlineData(29, 1, false, true)]
	[InlineData(29, 3, true, false)]
	[InlineData(13, 3, false, false)]
	public void RatePromptAtLevel13WithThreeStarsAndLevel30UnlessRated(int index, int grade, bool rated, bool prompt)
	{
		Kit.Reset();
		Kit.Root.gameData.record.Rated = rated;
		ClearPopupHandler clear = Clear(index, 100, grade, out _);
		Engine.Run(3f);
		// A prompt takes the place of the ad, so the impression count is 0 when the rate popup is
		// due and 1 otherwise. It is due at index 12 (level 13) only with 3 stars, and at index 29
		// (level 30) with any grade unless already rated.
		Assert.Equal(prompt ? 0 : 1, Context.BADManager.TotalImpressionCount);
		Kit.Click(clear, "OnClickNext");
		Assert.Equal(prompt, Kit.Live<RatePopupHandler>() != null);
	}

	// The play scene behind the Director (escape), with the overlay and popups the game opens.
	static void RegisterPlay()
	{
		Kit.Register<MainSceneHandler>("MainScene");
		new GameObject("Director").AddComponent<Director>();
		// One frame runs after the Director is added and before the play prefabs are registered.
		Engine.Frame();
		PlayKit.Register();
		Kit.Register<StorePopupHandler>("StorePopup").bankItems = new List<GameObject>();
	}

	[Fact]
	public void ContinueForCoinsOrStoreFailShowsScoreAndBestPauseTogglesAndResumes()
	{
		Kit.Reset();
		RegisterPlay();
		Level level = Kit.Root.themes[0].levels[6];
		// Three seconds of time makes the continue popup appear within the 7 seconds run.
		level.allowedTime = 3f;
		level.record.Score = 12345;
		Scene.ChangeTo("PlayScene", level);
		Engine.Run(7f);

		var cont = Kit.Live<ContinuePopupHandler>();
		Assert.Equal("25", cont.requireCoin.text);
		// With no coins, Continue opens the store. Closing the store leaves the continue popup up
		// to be quit.
		Kit.Click(cont, "OnClickContinue");
		Kit.Click(Kit.Live<StorePopupHandler>(), "OnClickClose");
		Kit.Click(cont, "OnClickQuit");
		var fail = Kit.Live<FailPopupHandler>();
		Assert.Equal("LEVEL 7", fail.title.text);
		Assert.Equal("0", fail.scoreText.text);
		Assert.Equal("12,345", fail.bestText.text);
		Kit.Click(fail, "OnClickReplay");
		Engine.Run(7f);

		Wallet.Gain("coin", 30, "test");
		Kit.Click(Kit.Live<ContinuePopupHandler>(), "OnClickContinue");
		// 30 coins minus the 25 continue cost leaves 5, and the continue sets about 15 seconds of
		// remaining time.
		Assert.Equal(5, Wallet.GetItemCount("coin"));
		Assert.Equal(15f, JMFUtils.GM.RemainTime, 1);
		Input.PressKey(KeyCode.Escape);
		Engine.Frame();
		var pause = Kit.Live<PausePopupHandler>();
		Assert.True(pause.sfx.IsOn && pause.bgm.IsOn);
		Assert.Equal(JMF_GAMESTATE.PAUSE, JMFUtils.GM.State);
		// Turning BGM off both disables it and stops the playing track.
		Kit.Toggle(pause.bgm, pause, "OnToggleBGM");
		Assert.False(BMSoundHelper.EnableBGM || BMSoundHelper.IsPlaying("play_bgm"));
		Kit.Click(pause, "OnClickResume");
		Assert.Equal(JMF_GAMESTATE.PLAY, JMFUtils.GM.State);
	}

	[Fact]
	public void RibbonShowsGoalsThenCelebratesAndATapSkips()
	{
		Kit.Reset();
		new GameObject("Camera").AddComponent<Camera>();
		Kit.Register<RibbonPopupHandler>("RibbonPopup");
		Func<object> result = Kit.ShowPopup("RibbonPopup", new RibbonInfo { type = RibbonType.MISSION, level = Kit.Root.themes[0].levels[7] });
		var ribbon = Kit.Live<RibbonPopupHandler>();
		Assert.Equal(new[] { "block_red", "block_orange" }, new[] { ribbon.missionIcons[0].spriteName, ribbon.missionIcons[1].spriteName });
		Assert.Equal("12", ribbon.missionTexts[1].text);
		// Level index 7 has two goals, so two of four mission slots show, and the second sits at x
		// 1.
		Assert.Equal(new[] { true, true, false, false }, Array.ConvertAll(ribbon.missions, m => m.activeSelf));
		Assert.Equal(new Vector3(1f, 0f, 0f), ribbon.missions[1].transform.localPosition);
		Engine.Run(1f);
		Assert.Equal(Vector3.zero, ribbon.contents.localPosition);
		Engine.Run(2f);
		// The mission ribbon closes by itself within 3 seconds and returns null.
		Assert.Null(result());
		Assert.Null(Kit.Live<RibbonPopupHandler>());

		result = Kit.ShowPopup("RibbonPopup", new RibbonInfo { type = RibbonType.COMPLETE, level = Kit.Root.themes[0].levels[7] });
		Assert.True(ribbon.complete.activeSelf && !ribbon.mission.activeSelf);
		Assert.Equal(0f, ribbon.characters[0].color.a);
		Engine.Run(0.5f);
		Kit.Click(ribbon, "OnClick");
		Assert.Null(result());
		// A tap 0.5 seconds into the celebration ends its animation at once: full colour and full
		// scale.
		Assert.Equal(new Color(1f, 1f, 1f, 1f), ribbon.characters[0].color);
		Assert.Equal(Vector3.one, ribbon.trumpet[1].transform.localScale);
	}
}
