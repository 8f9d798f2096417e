/*
 * Drives item use in a play scene. Start resets the game, enters the main scene, registers the
 * prefabs that items and popups load, starts level one with a fixed score target and one of each
 * item, and returns the GameManager. Use equips an item through its overlay toggle and taps a
 * cell, returning the pieces that stood in the named cells so their removal can be checked after
 * game time runs. AssertLeft then checks the stock, that play goes on and that no buy popup is
 * open.
 */
using System.Linq;
using PriveLio;
using UnityEngine;
using Xunit;

public class PlayItemTests
{
	/// <summary>
	/// The order here is the order of the counts AssertLeft compares.
	/// </summary>
	static readonly string[] Items = { "hammer", "cross", "hmissile", "vmissile", "swap", "timer_or_move" };

	// The play scene entered from the main scene (its Director routes the escape key), items' prefabs registered.
	static GameManager Start(out PlayOverlayHandler overlay, bool snow = false)
	{
		Kit.Reset();
		Kit.Register<MainSceneHandler>("MainScene");
		new GameObject("Director").AddComponent<Director>();
		Engine.Frame();
		Kit.Register<ForkPrefab>("ForkPrefab");
		Kit.Register<SpecialEffect>("SpecialEffect");
		Kit.Register<BuyPopupHandler>("BuyPopup");
		Kit.Register<StorePopupHandler>("StorePopup").bankItems = new System.Collections.Generic.List<GameObject>();
		var level = Kit.Root.themes[0].levels[0];
		// A target of 99999 keeps the items' scores from ending the level, so the state stays
		// PLAY.
		level.scoreToReach = new[] { 99999 };
		level.enableSpiralSnow = snow;
		// With snow on, exactly one spiral snow may appear.
		level.minSpiralSnowCount = level.maxSpiralSnowCount = 1;
		var gm = PlayKit.Start(level);
		overlay = Kit.Live<PlayOverlayHandler>();
		foreach (string id in Items)
		{
			Wallet.Gain(id, 1, "test");
		}
		return gm;
	}

	// Equips the item through its toggle and taps the cell; the pieces of the given cells as they were.
	static GamePiece[] Use(GameManager gm, tk2dUIToggleButton toggle, string method, int x, int y, params int[] cells)
	{
		// cells holds x,y pairs, so (4, 4) names one cell; pieces are read before the tap removes
		// them.
		var pieces = Enumerable.Range(0, cells.Length / 2).Select(i => gm[cells[2 * i], cells[2 * i + 1]].Piece).ToArray();
		Kit.Toggle(toggle, Kit.Live<PlayOverlayHandler>(), method);
		gm.ClickPanel(new Point(x, y));
		return pieces;
	}

	static int[] Line(bool across, int n)
	{
		// Nine cells: across gives (0,n) to (8,n), a row; otherwise (n,0) to (n,8), a column.
		return Enumerable.Range(0, 9).SelectMany(i => across ? new[] { i, n } : new[] { n, i }).ToArray();
	}

	// Item counts in Items order; the game goes on with no buy popup.
	static void AssertLeft(GameManager gm, string counts)
	{
		Assert.Equal(counts, string.Join(" ", Items.Select(Wallet.GetItemCount)));
		Assert.Equal(JMF_GAMESTATE.PLAY, gm.State);
		Assert.Null(Kit.Live<BuyPopupHandler>());
	}

	[Fact]
	public void ItemsHitTheBoardAndSpendTheirStockBuyPopupWhenNoneAndCoinOpensStore()
	{
		PlayOverlayHandler ov;
		var gm = Start(out ov);
		// At 1.9 seconds the fork has neither spent its stock nor removed the piece; by 2.9
		// seconds both have happened.
		var hit = Use(gm, ov.hammerItem, "OnClickHammer", 4, 4, 4, 4);
		Engine.Run(1.9f);
		Assert.Equal(1, Wallet.GetItemCount("hammer"));
		Assert.True(hit[0].GO != null);
		Engine.Run(1f);
		Assert.True(hit[0].GO == null);
		AssertLeft(gm, "0 1 1 1 1 1");

		// The boom at (2, 6) clears row 6 and column 2.
		hit = Use(gm, ov.boomItem, "OnClickBoom", 2, 6, Line(true, 6).Concat(Line(false, 2)).ToArray());
		Engine.Run(3f);
		Assert.All(hit, p => Assert.True(p.GO == null));
		AssertLeft(gm, "0 0 1 1 1 1");
		hit = Use(gm, ov.h_boomItem, "OnClickHorizontalMissile", 3, 1, Line(true, 1));
		Engine.Run(3f);
		Assert.All(hit, p => Assert.True(p.GO == null));
		AssertLeft(gm, "0 0 0 1 1 1");
		hit = Use(gm, ov.v_boomItem, "OnClickVerticalMissile", 7, 2, Line(false, 7));
		Engine.Run(3f);
		Assert.All(hit, p => Assert.True(p.GO == null));
		AssertLeft(gm, "0 0 0 0 1 1");
		// After use, the item's toggle is off and the board mask hidden.
		Assert.False(ov.v_boomItem.IsOn || ov.boardMask.activeSelf);

		var a = gm[0, 0].Piece;
		var b = gm[1, 0].Piece;
		// A loose toggle, not part of the overlay, used only to send OnClickSwapJewel.
		Kit.Toggle(new GameObject("Swap").AddComponent<tk2dUIToggleButton>(), ov, "OnClickSwapJewel");
		PlayKit.Swap(new Point(0, 0), new Point(1, 0));
		Engine.Run(3f);
		Assert.Same(b, gm[0, 0].Piece);
		Assert.Same(a, gm[1, 0].Piece);
		Kit.Click(ov, "OnClickTimeOrMove");
		// Using the item brings the moves to 30.
		Assert.Equal(30, gm.Moves);
		AssertLeft(gm, "0 0 0 0 0 0");

		// With no stock, the item pauses play and opens the "Add 5 moves" buy popup.
		Kit.Click(ov, "OnClickTimeOrMove");
		Assert.Equal(JMF_GAMESTATE.PAUSE, gm.State);
		Assert.Equal("Add 5 moves", Kit.Live<BuyPopupHandler>().title.text);
		Kit.Click(Kit.Live<BuyPopupHandler>(), "OnClickClose");
		// A hammer toggle with no stock is switched back off and opens the Fork buy popup.
		Kit.Toggle(ov.hammerItem, ov, "OnClickHammer");
		Assert.False(ov.hammerItem.IsOn);
		Assert.Equal(JMF_GAMESTATE.PAUSE, gm.State);
		Assert.Equal("Fork", Kit.Live<BuyPopupHandler>().title.text);
		Kit.Click(Kit.Live<BuyPopupHandler>(), "OnClickClose");
		AssertLeft(gm, "0 0 0 0 0 0");
		// The back key now pauses the game: no hidden buy popup is left on the stack.
		Input.PressKey(KeyCode.Escape);
		Engine.Frame();
		Assert.NotNull(Kit.Live<PausePopupHandler>());
		Kit.Click(Kit.Live<PausePopupHandler>(), "OnClickResume");
		Assert.Equal(JMF_GAMESTATE.PLAY, gm.State);

		Wallet.Gain("coin", 1234, "test");
		Kit.Click(ov, "OnClickCoin");
		Assert.Equal(JMF_GAMESTATE.PAUSE, gm.State);
		// The store shows coins with a thousands separator, and the overlay shows the same after
		// it closes.
		Assert.Equal("1,234", Kit.Live<StorePopupHandler>().coin.text);
		Kit.Click(Kit.Live<StorePopupHandler>(), "OnClickClose");
		Assert.Equal("1,234", ov.coinText.text);
		AssertLeft(gm, "0 0 0 0 0 0");
	}

