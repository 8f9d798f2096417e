/*
 * Reads the SFX and BGM switches from PlayerPrefs and tracks the name and playing flag of the
 * background track. PlayBGM and StopBGM update that shared state, and CurrentBGM and IsPlaying
 * read it.
 */
using UnityEngine;

// Sound switches (PlayerPrefs, default on) and the current background track. There are no audio
// files: each sound played is logged.
public static class BMSoundHelper
{
	private static string currentBGM = string.Empty;
	private static bool bgmPlaying;

	public static bool EnableSFX
	{
		// A missing key reads as 1, so both switches start on.
		get { return PlayerPrefs.GetInt("EnableSFX", 1) != 0; }
		set
		{
			PlayerPrefs.SetInt("EnableSFX", value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	public static bool EnableBGM
	{
		get { return PlayerPrefs.GetInt("EnableBGM", 1) != 0; }
		set
		{
			PlayerPrefs.SetInt("EnableBGM", value ? 1 : 0);
			PlayerPrefs.Save();
			if (!value)
			{
				// Turning BGM off stops the track at once; turning it on does not restart it.
				StopBGM(0f, false, 0f);
			}
		}
	}

	public static string CurrentBGM
	{
		get { return currentBGM; }
	}

	public static void Play(string name, bool loop = false, float volume = 1f)
	{
		if (!EnableSFX)
		{
			return;
		}
		Debug.Log("SFX " + name);
	}

	public static void PlayBGM(string name, float interval = 0f, bool loop = true, bool replay = false)
	{
		// If "menu" is already playing, PlayBGM("menu") does nothing unless replay is true, while
		// PlayBGM("game") switches tracks.
		if (!EnableBGM || (!replay && bgmPlaying && currentBGM == name))
		{
			return;
		}
		currentBGM = name;
		bgmPlaying = true;
		Debug.Log("BGM play " + name);
	}

	public static void StopBGM(float interval, bool fade, float time)
	{
		if (!bgmPlaying)
		{
			return;
		}
		bgmPlaying = false;
		Debug.Log("BGM stop " + currentBGM);
	}

	public static bool IsPlaying(string name)
	{
		return bgmPlaying && currentBGM == name;
	}
}
