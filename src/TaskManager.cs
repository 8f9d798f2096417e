using System.Collections;
using UnityEngine;

// Runs coroutines for code that has no behaviour of its own, on a hidden host made on first use
// (again after the host was destroyed).
public class TaskManager : MonoBehaviour
{
	private static TaskManager host;

	public static new Coroutine StartCoroutine(IEnumerator routine)
	{
		if (host == null)
		{
			GameObject go = new GameObject("TaskManager");
			DontDestroyOnLoad(go);
			host = go.AddComponent<TaskManager>();
		}
		return ((MonoBehaviour)host).StartCoroutine(routine);
	}
}
