// Stand-in for Unity's engine (UnityEngine): in-memory object model, no rendering. GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfField = true;
		internal bool isAsset;
		internal bool keepOnLoad;
		public readonly Transform transform;
		/// <summary>
		/// Any string can be assigned as a tag here, unlike Unity, which throws when the tag is not
		/// defined in the project's tag list.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = new Transform();
			transform.go = this;
			this.components.Add(transform);
			Engine.objects.Add(this);
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return activeSelfField; }
		}

		// False for prefab assets (registered with Resources), as in Unity.
		public bool activeInHierarchy
		{
			get
			{
				Transform t = transform;
				for (; t.parent != null; t = t.parent)
				{
					if (!t.gameObject.activeSelfField)
					{
						return false;
					}
				}
				return t.gameObject.activeSelfField && !t.gameObject.isAsset;
			}
		}

		// The condition for lifecycle calls.
		internal bool IsLive
		{
			get { return !destroyed && activeInHierarchy; }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		public void SetActive(bool value)
		{
			if (activeSelfField != value)
			{
				activeSelfField = value;
				Refresh();
			}
		}

		// Brings the lifecycle state of every behaviour in this subtree in line with the hierarchy.
		internal void Refresh()
		{
			if (Engine.suspend > 0 || destroyed)
			{
				return;
			}
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour m = c as MonoBehaviour;
				if ((object)m != null)
				{
					m.Sync();
				}
			}
			foreach (Transform t in transform.children.ToArray())
			{
				t.gameObject.Refresh();
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform))
			{
				return transform;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			MonoBehaviour m = c as MonoBehaviour;
			if ((object)m != null)
			{
				Engine.behaviours.Add(m);
				m.Sync();
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components)
			{
				if (c is T)
				{
					list.Add((T)(object)c);
				}
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			if (includeInactive || activeInHierarchy)
			{
				T c = GetComponent<T>();
				if (c != null)
				{
					return c;
				}
			}
			foreach (Transform t in transform.children)
			{
				T c = t.gameObject.GetComponentInChildren<T>(includeInactive);
				if (c != null)
				{
					return c;
				}
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(includeInactive, list);
			return list.ToArray();
		}

		void Collect<T>(bool includeInactive, List<T> list)
		{
			if (includeInactive || activeInHierarchy)
			{
				list.AddRange(GetComponents<T>());
			}
			foreach (Transform t in transform.children)
			{
				t.gameObject.Collect(includeInactive, list);
			}
		}

		// Calls the method on every MonoBehaviour of this object; inactive objects get no messages (as in Unity).
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			if (activeInHierarchy)
			{
				foreach (Component c in components.ToArray())
				{
					if (c is MonoBehaviour && !c.destroyed && Engine.CallByName(c, methodName, value))
					{
						received = true;
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
			}
		}

		public static GameObject Find(string name)
		{
			string[] path = name.Trim('/').Split('/');
			foreach (GameObject go in Engine.objects)
			{
				if (go.name != path[path.Length - 1] || !go.IsLive)
				{
					continue;
				}
				Transform t = go.transform;
				int i = path.Length - 2;
				for (; i >= 0 && t.parent != null && t.parent.name == path[i]; i--)
				{
					t = t.parent;
				}
				if (i < 0 && (!name.StartsWith("/") || t.parent == null))
				{
					return go;
				}
			}
			return null;
		}
	}
}
