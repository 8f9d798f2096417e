// Stand-in for Unity's engine (UnityEngine): PlayerPrefs, Resources, TextAsset, Application and scene loading.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	// In memory; Save() writes to the file named by PLAYERPREFS_FILE (if set), which is read at first use.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs == null)
				{
					prefs = new Dictionary<string, object>();
					string file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
					if (!string.IsNullOrEmpty(file) && File.Exists(file))
					{
						foreach (string line in File.ReadAllLines(file))
						{
							string[] p = line.Split('\t');
							if (p.Length == 3)
							{
								string v = Regex.Unescape(p[2]);
								prefs[Regex.Unescape(p[1])] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : (object)v;
							}
						}
					}
				}
				return prefs;
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return Prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			object v;
			return Prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Prefs[key] = value;
		}

		public static void SetString(string key, string value)
		{
			Prefs[key] = value ?? "";
		}

		public static bool HasKey(string key)
		{
			return Prefs.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Prefs.Remove(key);
		}

		public static void DeleteAll()
		{
			Prefs.Clear();
		}

		public static void Save()
		{
			string file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
			if (string.IsNullOrEmpty(file))
			{
				return;
			}
			var lines = new List<string>();
			foreach (var kv in Prefs)
			{
				string kind = kv.Value is int ? "i" : "s";
				string v = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				lines.Add(kind + "\t" + Regex.Escape(kv.Key) + "\t" + Regex.Escape(v));
			}
			File.WriteAllLines(file, lines);
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text)
		{
			this.text = text;
		}

		public string text { get; private set; }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();

		// Host call: registers an asset under a path. A GameObject becomes a prefab asset: out of the scene, no lifecycle.
		public static void Register(string path, Object asset)
		{
			registry[path] = asset;
			GameObject go = asset as GameObject ?? (asset as Component)?.gameObject;
			if (go != null)
			{
				if (go.transform.parent != null)
				{
					go.transform.SetParent(null, false);
				}
				go.isAsset = true;
				go.Refresh();
			}
		}

		// A registered asset, else AppContext.BaseDirectory/Resources/<path>.* as a TextAsset, else null.
		public static Object Load(string path)
		{
			Object asset;
			if (registry.TryGetValue(path, out asset) && asset != null)
			{
				return asset;
			}
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(full);
			if (Directory.Exists(dir))
			{
				foreach (string file in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
				{
					return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(full) };
				}
			}
			return null;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path) as T;
		}
	}

	public static class Application
	{
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

		// Host call: the action builds the scene's objects when the scene is loaded.
		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
				return null;
			}
			var op = new AsyncOperation(name);
			Engine.loads.Add(op);
			return op;
		}

		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL: " + url);
		}

		// Destroys the scene's objects (not the DontDestroyOnLoad ones, not assets) and builds the new scene.
		internal static void Build(string name)
		{
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (!go.destroyed && go.transform.parent == null && !go.isAsset && !go.keepOnLoad)
				{
					Engine.DestroyNow(go);
				}
			}
			try
			{
				scenes[name]();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		internal static void Clear()
		{
			scenes.Clear();
		}
	}
}

namespace UnityEngine.SceneManagement
{
	// Two first-commit files import this namespace and use nothing of it.
	public static class SceneManager
	{
	}
}
