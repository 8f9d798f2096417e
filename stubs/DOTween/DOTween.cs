// Stand-in for DOTween (DG.Tweening): small working tween engine driven by the stand-in frame loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Surrogates;
using UnityEngine;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();

	public delegate void DOSetter<in T>(T pNewValue);

	// The updater component: one hidden GameObject, re-created after the engine destroyed it.
	public class DOTweenComponent : MonoBehaviour
	{
		private void Update()
		{
			DOTween.Step(Time.deltaTime);
		}
	}
}

namespace DG.Tweening.Core.Surrogates
{
	public struct ColorWrapper
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public static implicit operator Color(ColorWrapper v)
		{
			return new Color(v.r, v.g, v.b, v.a);
		}

		public static implicit operator ColorWrapper(Color v)
		{
			return new ColorWrapper { r = v.r, g = v.g, b = v.b, a = v.a };
		}
	}
}

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease
	{
		InQuad,
		OutQuad,
		InOutCubic,
		InOutQuart
	}

	public static class DOTween
	{
		private static readonly List<Tween> tweens = new List<Tween>();
		private static DOTweenComponent updater;

		public static Tweener To(DOGetter<ColorWrapper> getter, DOSetter<ColorWrapper> setter, ColorWrapper endValue, float duration)
		{
			return Tweener.Make<Color>(null, () => getter(), v => setter(v), endValue, duration, (x, y, e) =>
				new Color(x.r + (y.r - x.r) * e, x.g + (y.g - x.g) * e, x.b + (y.b - x.b) * e, x.a + (y.a - x.a) * e));
		}

		public static Sequence Sequence()
		{
			return Add(new Sequence());
		}

		// Completes (end values, OnComplete) and kills the top-level tweens with this id.
		public static int Complete(object targetOrId)
		{
			int n = 0;
			foreach (Tween t in Live().ToArray())
			{
				// This matches only the id set through SetId. DOTween itself also matches a
				// tween's target, so passing the Transform of a DOScale or DOMove tween completes
				// nothing here unless that Transform was also given as its id.
				if (!t.killed && Equals(t.id, targetOrId))
				{
					t.Complete();
					n++;
				}
			}
			return n;
		}

		internal static T Add<T>(T t) where T : Tween
		{
			Live();
			if (updater == null)
			{
				GameObject go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				updater = go.AddComponent<DOTweenComponent>();
			}
			tweens.Add(t);
			return t;
		}

		internal static void Remove(Tween t)
		{
			tweens.Remove(t);
		}

		// Tweens of a reset engine (updater destroyed) are dropped.
		private static List<Tween> Live()
		{
			if (updater == null)
			{
				tweens.Clear();
			}
			return tweens;
		}

		internal static void Step(float dt)
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (!t.killed)
				{
					t.Goto(t.elapsed + dt);
					if (t.complete)
					{
						t.Kill();
					}
				}
			}
		}
	}

	public abstract class Tween
	{
		internal float duration;
		internal float elapsed;
		internal Ease ease = Ease.OutQuad;
		internal object id;
		internal TweenCallback onComplete;
		internal bool killed;
		internal bool complete;

		internal abstract void Apply(float time);

		internal void Goto(float t)
		{
			elapsed = Math.Min(t, duration);
			Apply(elapsed);
			if (!killed && elapsed >= duration && !complete)
			{
				complete = true;
				if (onComplete != null)
				{
					onComplete();
				}
			}
		}

		internal void Complete()
		{
			Goto(duration);
			Kill();
		}

		internal virtual void Kill()
		{
			killed = true;
			DOTween.Remove(this);
		}
	}

	public class Tweener : Tween
	{
		private UnityEngine.Object target;
		private Action startup;
		private Action<float> set;
		private bool started;

		// Start value read when the tween first runs; target: killed once destroyed.
		internal static Tweener Make<T>(UnityEngine.Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
		{
			T from = end;
			Tweener t = new Tweener { target = target, duration = duration };
			t.startup = () => from = get();
			t.set = e => set(lerp(from, end, e));
			return DOTween.Add(t);
		}

		internal override void Apply(float time)
		{
			if ((object)target != null && target == null)
			{
				Kill();
				return;
			}
			if (!started)
			{
				started = true;
				startup();
			}
			set(EaseOf(ease, duration > 0f ? Math.Min(time / duration, 1f) : 1f));
		}

		private static float EaseOf(Ease e, float u)
		{
			switch (e)
			{
				case Ease.InQuad: return u * u;
				case Ease.InOutCubic: return u < 0.5f ? 4f * u * u * u : 1f - MathF.Pow(2f - 2f * u, 3f) / 2f;
				case Ease.InOutQuart: return u < 0.5f ? 8f * u * u * u * u : 1f - MathF.Pow(2f - 2f * u, 4f) / 2f;
			}
			return u * (2f - u);
		}
	}

	// Plays on its own (no Play call); children run on the sequence's clock, in start order.
	public sealed class Sequence : Tween
	{
		private readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();

		public Sequence Append(Tween t)
		{
			return Insert(duration, t);
		}

		public Sequence Insert(float atPosition, Tween t)
		{
			DOTween.Remove(t);
			int i = items.Count;
			while (i > 0 && items[i - 1].Key > atPosition)
			{
				i--;
			}
			items.Insert(i, new KeyValuePair<float, Tween>(atPosition, t));
			duration = Math.Max(duration, atPosition + t.duration);
			return this;
		}

		public Sequence AppendInterval(float interval)
		{
			duration += interval;
			return this;
		}

		/// <summary>
		/// The sequence's own ease is never read here: elapsed time goes straight to the children.
		/// DOTween, when SetEase is called on a Sequence, instead eases the whole timeline as if it
		/// were one tween.
		/// </summary>
		internal override void Apply(float time)
		{
			foreach (KeyValuePair<float, Tween> it in items)
			{
				Tween t = it.Value;
				float lt = Math.Min(time - it.Key, t.duration);
				if (lt >= 0f && !t.killed && (lt != t.elapsed || lt == t.duration && !t.complete))
				{
					t.Goto(lt);
				}
				if (t.killed)
				{
					// A nested tween whose target was destroyed takes the sequence with it.
					Kill();
					return;
				}
			}
		}

		internal override void Kill()
		{
			base.Kill();
			foreach (KeyValuePair<float, Tween> it in items)
			{
				it.Value.killed = true;
			}
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		public static T SetId<T>(this T t, object id) where T : Tween
		{
			t.id = id;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Tweener.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Lerp);
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return Tweener.Make(target, () => target.position, v => target.position = v, endValue, duration, Lerp);
		}

		private static Vector3 Lerp(Vector3 x, Vector3 y, float e)
		{
			return new Vector3(x.x + (y.x - x.x) * e, x.y + (y.y - x.y) * e, x.z + (y.z - x.z) * e);
		}
	}
}
