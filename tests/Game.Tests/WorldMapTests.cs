/*
 * Tests for the world map scenes. Setup resets the static handler state, registers the popups the
 * map may open and marks a number of levels cleared in theme order. Scroll and Enter build the map
 * hierarchy on demand, using Child to find or create each path. Item looks up a level's LevelItem
 * in the static dictionary that the map fills on entry. The tests advance Engine time to let
 * animations, fades and popups run before asserting.
 */
using System;
using PriveLio;
using UnityEngine;
using Xunit;

public class WorldMapTests
{
	/// <summary>
	/// Walks a slash-separated path below p and creates any missing child, so repeated calls reuse
	/// the objects already there.
	/// </summary>
	static Transform Child(Transform p, string path)
	{
		foreach (string n in path.Split('/'))
		{
			Transform c = p.Find(n);
			if (c == null)
			{
				c = new GameObject(n).transform;
				c.SetParent(p, false);
			}
			p = c;
		}
		return p;
	}

	// The map's prefabs; the first `cleared` levels cleared with `grade` stars; today's day-7 reward taken.
	static void Setup(int cleared, int grade)
	{
		Kit.Reset();
		// These dictionaries and the click callback are static and survive between tests, so they
		// are emptied first.
		LevelItem.onClickLevel = null;
		WorldScene2Handler.episodeGateDic.Clear();
		WorldScene2Handler.jewelBoxDic.Clear();
		WorldSceneHandler.episodeGateDic.Clear();
		WorldSceneHandler.jewelBoxDic.Clear();
		var item = Prefab.Build<LevelItem>("Level", 3);
		item.gameObject.AddComponent<BoxCollider>();
		Resources.Register("Level", item.gameObject);
		var day7 = Prefab.Build<Day7RewardPopupHandler>("Day7RewardPopup", 7);
		day7.gameObject.AddComponent<PopupAnimation>();
		foreach (GameObject day in day7.daily)
		{
			// Each day slot gets the child objects the popup looks up by name.
			Array.ForEach(new[] { "NotOpened", "Today", "Opened", "PastNotOpened", "Count" }, n => Child(day.transform, n));
		}
		Resources.Register("Day7RewardPopup", day7.gameObject);
		Kit.Register<ParticlePlayer>("ConvertToSpecial_02");
		Kit.Register<WorldOverlayHandler>("WorldOverlay");
		Kit.Register<MainSceneHandler>("MainScene");
		Kit.Register<PlaySceneHandler>("PlayScene");
		Kit.Register<RibbonPopupHandler>("RibbonPopup");
		Kit.Register<PlayReadyPopupHandler>("PlayReadyPopup");
		Kit.Register<EpisodePurchasePopupHandler>("EpisodePurchasePopup");
		Kit.Register<EpisodeClearPopupHandler>("EpisodeClearPopup");
		Kit.Register<UpdatePopupHandler>("UpdatePopup");
		Kit.Register<DailySpinPopupHandler>("DailySpinPopup", 10);
		// Setting the reward start and last claim to now counts as today's day-7 reward already
		// taken.
		PlayerPrefs.SetString("REWARD_START", DateTime.Now.ToString());
		PlayerPrefs.SetString("REWARD_TIME", DateTime.Now.ToString());
		// i runs across all themes, so cleared counts levels in theme order; thirty clears
		// complete theme 0.
		int i = 0;
		foreach (Data.Theme t in Kit.Root.themes)
		{
			foreach (Data.Level l in t.levels)
			{
				if (i++ < cleared)
				{
					l.record.Cleared = true;
					l.record.Grade = grade;
					// SaveContext persists each changed record.
					l.SaveContext();
				}
			}
		}
	}

