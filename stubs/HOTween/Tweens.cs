// Stand-in for HOTween (Holoville.HOTween): tweeners, sequences and their shared timing core.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween.Core
{
	public abstract class ABSTweenComponentParms
	{
		internal int loops = 1;
		internal LoopType loopType;
		internal string id;
		internal int? intId;
		internal TweenDelegate.TweenCallback onComplete;
	}

	public abstract class ABSTweenComponent : IHOTweenComponent
	{
		internal int loops = 1;
		internal LoopType loopType;
		internal string id;
		internal int? intId;
		internal TweenDelegate.TweenCallback onComplete;
		internal float duration;
		internal float elapsed;
		private int cycle;
		public bool destroyed;
		public bool isPaused;
		public bool isComplete;

		internal void Init(ABSTweenComponentParms p)
		{
			loops = p.loops;
			loopType = p.loopType;
			id = p.id;
			intId = p.intId;
			onComplete = p.onComplete;
		}

		// One loop for endless components (used as their length inside a sequence).
		internal float Span
		{
			get { return loops < 0 ? duration : duration * loops; }
		}

		internal bool Matches(object key)
		{
			if (key is string)
			{
				return (string)key == id;
			}
			if (key is int)
			{
				return intId == (int)key;
			}
			return IsTarget(key);
		}

		internal virtual bool IsTarget(object key)
		{
			return false;
		}

		internal abstract void Apply(float time);

		internal virtual void NewCycle()
		{
		}

		internal void Step(float dt)
		{
			if (!isPaused)
			{
				Goto(elapsed + dt, false);
				if (isComplete)
				{
					Kill();
				}
			}
		}

		// Moves to total time t across loops; force = complete at the end of the current loop.
		internal void Goto(float t, bool force)
		{
			bool end = force || duration <= 0f || (loops >= 0 && t >= Span);
			int c = end ? (loops < 0 ? cycle : Math.Max(loops - 1, 0)) : (int)(t / duration);
			float local = end ? duration : t - c * duration;
			if (c != cycle)
			{
				ApplyLoop(cycle, duration);
				cycle = c;
				NewCycle();
			}
			elapsed = end ? (loops < 0 ? (cycle + 1) * duration : Span) : t;
			ApplyLoop(c, local);
			if (destroyed)
			{
				return;
			}
			if (!end)
			{
				isComplete = false;
			}
			else if (!isComplete)
			{
				isComplete = true;
				if (onComplete != null)
				{
					onComplete();
				}
			}
		}

		private void ApplyLoop(int c, float local)
		{
			Apply(loopType == LoopType.Yoyo && c % 2 == 1 ? duration - local : local);
		}

		public void Play()
		{
			isPaused = false;
		}

		public void Complete()
		{
			if (!destroyed)
			{
				Goto(loops < 0 ? (cycle + 1) * duration : Span, true);
				Kill();
			}
		}

		public virtual void Kill()
		{
			destroyed = true;
			HOTween.Remove(this);
		}
	}

	// Penner's easing equations as fractions 0..1 of the change (t and d in seconds).
	internal static class EaseCurve
	{
		internal static float Get(EaseType e, float t, float d, float a, float p)
		{
			if (d <= 0f || t >= d)
			{
				return 1f;
			}
			float u = t / d;
			switch (e)
			{
				case EaseType.Linear: return u;
				case EaseType.EaseInQuad: return u * u;
				case EaseType.EaseOutQuad: return u * (2f - u);
				case EaseType.EaseInOutQuad: return u < 0.5f ? 2f * u * u : 1f - 2f * (1f - u) * (1f - u);
				case EaseType.EaseInQuart: return u * u * u * u;
				case EaseType.EaseInOutSine: return (1f - MathF.Cos(MathF.PI * u)) / 2f;
				case EaseType.EaseInCirc: return 1f - MathF.Sqrt(1f - u * u);
				case EaseType.EaseOutCirc: return MathF.Sqrt(1f - (u - 1f) * (u - 1f));
				case EaseType.EaseInBack: return u * u * ((a + 1f) * u - a);
				case EaseType.EaseOutBack: u -= 1f; return u * u * ((a + 1f) * u + a) + 1f;
				case EaseType.EaseOutElastic: return OutElastic(t, d, a, p);
				case EaseType.EaseOutBounce: return OutBounce(u);
			}
			// An EaseType without a case above eases linearly in this stub, unlike HOTween, which
			// gives every EaseType its own curve.
			return u;
		}

		private static float OutElastic(float t, float d, float a, float p)
		{
			if (t <= 0f)
			{
				return 0f;
			}
			if (p == 0f)
			{
				p = d * 0.3f;
			}
			float s;
			if (a < 1f)
			{
				a = 1f;
				s = p / 4f;
			}
			else
			{
				s = p / (2f * MathF.PI) * MathF.Asin(1f / a);
			}
			return a * MathF.Pow(2f, -10f * t / d) * MathF.Sin((t - s) * 2f * MathF.PI / p) + 1f;
		}

		private static float OutBounce(float u)
		{
			const float k = 7.5625f;
			if (u < 1f / 2.75f)
			{
				return k * u * u;
			}
			if (u < 2f / 2.75f)
			{
				u -= 1.5f / 2.75f;
				return k * u * u + 0.75f;
			}
			if (u < 2.5f / 2.75f)
			{
				u -= 2.25f / 2.75f;
				return k * u * u + 0.9375f;
			}
			u -= 2.625f / 2.75f;
			return k * u * u + 0.984375f;
		}
	}
}

