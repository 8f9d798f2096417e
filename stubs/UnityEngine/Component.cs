// Stand-in for Unity's engine (UnityEngine): in-memory object model, no rendering. Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject
		{
			get { return go; }
		}

		public Transform transform
		{
			get { return go.transform; }
		}

		public override string name
		{
			get { return go.name; }
			set { go.name = value; }
		}

		public string tag
		{
			get { return go.tag; }
			set { go.tag = value; }
		}

		public Renderer renderer
		{
			get { return go.renderer; }
		}

		public Collider collider
		{
			get { return go.collider; }
		}

		public T GetComponent<T>()
		{
			return go.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return go.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return go.GetComponents<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return go.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return go.GetComponentsInChildren<T>(includeInactive);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			go.SendMessage(methodName, value, options);
		}
	}

	public class Behaviour : Component
	{
		bool enabledField = true;

		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if (enabledField != value)
				{
					enabledField = value;
					MonoBehaviour m = this as MonoBehaviour;
					if ((object)m != null)
					{
						m.Sync();
					}
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool onEnabled;
		internal bool started;

		// Runs Awake on first activation in the scene, then OnEnable/OnDisable as the live state changes.
		internal void Sync()
		{
			if (destroyed || Engine.suspend > 0)
			{
				return;
			}
			bool live = go.IsLive;
			if (live && !awoken)
			{
				awoken = true;
				Engine.CallHook(this, "Awake");
				live = go.IsLive;
				if (destroyed)
				{
					return;
				}
			}
			bool on = live && enabled;
			if (on != onEnabled)
			{
				onEnabled = on;
				Engine.CallHook(this, on ? "OnEnable" : "OnDisable");
			}
			if (!live)
			{
				StopAllCoroutines();
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Start(routine, null);
		}

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, value);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started! (" + name + ")");
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			return Start((IEnumerator)m.Invoke(this, args), methodName);
		}

		Coroutine Start(IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				return null;
			}
			if (destroyed || !go.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine, methodName);
			Engine.coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in Engine.coroutines)
			{
				if ((object)c.owner == this && c.routine == routine)
				{
					c.done = true;
				}
			}
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && (object)routine.owner == this)
			{
				routine.done = true;
			}
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Engine.coroutines)
			{
				if ((object)c.owner == this && c.methodName == methodName)
				{
					c.done = true;
				}
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Engine.coroutines)
			{
				if ((object)c.owner == this)
				{
					c.done = true;
				}
			}
		}

		/// <summary>
		/// Unity invokes only a method without parameters. Here Frame looks the name up through
		/// Engine.FindMethod with no value, so if no parameterless method exists, a method whose
		/// single parameter is a reference type is called with null.
		/// </summary>
		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add(new Engine.InvokeCall { owner = this, method = methodName, at = Engine.now + time });
		}

		public void CancelInvoke(string methodName = null)
		{
			Engine.invokes.RemoveAll(i => (object)i.owner == this && (methodName == null || i.method == methodName));
		}
	}
}