	// A scroll holding Contents/T0x/path for themes from..to and the gates Go01..Go04 sending to target.
	static tk2dUIScrollableArea Scroll(tk2dUIScrollableArea scroll, int from, int to, GameObject target)
	{
		scroll.contentContainer = Child(scroll.transform, "Contents").gameObject;
		scroll.ContentLength = 50f;
		scroll.VisibleAreaLength = 10f;
		for (int t = from; t <= to; t++)
		{
			// Each theme's path is a straight four-point spline running down from the origin.
			Child(scroll.transform, "Contents/T0" + t + "/path").gameObject.AddComponent<BezierSpline>().points =
				new[] { Vector3.zero, new Vector3(0f, -10f), new Vector3(0f, -20f), new Vector3(0f, -30f) };
		}
		for (int g = 1; g <= 4; g++)
		{
			// Gates Go01 to Go04 each carry an Effects child and call OnClickGate on target when
			// clicked.
			var gate = Child(scroll.transform, "Contents/Gate/Go0" + g).gameObject.AddComponent<tk2dUIItem>();
			Child(gate.transform, "Effects");
			gate.sendMessageTarget = target;
			gate.SendMessageOnClickMethodName = "OnClickGate";
		}
		return scroll;
	}

	static WorldScene2Handler Enter(string moveType)
	{
		// Builds four maps, with map i holding only theme i+1's path and every gate sending clicks
		// to the map itself, then enters the scene with the given move type.
		var map = Prefab.Build<WorldScene2Handler>("WorldScene2");
		map.scrolls = new tk2dUIScrollableArea[4];
		for (int i = 0; i < 4; i++)
		{
			map.scrolls[i] = Scroll(Child(map.transform, "Map" + i + "/Scroll").gameObject.AddComponent<tk2dUIScrollableArea>(), i + 1, i + 1, map.gameObject);
		}
		Resources.Register("WorldScene2", map.gameObject);
		Scene.ChangeTo("WorldScene2", moveType);
		return Kit.Live<WorldScene2Handler>();
	}

	static LevelItem Item(int level, int theme = 0)
	{
		return WorldScene2Handler.episodeGateDic[Kit.Root.themes[theme].levels[level]];
	}

	[Fact]
	public void EnterOffersPopupsThenMovesMarkerToCurrentLevelAndEscapeGoesToMainScene()
	{
		Setup(7, 3);
		// With no reward dates stored, the day-7 popup is offered on entry, together with the
		// update popup.
		PlayerPrefs.DeleteKey("REWARD_START");
		PlayerPrefs.DeleteKey("REWARD_TIME");
		PlayerPrefs.SetInt("lastPlayed", 7);
		new GameObject("Director").AddComponent<Director>();
		Engine.Frame();
		var map = Enter("MOVE");
		Assert.True(Kit.Live<WorldOverlayHandler>().dailySpinMark.activeSelf);
		Kit.Click(Kit.Live<UpdatePopupHandler>(), "OnClickOK");
		Kit.Click(Kit.Live<Day7RewardPopupHandler>(), "OnClosePopup");
		Assert.Equal((30f * 6 / 29 + 7f) / 40f, map.scrolls[0].Value, 2);
		Engine.Run(5f);

		// Seven clears make index 7 (shown as 8) the current level: orange with no stars. The next
		// level is gray, and index 24 uses the locked sprite.
		Assert.Equal("8", Item(7).number.text);
		Assert.Equal("btn_stage_orange", Item(7).background.spriteName);
		Assert.Equal("btn_stage_gray", Item(8).background.spriteName);
		Assert.Equal("btn_stage_yeti_locked", Item(24).background.spriteName);
		// Grade 3 lights the third star on cleared levels.
		Assert.True(Item(6).stars[2].gameObject.activeSelf);
		Assert.False(Item(7).stars[0].gameObject.activeSelf);
		Assert.Equal("20", Item(20).signNumber.text);
		Assert.True(Item(9).jewelBox.activeSelf);
		// The marker ME is parented to theme 0's scroll content and sits 0.3 to the right of the
		// current level and slightly below it.
		Transform me = map.ME.transform;
		Assert.Same(map.scrolls[0].contentContainer.transform, me.parent);
		Assert.Equal(Item(7).transform.position.x + 0.3f, me.position.x, 3);
		Assert.InRange(me.position.y, Item(7).transform.position.y - 0.5f, Item(7).transform.position.y - 0.1f);

		// Escape leaves the map for MainScene.
		Input.PressKey(KeyCode.Escape);
		Engine.Frame();
		Assert.Equal("MainScene", Scene.CurrentSceneName());
	}

