/*
 * Tests the in-play parts of the match game: mission panel slots, spiral snow spawning and
 * collection, the yeti cave, falling blocks, word effects and a set of small animated parts. Most
 * tests reset the kit, build a Level in code or take one from theme 0, and start it through the
 * local Start helper, which registers the extra prefabs these features need. Time only moves
 * through Engine.Run, so each assertion reads the state a set number of simulated seconds after
 * the last action, and the order of runs and checks matters. Slots turns the visible mission slots
 * into one string, so a whole layout can be compared in a single assertion.
 */
using System;
using System.Linq;
using Data;
using PriveLio;
using UnityEngine;
using Xunit;

public class PlayPartsTests
{
	/// <summary>
	/// Builds a move-limited level with spiral snow turned on, and passes the four arguments
	/// straight to its spiral snow fields. The 99999 first score goal keeps the few moves a test
	/// makes from winning the level.
	/// </summary>
	static Level Snowy(int per, int min, int max, int perMove)
	{
		return new Level { isMaxMovesGame = true, allowedMoves = 30, scoreToReach = new[] { 99999, 0, 0 }, enableSpiralSnow = true, movePerSpiralSnow = per, minSpiralSnowCount = min, maxSpiralSnowCount = max, spiralSnowSpawnCountPerMove = perMove };
	}

	// The level started with the spiral snow and yeti prefabs registered (a made level joins theme 1).
	static GameManager Start(Level level)
	{
		Kit.Register<ParticlePlayer>("SpiralCrash");
		Kit.Register<Yeti>("Yeti");
		Kit.Register<YetiAttackBall>("YetiAttackBall").gameObject.AddComponent<SpriteRenderer>();
		Kit.Register<ParticlePlayer>("AttackParticle");
		// The ?? keeps any theme the level already has and fills in theme 0 only when none is set.
		level.theme = level.theme ?? Kit.Root.themes[0];
		return PlayKit.Start(level);
	}

	/// <summary>
	/// Picks any valid swap the game manager can find and fails the test if there is none. After
	/// the swap it runs two seconds so the board can settle before the caller inspects it.
	/// </summary>
	static void Move(GameManager gm)
	{
		Point a, b;
		Assert.True(gm.FindSwap(out a, out b));
		PlayKit.Swap(a, b);
		Engine.Run(2f);
	}

	static bool Near(Vector3 a, Vector3 b)
	{
		// Positions come out of tweens as floats, so they are compared within a small distance and
		// not for exact equality.
		return Vector3.Distance(a, b) < 1e-3f;
	}

	static Transform Part(MultiMission mm, int slot, string name)
	{
		return mm.multiTargets[slot].transform.Find(name);
	}

	// Each shown slot as "icon count x,y".
	static string Slots(MultiMission mm)
	{
		// Lists active slots only, in slot order 0 to 3, as "icon count x,y" joined by " | ". The
		// icon name and its trailing space are left out when the Icon child is hidden. An empty
		// count still leaves its separating space, which gives the double space in one of the
		// Goals cases.
		return string.Join(" | ", Enumerable.Range(0, 4).Where(i => mm.multiTargets[i].activeSelf).Select(i =>
			(Part(mm, i, "Icon").gameObject.activeSelf ? Part(mm, i, "Icon").GetComponent<tk2dSprite>().spriteName + " " : "")
			+ Part(mm, i, "Count").GetComponent<tk2dTextMesh>().text + " " + mm.multiTargets[i].transform.localPosition.x + "," + mm.multiTargets[i].transform.localPosition.y));
	}

