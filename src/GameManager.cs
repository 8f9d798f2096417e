using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Data;

// The match-3 game of the play scene: the 9x9 board built from the level, swaps, matches, falls
// and refills, combos, goals and the end of the game. It runs on the engine's frames; a tap on a
// cell is ClickPanel(Point).
public class GameManager : MonoBehaviour
{
	public const int COLOR_COUNT = 6;
	public const int BONUS_PER_MOVE = 100;
	private const float SWAP_TIME = 0.15f;
	private const float MATCH_TIME = 0.2f;

	// Exists for the overlay; the frog has no mechanics.
	public static Action<bool> OnEnableFrogJump;

	// Cell size in world units.
	public float Size = 1f;

	private static bool equipLiner;
	private static bool equipBomb;
	private static bool equipRainbow;

	// Place (x, y) at x + 9 * y.
	private readonly Board[] boards = new Board[81];
	private readonly List<Board> all = new List<Board>();
	private readonly List<Board> spawns = new List<Board>();
	private GameObject root;
	private PieceDefinition[] definitions;
	private JewelPiece jewel;
	private readonly LinePiece[] lines = new LinePiece[2];
	private BombPiece bomb;
	private RainbowPiece rainbow;
	private PlayOverlayHandler overlay;
	private int[] jewelRemain;
	private int[] specialRemain;
	private int yetiHealth;
	private Board selected;
	private Board swapA;
	private Board swapB;
	private bool resolving;
	private bool dirty;
	private int pendingHits;
	private int combo;

	public Level CurrentLevel { get; private set; }
	public JMF_GAMESTATE State { get; private set; }
	public int CountinueCount { get; set; }
	public int SpiralSnowCollectCount { get; private set; }
	public int Score { get; private set; }
	// Moves left (move levels) and seconds left (timer levels).
	public int Moves { get; private set; }
	public float RemainTime { get; private set; }

	// No shade mechanics: no shaded panel is ever on the board.
	public int ShadedCount
	{
		get { return 0; }
	}

	// True while a swap resolves or the board is not settled; taps are ignored meanwhile.
	public bool IsBusy
	{
		get { return resolving || dirty || pendingHits > 0; }
	}

	public IEnumerable<Board> Boards
	{
		get { return all; }
	}

	// How many of the level's scoreToReach the score has reached.
	public int Grade
	{
		get
		{
			int grade = 0;
			foreach (int s in CurrentLevel.scoreToReach ?? new int[0])
			{
				if (s > 0 && Score >= s)
				{
					grade++;
				}
			}
			return grade;
		}
	}

	public int YetiHealth
	{
		get { return yetiHealth; }
		set
		{
			if (yetiHealth == value)
			{
				return;
			}
			yetiHealth = value;
			JMFRelay.OnChangeYetiHealth?.Invoke(value);
			if (value <= 0 && State == JMF_GAMESTATE.PLAY)
			{
				dirty = true;
			}
		}
	}

	public Board this[Point pt]
	{
		get { return boards[pt.X + 9 * pt.Y]; }
	}

	public Board this[int x, int y]
	{
		get { return boards[x + 9 * y]; }
	}

	// The board at (x, y), null outside the 9x9.
	public Board GetBoard(int x, int y)
	{
		return x >= 0 && x < 9 && y >= 0 && y < 9 ? boards[x + 9 * y] : null;
	}

	// Boosters chosen before a game: the next StartGame turns one jewel into each.
	public static void EquipItems(bool liner, bool bomb, bool rainbow, bool fourth)
	{
		equipLiner = liner;
		equipBomb = bomb;
		equipRainbow = rainbow;
	}

	void Awake()
	{
		JMFUtils.GM = this;
		jewel = Ensure<JewelPiece>();
		bomb = Ensure<BombPiece>();
		rainbow = Ensure<RainbowPiece>();
		Ensure<SpiralSnowPiece>();
		foreach (LinePiece line in GetComponents<LinePiece>())
		{
			lines[line.vertical ? 1 : 0] = line;
		}
		for (int i = 0; i < 2; i++)
		{
			if (lines[i] == null)
			{
				lines[i] = gameObject.AddComponent<LinePiece>();
				lines[i].vertical = i == 1;
			}
		}
		definitions = GetComponents<PieceDefinition>();
	}

