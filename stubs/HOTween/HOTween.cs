// Stand-in for HOTween (Holoville.HOTween): small working tween engine driven by the stand-in frame loop.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseInQuad,
		EaseOutQuad,
		EaseInOutQuad,
		EaseInQuart,
		EaseInOutSine,
		EaseInCirc,
		EaseOutCirc,
		EaseInBack,
		EaseOutBack,
		EaseOutElastic,
		EaseOutBounce
	}

	public enum LoopType
	{
		Restart,
		Yoyo
	}

	public enum PathType
	{
		Linear
	}

	public class TweenDelegate
	{
		public delegate void TweenCallback();
	}

	public interface IHOTweenComponent
	{
	}

	// The updater component: one hidden GameObject, re-created after the engine destroyed it.
	public class HOTween : MonoBehaviour
	{
		private static readonly List<ABSTweenComponent> tweens = new List<ABSTweenComponent>();
		private static HOTween updater;

		public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
		{
			return Add(new Tweener(p_target, p_duration, p_parms, false));
		}

		public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal)
		{
			return To(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal));
		}

		public static Tweener From(object p_target, float p_duration, TweenParms p_parms)
		{
			return Add(new Tweener(p_target, p_duration, p_parms, true));
		}

		// Key: a tweener/sequence, a string Id, an int IntId, or a target (top-level tweeners only).
		public static void Kill(object p_key)
		{
			foreach (ABSTweenComponent t in Find(p_key))
			{
				t.Kill();
			}
		}

		public static void Complete(object p_key)
		{
			foreach (ABSTweenComponent t in Find(p_key))
			{
				t.Complete();
			}
		}

		public static bool IsTweening(object p_key)
		{
			return Find(p_key).Exists(t => !t.isPaused && !t.isComplete);
		}

		internal static T Add<T>(T p_tween) where T : ABSTweenComponent
		{
			Live();
			if (updater == null)
			{
				GameObject go = new GameObject("HOTween");
				UnityEngine.Object.DontDestroyOnLoad(go);
				updater = go.AddComponent<HOTween>();
			}
			tweens.Add(p_tween);
			return p_tween;
		}

		internal static void Remove(ABSTweenComponent p_tween)
		{
			tweens.Remove(p_tween);
		}

		// Tweens of a reset engine (updater destroyed) are dropped.
		private static List<ABSTweenComponent> Live()
		{
			if (updater == null)
			{
				tweens.Clear();
			}
			return tweens;
		}

		private static List<ABSTweenComponent> Find(object p_key)
		{
			ABSTweenComponent c = p_key as ABSTweenComponent;
			if (c != null)
			{
				return new List<ABSTweenComponent> { c };
			}
			return Live().FindAll(t => !t.destroyed && t.Matches(p_key));
		}

		private void Update()
		{
			foreach (ABSTweenComponent t in tweens.ToArray())
			{
				if (!t.destroyed)
				{
					t.Step(Time.deltaTime);
				}
			}
		}
	}

	public class TweenParms : ABSTweenComponentParms
	{
		internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal EaseType easeType = EaseType.EaseOutQuad;
		internal float amplitude = 1.70158f;
		internal float period;

		public TweenParms Prop(string p_propName, object p_endVal)
		{
			props.Add(new KeyValuePair<string, object>(p_propName, p_endVal));
			return this;
		}

		public TweenParms Ease(EaseType p_easeType)
		{
			easeType = p_easeType;
			return this;
		}

		public TweenParms Ease(EaseType p_easeType, float p_amplitude, float p_period)
		{
			easeType = p_easeType;
			amplitude = p_amplitude;
			period = p_period;
			return this;
		}

		public TweenParms Loops(int p_loops)
		{
			return Loops(p_loops, LoopType.Restart);
		}

		public TweenParms Loops(int p_loops, LoopType p_loopType)
		{
			loops = p_loops;
			loopType = p_loopType;
			return this;
		}

		public TweenParms Id(string p_id)
		{
			id = p_id;
			return this;
		}

		public TweenParms IntId(int p_intId)
		{
			intId = p_intId;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback p_function)
		{
			onComplete = p_function;
			return this;
		}
	}

	public class SequenceParms : ABSTweenComponentParms
	{
		public SequenceParms Loops(int p_loops)
		{
			loops = p_loops;
			return this;
		}

		public SequenceParms Id(string p_id)
		{
			id = p_id;
			return this;
		}

		public SequenceParms IntId(int p_intId)
		{
			intId = p_intId;
			return this;
		}

		public SequenceParms OnComplete(TweenDelegate.TweenCallback p_function)
		{
			onComplete = p_function;
			return this;
		}
	}

	// A linear path through the points, travelled by length.
	public class PlugVector3Path
	{
		private readonly Vector3[] points;

		public PlugVector3Path(Vector3[] p_path, PathType p_type)
		{
			points = p_path;
		}

		internal Vector3 At(float e)
		{
			float total = 0f;
			for (int i = 1; i < points.Length; i++)
			{
				total += Distance(points[i - 1], points[i]);
			}
			float left = Math.Clamp(e, 0f, 1f) * total;
			for (int i = 1; i < points.Length; i++)
			{
				float len = Distance(points[i - 1], points[i]);
				if (left <= len && len > 0f)
				{
					return Tweener.Lerp(points[i - 1], points[i], left / len);
				}
				left -= len;
			}
			return points[points.Length - 1];
		}

		private static float Distance(Vector3 a, Vector3 b)
		{
			return MathF.Sqrt((b.x - a.x) * (b.x - a.x) + (b.y - a.y) * (b.y - a.y) + (b.z - a.z) * (b.z - a.z));
		}
	}
}