namespace Holoville.HOTween
{
	// Tweens named public fields or properties (float, Vector3, Color, or a path for a Vector3) by reflection.
	public class Tweener : ABSTweenComponent
	{
		private class Prop
		{
			public MemberInfo member;
			public object start;
			public object end;
		}

		private readonly object target;
		private readonly List<Prop> props = new List<Prop>();
		private readonly EaseType easeType;
		private readonly float amplitude;
		private readonly float period;
		private bool started;

		internal Tweener(object p_target, float p_duration, TweenParms p_parms, bool p_from)
		{
			target = p_target;
			duration = p_duration;
			Init(p_parms);
			easeType = p_parms.easeType;
			amplitude = p_parms.amplitude;
			period = p_parms.period;
			foreach (KeyValuePair<string, object> kv in p_parms.props)
			{
				MemberInfo m = FindMember(p_target.GetType(), kv.Key);
				if (m == null)
				{
					Debug.LogWarning("HOTween: " + p_target.GetType().Name + " has no public field or property " + kv.Key);
					continue;
				}
				props.Add(new Prop { member = m, end = kv.Value });
			}
			if (p_from)
			{
				// From: the given values are the start, the current ones the end; jumps there now.
				started = true;
				foreach (Prop p in props)
				{
					p.start = p.end;
					p.end = Get(p);
					Set(p, p.start);
				}
			}
		}

		internal override bool IsTarget(object key)
		{
			return key == target;
		}

		internal override void Apply(float time)
		{
			if (target is UnityEngine.Object && (UnityEngine.Object)target == null)
			{
				Kill();
				return;
			}
			if (!started)
			{
				started = true;
				foreach (Prop p in props)
				{
					p.start = Get(p);
				}
			}
			float e = EaseCurve.Get(easeType, time, duration, amplitude, period);
			foreach (Prop p in props)
			{
				Set(p, Interpolate(p.start, p.end, e));
			}
		}

		/// <summary>
		/// Only a Vector3 path, a Vector3 and a Color are blended as such here, and any other value
		/// goes through Convert.ToSingle as a float; HOTween has plugins for further types such as
		/// Vector2, Quaternion, Rect and string.
		/// </summary>
		private static object Interpolate(object a, object b, float e)
		{
			if (b is PlugVector3Path)
			{
				return ((PlugVector3Path)b).At(e);
			}
			if (b is Vector3)
			{
				return Lerp((Vector3)a, (Vector3)b, e);
			}
			if (b is Color)
			{
				Color x = (Color)a;
				Color y = (Color)b;
				return new Color(x.r + (y.r - x.r) * e, x.g + (y.g - x.g) * e, x.b + (y.b - x.b) * e, x.a + (y.a - x.a) * e);
			}
			float f = Convert.ToSingle(a);
			return f + (Convert.ToSingle(b) - f) * e;
		}