	T Ensure<T>() where T : PieceDefinition
	{
		foreach (PieceDefinition pd in GetComponents<PieceDefinition>())
		{
			if (pd.GetType() == typeof(T))
			{
				return (T)pd;
			}
		}
		return gameObject.AddComponent<T>();
	}

	#region Game
	// Builds the level's board, fills it, places the equipped boosters, raises OnGameReady, PLAY.
	public void StartGame(Level level)
	{
		JMFUtils.GM = this;
		StopAllCoroutines();
		Clear();
		CurrentLevel = level;
		Score = 0;
		combo = 0;
		CountinueCount = 0;
		SpiralSnowCollectCount = 0;
		selected = null;
		resolving = false;
		dirty = false;
		pendingHits = 0;
		Moves = level.allowedMoves;
		RemainTime = level.allowedTime;
		yetiHealth = level.yetiHealth;
		jewelRemain = Copy(level.numToGet, COLOR_COUNT);
		specialRemain = Copy(level.specialJewels, 9);
		Build(level);
		Fill();
		Equip();
		State = JMF_GAMESTATE.READY;
		JMFRelay.OnGameReady?.Invoke();
		State = JMF_GAMESTATE.PLAY;
	}

	// Ends the game without a result and removes the board (leaving the play scene).
	public void StopGame()
	{
		StopAllCoroutines();
		Clear();
		State = JMF_GAMESTATE.NONE;
	}

	public void Pause()
	{
		if (State == JMF_GAMESTATE.PLAY)
		{
			State = JMF_GAMESTATE.PAUSE;
		}
	}

	public void Resume()
	{
		if (State == JMF_GAMESTATE.PAUSE)
		{
			State = JMF_GAMESTATE.PLAY;
		}
	}

	public void AddExtraMoves(int count)
	{
		Moves += count;
	}

	public void AddExtraTimes(float seconds)
	{
		RemainTime += seconds;
	}

	// After a lost game: one more chance with five moves (or fifteen seconds).
	public void Continue()
	{
		if (State != JMF_GAMESTATE.GAMEOVER)
		{
			return;
		}
		CountinueCount++;
		if (CurrentLevel.isTimerGame)
		{
			AddExtraTimes(15f);
		}
		else
		{
			AddExtraMoves(5);
		}
		State = JMF_GAMESTATE.PLAY;
	}

	public void IncreaseSpiralSnow(GamePiece gp)
	{
		SpiralSnowCollectCount++;
		int remain = Mathf.Max(0, CurrentLevel.spiralSnowCollectGoal - SpiralSnowCollectCount);
		Fly(gp, "SpiralSnow", -1, () => JMFRelay.OnChangeRemainSpiralSnow?.Invoke(remain));
	}

	// A destroyed jewel of a wanted colour counts down and flies to its goal slot.
	public void CollectJewel(GamePiece gp)
	{
		int c = gp.ColorIndex;
		if (!CurrentLevel.isGetTypesGame || c < 0 || c >= jewelRemain.Length || jewelRemain[c] <= 0)
		{
			return;
		}
		int remain = --jewelRemain[c];
		Fly(gp, "Jewel", c, () => JMFRelay.OnCollectJewel?.Invoke(c, remain));
	}

	void CollectSpecial(GamePiece gp, SJ_COMBINE_TYPE type)
	{
		int i = (int)type;
		if (!CurrentLevel.isSpecialJewelGame || specialRemain[i] <= 0)
		{
			return;
		}
		int remain = --specialRemain[i];
		Fly(gp, "SpecialJewel", i, () => JMFRelay.OnCollectSpecialJewel?.Invoke(type, remain));
	}

