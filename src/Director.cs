using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using PriveLio.Diagnostics;

// The boot component of the Unity scene "Play": loads the data, enters "MainScene", and routes the
// escape key to the top popup, else to the current scene.
public class Director : MonoBehaviour
{
	// Set when the ClearPopup asked for an ad.
	public static bool ADClearPopup;

	private void Start()
	{
		Data.Root root = DataContainer<Data.Root>.Data;
		if (root != null)
		{
			root.Initialize();
		}
		Scene.ChangeTo("MainScene");
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			GameObject front = Scene.Front();
			if (front != null)
			{
				front.SendMessage("OnEscape", null, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	// Asserts that every public field of a UnityEngine.Object type is assigned.
	public static void InspectPublicField(object obj)
	{
		foreach (FieldInfo field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType))
			{
				Debugger.Assert((UnityEngine.Object)field.GetValue(obj) != null, obj.GetType().Name + "." + field.Name + " is not assigned.");
			}
		}
	}

	// The share reward is given once a day: "lastShare" missing, unreadable or of an earlier day.
	public static bool EnableRewardOfShare()
	{
		DateTime last;
		return !DateTime.TryParse(PlayerPrefs.GetString("lastShare", string.Empty), out last) || last.Date < DateTime.Now.Date;
	}

	// The daily spin is free once a day: "DAILY_SPIN_TIME" (yyyyMMddHHmmss) missing or of an earlier day.
	public static bool IsAvailableDailySpin()
	{
		DateTime last;
		return !DateTime.TryParseExact(PlayerPrefs.GetString("DAILY_SPIN_TIME", string.Empty), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out last) || last.Date < DateTime.Now.Date;
	}

	// Hands the message to the device's share sheet; callback gets whether it was shared.
	public static void Share(string msg, RenderTextureCamera capture = null, Action<bool> callback = null)
	{
		PriveLio.Share.Post(msg, callback);
	}
}
