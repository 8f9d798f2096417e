using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Extension methods the game calls: fades of whole object trees (tk2d sprites and texts), blink,
// pop-in, z only, and a counting number.
public static class Extensions
{
	public static void FadeInRecursively(this GameObject go, float duration, float alpha, Action callback)
	{
		TaskManager.StartCoroutine(CoFade(go, Faders(go, 0f, alpha), duration, false, callback));
	}

	public static void FadeOutRecursively(this GameObject go, float duration, bool deactivate, Action callback)
	{
		TaskManager.StartCoroutine(CoFade(go, Faders(go, -1f, 0f), duration, deactivate, callback));
	}

	// Alpha goes down and up again every interval while the object stays shown.
	public static void Blink(this GameObject go, float interval)
	{
		TaskManager.StartCoroutine(CoBlink(go, Faders(go, -1f, 0f), interval));
	}

	// Shows the object growing from nothing while it fades in.
	public static void PopupFadeIn(this GameObject go, float duration)
	{
		go.SetActive(true);
		List<Action<float>> faders = Faders(go, 0f, -1f);
		Transform tf = go.transform;
		Vector3 size = tf.localScale;
		faders.Add(k => tf.localScale = size * EaseOutBack(k));
		TaskManager.StartCoroutine(CoFade(go, faders, duration, false, null));
	}

	public static void SetLocalPositionZ(this Transform tf, float z)
	{
		Vector3 pos = tf.localPosition;
		pos.z = z;
		tf.localPosition = pos;
	}

	// Counts the shown number (as "#,###0") up or down to value over duration.
	public static void IncreaseNumberWithAnimation(this tk2dTextMesh text, int value, float duration, Action callback)
	{
		int from = 0;
		string digits = new string(Array.FindAll(text.text.ToCharArray(), char.IsDigit));
		int.TryParse(digits, out from);
		TaskManager.StartCoroutine(CoFade(text.gameObject, new List<Action<float>>
		{
			k =>
			{
				text.text = string.Format("{0:#,###0}", Mathf.RoundToInt(Mathf.Lerp(from, value, k)));
				text.Commit();
			}
		}, duration, false, callback));
	}

	public static float EaseOutBack(float k)
	{
		k -= 1f;
		return 1f + k * k * (2.70158f * k + 1.70158f);
	}

	// One setter a colored part: alpha from (its own when < 0) to (its own when < 0) by k in 0..1.
	private static List<Action<float>> Faders(GameObject go, float from, float to)
	{
		List<Action<float>> list = new List<Action<float>>();
		foreach (tk2dBaseSprite sprite in go.GetComponentsInChildren<tk2dBaseSprite>(true))
		{
			tk2dBaseSprite s = sprite;
			Color c = s.color;
			float a0 = from < 0f ? c.a : from, a1 = to < 0f ? c.a : to;
			list.Add(k =>
			{
				c.a = Mathf.Lerp(a0, a1, k);
				s.color = c;
			});
		}
		foreach (tk2dTextMesh mesh in go.GetComponentsInChildren<tk2dTextMesh>(true))
		{
			tk2dTextMesh m = mesh;
			Color c = m.color;
			float a0 = from < 0f ? c.a : from, a1 = to < 0f ? c.a : to;
			list.Add(k =>
			{
				c.a = Mathf.Lerp(a0, a1, k);
				m.color = c;
				m.Commit();
			});
		}
		return list;
	}

	private static void Apply(List<Action<float>> faders, float k)
	{
		foreach (Action<float> f in faders)
		{
			f(k);
		}
	}

	private static IEnumerator CoFade(GameObject go, List<Action<float>> faders, float duration, bool deactivate, Action callback)
	{
		for (float t = 0f; t < duration && go != null; t += Time.deltaTime)
		{
			Apply(faders, t / duration);
			yield return null;
		}
		if (go == null)
		{
			yield break;
		}
		Apply(faders, 1f);
		if (deactivate)
		{
			go.SetActive(false);
		}
		if (callback != null)
		{
			callback();
		}
	}

	private static IEnumerator CoBlink(GameObject go, List<Action<float>> faders, float interval)
	{
		for (float t = 0f; go != null && go.activeInHierarchy; t += Time.deltaTime)
		{
			float k = Mathf.Repeat(t / interval, 2f);
			Apply(faders, k > 1f ? 2f - k : k);
			yield return null;
		}
		if (go != null)
		{
			Apply(faders, 0f);
		}
	}
}