	// Every goal of the level, and the first score to reach.
	public bool GoalsMet()
	{
		Level level = CurrentLevel;
		if ((level.isGetTypesGame && Array.Exists(jewelRemain, r => r > 0))
			|| (level.isSpecialJewelGame && Array.Exists(specialRemain, r => r > 0))
			|| (level.isClearSpiralSnowGame && SpiralSnowCollectCount < level.spiralSnowCollectGoal)
			|| (level.isYetiGame && yetiHealth > 0))
		{
			return false;
		}
		return level.scoreToReach == null || Score >= level.scoreToReach[0];
	}

	bool OutOfTurns()
	{
		if (CurrentLevel.isTimerGame)
		{
			return RemainTime <= 0f;
		}
		return (CurrentLevel.isMaxMovesGame || CurrentLevel.allowedMoves > 0) && Moves <= 0;
	}

	IEnumerator CoWin()
	{
		State = JMF_GAMESTATE.BONUS;
		JMFRelay.OnStartBonus?.Invoke();
		yield return new WaitForSeconds(0.5f);
		while (Moves > 0 && !CurrentLevel.isTimerGame)
		{
			Moves--;
			Score += BONUS_PER_MOVE;
			yield return new WaitForSeconds(0.1f);
		}
		State = JMF_GAMESTATE.GAMEOVER;
		JMFRelay.OnGameOver?.Invoke(true, Grade, Score);
	}

	void Lose()
	{
		State = JMF_GAMESTATE.GAMEOVER;
		JMFRelay.OnGameOver?.Invoke(false, 0, Score);
	}
	#endregion

	#region Board
	void Build(Level level)
	{
		root = new GameObject("Board");
		root.transform.parent = transform;
		root.transform.localPosition = Vector3.zero;
		List<YetiCave> caves = new List<YetiCave>();
		for (int row = 0; row < 9; row++)
		{
			for (int x = 0; x < 9; x++)
			{
				char c = level.layout != null && row < level.layout.Length && x < level.layout[row].Length ? level.layout[row][x] : '#';
				Board b = new Board(this, new Point(x, 8 - row));
				GameObject go = new GameObject("Cell" + x + "_" + b.PT.Y);
				go.transform.parent = root.transform;
				go.transform.position = b.Position;
				if (c == '.')
				{
					b.PND = go.AddComponent<EmptyPanel>();
				}
				else if (c == 'Y')
				{
					go.AddComponent<SpriteRenderer>();
					YetiCave cave = go.AddComponent<YetiCave>();
					caves.Add(cave);
					b.PND = cave;
				}
				else
				{
					b.PND = go.AddComponent<Panel>();
					b.Playable = true;
					b.Cell = go.AddComponent<JPMCell>();
					b.Cell.Board = b;
				}
				b.PND.Setup(b);
				boards[x + 9 * b.PT.Y] = b;
				all.Add(b);
			}
		}
		for (int x = 0; x < 9; x++)
		{
			Board last = null;
			for (int y = 0; y < 9; y++)
			{
				Board b = this[x, y];
				if (b.Playable)
				{
					b.Cell.Below = last != null ? last.Cell : null;
					b.Cell.Distance = last != null ? (y - last.PT.Y) * Size : 0f;
					last = b;
				}
			}
			if (last != null)
			{
				spawns.Add(last);
			}
		}
		for (int i = 0; i < caves.Count; i++)
		{
			caves[i].sprites = new Sprite[caves.Count];
			if (i == 0 && Resources.Load("Yeti") == null)
			{
				Debug.LogWarning("GameManager : no Yeti prefab, the cave stays empty.");
				continue;
			}
			caves[i].UpdatePanel(new CavePanel.Info { Index = i });
		}
	}

	void Clear()
	{
		if (Yeti.Current != null)
		{
			Yeti.Current.Recycle();
		}
		if (root != null)
		{
			root.SetActive(false);
			Destroy(root);
		}
		root = null;
		all.Clear();
		spawns.Clear();
		Array.Clear(boards, 0, boards.Length);
	}

