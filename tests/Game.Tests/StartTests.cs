/*
 * Checks boot: after one frame the loading screen has set its progress texture offset, and after
 * three seconds it is gone and MainScene plays intro_bgm.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void BootLoadsPlaySceneWhoseDirectorEntersMainScene()
	{
		Kit.Reset();
		Application.RegisterScene("Play", () => new GameObject("Director").AddComponent<Director>());
		Kit.Register<MainSceneHandler>("MainScene");
		var loading = Prefab.Build<LoadingHandler>("Loading");
		loading.progress.AddComponent<MeshRenderer>();
		loading.gameObject.SetActive(true);

		Engine.Frame();
		Assert.Equal(0.89f, loading.progress.renderer.material.GetTextureOffset("_Alpha").x, 3);
		Engine.Run(3f);

		// Unity's == reports a destroyed object as null, so this confirms the loading screen was
		// destroyed.
		Assert.True(loading == null);
		Assert.Equal("MainScene", Scene.CurrentSceneName());
		Assert.True(BMSoundHelper.IsPlaying("intro_bgm"));
		Assert.Equal(Vector3.one, Kit.Live<MainSceneHandler>().logoAni.shine.transform.localScale);
	}
}
