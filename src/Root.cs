using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Data
{
	/// <summary>
	/// A data set (Resources/Data/Root_X.json): the themes, linked by Initialize, with the records
	/// of the player kept in PlayerPrefs as JSON under "GameData", "Theme_t", "Episode_t_e" and
	/// "Level_t_i".
	/// </summary>
	public class Root
	{
		public class GameData
		{
			public class Record
			{
				public int ADFreeDailyExposeCount;
				public int ADFreeTotalExposeCount;
				public int BestCombo;
				public bool Liked;
				public bool Rated;
				public bool MoveUnlocked;
				public bool HammerUnlocked;
				public bool HMissileUnlocked;
				public bool VMissileUnlocked;
				public bool LinerUnlocked;
				public bool BombUnlocked;
				public bool RainbowUnlocked;
				// No clear unlocks these two, so they are open from the start.
				public bool CrossUnlocked = true;
				public bool SwapUnlocked = true;

				// The time item is the move item's timer form ("timer_or_move").
				[JsonIgnore]
				public bool TimeUnlocked
				{
					get { return MoveUnlocked; }
				}
			}

			public Record record = new Record();

			public void SaveContext()
			{
				Save("GameData", record);
			}
		}

		public Theme[] themes;

		[JsonIgnore]
		public Theme currentTheme;
		[JsonIgnore]
		public GameData gameData = new GameData();

		public int TotalStarCount
		{
			get
			{
				int count = 0;
				foreach (Theme theme in themes)
				{
					foreach (Level level in theme.levels)
					{
						count += level.record.Grade;
					}
				}
				return count;
			}
		}

		// The level's own episode (the level knows it since Initialize).
		public Episode GetEpisode(Theme theme, Level level)
		{
			return level.episode;
		}

		/// <summary>
		/// Links themes, episodes and levels (indices, baseIndex, Next, parents) and loads the
		/// records. The first theme is always opened.
		/// </summary>
		public void Initialize()
		{
			int baseIndex = 0;
			Level prev = null;
			for (int t = 0; t < themes.Length; t++)
			{
				Theme theme = themes[t];
				theme.Index = t;
				theme.baseIndex = baseIndex;
				theme.Next = (t + 1 < themes.Length) ? themes[t + 1] : null;
				List<Level> levels = new List<Level>();
				for (int e = 0; e < theme.episodes.Length; e++)
				{
					Episode episode = theme.episodes[e];
					episode.Index = e;
					episode.theme = theme;
					episode.record = Load<Episode.Record>(episode.Key);
					foreach (Level level in episode.levels)
					{
						level.Link(theme, episode, levels.Count, prev);
						levels.Add(level);
						prev = level;
					}
				}
				theme.levels = levels.ToArray();
				baseIndex += levels.Count;
				theme.record = Load<Theme.Record>(theme.Key);
				theme.record.IsOpened |= t == 0;
			}
			gameData.record = Load<GameData.Record>("GameData");
			if (currentTheme == null)
			{
				currentTheme = themes[0];
			}
		}

		internal static void Save(string key, object record)
		{
			PlayerPrefs.SetString(key, JsonConvert.SerializeObject(record));
			PlayerPrefs.Save();
		}

		internal static T Load<T>(string key) where T : new()
		{
			string text = PlayerPrefs.GetString(key, string.Empty);
			try
			{
				T record = JsonConvert.DeserializeObject<T>(text);
				return (record != null) ? record : new T();
			}
			catch (JsonException)
			{
				return new T();
			}
		}
	}
}