	[Fact]
	public void MissionPanelsShowGoalsAndCountCollectedJewelsThatFlyToTheirSlot()
	{
		Kit.Reset();
		// With the move booster unlocked and two of "timer_or_move" held, the first item button
		// shows a count of 2 and neither the plus icon nor the lock.
		Kit.Root.gameData.record.MoveUnlocked = true;
		Wallet.Gain("timer_or_move", 2, "test");
		var gm = Start(new Level { isMaxMovesGame = true, allowedMoves = 20, isGetTypesGame = true, numToGet = new[] { 0, 3, 0, 2, 0, 0 } });
		var ui = Kit.Live<PlayOverlayHandler>();
		var mm = ui.multiMission;
		Assert.Equal("block_yellow 3 -0.85,0 | block_blue 2 0.85,0", Slots(mm));
		// The score label stays hidden in a moves game; the Goals theory shows it only for a timer
		// game.
		Assert.False(mm.scoreLabel.activeSelf);
		var item = ui.itemButtons[0];
		Assert.Equal(("item_move", "2", false, false), (item.upSprite.spriteName, item.itemCount.text, item.plusIcon.activeSelf, item.lockIcon.activeSelf));
		// The jewel and nine-target mission panels are built on their own here. The test reads
		// them after UpdateMission and again after the collection below.
		var jewels = Prefab.Build<JewelMission>("JewelMission");
		jewels.gameObject.SetActive(true);
		var mission = Prefab.Build<Mission>("Mission", 9);
		mission.UpdateMission();
		Assert.Equal(("block_yellow", "3", "2"), (jewels.iconA.spriteName, jewels.countA.text, jewels.countB.text));
		Assert.Equal(new[] { 2 }, Enumerable.Range(0, 9).Where(i => mission.targets[i].activeSelf));

		// ToList takes the three yellow boards before any is hit, so hits that change the board
		// cannot disturb the query being enumerated.
		foreach (Board b in gm.Boards.Where(b => b.ColorIndex == 1).Take(3).ToList())
		{
			b.Hit();
		}
		Engine.Run(0.5f);
		var flying = GameObject.Find("Jewel");
		// Half a second in, the jewel is still flying and the slot still shows 3. The count
		// changes only when the jewel reaches the slot.
		Assert.Equal("3", Part(mm, 0, "Count").GetComponent<tk2dTextMesh>().text);
		Engine.Run(2f);
		Assert.True(Near(Part(mm, 0, "Icon").position, flying.transform.position));
		// Once all 3 are collected, the slot swaps its count for the complete icon and does not
		// show 0.
		Assert.True(Part(mm, 0, "CompleteIcon").gameObject.activeSelf && !Part(mm, 0, "Count").gameObject.activeSelf);
		Assert.Equal(("0", "2"), (jewels.countA.text, jewels.countB.text));
		// Spending both boosters makes the button show the plus icon in place of a count.
		Wallet.Use("timer_or_move", 2);
		Assert.True(item.plusIcon.activeSelf && !item.itemCount.gameObject.activeSelf);
	}

	[Fact]
	public void SpiralSnowSpawnsAfterAMoveAndCountsTowardTheGoalWhenDestroyed()
	{
		Kit.Reset();
		// Level index 8 of theme 0 has a single spiral snow goal of 5, so the one slot is centred
		// at 0,0.
		var gm = Start(Kit.Root.themes[0].levels[8]);
		var mm = Kit.Live<PlayOverlayHandler>().multiMission;
		Assert.Equal("mission_spiralsnow 5 0,0", Slots(mm));
		Assert.Equal(0, SpiralSnow.TotalCount);
		Move(gm);
		var snow = gm.Boards.Where(b => b.PD is SpiralSnowPiece).ToList();
		// No snow exists before the first move, and exactly two pieces exist after it.
		Assert.Equal(2, snow.Count);
		snow[0].Hit();
		Assert.Equal(snow[0].Position, Kit.Live<ParticlePlayer>().transform.position);
		// The collect count rises as soon as the piece is hit. The panel still reads 5 and drops
		// to 4 only after two seconds, when the flying piece has had time to arrive.
		Assert.Equal(1, gm.SpiralSnowCollectCount);
		Assert.Equal("5", Part(mm, 0, "Count").GetComponent<tk2dTextMesh>().text);
		Engine.Run(2f);
		Assert.Equal("4", Part(mm, 0, "Count").GetComponent<tk2dTextMesh>().text);
	}