	// Jewels with no ready-made line, and at least one swap that makes one.
	void Fill()
	{
		for (int tries = 0; tries < 20; tries++)
		{
			// Bottom row first: SafeColor looks at the cells left of and below b.
			for (int y = 0; y < 9; y++)
			{
				for (int x = 0; x < 9; x++)
				{
					if (this[x, y].Playable)
					{
						Replace(this[x, y], jewel, SafeColor(this[x, y]));
					}
				}
			}
			if (HasMove())
			{
				return;
			}
		}
	}

	int SafeColor(Board b)
	{
		List<int> colors = new List<int>();
		for (int c = 0; c < COLOR_COUNT; c++)
		{
			if (!Lines(b, c))
			{
				colors.Add(c);
			}
		}
		return colors.Count > 0 ? colors[UnityEngine.Random.Range(0, colors.Count)] : UnityEngine.Random.Range(0, COLOR_COUNT);
	}

	// Would a jewel of colour c at b make a line with the two before it (left or below)?
	bool Lines(Board b, int c)
	{
		int x = b.PT.X;
		int y = b.PT.Y;
		return (Color(GetBoard(x - 1, y)) == c && Color(GetBoard(x - 2, y)) == c)
			|| (Color(GetBoard(x, y - 1)) == c && Color(GetBoard(x, y - 2)) == c);
	}

	void Equip()
	{
		List<PieceDefinition> boosters = new List<PieceDefinition>();
		if (equipLiner)
		{
			boosters.Add(lines[UnityEngine.Random.Range(0, 2)]);
		}
		if (equipBomb)
		{
			boosters.Add(bomb);
		}
		if (equipRainbow)
		{
			boosters.Add(rainbow);
		}
		equipLiner = equipBomb = equipRainbow = false;
		List<Board> plain = all.FindAll(b => b.PD == jewel);
		foreach (PieceDefinition pd in boosters)
		{
			if (plain.Count == 0)
			{
				break;
			}
			Board b = plain[UnityEngine.Random.Range(0, plain.Count)];
			plain.Remove(b);
			Replace(b, pd, pd == rainbow ? -1 : b.ColorIndex);
		}
	}

	GamePiece CreatePiece(PieceDefinition pd, int color, Board b, float height)
	{
		GamePiece gp = new GamePiece();
		gp.PD = pd;
		gp.ColorIndex = color;
		gp.GO = (GameObject)Instantiate(pd.GetMold(color));
		gp.GO.name = pd.GetType().Name + color;
		gp.GO.transform.parent = b.Cell.transform;
		gp.GO.transform.localPosition = new Vector3(0f, height, 0f);
		gp.GO.SetActive(true);
		gp.Block = gp.GO.GetComponent<JPMBlock>();
		if (gp.Block == null)
		{
			gp.Block = gp.GO.AddComponent<JPMBlock>();
		}
		gp.Block.speed = 0f;
		if (pd is SpiralSnowPiece && gp.GO.GetComponent<SpiralSnow>() == null)
		{
			gp.GO.AddComponent<SpiralSnow>();
		}
		Place(gp, b);
		return gp;
	}

	void Place(GamePiece gp, Board b)
	{
		b.Piece = gp;
		gp.Owner = b;
		gp.Block.Cell = b.Cell;
		gp.GO.transform.parent = b.Cell.transform;
		gp.GO.transform.localPosition = Vector3.zero;
	}

	void Replace(Board b, PieceDefinition pd, int color)
	{
		if (b.Piece != null)
		{
			RemovePiece(b.Piece);
			b.Piece = null;
		}
		CreatePiece(pd, color, b, 0f);
	}

	void RemovePiece(GamePiece gp)
	{
		gp.GO.SetActive(false);
		Destroy(gp.GO);
	}

	// Fills every empty spawn cell (the top cell of each column) with a piece above it.
	void Refill()
	{
		foreach (Board b in spawns)
		{
			if (b.Piece == null)
			{
				PieceDefinition pd = jewel;
				foreach (PieceDefinition def in definitions)
				{
					PieceDefinition d = def.GetSpawnableDefinition(b.PT);
					if (d != null)
					{
						pd = d;
						break;
					}
				}
				CreatePiece(pd, pd.GetColorIndex(), b, Size);
			}
		}
	}