		internal static Vector3 Lerp(Vector3 x, Vector3 y, float e)
		{
			return new Vector3(x.x + (y.x - x.x) * e, x.y + (y.y - x.y) * e, x.z + (y.z - x.z) * e);
		}

		private static MemberInfo FindMember(Type type, string name)
		{
			const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null; t = t.BaseType)
			{
				MemberInfo m = (MemberInfo)t.GetProperty(name, flags) ?? t.GetField(name, flags);
				if (m != null)
				{
					return m;
				}
			}
			return null;
		}

		private object Get(Prop p)
		{
			PropertyInfo pi = p.member as PropertyInfo;
			return pi != null ? pi.GetValue(target) : ((FieldInfo)p.member).GetValue(target);
		}

		private void Set(Prop p, object value)
		{
			PropertyInfo pi = p.member as PropertyInfo;
			if (pi != null)
			{
				pi.SetValue(target, value);
			}
			else
			{
				((FieldInfo)p.member).SetValue(target, value);
			}
		}
	}

	// Created paused (Play starts it); children are driven by the sequence's own clock.
	public class Sequence : ABSTweenComponent
	{
		private class Item
		{
			public float start;
			public float span;
			public ABSTweenComponent tween;
			public TweenDelegate.TweenCallback callback;
			public bool fired;
		}

		private readonly List<Item> items = new List<Item>();

		public Sequence() : this(null)
		{
		}

		public Sequence(SequenceParms p_parms)
		{
			isPaused = true;
			if (p_parms != null)
			{
				Init(p_parms);
			}
			HOTween.Add(this);
		}

		public void Append(IHOTweenComponent p_twMember)
		{
			Insert(duration, p_twMember);
		}

		public void AppendInterval(float p_duration)
		{
			duration += p_duration;
		}

		public void Insert(float p_time, IHOTweenComponent p_twMember)
		{
			ABSTweenComponent t = (ABSTweenComponent)p_twMember;
			HOTween.Remove(t);
			AddItem(new Item { start = p_time, span = t.Span, tween = t });
		}

		public void InsertCallback(float p_time, TweenDelegate.TweenCallback p_callback)
		{
			AddItem(new Item { start = p_time, callback = p_callback });
		}

		private void AddItem(Item it)
		{
			int i = items.Count;
			while (i > 0 && items[i - 1].start > it.start)
			{
				i--;
			}
			items.Insert(i, it);
			duration = Math.Max(duration, it.start + it.span);
		}

		internal override void Apply(float time)
		{
			// Parts not reached yet are rewound latest first, then the reached ones played in order.
			for (int i = items.Count - 1; i >= 0; i--)
			{
				Item it = items[i];
				if (time < it.start && it.tween != null && !it.tween.destroyed && it.tween.elapsed > 0f)
				{
					it.tween.Goto(0f, false);
				}
			}
			for (int i = 0; i < items.Count && !destroyed; i++)
			{
				Item it = items[i];
				if (time < it.start)
				{
					continue;
				}
				if (it.tween == null)
				{
					if (!it.fired)
					{
						it.fired = true;
						it.callback();
					}
				}
				else if (!it.tween.destroyed)
				{
					float lt = Math.Min(time - it.start, it.span);
					if (lt != it.tween.elapsed)
					{
						it.tween.Goto(lt, false);
					}
				}
			}
			// Dies with its tweens (their targets destroyed).
			if (!destroyed && items.Exists(it => it.tween != null) && items.TrueForAll(it => it.tween == null || it.tween.destroyed))
			{
				Kill();
			}
		}

		internal override void NewCycle()
		{
			foreach (Item it in items)
			{
				it.fired = false;
			}
		}

		public override void Kill()
		{
			base.Kill();
			foreach (Item it in items)
			{
				if (it.tween != null && !it.tween.destroyed)
				{
					it.tween.Kill();
				}
			}
		}
	}
}
