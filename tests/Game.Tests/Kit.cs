using System;
using PriveLio;
using PriveLio.Store;
using UnityEngine;

// The editor's and player's part for the tests: a clean engine and game, prefabs registered under
// the names the code loads, and taps delivered as tk2d delivers them.
static class Kit
{
	public static void Reset()
	{
		Engine.Reset();
		Scene.Reset();
		PlayerPrefs.DeleteAll();
		BMSoundHelper.StopBGM(0f, false, 0f);
		JMFRelay.Reset();
		Wallet.itemChangedCallback = null;
		GameManager.OnEnableFrogJump = null;
		UncleBill.AnswerPaid = false;
		UncleBill.AnswerRestored = null;
		UncleBill.AskedPriceIds.Clear();
		PriveLio.Share.AnswerShared = false;
		PriveLio.Share.Posted.Clear();
		Alarm.Registered.Clear();
		DWATTHelper.Events.Clear();
		Context.UncleBill = new UncleBill();
		Context.BADManager = new BADManager();
		Reload();
		UnityEngine.Random.InitState(7);
	}

	// The data and records read again, as the program loads them.
	public static Data.Root Reload()
	{
		DataContainer<Data.Root>.Reload();
		DataContainer<Data.Root>.Data.Initialize();
		return DataContainer<Data.Root>.Data;
	}

	public static Data.Root Root
	{
		get { return DataContainer<Data.Root>.Data; }
	}

	// A prefab of T with its fields wired, registered under name.
	public static T Register<T>(string name, int arrayLength = 4) where T : Component
	{
		T component = Prefab.Build<T>(name, arrayLength);
		Resources.Register(name, component.gameObject);
		return component;
	}

	// The live instance of T in the scene.
	public static T Live<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	// A tap on a tk2dUIItem wired to send method to target.
	public static void Click(Component target, string method)
	{
		var item = new GameObject(method).AddComponent<tk2dUIItem>();
		item.sendMessageTarget = target.gameObject;
		item.SendMessageOnClickMethodName = method;
		item.SimulateClick();
		UnityEngine.Object.Destroy(item.gameObject);
	}

	// A tap on a toggle wired to send method to target.
	public static void Toggle(tk2dUIToggleButton toggle, Component target, string method)
	{
		toggle.sendMessageTarget = target.gameObject;
		toggle.SendMessageOnToggleMethodName = method;
		toggle.SimulateClick();
	}

	// The result a popup returns: opens it with param and records what its callback receives.
	public static Func<object> ShowPopup(string name, object param)
	{
		object result = "none";
		Scene.ShowPopup(name, param, r => result = r);
		return () => result;
	}
}
