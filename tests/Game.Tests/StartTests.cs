/*
 * Boots with a BootstrapController and expects the Boot scene to remain at 1.9 s and TitleScene,
 * without the bootstrap object, after 2.1 s.
 */
using UnityEngine;
using Xunit;

public class StartTests : EngineTest {
	[Fact]
	public void BootLoadsTitleSceneOnlyOnceItsCountdownHasRunOut() {
		EngineHost.RegisterScene("Boot", () => new GameObject("Bootstrap").AddComponent<BootstrapController>());
		EngineHost.RegisterScene("TitleScene", () => { });
		EngineHost.LoadFirstScene("Boot");
		EngineHost.Run(1.9f);
		Assert.Equal("Boot", Application.loadedLevelName);
		EngineHost.Run(0.2f);
		Assert.Equal("TitleScene", Application.loadedLevelName);
		Assert.Null(GameObject.Find("Bootstrap"));
	}
}