	// Every playable cell holds a piece at rest, and no delayed hit is waiting.
	bool Settled()
	{
		if (pendingHits > 0)
		{
			return false;
		}
		foreach (Board b in all)
		{
			if (b.Playable && (b.Piece == null || b.Piece.Block.State != JPM_BLOCK_STATE.STABLE))
			{
				return false;
			}
		}
		return true;
	}

	void Update()
	{
		if (root == null || CurrentLevel == null)
		{
			return;
		}
		if (State == JMF_GAMESTATE.PLAY && CurrentLevel.isTimerGame && RemainTime > 0f)
		{
			RemainTime = Mathf.Max(0f, RemainTime - Time.deltaTime);
		}
		Refill();
		// Bottom row first, so a piece that drops a row is not moved twice in one frame. Nothing
		// falls while an item's line of delayed hits sweeps on, so no piece slips out of the line.
		for (int y = 0; y < 9 && pendingHits == 0; y++)
		{
			for (int x = 0; x < 9; x++)
			{
				Board b = this[x, y];
				if (b.Playable && b.Piece != null)
				{
					b.Piece.Block.UpdateBlock();
				}
			}
		}
		if (State == JMF_GAMESTATE.PLAY && !resolving && (dirty || !Settled() || OutOfTurns()))
		{
			StartCoroutine(CoResolve());
		}
	}
	#endregion

	#region Input and moves
	// A tap on the cell at pt (what the cell's collider would deliver): raises OnClickPanel and
	// OnClickPiece; with no play item equipped in the overlay, a first tap selects a piece and a
	// tap on its neighbour swaps them.
	public void ClickPanel(Point pt)
	{
		Board b = GetBoard(pt.X, pt.Y);
		if (b == null || State != JMF_GAMESTATE.PLAY || IsBusy)
		{
			return;
		}
		PlayOverlayHandler ui = Overlay;
		GAME_ITEM equip = ui != null ? ui.equipment : GAME_ITEM.NONE;
		JMFRelay.OnClickPanel?.Invoke(pt);
		if (b.Piece != null)
		{
			JMFRelay.OnClickPiece?.Invoke(pt);
		}
		if ((equip != GAME_ITEM.NONE && equip != GAME_ITEM.SWAP) || !Swappable(b))
		{
			selected = null;
			return;
		}
		if (selected == null || selected == b || Mathf.Abs(selected.PT.X - pt.X) + Mathf.Abs(selected.PT.Y - pt.Y) != 1)
		{
			selected = selected == b ? null : b;
			return;
		}
		Board a = selected;
		selected = null;
		StartCoroutine(CoSwap(a, b, equip == GAME_ITEM.SWAP));
	}

	// A swap of neighbours that makes a line (or sets off special pieces), if the board has one.
	public bool FindSwap(out Point a, out Point b)
	{
		foreach (Board x in all)
		{
			foreach (Board y in new Board[] { x[JMF_DIRECTION.RIGHT], x[JMF_DIRECTION.UP] })
			{
				if (Swappable(x) && Swappable(y) && (SpecialSwap(x, y) || SwapMatches(x, y)))
				{
					a = x.PT;
					b = y.PT;
					return true;
				}
			}
		}
		a = b = new Point();
		return false;
	}

	public bool HasMove()
	{
		Point a, b;
		return FindSwap(out a, out b);
	}

	bool Swappable(Board b)
	{
		return b != null && b.Playable && b.Piece != null && !b.Piece.Destroyed && !b.PD.IsBlocker;
	}

	bool SpecialSwap(Board a, Board b)
	{
		return a.PD is RainbowPiece || b.PD is RainbowPiece || (a.PD.IsSpecial && b.PD.IsSpecial);
	}

	bool SwapMatches(Board a, Board b)
	{
		GamePiece p = a.Piece;
		a.Piece = b.Piece;
		b.Piece = p;
		bool match = MatchAt(a) || MatchAt(b);
		b.Piece = a.Piece;
		a.Piece = p;
		return match;
	}

