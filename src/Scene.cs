using System;
using System.Collections.Generic;
using UnityEngine;
using PriveLio.Diagnostics;

// Scenes, overlays and popups are prefabs loaded by name from Resources, instantiated once (again
// when the instance was destroyed), then shown and hidden. The handler is the component on the
// instance root implementing IGameScene, IUIOverlay or IPopupWnd.
public static class Scene
{
	private class Popup
	{
		public GameObject go;
		public Action<object> callback;
	}

	private static readonly Dictionary<string, GameObject> instances = new Dictionary<string, GameObject>();
	private static readonly List<GameObject> overlays = new List<GameObject>();
	private static readonly List<Popup> popups = new List<Popup>();
	private static GameObject current;
	private static string currentName;
	private static int lockCount;

	public static float SceneChangeTime
	{
		get { return 0.5f; }
	}

	// True while any Lock, LockWithMsg or BlockWithMsg is not yet undone.
	public static bool IsBlocked
	{
		get { return lockCount > 0; }
	}

	// The current scene's camera, else the main camera.
	public static Camera SceneCamera
	{
		get
		{
			Camera cam = current != null ? current.GetComponentInChildren<Camera>(true) : null;
			return cam != null ? cam : Camera.main;
		}
	}

	internal static int PopupCount
	{
		get
		{
			Purge();
			return popups.Count;
		}
	}

	public static MonoBehaviour CurrentScene()
	{
		return current != null ? current.GetComponent<IGameScene>() as MonoBehaviour : null;
	}

	public static string CurrentSceneName()
	{
		return current != null ? currentName : null;
	}

	// Leaves the current scene (popups still open are closed without their callbacks) and enters
	// the named one.
	public static void ChangeTo(string name, object param = null)
	{
		Purge();
		while (popups.Count > 0)
		{
			Popup top = popups[popups.Count - 1];
			popups.RemoveAt(popups.Count - 1);
			Hide(top.go);
		}
		if (current != null)
		{
			IGameScene old = current.GetComponent<IGameScene>();
			if (old != null)
			{
				old.OnLeaveScene();
			}
			current.SetActive(false);
		}
		current = Show(name);
		currentName = name;
		if (current != null)
		{
			IGameScene scene = current.GetComponent<IGameScene>();
			Debugger.Assert(scene != null, "Scene.ChangeTo : " + name + " has no IGameScene.");
			if (scene != null)
			{
				scene.OnEnterScene(param);
			}
		}
	}

	public static void ShowOverlay(string name, object param = null)
	{
		Purge();
		GameObject go = Get(name);
		if (go == null)
		{
			return;
		}
		if (overlays.Contains(go))
		{
			CloseOverlay(name);
		}
		overlays.Add(Show(name));
		IUIOverlay overlay = go.GetComponent<IUIOverlay>();
		if (overlay != null)
		{
			overlay.OnEnterUIOveray(param);
		}
	}

	public static void CloseOverlay(string name)
	{
		Purge();
		GameObject go;
		if (instances.TryGetValue(name, out go) && overlays.Remove(go))
		{
			IUIOverlay overlay = go.GetComponent<IUIOverlay>();
			if (overlay != null)
			{
				overlay.OnLeaveUIOveray();
			}
			go.SetActive(false);
		}
	}

	// Stacks the popup on top of those open; callback gets what ClosePopup is given.
	public static void ShowPopup(string name, object param = null, Action<object> callback = null)
	{
		Purge();
		GameObject go = Show(name);
		if (go == null)
		{
			return;
		}
		popups.Add(new Popup { go = go, callback = callback });
		IPopupWnd popup = go.GetComponent<IPopupWnd>();
		Debugger.Assert(popup != null, "Scene.ShowPopup : " + name + " has no IPopupWnd.");
		if (popup != null)
		{
			popup.OnEnterPopup(param);
		}
	}

	// Closes the top popup, then calls its callback with result, then lets PopupQueue show its next.
	public static void ClosePopup(object result = null)
	{
		Purge();
		if (popups.Count == 0)
		{
			Debug.LogWarning("Scene.ClosePopup : no popup is open.");
			return;
		}
		Popup top = popups[popups.Count - 1];
		popups.RemoveAt(popups.Count - 1);
		Hide(top.go);
		if (top.callback != null)
		{
			top.callback(result);
		}
		PopupQueue.ShowNext();
	}

	// Sends the message to the open scene, overlays and popups that carry a T.
	public static void SendMessage<T>(string method, object value = null, SendMessageOptions options = SendMessageOptions.DontRequireReceiver) where T : Component
	{
		Purge();
		List<GameObject> open = new List<GameObject>(overlays);
		if (current != null)
		{
			open.Insert(0, current);
		}
		popups.ForEach(p => open.Add(p.go));
		foreach (GameObject go in open)
		{
			T target = go != null ? go.GetComponentInChildren<T>(true) : null;
			if (target != null)
			{
				target.gameObject.SendMessage(method, value, options);
			}
		}
	}

	// The top popup, else the current scene: where the escape key goes.
	internal static GameObject Front()
	{
		Purge();
		return popups.Count > 0 ? popups[popups.Count - 1].go : current;
	}

	public static void Lock()
	{
		lockCount++;
	}

	public static void Unlock()
	{
		lockCount = Math.Max(0, lockCount - 1);
	}

	public static void LockWithMsg(string msg)
	{
		Lock();
	}

	public static void UnlockWithMsg()
	{
		Unlock();
	}

	public static void BlockWithMsg(string msg, Camera cam)
	{
		Lock();
	}

	public static void UnBlock(Camera cam)
	{
		Unlock();
	}

	// For the host's part (tests): destroys the instances and forgets all state.
	public static void Reset()
	{
		foreach (GameObject go in instances.Values)
		{
			if (go != null)
			{
				UnityEngine.Object.Destroy(go);
			}
		}
		instances.Clear();
		overlays.Clear();
		popups.Clear();
		current = null;
		currentName = null;
		lockCount = 0;
		PopupQueue.Clear();
	}

	private static GameObject Get(string name)
	{
		GameObject go;
		if (!instances.TryGetValue(name, out go) || go == null)
		{
			GameObject prefab = Resources.Load(name) as GameObject;
			Debugger.Assert(prefab != null, "Scene : no prefab named " + name);
			if (prefab == null)
			{
				return null;
			}
			go = (GameObject)UnityEngine.Object.Instantiate(prefab);
			go.name = name;
			instances[name] = go;
		}
		return go;
	}

	private static GameObject Show(string name)
	{
		GameObject go = Get(name);
		if (go != null)
		{
			go.SetActive(true);
			IHandlerBase handler = go.GetComponent<IHandlerBase>();
			if (handler != null)
			{
				handler.DoDataExchange();
			}
		}
		return go;
	}

	private static void Hide(GameObject go)
	{
		IPopupWnd popup = go.GetComponent<IPopupWnd>();
		if (popup != null)
		{
			popup.OnLeavePopup();
		}
		go.SetActive(false);
	}

	// Forgets open objects that were destroyed (engine reset).
	private static void Purge()
	{
		overlays.RemoveAll(go => go == null);
		popups.RemoveAll(p => p.go == null);
	}
}
