// Stand-in for Unity's engine (UnityEngine): in-memory object model, no rendering. Base object and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		string objName = "";
		internal bool destroyed;

		public virtual string name
		{
			get { return objName; }
			set { objName = value; }
		}

		public int GetInstanceID()
		{
			return id;
		}

		public override string ToString()
		{
			// Uses the short type name, unlike Unity, whose text gives the type with its
			// namespace, such as UnityEngine.GameObject.
			return name + " (" + GetType().Name + ")";
		}

		public override bool Equals(object other)
		{
			// Plain reference equality, so a destroyed object does not Equals null, unlike Unity,
			// whose Equals follows the same null rule as ==.
			return base.Equals(other);
		}

		public override int GetHashCode()
		{
			return id;
		}

		// Destroyed objects compare equal to null, like Unity's.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return o != null;
		}

		// Inside a frame the object goes at the frame's end (or t seconds later); outside a frame at once.
		public static void Destroy(Object obj, float t = 0f)
		{
			if (obj == null)
			{
				return;
			}
			if (t <= 0f && !Engine.inFrame)
			{
				Engine.DestroyNow(obj);
			}
			else
			{
				Engine.pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Engine.now + t));
			}
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
		{
			// allowDestroyingAssets is ignored and assets are destroyed too, unlike Unity, which
			// refuses to destroy assets unless it is true.
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
			{
				go.transform.root.gameObject.keepOnLoad = true;
			}
		}

		// The first one on an active object of the scene.
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in Engine.objects)
			{
				T c = go.IsLive ? go.GetComponent<T>() : null;
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public static Object Instantiate(Object original)
		{
			return Copy(original, null, false, Vector3.zero, Quaternion.identity);
		}

		// The copy keeps its local pose under the parent.
		public static Object Instantiate(Object original, Transform parent)
		{
			return Copy(original, parent, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Copy(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		// Copies the whole GameObject tree; the copy joins the scene and gets Awake/OnEnable if active.
		static Object Copy(Object original, Transform parent, bool hasPose, Vector3 pos, Quaternion rot)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				Object plain = (Object)original.MemberwiseClone();
				plain.id = ++nextId;
				plain.name = original.name + "(Clone)";
				return plain;
			}
			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root;
			Engine.suspend++;
			try
			{
				root = CopyTree(src, map, pairs);
				root.name = src.name + "(Clone)";
				Transform rt = root.transform;
				if (parent == null)
				{
					rt.localPosition = src.transform.position;
					rt.localRotation = src.transform.rotation;
				}
				else
				{
					rt.SetParent(parent, false);
				}
				if (hasPose)
				{
					rt.position = pos;
					rt.rotation = rot;
				}
				foreach (var p in pairs)
				{
					CopyFields(p.Key, p.Value, map);
				}
			}
			finally
			{
				Engine.suspend--;
			}
			root.Refresh();
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var dst = new GameObject(src.name);
			dst.activeSelfField = src.activeSelf;
			dst.tag = src.tag;
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (!(c is Transform))
				{
					Component d = dst.AddComponent(c.GetType());
					map[c] = d;
					pairs.Add(new KeyValuePair<Component, Component>(c, d));
				}
			}
			foreach (Transform child in src.transform.children)
			{
				CopyTree(child.gameObject, map, pairs).transform.SetParent(dst.transform, false);
			}
			return dst;
		}

		// Member-wise copy of the component's own fields (engine bookkeeping excluded), re-pointed into the copy.
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != typeof(Object); t = t.BaseType)
			{
				if (t == typeof(Component) || t == typeof(MonoBehaviour) || t == typeof(Transform))
				{
					continue;
				}
				// Copies every instance field, private ones without SerializeField included, while
				// Unity copies only serialized fields and leaves the rest at their initializer
				// values.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(src);
					// Dictionaries, sets and the like are not serialized by Unity: the copy keeps its own initializer value.
					if (v is IEnumerable && !(v is string) && !(v is Array) && !(v is IList) && f.GetValue(dst) != null)
					{
						continue;
					}
					f.SetValue(dst, Remap(v, map));
				}
			}
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			if ((object)o != null)
			{
				Object m;
				return map.TryGetValue(o, out m) ? m : o;
			}
			Array a = v as Array;
			if (a != null)
			{
				a = (Array)a.Clone();
				if (!a.GetType().GetElementType().IsValueType)
				{
					for (int i = 0; i < a.Length; i++)
					{
						a.SetValue(Remap(a.GetValue(i), map), i);
					}
				}
				return a;
			}
			if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l)
				{
					copy.Add(Remap(e, map));
				}
				return copy;
			}
			// Other references, such as serializable class instances, stay shared with the
			// original, while Unity gives the copy its own deep copy.
			return v;
		}
	}
}