	[Fact]
	public void YetiCavePlacesTheYetiAndAttackBallsFromJewelsAndSpiralSnowTakeItsHealth()
	{
		Kit.Reset();
		var level = Snowy(1, 1, 2, 1);
		level.layout = Kit.Root.themes[0].levels[24].layout;
		level.isYetiGame = true;
		level.yetiHealth = 20;
		// Entries 0 and 6 are on. The test then hits a colour 0 jewel and a spiral snow piece and
		// expects each to cost the yeti one health.
		level.yetiAttackBlocks = new[] { true, false, false, false, false, false, true };
		var gm = Start(level);
		Assert.Equal(gm[3, 8].Position + new Vector3(0.5f, -0.2f, -10f), Yeti.Current.transform.position);
		var panel = Prefab.Build<YetiMission>("YetiMission");
		panel.gameObject.SetActive(true);
		Assert.Equal("20", panel.textMesh.text);

		gm.Boards.First(b => b.ColorIndex == 0).Hit();
		// Health is still 20 after 0.4 seconds and 19 after 0.6. The loss lands when the attack
		// ball arrives, not when the jewel is hit.
		Engine.Run(0.4f);
		Assert.Equal(20, gm.YetiHealth);
		Engine.Run(0.2f);
		Assert.Equal(19, gm.YetiHealth);
		Assert.Equal("19", panel.textMesh.text);
		// The attack particle plays 0.7 below the yeti and one unit nearer the camera.
		Assert.Equal(Yeti.Current.transform.position + new Vector3(0f, -0.7f, -1f), Kit.Live<ParticlePlayer>().transform.position);
		Engine.Run(2f);
		Move(gm);
		int health = gm.YetiHealth;
		gm.Boards.First(b => b.PD is SpiralSnowPiece).Hit();
		Engine.Run(1f);
		// In a yeti game a destroyed spiral snow piece costs health and leaves
		// SpiralSnowCollectCount at 0.
		Assert.Equal((health - 1, 0), (gm.YetiHealth, gm.SpiralSnowCollectCount));
	}

	// Per move: none until movePerSpiralSnow moves have passed since the last spawn, then up to the
	// minimum at once or spiralSnowSpawnCountPerMove, never above the maximum (at least one); none in
	// a turn that destroyed one.
	[Theory]
	[InlineData(1, 2, 3, 1)]
	[InlineData(2, 1, 4, 2)]
	[InlineData(1, 0, 0, 1)]
	public void SpiralSnowSpawnLimitsPerMoveAndItsMinAndMax(int per, int min, int max, int perMove)
	{
		Kit.Reset();
		var gm = Start(Snowy(per, min, max, perMove));
		// wait counts moves since the last spawn, and only while the board holds fewer pieces than
		// cap. A max of 0 is treated as a cap of 1.
		int wait = 0, cap = Math.Max(1, max);
		for (int i = 0; i < 10; i++)
		{
			int before = SpiralSnow.TotalCount, taken = gm.SpiralSnowCollectCount;
			wait += before < cap ? 1 : 0;
			Move(gm);
			// Pieces destroyed during the move are added back, so spawned counts every piece
			// created by the move, even one that was then collected.
			int spawned = SpiralSnow.TotalCount - before + gm.SpiralSnowCollectCount - taken;
			// Example (1,2,3,1) on the first move: before 0, wait 1 >= per 1, so due = min(3 - 0,
			// max(1, max(1, 2) - 0)) = 2. Example (1,0,0,1): cap 1, so due = min(1, max(1, 1)) =
			// 1.
			int due = wait >= per ? Math.Min(cap - before, Math.Max(perMove, Math.Max(1, min) - before)) : 0;
			// If the move collected snow, the lower bound drops to 0, because no snow spawns in
			// such a turn.
			Assert.InRange(spawned, taken == gm.SpiralSnowCollectCount ? due : 0, due);
			Assert.InRange(SpiralSnow.TotalCount, 0, cap);
			// A spawn restarts the wait count; a move with no spawn keeps counting up toward per.
			wait = spawned > 0 ? 0 : wait;
		}
	}

