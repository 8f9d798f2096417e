// Stand-in for Unity's engine (UnityEngine): the host's frame loop (Engine, not a Unity API) and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal sealed class InvokeCall
		{
			public MonoBehaviour owner;
			public string method;
			public double at;
		}

		const double Eps = 1e-6;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<InvokeCall> invokes = new List<InvokeCall>();
		internal static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
		internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();
		internal static double now;
		internal static bool inFrame;
		internal static int suspend;

		// Runs one frame: time, scene loads, Start, Update, coroutines, Invoke, LateUpdate, end-of-frame coroutines, Destroy.
		public static void Frame(float deltaTime = 1f / 60f)
		{
			inFrame = true;
			try
			{
				Time.frameCount++;
				Time.deltaTime = deltaTime;
				Time.realtimeSinceStartup += deltaTime;
				now += Time.deltaTime;
				Input.BeginFrame();
				foreach (AsyncOperation op in loads.ToArray())
				{
					op.Step();
				}
				loads.RemoveAll(op => op.isDone);
				for (int pass = 0; pass < 10; pass++)
				{
					List<MonoBehaviour> starting = behaviours.FindAll(b => b.onEnabled && !b.started);
					if (starting.Count == 0)
					{
						break;
					}
					foreach (MonoBehaviour b in starting)
					{
						if (b.onEnabled && !b.started)
						{
							b.started = true;
							object r = CallHook(b, "Start");
							if (r is IEnumerator)
							{
								b.StartCoroutine((IEnumerator)r);
							}
						}
					}
				}
				UpdateAll("Update");
				StepCoroutines(false);
				foreach (InvokeCall call in invokes.ToArray())
				{
					if (call.at > now + Eps || !invokes.Contains(call))
					{
						continue;
					}
					invokes.Remove(call);
					if (call.owner != null && !CallByName(call.owner, call.method, null))
					{
						Debug.LogError("Trying to Invoke method: " + call.owner.GetType().Name + "." + call.method + " couldn't be called.");
					}
				}
				UpdateAll("LateUpdate");
				StepCoroutines(true);
				foreach (var d in pendingDestroy.ToArray())
				{
					if (d.Value <= now + Eps)
					{
						pendingDestroy.Remove(d);
						DestroyNow(d.Key);
					}
				}
			}
			finally
			{
				inFrame = false;
			}
		}

		// Frames of deltaTime until that much game time has passed.
		public static void Run(float seconds, float deltaTime = 1f / 60f)
		{
			for (double end = now + seconds - Eps; now < end;)
			{
				Frame(deltaTime);
			}
		}

		// Drops every object (OnDisable as Unity calls it at the end of play, no OnDestroy), the Resources
		// registry, scenes, timers, keys; Time back to 0.
		public static void Reset()
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.onEnabled && !b.destroyed)
				{
					b.onEnabled = false;
					CallHook(b, "OnDisable");
				}
			}
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
				{
					c.destroyed = true;
				}
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroy.Clear();
			loads.Clear();
			Resources.registry.Clear();
			Application.Clear();
			Input.Clear();
			now = 0;
			Time.frameCount = 0;
			Time.deltaTime = Time.realtimeSinceStartup = 0f;
		}

		static void UpdateAll(string hook)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.started && b.onEnabled && !b.destroyed)
				{
					CallHook(b, hook);
				}
			}
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done)
				{
					continue;
				}
				if (c.owner.destroyed || !c.owner.gameObject.IsLive)
				{
					c.done = true;
				}
				else if (c.Ready(endOfFrame))
				{
					c.Step();
				}
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				if (go.transform.parent != null)
				{
					go.transform.parent.children.Remove(go.transform);
				}
				DestroyTree(go);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (obj is Component)
			{
				DestroyComponent((Component)obj);
				((Component)obj).gameObject.components.Remove((Component)obj);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				DestroyComponent(c);
			}
			foreach (Transform t in go.transform.children.ToArray())
			{
				DestroyTree(t.gameObject);
			}
			go.destroyed = true;
			objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour m = c as MonoBehaviour;
			if ((object)m != null && !m.destroyed)
			{
				if (m.onEnabled)
				{
					m.onEnabled = false;
					CallHook(m, "OnDisable");
				}
				if (m.awoken)
				{
					CallHook(m, "OnDestroy");
				}
				m.StopAllCoroutines();
				m.CancelInvoke();
				behaviours.Remove(m);
			}
			c.destroyed = true;
		}

		// Looks a method up by name (public or private, also in base classes) that takes no argument or the value.
		internal static MethodInfo FindMethod(Type type, string name, object value)
		{
			var key = (type, name, value == null ? null : value.GetType());
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
			{
				return found;
			}
			MethodInfo none = null;
			MethodInfo one = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.ContainsGenericParameters)
					{
						continue;
					}
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0 && none == null)
					{
						none = m;
					}
					else if (ps.Length == 1 && one == null && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
					{
						one = m;
					}
				}
			}
			found = value == null ? none ?? one : one ?? none;
			methods[key] = found;
			return found;
		}

		// Calls a lifecycle method if the behaviour has one; exceptions are logged, like Unity does.
		internal static object CallHook(MonoBehaviour b, string hook)
		{
			MethodInfo m = FindMethod(b.GetType(), hook, null);
			if (m == null || m.GetParameters().Length != 0)
			{
				return null;
			}
			return Call(b, m, null);
		}

		internal static bool CallByName(Component target, string name, object value)
		{
			MethodInfo m = FindMethod(target.GetType(), name, value);
			if (m == null)
			{
				return false;
			}
			Call(target, m, m.GetParameters().Length == 0 ? null : new object[] { value });
			return true;
		}

		static object Call(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		internal bool done;
		object wait;
		double resumeAt;
		int frame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
		}

		internal bool Ready(bool endOfFrame)
		{
			if (wait is Coroutine)
			{
				return ((Coroutine)wait).done;
			}
			if (wait is AsyncOperation)
			{
				return ((AsyncOperation)wait).isDone;
			}
			if (wait is WaitForEndOfFrame)
			{
				return endOfFrame;
			}
			return !endOfFrame && Time.frameCount > frame && Engine.now >= resumeAt - 1e-6;
		}

		// A coroutine waiting on this one goes on at once, as in Unity.
		void Finish()
		{
			done = true;
			foreach (Coroutine c in Engine.coroutines.ToArray())
			{
				if (c.wait == this && !c.done && !c.owner.destroyed && c.owner.gameObject.IsLive)
				{
					c.Step();
				}
			}
		}

		internal void Step()
		{
			try
			{
				if (!routine.MoveNext())
				{
					Finish();
					return;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				Finish();
				return;
			}
			wait = routine.Current;
			frame = Time.frameCount;
			resumeAt = wait is WaitForSeconds ? Engine.now + ((WaitForSeconds)wait).seconds : 0;
			if (wait is IEnumerator)
			{
				wait = owner.StartCoroutine((IEnumerator)wait);
			}
		}
	}

	// Scene loading: progress climbs to 0.9 over three frames, then the scene is built and isDone.
	public class AsyncOperation : YieldInstruction
	{
		readonly string scene;

		internal AsyncOperation(string scene)
		{
			this.scene = scene;
		}

		public float progress { get; internal set; }

		public bool isDone { get; private set; }

		internal void Step()
		{
			if (progress < 0.9f)
			{
				progress = Math.Min(0.9f, progress + 0.3f);
			}
			else
			{
				Application.Build(scene);
				progress = 1f;
				isDone = true;
			}
		}
	}
}