	/// <summary>
	/// Rows: an untaken day-7 reward is offered; one taken today gives nothing; a start eight days
	/// back with a free spin offers the daily spin; with today's spin used, nothing is offered.
	/// </summary>
	[Theory]
	[InlineData(2, 1, true, "Day7RewardPopup")]
	[InlineData(2, 0, true, null)]
	[InlineData(8, 1, true, "DailySpinPopup")]
	[InlineData(8, 1, false, null)]
	public void EntryOffersWhatIsDueThenPlacesMarker(int startDaysAgo, int lastDaysAgo, bool spinFree, string offered)
	{
		Setup(3, 1);
		PlayerPrefs.SetString("REWARD_START", DateTime.Now.AddDays(-startDaysAgo).ToString());
		PlayerPrefs.SetString("REWARD_TIME", DateTime.Now.AddDays(-lastDaysAgo).ToString());
		if (!spinFree)
		{
			// Stamping the spin time as now marks today's spin as used.
			PlayerPrefs.SetString("DAILY_SPIN_TIME", DateTime.Now.ToString("yyyyMMddHHmmss"));
		}
		var map = Enter("NONE");
		if (offered != null)
		{
			Assert.NotNull(GameObject.Find(offered));
			Scene.ClosePopup();
		}
		// Three clears put the marker beside index 3, whichever popup came first.
		Assert.Equal(Item(3).transform.position.x + 0.3f, map.ME.transform.position.x, 3);
	}

	[Fact]
	public void LevelClickOpensReadyPopupAndPlayChangesToPlayScene()
	{
		Setup(3, 2);
		Enter("NONE");
		Kit.Click(Item(3), "OnClick");
		var ready = Kit.Live<PlayReadyPopupHandler>();
		// Index 3 appears as level 4 and is stored as lastPlayed 4, both counting from one.
		Assert.Equal("LEVEL 4", ready.title.text);
		Kit.Click(ready, "OnClickPlay");
		Assert.Equal("PlayScene", Scene.CurrentSceneName());
		Assert.Equal(4, PlayerPrefs.GetInt("lastPlayed"));
	}

	[Theory]
	[InlineData(1, false, "PlayReadyPopup")]
	[InlineData(0, false, "EpisodePurchasePopup")]
	[InlineData(0, true, "PlayReadyPopup")]
	public void EpisodeFirstLevelIsGatedByStarsElsePurchase(int grade, bool bought, string opens)
	{
		// Ten clears finish episode 0, so index 10 opens episode 1. Grade 1 is enough, and grade 0
		// needs the episode bought; whenever the ready popup opens, the episode is marked opened.
		Setup(10, grade);
		Data.Episode episode = Kit.Root.themes[0].episodes[1];
		episode.record.IsOpened = bought;
		episode.SaveContext();
		Enter("NONE");
		Kit.Click(Item(10), "OnClick");
		Assert.NotNull(GameObject.Find(opens));
		Assert.Equal(opens == "PlayReadyPopup", episode.record.IsOpened);
	}

	[Fact]
	public void JewelBoxOpensAfterEpisodeLastLevelAndPaysCoinsOnce()
	{
		// Entering with MOVE after index 9 is cleared plays the box opening, pays 50 coins and
		// shows the episode clear popup.
		Setup(10, 1);
		Enter("MOVE");
		LevelItem box = Item(9);
		Engine.Run(1f);
		Assert.True(box.jewelBoxOpening.activeSelf);
		Engine.Run(4.5f);
		Assert.Equal(50, Wallet.GetItemCount("coin"));
		Kit.Click(Kit.Live<EpisodeClearPopupHandler>(), "OnClickOK");
		Assert.False(box.jewelBox.activeSelf);
		// The reward flag is persisted in the episode's saved JSON under Episode_0_0.
		Assert.Contains("\"GainedReward\":true", PlayerPrefs.GetString("Episode_0_0"));
		Engine.Run(5f);

		// Re-entering must not pay the box again.
		Scene.ChangeTo("MainScene");
		Scene.ChangeTo("WorldScene2", "MOVE");
		Engine.Run(6f);
		Assert.Null(GameObject.Find("EpisodeClearPopup"));
		Assert.Equal(50, Wallet.GetItemCount("coin"));
	}