	/// <summary>
	/// One goal sits at 0,0 and two sit side by side at y 0. Three or four fill a 2 by 2 grid at y
	/// 0.39 and -0.9. Slots come in this order: spiral snow, colour goals, special jewels, yeti. A
	/// timer game's score goal shows as "12,000" with no icon. The last case has five goals, and
	/// its special jewel is the one left without a slot.
	/// </summary>
	public static TheoryData<Level, string> Goals = new TheoryData<Level, string>
	{
		{ new Level { isClearSpiralSnowGame = true, spiralSnowCollectGoal = 5 }, "mission_spiralsnow 5 0,0" },
		{ new Level { isTimerGame = true, allowedTime = 60, scoreToReach = new[] { 12000, 0, 0 } }, "12,000 0,0" },
		{ new Level { isClearSpiralSnowGame = true, spiralSnowCollectGoal = 5, isGetTypesGame = true, numToGet = new[] { 2, 0, 0, 0, 0, 4 } },
			"mission_spiralsnow 5 -0.85,0.39 | block_red 2 0.85,0.39 | block_orange 4 -0.85,-0.9" },
		{ new Level { isGetTypesGame = true, numToGet = new[] { 1 }, isSpecialJewelGame = true, specialJewels = new[] { 2, 0, 0, 0, 0, 0, 0, 1 }, isYetiGame = true, yetiHealth = 9, yetiAttackBlocks = new[] { false, false, false, false, false, false, true } },
			"block_red 1 -0.85,0.39 | h_green 2 0.85,0.39 | rainbow 1 -0.85,-0.9 | mission_spiralsnow  0.85,-0.9" },
		{ new Level { isClearSpiralSnowGame = true, spiralSnowCollectGoal = 5, isGetTypesGame = true, numToGet = new[] { 1, 1, 1 }, isSpecialJewelGame = true, specialJewels = new[] { 1 } },
			"mission_spiralsnow 5 -0.85,0.39 | block_red 1 0.85,0.39 | block_yellow 1 -0.85,-0.9 | block_green 1 0.85,-0.9" },
	};

	// One to four goal slots in the panel's fixed order and layout; goals past four get none.
	[Theory]
	[MemberData(nameof(Goals))]
	public void MissionSlotLayoutForOneToFourGoalsInItsOrder(Level level, string slots)
	{
		Kit.Reset();
		// Every case that is not a timer game becomes a 20-move game, so each level has a limit
		// when it starts.
		level.isMaxMovesGame = !level.isTimerGame;
		level.allowedMoves = 20;
		Start(level);
		var mm = Kit.Live<PlayOverlayHandler>().multiMission;
		Assert.Equal(slots, Slots(mm));
		Assert.Equal(level.isTimerGame, mm.scoreLabel.activeSelf);
	}

	[Fact]
	public void BoardBlocksFallAndWordEffectsShowInPlay()
	{
		Kit.Reset();
		var gm = Start(new Level { isMaxMovesGame = true, allowedMoves = 20, scoreToReach = new[] { 99999, 0, 0 } });
		// The piece above cell (4,0) is kept so it can be followed once the cell below it is
		// cleared.
		var piece = gm[4, 1].Piece;
		gm[4, 0].Hit();
		Engine.Run(0.05f);
		// Ownership passes to the lower cell at once, while the piece is still DROPPING. Its local
		// y counts down toward 0 in the new cell, so 0.05 seconds in it lies between 0.1 and 0.99.
		Assert.Equal((gm[4, 0], JPM_BLOCK_STATE.DROPPING), (piece.Owner, piece.Block.State));
		Assert.InRange(piece.GO.transform.localPosition.y, 0.1f, 0.99f);
		Engine.Run(1f);
		Assert.Equal((JPM_BLOCK_STATE.STABLE, 0f), (piece.Block.State, piece.GO.transform.localPosition.y));

		var word = BMPool.GetItem<WordEffect>("WordEffect", Kit.Live<PlayOverlayHandler>().effects);
		bool done = false;
		word.ShowWord(WORD_TYPE.GREAT, () => done = true);
		// GREAT shows the "tasty" sprite, starting fully transparent.
		Assert.Equal(("tasty", 0f), (word.image.spriteName, word.image.color.a));
		Engine.Run(0.8f);
		Assert.Equal((1f, Vector3.one), (word.image.color.a, word.image.transform.localScale));
		Engine.Run(0.35f);
		// By 1.15 seconds the word has faded out, risen 3 units and called the completion
		// callback.
		Assert.True(done && word.image.color.a == 0f && Near(Vector3.up * 3f, word.image.transform.localPosition));
		word.ShowWord(WORD_TYPE.BONUS);
		// BONUS uses the "fruits-party" sprite and also turns on the shine.
		Assert.Equal(("fruits-party", true), (word.image.spriteName, word.shineRoot.activeSelf));
	}

