using System.Collections.Generic;
using Newtonsoft.Json;

namespace Data
{
	/// <summary>
	/// A group of levels of a theme, gated by total stars, paying coins once when finished.
	/// </summary>
	public class Episode
	{
		public class Record
		{
			public bool IsOpened;
			public bool GainedReward;
		}

		public int requireStarCount;
		public int rewardCoin;
		public List<Level> levels;

		[JsonIgnore]
		public int Index;
		[JsonIgnore]
		public Theme theme;
		[JsonIgnore]
		public Record record = new Record();

		internal string Key
		{
			get { return "Episode_" + theme.Index + "_" + Index; }
		}

		public void SaveContext()
		{
			Root.Save(Key, record);
		}
	}
}
