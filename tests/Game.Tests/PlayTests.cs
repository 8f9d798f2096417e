/*
 * Plays whole levels through the play scene: entry, matching and cascades, shuffling, bonus,
 * clear, continue, fail and replay. Start resets the kit and clears the static Map and Seen
 * fields. It then registers Map as "WorldScene2" so scene changes can be checked, and adds a Seen
 * watcher before editing level 1 through the callback and starting it. Move repaints the whole
 * board before applying the listed cells, so only those cells decide what a swap matches. Results
 * are read from the game manager, the overlay, live popups and the saved record.
 */
using System;
using System.Linq;
using Data;
using PriveLio;
using UnityEngine;
using Xunit;

public class PlayTests
{
	// Keeps the goals ribbon that opens while a level starts.
	class Seen : MonoBehaviour
	{
		public static RibbonPopupHandler Ribbon;

		void Update()
		{
			Ribbon = Ribbon ?? Kit.Live<RibbonPopupHandler>();
		}
	}

	// The world map as the play scene leaves for it: keeps the move type it is entered with.
	class Map : MonoBehaviour, IGameScene
	{
		public static object Param;

		public void OnEnterScene(object param)
		{
			Param = param;
		}

		public void OnLeaveScene()
		{
		}
	}

	// Level 1, set as the test needs, started in the play scene.
	static GameManager Start(Action<Level> set)
	{
		Kit.Reset();
		// Both fields are static and survive between tests, so they are cleared before each start.
		Map.Param = Seen.Ribbon = null;
		Kit.Register<Map>("WorldScene2");
		new GameObject("Seen").AddComponent<Seen>();
		Level level = Kit.Root.themes[0].levels[0];
		set(level);
		return PlayKit.Start(level);
	}

	// Paints the board in (x + y) % 3 (no line, no move), then cells "xyc" in colour c, taps the swap
	// "xy xy" and lets the board settle.
	static void Move(GameManager gm, string swap, string cells, float seconds = 2f)
	{
		foreach (Board b in gm.Boards.Where(b => b.Piece != null))
		{
			b.Piece.ColorIndex = (b.PT.X + b.PT.Y) % 3;
		}
		foreach (string c in cells.Split(' '))
		{
			// Each field is three single digits, x, y and colour, read by subtracting '0'. For
			// example "203" puts colour 3 at (2,0).
			gm[c[0] - '0', c[1] - '0'].Piece.ColorIndex = c[2] - '0';
		}
		// "20 21" swaps (2,0) with (2,1). Characters 0-1 and 3-4 are the points, and the space at
		// index 2 is skipped.
		PlayKit.Swap(new Point(swap[0] - '0', swap[1] - '0'), new Point(swap[3] - '0', swap[4] - '0'));
		Engine.Run(seconds);
	}

	static string[] Words(PlayOverlayHandler overlay)
	{
		return overlay.effects.GetComponentsInChildren<WordEffect>().Select(w => w.image.spriteName).ToArray();
	}

	[Fact]
	public void EnterBuildsBoardShowsOverlayAndGoalsRibbonThenPlays()
	{
		GameManager gm = Start(l =>
		{
			Kit.Root.gameData.record.MoveUnlocked = true;
			Wallet.Gain("coin", 1234, "test");
			Wallet.Gain("timer_or_move", 2, "test");
			l.layout = Kit.Root.themes[0].levels[5].layout;
			l.isGetTypesGame = true;
			l.numToGet = new[] { 0, 0, 0, 0, 12 };
		});
		var overlay = Kit.Live<PlayOverlayHandler>();
		// With level index 5's layout, 77 cells hold pieces and (0,8) is an empty panel.
		Assert.Equal(77, gm.Boards.Count(b => b.Piece != null));
		Assert.True(gm[0, 8].PND is EmptyPanel && gm[0, 8].Piece == null);
		Assert.True(gm.HasMove());
		Assert.Equal("LEVEL 1", overlay.levelNumber.text);
		Assert.Equal("1,234", overlay.coinText.text);
		GameObject[] slots = overlay.multiMission.multiTargets;
		Assert.True(slots[0].activeSelf && !slots[1].activeSelf);
		Assert.Equal("12", slots[0].transform.Find("Count").GetComponent<tk2dTextMesh>().text);
		Assert.Equal("block_purple", slots[0].transform.Find("Icon").GetComponent<tk2dSprite>().spriteName);
		Assert.Equal("2", overlay.itemButtons[0].itemCount.text);
		Assert.Equal("item_move", overlay.itemButtons[0].upSprite.spriteName);
		Assert.Equal(new[] { "12", "block_purple" }, new[] { Seen.Ribbon.missionTexts[0].text, Seen.Ribbon.missionIcons[0].spriteName });
		Assert.Null(Kit.Live<RibbonPopupHandler>());
		Assert.Equal(JMF_GAMESTATE.PLAY, gm.State);
		// Level 1 starts with 25 moves.
		Assert.Equal(25, gm.Moves);
		Assert.True(BMSoundHelper.IsPlaying("play_bgm"));
	}

