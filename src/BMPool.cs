/*
 * Hands out inactive pooled copies or new instances of a Resources prefab, and takes them back.
 * GetItem pops the newest idle copy for the name, skipping any destroyed since, or instantiates
 * the prefab and records its name in owners. Abandon files the object under that recorded name,
 * calls Release on its BMRecycler components, then deactivates it. GetItem reparents the object
 * and calls Reset on those components before activating it.
 */
using System.Collections.Generic;
using UnityEngine;

// Copies of the prefabs in Resources, kept for reuse by prefab name.
public static class BMPool
{
	private static readonly Dictionary<string, List<GameObject>> idle = new Dictionary<string, List<GameObject>>();
	/// <summary>
	/// Keys are compared by reference.
	/// </summary>
	private static readonly Dictionary<GameObject, string> owners = new Dictionary<GameObject, string>(ReferenceEqualityComparer.Instance);

	public static T GetItem<T>(string name, Transform parent = null) where T : Component
	{
		GameObject go = GetItem(name, parent);
		// Null when the prefab is missing or has no T on its root.
		return go != null ? go.GetComponent<T>() : null;
	}

	public static GameObject GetItem(string name, Transform parent)
	{
		GameObject go = null;
		List<GameObject> list;
		// Copies destroyed meanwhile (an engine reset, a destroyed parent) are dropped.
		if (idle.TryGetValue(name, out list))
		{
			// Unity's == treats destroyed objects as null, so dead entries are popped and
			// discarded until a live one turns up.
			while (go == null && list.Count > 0)
			{
				go = list[list.Count - 1];
				list.RemoveAt(list.Count - 1);
			}
		}
		if (go == null)
		{
			GameObject prefab = Resources.Load(name) as GameObject;
			if (prefab == null)
			{
				Debug.LogError("BMPool.GetItem : No prefab " + name);
				return null;
			}
			// Destroyed copies are pruned from owners before another is added, so the map does not
			// keep growing.
			DropDestroyed();
			go = (GameObject)Object.Instantiate(prefab);
			go.name = name;
			owners[go] = name;
		}
		// The prefab's local pose is kept under the new parent.
		go.transform.SetParent(parent, false);
		foreach (BMRecycler recycler in go.GetComponents<BMRecycler>())
		{
			recycler.Reset();
		}
		go.SetActive(true);
		return go;
	}

	public static void Abandon(GameObject go)
	{
		if (go == null)
		{
			return;
		}
		string name;
		if (!owners.TryGetValue(go, out name))
		{
			// An object the pool never created is filed under its current name.
			name = go.name;
			owners[go] = name;
		}
		List<GameObject> list;
		if (!idle.TryGetValue(name, out list))
		{
			list = new List<GameObject>();
			idle[name] = list;
		}
		// A second Abandon of the same object returns here, so Release runs only once and the list
		// never holds it twice.
		if (list.Contains(go))
		{
			return;
		}
		foreach (BMRecycler recycler in go.GetComponents<BMRecycler>())
		{
			recycler.Release();
		}
		go.SetActive(false);
		list.Add(go);
	}

	private static void DropDestroyed()
	{
		List<GameObject> dead = new List<GameObject>();
		foreach (GameObject go in owners.Keys)
		{
			if (go == null)
			{
				dead.Add(go);
			}
		}
		foreach (GameObject go in dead)
		{
			owners.Remove(go);
		}
	}
}