	void Exchange(Board a, Board b)
	{
		GamePiece p = a.Piece;
		Place(b.Piece, a);
		Place(p, b);
	}

	IEnumerator CoSwap(Board a, Board b, bool free)
	{
		resolving = true;
		Exchange(a, b);
		BMSoundHelper.Play("swap");
		yield return new WaitForSeconds(SWAP_TIME);
		bool special = SpecialSwap(a, b);
		if (!special && !MatchAt(a) && !MatchAt(b) && !free)
		{
			Exchange(a, b);
			yield return new WaitForSeconds(SWAP_TIME);
			resolving = false;
			yield break;
		}
		if (free)
		{
			if (Overlay != null)
			{
				Overlay.UseSwapJewel();
			}
		}
		else
		{
			if (!CurrentLevel.isTimerGame)
			{
				Moves--;
			}
			JMFRelay.OnPlayerMove?.Invoke();
		}
		swapA = a;
		swapB = b;
		if (special)
		{
			SetOff(a, b);
		}
		yield return StartCoroutine(CoResolve());
	}

	// A rainbow swapped clears the other piece's colour; two specials swapped count as their
	// combination and both go off.
	void SetOff(Board a, Board b)
	{
		GamePiece pa = a.Piece;
		GamePiece pb = b.Piece;
		if (pa.PD.IsSpecial && pb.PD.IsSpecial)
		{
			CollectSpecial(pa, Combine(pa.PD, pb.PD));
			pa.Counted = pb.Counted = true;
		}
		pa.TargetColor = pb.ColorIndex;
		pb.TargetColor = pa.ColorIndex;
		if (pa.PD is RainbowPiece && pb.PD is RainbowPiece)
		{
			foreach (Board x in all)
			{
				HitBoard(x, false);
			}
		}
		HitBoard(a, true);
		HitBoard(b, true);
	}

	static SJ_COMBINE_TYPE Combine(PieceDefinition p, PieceDefinition q)
	{
		int a = Kind(p);
		int b = Kind(q);
		switch (Mathf.Min(a, b) * 3 + Mathf.Max(a, b))
		{
			case 0:
				return SJ_COMBINE_TYPE.LL;
			case 1:
				return SJ_COMBINE_TYPE.LB;
			case 2:
				return SJ_COMBINE_TYPE.LR;
			case 4:
				return SJ_COMBINE_TYPE.BB;
			case 5:
				return SJ_COMBINE_TYPE.BR;
			default:
				return SJ_COMBINE_TYPE.RR;
		}
	}

	// 0 line, 1 bomb, 2 rainbow.
	static int Kind(PieceDefinition pd)
	{
		return pd is LinePiece ? 0 : pd is BombPiece ? 1 : 2;
	}
	#endregion

	#region Resolution
	// Lines go, pieces fall and refill, again while new lines form (each round one combo); then
	// OnFinishCombo, OnBoardStable, a shuffle when no swap is left, and the end of the game when
	// the goals are met or the moves (time) are out.
	IEnumerator CoResolve()
	{
		resolving = true;
		combo = 0;
		while (true)
		{
			while (!Settled())
			{
				yield return null;
			}
			dirty = false;
			if (!DestroyMatches())
			{
				break;
			}
			yield return new WaitForSeconds(MATCH_TIME);
		}
		JMFRelay.OnFinishCombo?.Invoke(combo);
		JMFRelay.OnBoardStable?.Invoke();
		combo = 0;
		swapA = swapB = null;
		if (!HasMove())
		{
			Shuffle();
			JMFRelay.OnShuffle?.Invoke();
		}
		while (State == JMF_GAMESTATE.PAUSE)
		{
			yield return null;
		}
		if (State == JMF_GAMESTATE.PLAY && !GoalsMet() && OutOfTurns())
		{
			// Yeti balls and collected items still in the air land first.
			yield return new WaitForSeconds(0.7f);
			while (State == JMF_GAMESTATE.PAUSE)
			{
				yield return null;
			}
		}
		resolving = false;
		if (State == JMF_GAMESTATE.PLAY && GoalsMet())
		{
			resolving = true;
			yield return StartCoroutine(CoWin());
			resolving = false;
		}
		else if (State == JMF_GAMESTATE.PLAY && OutOfTurns())
		{
			Lose();
		}
	}