	[Fact]
	public void MoveMatchesFallsRefillsCombosAndShufflesWhenStuck()
	{
		GameManager gm = Start(l =>
		{
			l.scoreToReach = new[] { 9999 };
			l.layout = new[] { "#######..", "#######..", "#######..", "#######..", "#######..", "#######..", "######.##", "#######.#", "#######.#" };
		});
		var overlay = Kit.Live<PlayOverlayHandler>();
		GamePiece high = gm[0, 5].Piece;
		// Colour 3 forms a row at y 1 once the swap is made, and the 4s and 5s placed above it
		// line up as the board falls. This gives three matches of 60 each, a score of 180 and a
		// best combo of 3.
		Move(gm, "20 21", "203 013 113 224 314 414 425 515 615");
		Assert.Equal(24, gm.Moves);
		Assert.Equal(60 * 3, gm.Score);
		// Column 0 lost one cell at y 1, so the piece from (0,5) has dropped one row to (0,4).
		Assert.Same(high, gm[0, 4].Piece);
		Assert.True(gm.Boards.All(b => b.Playable == (b.Piece != null)));
		Assert.Equal(3, Kit.Root.gameData.record.BestCombo);
		Assert.Equal(new[] { "yummy" }, Words(overlay));

		// Column 8 refills alone, cut off from the rest: no swap is left, so the board is shuffled.
		Move(gm, "82 72", "803 813 723");
		Assert.Equal(new[] { "yummy", "shuffling" }, Words(overlay));
		Assert.True(gm.HasMove());
		Assert.Equal(23, gm.Moves);
	}

	[Fact]
	public void GoalsMetGiveBonusThenClearIsSavedNextLevelOpensElseContinueIsOfferedThenFail()
	{
		GameManager gm = Start(l =>
		{
			// Three moves, with score goals 50, 250 and 9999.
			l.allowedMoves = 3;
			l.scoreToReach = new[] { 50, 250, 9999 };
		});
		Move(gm, "20 21", "203 013 113", 1f);
		Assert.Equal(JMF_GAMESTATE.BONUS, gm.State);
		// One match scores 60, and the two unused moves add a bonus each. The clear popup's 260
		// means the bonus is 100 per move and grade 2 (50 and 250 reached).
		Assert.Equal(60 + 2 * GameManager.BONUS_PER_MOVE, gm.Score);
		Assert.Contains("fruits-party", Words(Kit.Live<PlayOverlayHandler>()));
		Engine.Run(9f);
		var clear = Kit.Live<ClearPopupHandler>();
		Assert.Equal("260", clear.scoreText.text);
		// The reload checks that the clear, score, grade and the opening of level 2 were saved.
		Kit.Reload();
		Level.Record record = Kit.Root.themes[0].levels[0].record;
		Assert.Equal((true, 260, 2), (record.Cleared, record.Score, record.Grade));
		Assert.True(Kit.Root.themes[0].levels[1].Opened);
		Kit.Click(clear, "OnClickNext");
		Assert.Equal(("WorldScene2", "READY"), (Scene.CurrentSceneName(), Map.Param));

		// With a single move, the first swap uses it up, and the continue popup opens in place of
		// a clear.
		gm = Start(l => l.allowedMoves = 1);
		Move(gm, "20 21", "203 013 113");
		Kit.Click(Kit.Live<ContinuePopupHandler>(), "OnClickQuit");
		var fail = Kit.Live<FailPopupHandler>();
		Assert.Equal("60", fail.scoreText.text);
		Assert.False(gm.CurrentLevel.record.Cleared);
		Kit.Click(fail, "OnClickReplay");
		Engine.Run(3f);
		// Replay restores the level's move count of 1 and a score of 0.
		Assert.Equal((JMF_GAMESTATE.PLAY, 1, 0), (gm.State, gm.Moves, gm.Score));
		Move(gm, "20 21", "203 013 113");
		Kit.Click(Kit.Live<ContinuePopupHandler>(), "OnClickQuit");
		Kit.Click(Kit.Live<FailPopupHandler>(), "OnClickLevel");
		// Next passes "READY" to the world map, while leaving through the level button passes
		// "NONE".
		Assert.Equal(("WorldScene2", "NONE"), (Scene.CurrentSceneName(), Map.Param));
	}

