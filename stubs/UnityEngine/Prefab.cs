// Stand-in for the Unity editor's part: builds a prefab tree and wires its public object fields, as a scene author does.
using System;
using System.Reflection;

namespace UnityEngine
{
	public static class Prefab
	{
		// An inactive root (so no Awake runs before it is wired) holding a T whose unassigned public
		// or serialized fields of engine object types get new children (each with a collider, a
		// plain object also with a sprite renderer); arrays get arrayLength of them, and the game's
		// own components among them are wired in turn.
		public static T Build<T>(string name, int arrayLength = 4) where T : Component
		{
			var go = new GameObject(name);
			go.SetActive(false);
			var component = go.AddComponent<T>();
			Wire(component, arrayLength, 3);
			return component;
		}

		public static void Wire(Component component, int arrayLength, int depth)
		{
			foreach (var field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
			{
				var type = field.FieldType;
				if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
				{
					continue;
				}
				if (type.IsArray && typeof(Object).IsAssignableFrom(type.GetElementType()))
				{
					var old = field.GetValue(component) as Array;
					if (old != null && old.Length > 0)
					{
						continue;
					}
					var array = Array.CreateInstance(type.GetElementType(), arrayLength);
					for (int i = 0; i < arrayLength; i++)
					{
						array.SetValue(Make(component.transform, field.Name + i, type.GetElementType(), arrayLength, depth), i);
					}
					field.SetValue(component, array);
				}
				else if (typeof(Object).IsAssignableFrom(type) && (field.GetValue(component) as Object) == null)
				{
					field.SetValue(component, Make(component.transform, field.Name, type, arrayLength, depth));
				}
			}
		}

		private static Object Make(Transform parent, string name, Type type, int arrayLength, int depth)
		{
			if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
			{
				return type.IsAbstract ? null : (Object)Activator.CreateInstance(type);
			}
			var go = new GameObject(name);
			go.transform.SetParent(parent, false);
			go.AddComponent<BoxCollider>();
			if (type == typeof(GameObject))
			{
				go.AddComponent<SpriteRenderer>();
				return go;
			}
			if (type == typeof(Transform))
			{
				return go.transform;
			}
			var component = go.AddComponent(type);
			if (depth > 0 && type.Namespace == null && !type.Name.StartsWith("tk2d"))
			{
				Wire(component, arrayLength, depth - 1);
			}
			return component;
		}
	}
}