	// Colour of a jewel that can line up, else -1.
	int Color(Board b)
	{
		return b != null && b.Piece != null && !b.Piece.Destroyed && b.PD.IsJewel ? b.ColorIndex : -1;
	}

	int Run(Board b, int dx, int dy, int c)
	{
		int n = 0;
		for (Board o = GetBoard(b.PT.X + dx, b.PT.Y + dy); o != null && Color(o) == c; o = GetBoard(o.PT.X + dx, o.PT.Y + dy))
		{
			n++;
		}
		return n;
	}

	bool MatchAt(Board b)
	{
		int c = Color(b);
		return c >= 0 && (Run(b, -1, 0, c) + Run(b, 1, 0, c) >= 2 || Run(b, 0, -1, c) + Run(b, 0, 1, c) >= 2);
	}

	// Hits every line of three or more; a line of four leaves a line piece, five a rainbow, two
	// lines crossing a bomb. Blockers beside a line break too.
	bool DestroyMatches()
	{
		List<List<Board>> runs = new List<List<Board>>();
		List<bool> across = new List<bool>();
		for (int n = 0; n < 9; n++)
		{
			for (int d = 0; d < 2; d++)
			{
				List<Board> run = new List<Board>();
				for (int i = 0; i <= 9; i++)
				{
					Board b = i == 9 ? null : d == 0 ? this[i, n] : this[n, i];
					int c = Color(b);
					if (run.Count > 0 && c != Color(run[0]))
					{
						if (run.Count >= 3)
						{
							runs.Add(run);
							across.Add(d == 0);
						}
						run = new List<Board>();
					}
					if (c >= 0)
					{
						run.Add(b);
					}
				}
			}
		}
		if (runs.Count == 0)
		{
			return false;
		}
		combo++;
		BMSoundHelper.Play("combo" + Mathf.Min(combo, 5));
		List<Board> pivots = new List<Board>();
		List<PieceDefinition> made = new List<PieceDefinition>();
		List<int> colors = new List<int>();
		bool[] used = new bool[runs.Count];
		HashSet<Board> matched = new HashSet<Board>();
		for (int r = 0; r < runs.Count; r++)
		{
			foreach (Board b in runs[r])
			{
				if (!matched.Add(b) && !used[r])
				{
					for (int o = 0; o < runs.Count; o++)
					{
						used[o] |= runs[o].Contains(b);
					}
					pivots.Add(b);
					made.Add(bomb);
					colors.Add(b.ColorIndex);
				}
			}
		}
		for (int r = 0; r < runs.Count; r++)
		{
			List<Board> run = runs[r];
			if (used[r] || run.Count < 4)
			{
				continue;
			}
			Board pivot = run.Contains(swapA) ? swapA : run.Contains(swapB) ? swapB : run[run.Count / 2];
			pivots.Add(pivot);
			made.Add(run.Count >= 5 ? (PieceDefinition)rainbow : lines[across[r] ? 1 : 0]);
			colors.Add(run.Count >= 5 ? -1 : pivot.ColorIndex);
		}
		foreach (Board b in matched)
		{
			HitBoard(b, true);
		}
		foreach (Board b in matched)
		{
			foreach (JMF_DIRECTION d in new JMF_DIRECTION[] { JMF_DIRECTION.UP, JMF_DIRECTION.DOWN, JMF_DIRECTION.LEFT, JMF_DIRECTION.RIGHT })
			{
				Board n = b[d];
				if (n != null && n.Piece != null && n.PD.IsBlocker)
				{
					HitBoard(n, true);
				}
			}
		}
		for (int i = 0; i < pivots.Count; i++)
		{
			if (pivots[i].Piece == null)
			{
				CreatePiece(made[i], colors[i], pivots[i], 0f);
			}
		}
		return true;
	}

