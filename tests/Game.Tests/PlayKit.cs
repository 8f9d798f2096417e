using UnityEngine;

// The play scene's prefabs (the editor's part) and a level started as the program starts it.
static class PlayKit
{
	public static GameManager Start(Data.Level level)
	{
		Register();
		Scene.ChangeTo("PlayScene", level);
		Engine.Run(3f);
		return JMFUtils.GM;
	}

	// A tap on a cell, then on its neighbour.
	public static void Swap(Point a, Point b)
	{
		JMFUtils.GM.ClickPanel(a);
		JMFUtils.GM.ClickPanel(b);
	}

	public static void Register()
	{
		var scene = Kit.Register<PlaySceneHandler>("PlayScene");
		new GameObject("Camera").AddComponent<Camera>().transform.SetParent(scene.transform, false);
		var overlay = Kit.Register<PlayOverlayHandler>("PlayOverlay");
		foreach (GameObject slot in overlay.multiMission.multiTargets)
		{
			new GameObject("Icon").AddComponent<tk2dSprite>().transform.SetParent(slot.transform, false);
			new GameObject("Count").AddComponent<tk2dTextMesh>().transform.SetParent(slot.transform, false);
			new GameObject("CompleteIcon").transform.SetParent(slot.transform, false);
		}
		Kit.Register<RibbonPopupHandler>("RibbonPopup");
		Kit.Register<ClearPopupHandler>("ClearPopup");
		Kit.Register<ContinuePopupHandler>("ContinuePopup");
		Kit.Register<FailPopupHandler>("FailPopup");
		Kit.Register<PausePopupHandler>("PausePopup");
		Kit.Register<WordEffect>("WordEffect");
	}
}
