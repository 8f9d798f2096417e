// The Unity player's part and no more: the loading scene, the scene "Play" with its Director and
// the "MainScene" prefab are engine assets, built here, then the player runs frames.
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Application.RegisterScene("Play", () => new GameObject("Director").AddComponent<Director>());
		var mainScene = Prefab.Build<MainSceneHandler>("MainScene");
		Resources.Register("MainScene", mainScene.gameObject);

		var loading = Prefab.Build<LoadingHandler>("Loading");
		loading.progress.AddComponent<MeshRenderer>();
		loading.gameObject.SetActive(true);

		Engine.Run(3f);
		var logo = Object.FindObjectOfType<MainSceneHandler>().logoAni;
		Debug.Log("Scene: " + Scene.CurrentSceneName() + ", BGM: " + BMSoundHelper.CurrentBGM
			+ ", logo ribbon scale " + logo.ribbon.transform.localScale + ", alpha " + logo.ribbon.color.a);
	}
}