	// Destroys the piece at b: its score, its goals, its effect.
	public void HitBoard(Board b, bool byMatch)
	{
		if (b == null || b.Piece == null || b.Piece.Destroyed || State == JMF_GAMESTATE.NONE)
		{
			return;
		}
		GamePiece gp = b.Piece;
		gp.Destroyed = true;
		dirty = true;
		Score += gp.PD.Destroy(gp, byMatch);
		if (gp.PD.IsSpecial && !gp.Counted)
		{
			CollectSpecial(gp, gp.PD is LinePiece ? SJ_COMBINE_TYPE.L : gp.PD is BombPiece ? SJ_COMBINE_TYPE.B : SJ_COMBINE_TYPE.R);
		}
		b.Piece = null;
		RemovePiece(gp);
		gp.PD.Trigger(gp);
	}

	public void HitLater(Board b, float delay)
	{
		StartCoroutine(CoHit(b, delay));
	}

	IEnumerator CoHit(Board b, float delay)
	{
		pendingHits++;
		yield return new WaitForSeconds(delay);
		pendingHits--;
		HitBoard(b, false);
	}

	// The colour most jewels on the board have.
	public int CommonColor()
	{
		int[] count = new int[COLOR_COUNT];
		int best = 0;
		foreach (Board b in all)
		{
			int c = Color(b);
			if (c >= 0 && c < COLOR_COUNT && ++count[c] > count[best])
			{
				best = c;
			}
		}
		return best;
	}

	// Moves the swappable pieces around until no line is ready-made and a swap makes one.
	void Shuffle()
	{
		List<Board> cells = all.FindAll(Swappable);
		List<GamePiece> pieces = cells.ConvertAll(b => b.Piece);
		for (int tries = 0; tries < 100; tries++)
		{
			int next = 0;
			BMTool.ExecuteForEachRandomIndex(0, pieces.Count - 1, i =>
			{
				Place(pieces[i], cells[next++]);
				return true;
			});
			if (!all.Exists(MatchAt) && HasMove())
			{
				return;
			}
		}
		// No order of these pieces works: the plain jewels get new colours instead.
		cells.Sort((p, q) => p.PT.Y != q.PT.Y ? p.PT.Y - q.PT.Y : p.PT.X - q.PT.X);
		for (int tries = 0; tries < 20 && !HasMove(); tries++)
		{
			foreach (Board b in cells.FindAll(c => c.PD == jewel))
			{
				Replace(b, jewel, SafeColor(b));
			}
		}
	}
	#endregion

	#region Helpers
	PlayOverlayHandler Overlay
	{
		get
		{
			if (overlay == null || !overlay.gameObject.activeInHierarchy)
			{
				overlay = FindObjectOfType<PlayOverlayHandler>();
			}
			return overlay;
		}
	}

	// A copy of the piece flies to its goal slot in the overlay; done follows (at once without one).
	void Fly(GamePiece gp, string kind, int index, Action done)
	{
		PlayOverlayHandler ui = Overlay;
		if (ui == null || Scene.SceneCamera == null)
		{
			done();
			return;
		}
		GameObject go = (GameObject)Instantiate(gp.PD.GetMold(gp.ColorIndex));
		go.name = kind;
		go.transform.parent = root.transform;
		go.transform.position = gp.Position;
		go.SetActive(true);
		ui.AnimateGainMissionItem(new object[] { go, kind, index }, done);
	}

	// A pooled effect, or null when no prefab of that name is registered.
	public T GetEffect<T>(string name) where T : Component
	{
		return Resources.Load(name) != null ? BMPool.GetItem<T>(name, transform) : null;
	}

	static int[] Copy(int[] values, int length)
	{
		int[] copy = new int[length];
		if (values != null)
		{
			Array.Copy(values, copy, Mathf.Min(length, values.Length));
		}
		return copy;
	}
	#endregion
}
