/*
 * Data loads on first access through Reload. If loading fails, data stays null and the next access
 * tries again.
 */
using Newtonsoft.Json;
using UnityEngine;

// Data of type T read from Resources "Data/<T>_<postfix>" (postfix A, B or C, kept in PlayerPrefs).
public static class DataContainer<T> where T : class
{
	private const string PostfixKey = "DataContainer.Postfix";
	private static T data;

	public static T Data
	{
		get
		{
			if (data == null)
			{
				Reload();
			}
			return data;
		}
	}

	public static string GetPostfix()
	{
		string postfix = PlayerPrefs.GetString(PostfixKey, "A");
		// Any other stored value falls back to "A".
		return (postfix == "B" || postfix == "C") ? postfix : "A";
	}

	public static void SetPostfix(string postfix)
	{
		// The new postfix only takes effect at the next Reload. Data keeps the loaded copy until
		// then.
		PlayerPrefs.SetString(PostfixKey, postfix);
		PlayerPrefs.Save();
	}

	public static void Reload()
	{
		string path = "Data/" + typeof(T).Name + "_" + GetPostfix();
		TextAsset asset = Resources.Load(path) as TextAsset;
		if (asset == null)
		{
			Debug.LogError("DataContainer.Reload : No data at " + path);
			return;
		}
		data = JsonConvert.DeserializeObject<T>(asset.text);
	}
}