	[Fact]
	public void EffectsAndSmallPartsAnimateCountAndDraw()
	{
		Kit.Reset();
		// Saved active, as MatchAnimation instantiates them as they are.
		Kit.Register<ComboPrefab>("MatchAnimation/ComboPrefab").gameObject.SetActive(true);
		Kit.Register<CompletePrefab>("MatchAnimation/CompletePrefab").gameObject.SetActive(true);
		Kit.Register<ForkPrefab>("MatchAnimation/ForkPrefab").gameObject.SetActive(true);
		var match = new GameObject("Match").AddComponent<MatchAnimation>();
		// Each call instantiates one prefab under match. This is how the children are found with
		// GetComponentInChildren.
		match.Combo();
		match.Complete();
		match.Fork(Vector3.zero, new Vector3(2f, 3f, 0f));
		var combo = match.GetComponentInChildren<ComboPrefab>();
		var complete = match.GetComponentInChildren<CompletePrefab>();
		var fork = match.GetComponentInChildren<ForkPrefab>();
		// An animator is added to the ghost's sprite object before pooling, because Play runs an
		// animation on it.
		Kit.Register<GhostEffect>("GhostEffect").sprite.gameObject.AddComponent<tk2dSpriteAnimator>();
		var ghost = BMPool.GetItem<GhostEffect>("GhostEffect");
		ghost.Play();
		var gate = Prefab.Build<GateAnimation>("Gate", 3);
		gate.gameObject.SetActive(true);
		var button = Prefab.Build<ClearPopupButton>("Button");
		button.FadeIn(0.5f);
		// The button starts transparent and its collider off, so it cannot be tapped mid-fade. By
		// 0.75 seconds all its sprites are white.
		Assert.Equal((false, 0f), (button.buttonCollider.enabled, button.buttonSprite.color.a));

		Engine.Run(0.75f);
		Assert.Equal((1f, 1f), (combo.comboImg.color.a, complete.completeImg.color.a));
		Assert.True(Near(new Vector3(2f, 3f, 0f), fork.forkRoot.transform.position) && !fork.popEffect.activeSelf);
		Assert.Equal((Vector3.one * 2f, 1f), (ghost.transform.localScale, ghost.sprite.color.a));
		Assert.Equal((Color.white, Color.white, Color.white), (button.buttonSprite.color, button.textSprite.color, button.imageSprite.color));
		Engine.Run(0.4f);
		// The comparisons with null rely on Unity's overloaded equality, which reports destroyed
		// objects as null. The combo is gone by 1.15 seconds, the fork by 2.55 and the complete
		// prefab by 3.55.
		Assert.True(combo == null && fork.popEffect.activeSelf);
		Engine.Run(1.4f);
		Assert.True(fork == null && complete != null);
		Assert.Equal((Vector3.zero, 0f), (ghost.transform.localScale, ghost.sprite.color.a));
		// At 2.55 seconds the first gate is opaque and the third still clear, so the gates appear
		// one after another.
		Assert.Equal(1f, gate.gates[0].color.a, 2);
		Assert.Equal(0f, gate.gates[2].color.a);
		Engine.Run(1f);
		Assert.True(complete == null);

		var hand = Prefab.Build<HandIndicator>("Hand");
		hand.transform.localPosition = Vector3.up * 2f;
		hand.gameObject.SetActive(true);
		Engine.Run(0.3f);
		// The hand moves from y 2 to y 1 within 0.3 seconds. Showing follows whether its object is
		// active.
		Assert.True(Near(Vector3.up, hand.transform.localPosition) && hand.Showing);
		hand.gameObject.SetActive(false);
		Assert.False(hand.Showing);

		var elly = Prefab.Build<EllyAnimationManager>("Elly");
		var clips = elly.animator.gameObject.AddComponent<tk2dSpriteAnimation>();
		// The clips have no frames and run at 1 fps. Idle loops, while Dance and Wink play once.
		clips.clips = new[] { "Idle", "Dance", "Wink" }.Select(n => new tk2dSpriteAnimationClip { name = n, fps = 1f, wrapMode = n == "Idle" ? tk2dSpriteAnimationClip.WrapMode.Loop : tk2dSpriteAnimationClip.WrapMode.Once }).ToArray();
		elly.animator.Library = clips;
		elly.gameObject.SetActive(true);
		elly.StartAnimation();
		Assert.True(elly.animator.IsPlaying("Idle"));
		for (int i = 0; i < 3; i++)
		{
			// After each 10.25 seconds a Dance or Wink is playing. After 3.5 more seconds it has
			// returned to Idle.
			Engine.Run(10.25f);
			Assert.True(elly.animator.IsPlaying("Dance") || elly.animator.IsPlaying("Wink"));
		}
		Engine.Run(3.5f);
		Assert.True(elly.animator.IsPlaying("Idle"));

		var star = new GameObject("Star");
		// The star starts inactive so its lines can be assigned before the component's enable-time
		// code runs when the object is activated.
		star.SetActive(false);
		var effect = star.AddComponent<EffectStar>();
		effect.lines = Enumerable.Range(0, 3).Select(i => { var l = new GameObject("Line"); l.AddComponent<SpriteRenderer>(); return l; }).ToList();
		star.SetActive(true);
		effect.Act();
		// Act shows every line and puts the third at z -41; 0.2 seconds later all are hidden.
		Assert.True(effect.lines.All(l => l.renderer.enabled) && effect.lines[2].transform.localPosition.z == -41f);
		Engine.Run(0.2f);
		Assert.True(effect.lines.All(l => !l.renderer.enabled));

		var dash = new GameObject("Dash");
		dash.AddComponent<MeshRenderer>();
		var filter = dash.AddComponent<MeshFilter>();
		var bound = dash.AddComponent<DashBound>();
		bound.SetRect(new Rect(0f, 0f, 2f, 1f));
		Assert.NotEmpty(filter.sharedMesh.vertices);
		bound.SetBlockPositions(new[] { new Point(0, 0), new Point(1, 0) });
		Assert.NotEmpty(filter.sharedMesh.triangles);
		bound.AnimateTex();
		Engine.Run(0.25f);
		// The texture's x offset is -(Time.time % 1), so the dashes scroll one texture width per
		// second and wrap.
		Assert.Equal(-(Time.time % 1f), dash.renderer.sharedMaterial.GetTextureOffset("_MainTex").x, 4);

		var blocks = new GameObject("Blocks");
		Func<int[]> counts = () => new[] { IcePop.TotalCount, IcecreamCone.TotalCount, Mystery.TotalCount, YetiBall.TotalCount };
		// The counters are static and may hold values from earlier tests, so they are checked
		// against this baseline. Each rises by one on AddComponent and falls back when the object
		// is deactivated.
		var none = counts();
		blocks.AddComponent<IcePop>();
		blocks.AddComponent<IcecreamCone>();
		blocks.AddComponent<Mystery>();
		blocks.AddComponent<YetiBall>();
		Assert.Equal(none.Select(c => c + 1), counts());
		blocks.SetActive(false);
		Assert.Equal(none, counts());

		var curve = new GameObject("Curve").AddComponent<BezierCurve>();
		curve.Reset();
		curve.transform.position = new Vector3(10f, 0f, 0f);
		// Reset sets the default control points in local space. Moving the transform by 10 moves
		// the midpoint to 12.5, with direction +x.
		Assert.True(Near(new Vector3(12.5f, 0f, 0f), curve.GetPoint(0.5f)) && Near(Vector3.right, curve.GetDirection(0.5f)));
		// A t of 1.5 gives the end point, so t is clamped to 1.
		Assert.Equal(new Vector3(3f, 0f, 0f), Bezier.GetPoint(Vector3.zero, Vector3.one, new Vector3(3f, 0f, 0f), 1.5f));

		Kit.Register<FBFriendCard>("FBFriendCard");
		var card = BMPool.GetItem<FBFriendCard>("FBFriendCard");
		card.SetData(new FBUser { Name = "Ann" });
		Kit.Click(card, "OnClickSelf");
		card.UpdatePhoto(new Texture2D(80, 40));
		// A tap marks the card, and the photo sprite takes the 80-pixel texture width.
		Assert.Equal(("Ann", true, 80f), (card.nameLabel.text, card.mark.activeSelf, card.photoFrame.sprite.rect.width));
		BMPool.Abandon(card.gameObject);
		// Abandon returns the card to the pool. The next GetItem hands back the same instance with
		// its user and mark cleared.
		Assert.Same(card, BMPool.GetItem<FBFriendCard>("FBFriendCard"));
		Assert.True(card.User == null && !card.DidMark && !card.mark.activeSelf);
	}
}