	[Fact]
	public void GateToOpenedThemeSwitchesMapWithFadeClosedGateRefusesNextLevelCrossesThroughGate()
	{
		// Thirty clears finish theme 0, so entry shows map 1 with its first level current and the
		// theme root shifted by -30.
		Setup(30, 2);
		var map = Enter("NONE");
		GameObject map1 = map.scrolls[1].transform.parent.gameObject, map0 = map.scrolls[0].transform.parent.gameObject;
		Func<string, Transform> gate = n => map.scrolls[1].transform.Find("Contents/Gate/" + n);
		Assert.True(map1.activeSelf);
		Assert.Equal(new Vector3(-30f, 0f, 0f), map.themeRoot.transform.localPosition);
		Assert.Equal("btn_stage_orange", Item(0, 1).background.spriteName);
		// Only the open gate Go01 shows its effects, and clicking the closed Go03 changes nothing.
		Assert.True(gate("Go01").Find("Effects").gameObject.activeSelf);
		Assert.False(gate("Go03").Find("Effects").gameObject.activeSelf);

		gate("Go03").GetComponent<tk2dUIItem>().SimulateClick();
		Engine.Run(1f);
		Assert.True(map1.activeSelf);
		gate("Go01").GetComponent<tk2dUIItem>().SimulateClick();
		// The switch waits for a fade: still on map 1 at 0.2 seconds, on map 0 by 0.3 seconds.
		Engine.Run(0.2f);
		Assert.True(map1.activeSelf);
		Engine.Run(0.1f);
		Assert.False(map1.activeSelf);
		Assert.True(map0.activeSelf);
		Assert.Equal(Vector3.zero, map.themeRoot.transform.localPosition);

		// NEXT LEVEL after theme 1's last level enters through the gate into theme 2.
		Data.Level last = Kit.Root.themes[0].levels[29];
		// One move and a first threshold of one point let any swap clear the level.
		last.allowedMoves = 1;
		last.scoreToReach = new[] { 1, 9998, 9999 };
		Kit.Root.gameData.record.Rated = true;
		GameManager gm = PlayKit.Start(last);
		Point a, b;
		gm.FindSwap(out a, out b);
		PlayKit.Swap(a, b);
		Engine.Run(12f);
		// Next returns to the same map instance, where the episode clear popup comes before the
		// five-second crossing to map 1 and the ready popup for level 31.
		Kit.Click(Kit.Live<ClearPopupHandler>(), "OnClickNext");
		Assert.Same(map, Kit.Live<WorldScene2Handler>());
		Engine.Run(5.5f);
		Kit.Click(Kit.Live<EpisodeClearPopupHandler>(), "OnClickOK");
		Assert.False(map1.activeSelf);
		Engine.Run(5f);
		Assert.True(map1.activeSelf);
		Assert.False(map0.activeSelf);
		Assert.Equal("LEVEL 31", Kit.Live<PlayReadyPopupHandler>().title.text);
	}

	[Fact]
	public void OlderMapPaysJewelBoxThenReadyOpensNextLevelForPlay()
	{
		// WorldSceneHandler uses a single scroll holding all four themes. Entering with READY
		// after ten clears pays the jewel box first and then offers level 11.
		Setup(10, 1);
		var map = Prefab.Build<WorldSceneHandler>("WorldScene");
		Scroll(map.scroll, 1, 4, map.gameObject);
		Resources.Register("WorldScene", map.gameObject);
		Scene.ChangeTo("WorldScene", "READY");
		Engine.Run(5.5f);
		Kit.Click(Kit.Live<EpisodeClearPopupHandler>(), "OnClickOK");
		Assert.Equal(50, Wallet.GetItemCount("coin"));
		Assert.False(WorldSceneHandler.episodeGateDic[Kit.Root.themes[0].levels[9]].jewelBox.activeSelf);
		Engine.Run(3f);
		var ready = Kit.Live<PlayReadyPopupHandler>();
		Assert.Equal("LEVEL 11", ready.title.text);
		Kit.Click(ready, "OnClickPlay");
		Assert.Equal("PlayScene", Scene.CurrentSceneName());
	}
}