	[Fact]
	public void ContinueIsOfferedThreeTimesThenTheGameFails()
	{
		GameManager gm = Start(l =>
		{
			l.isTimerGame = true;
			l.allowedTime = 1f;
			// 75 coins pay for three continues at 25 coins each, leaving 0. The fourth time out
			// goes straight to the fail popup.
			Wallet.Gain("coin", 75, "test");
		});
		for (int i = 0; i < 3; i++)
		{
			Engine.Run(16f);
			Kit.Click(Kit.Live<ContinuePopupHandler>(), "OnClickContinue");
		}
		Engine.Run(16f);
		Assert.Null(Kit.Live<ContinuePopupHandler>());
		Assert.NotNull(Kit.Live<FailPopupHandler>());
		Assert.Equal(0, Wallet.GetItemCount("coin"));
	}

	[Theory]
	[InlineData(1000, 2000, 3000, 3, 0)]
	[InlineData(50, 60, 3000, 0, 2)]
	public void GradeCountsTheScoresReachedAndTheFirstIsAGoal(int s0, int s1, int s2, int jewels, int grade)
	{
		GameManager gm = Start(l =>
		{
			l.allowedMoves = 1;
			l.scoreToReach = new[] { s0, s1, s2 };
			l.isGetTypesGame = jewels > 0;
			l.numToGet = new[] { 0, 0, 0, jewels };
		});
		// One match scores 60. In the first case the jewel goal of 3 is met but the 1000 score
		// goal is not, so the level is not cleared: the first score is a goal too. In the second
		// case 50 and 60 are reached, giving grade 2.
		Move(gm, "20 21", "203 013 113", 8f);
		Assert.Equal(60, gm.Score);
		Assert.Equal(grade > 0, gm.CurrentLevel.record.Cleared);
		Assert.Equal(grade, gm.CurrentLevel.record.Grade);
	}

	[Theory]
	[InlineData("203", "JewelPiece", 25, 0)]
	[InlineData("203 013 113", "JewelPiece", 24, 60)]
	[InlineData("203 013 113 313", "LinePiece", 24, 80)]
	[InlineData("203 013 113 313 413", "RainbowPiece", 24, 100)]
	[InlineData("203 013 113 223 233", "BombPiece", 24, 100)]
	public void LineOfThreeClearsFourMakesLineFiveRainbowCrossBombNoLineIsUndoneFree(string cells, string made, int moves, int score)
	{
		GameManager gm = Start(l => l.scoreToReach = new[] { 9999 });
		Move(gm, "20 21", cells);
		Assert.Equal(made, gm[2, 1].PD.GetType().Name);
		Assert.Equal(moves, gm.Moves);
		Assert.Equal(score, gm.Score);
		// Cell (2,0) holds colour 3 again only when the swap was undone. Otherwise it holds the
		// shifted colour 0.
		Assert.Equal(score == 0 ? 3 : 0, gm[2, 0].ColorIndex);
	}
}