	[Fact]
	public void SettingsPauseToggleSoundShowTutorialResumeAndExit()
	{
		PlayOverlayHandler ov;
		var gm = Start(out ov);
		// Arrays of 5 give buttons[1], which then gets a Button child holding a text sprite.
		var howTo = Kit.Register<HowToPlayPopupHandler>("HowToPlayPopup", 5);
		new GameObject("Button").transform.SetParent(howTo.buttons[1].transform, false);
		new GameObject("text").AddComponent<tk2dSprite>().transform.SetParent(howTo.buttons[1].transform.Find("Button"), false);
		Kit.Register<WorldScene2Handler>("WorldScene2");
		Kit.Register<WorldOverlayHandler>("WorldOverlay");
		Kit.Register<UpdatePopupHandler>("UpdatePopup");

		Kit.Click(ov, "OnClickPause");
		Engine.Run(0.5f);
		Assert.Equal(JMF_GAMESTATE.PAUSE, gm.State);
		Assert.True(ov.settingCurtain.activeSelf && ov.sfx.IsOn && ov.bgm.IsOn);
		Assert.Equal(Vector3.one, ov.settingButtonsRoot.transform.localScale);

		Kit.Toggle(ov.sfx, ov, "OnToggleSFX");
		Assert.False(BMSoundHelper.EnableSFX);
		Kit.Toggle(ov.bgm, ov, "OnToggleBGM");
		Assert.False(BMSoundHelper.EnableBGM || BMSoundHelper.IsPlaying("play_bgm"));
		Kit.Toggle(ov.bgm, ov, "OnToggleBGM");
		Assert.True(BMSoundHelper.EnableBGM && BMSoundHelper.IsPlaying("play_bgm"));

		Kit.Click(ov, "OnClickTutorial");
		// The tutorial opens on the page whose sprite is "15".
		Assert.Equal("15", Kit.Live<HowToPlayPopupHandler>().pageText.spriteName);
		Kit.Click(Kit.Live<HowToPlayPopupHandler>(), "OnClickClose");

		Kit.Click(ov, "OnClickSettingCurtain");
		Engine.Run(0.5f);
		Assert.Equal(JMF_GAMESTATE.PLAY, gm.State);
		Assert.False(ov.settingCurtain.activeSelf);
		Assert.Equal(Vector3.zero, ov.settingButtonsRoot.transform.localScale);

		Kit.Click(ov, "OnClickPause");
		// Exiting from the pause settings leads to the world map.
		Kit.Click(ov, "OnClickSettingExit");
		Assert.Equal("WorldScene2", Scene.CurrentSceneName());
	}

	[Fact]
	public void MissileLineStopsAtSpiralSnow()
	{
		PlayOverlayHandler ov;
		var gm = Start(out ov, true);
		Kit.Register<ParticlePlayer>("SpiralCrash");
		// The fork empties the top cell of column 4, where the refill drops a spiral snow.
		Use(gm, ov.hammerItem, "OnClickHammer", 4, 8);
		Engine.Run(3f);
		// After the refill, the cell at (4, 8) holds the spiral snow.
		Assert.IsType<SpiralSnowPiece>(gm[4, 8].PD);

		var hit = Use(gm, ov.h_boomItem, "OnClickHorizontalMissile", 8, 8, Line(true, 8));
		Engine.Run(0.55f);
		// From (8, 8) the missile clears x 8 down to 4, where it collects the snow, and leaves x 0
		// to 3 standing.
		Assert.All(hit.Skip(4), p => Assert.True(p.GO == null));
		Assert.All(hit.Take(4), p => Assert.True(p.GO != null));
		Assert.Equal(1, gm.SpiralSnowCollectCount);
	}
}
