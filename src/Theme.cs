using Newtonsoft.Json;

namespace Data
{
	/// <summary>
	/// One world map: its episodes, and all their levels in order.
	/// </summary>
	public class Theme
	{
		public class Record
		{
			public bool IsOpened;
		}

		public Episode[] episodes;

		[JsonIgnore]
		public int Index;
		// Levels in the themes before this one.
		[JsonIgnore]
		public int baseIndex;
		[JsonIgnore]
		public Level[] levels;
		[JsonIgnore]
		public Theme Next;
		[JsonIgnore]
		public Record record = new Record();

		internal string Key
		{
			get { return "Theme_" + Index; }
		}

		public void SaveContext()
		{
			Root.Save(Key, record);
		}
	}
}
