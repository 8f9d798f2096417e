using System;
using Newtonsoft.Json;

namespace Data
{
	/// <summary>
	/// A level: goal data from the data set's JSON, and the player's record from PlayerPrefs.
	/// </summary>
	public class Level
	{
		public class Record
		{
			public bool Cleared;
			public int Grade;
			public int Score;
		}

		public LEVEL_TYPE Type;
		// 9 rows of 9 chars, top row first: '#' cell, '.' no cell, 'Y' yeti cave; null = all cells.
		public string[] layout;
		public bool isMaxMovesGame;
		public int allowedMoves;
		public bool isTimerGame;
		public float allowedTime;
		// Star thresholds; [0] clears the level.
		public int[] scoreToReach;
		public bool isGetTypesGame;
		// Count per jewel colour (6).
		public int[] numToGet;
		public bool isSpecialJewelGame;
		// Count per SJ_COMBINE_TYPE (9).
		public int[] specialJewels;
		public bool isYetiGame;
		public int yetiHealth;
		// Which YETI_ATTACK_BLOCK_TYPE (10) hit the yeti when destroyed.
		public bool[] yetiAttackBlocks;
		public bool isClearSpiralSnowGame;
		public int spiralSnowCollectGoal;
		public bool enableSpiralSnow;
		public int movePerSpiralSnow;
		public int minSpiralSnowCount;
		public int maxSpiralSnowCount;
		public int spiralSnowSpawnCountPerMove;
		public bool isTreasureGame;
		public int icePop;
		public int icecreamCone;
		public bool isPenguinGame;
		public int numberOfPenguin;
		public bool isClearShadedGame;
		public int ShadeCount;
		public bool isClearChocolateGame;
		public int SnowmanCount;
		public bool isClearCageGame;
		public int CageCount;
		public bool isClearSnowGame;
		public int SnowCount;

		[JsonIgnore]
		public int Index;
		[JsonIgnore]
		public Theme theme;
		[JsonIgnore]
		public Episode episode;
		[JsonIgnore]
		public Level Next;
		[JsonIgnore]
		public Record record = new Record();
		private Level prev;

		public int GlobalIndex
		{
			get { return theme.baseIndex + Index + 1; }
		}

		/// <summary>
		/// The very first level, or the one after a cleared level (across themes).
		/// </summary>
		public bool Opened
		{
			get { return prev == null || prev.record.Cleared; }
		}

		private string Key
		{
			get { return "Level_" + theme.Index + "_" + Index; }
		}

		internal void Link(Theme theme, Episode episode, int index, Level prev)
		{
			this.theme = theme;
			this.episode = episode;
			this.Index = index;
			this.prev = prev;
			if (prev != null)
			{
				prev.Next = this;
			}
			Array.Resize(ref scoreToReach, 3);
			Array.Resize(ref numToGet, 6);
			Array.Resize(ref specialJewels, 9);
			Array.Resize(ref yetiAttackBlocks, 10);
			record = Root.Load<Record>(Key);
		}

		/// <summary>
		/// Saves the record; clearing a theme's last level opens the next theme.
		/// </summary>
		public void SaveContext()
		{
			Root.Save(Key, record);
			if (record.Cleared && Next != null && !Next.theme.record.IsOpened)
			{
				Next.theme.record.IsOpened = true;
				Next.theme.SaveContext();
			}
		}
	}
}
