using UnityEngine;

// A behaviour with one live instance, reachable as Instance.
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	public static T Instance { get; private set; }

	protected virtual void Awake()
	{
		Instance = this as T;
	}
}
