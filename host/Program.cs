// The start: does the engine's part for the first scene. It builds the boot scene (one GameObject
// with BootstrapController), runs frames and prints each scene that loads.
using System;
using UnityEngine;

static class Program {
	static int Main() {
		EngineHost.Reset();
		EngineHost.sceneLoaded += name => Console.WriteLine("Loaded scene " + name + " at " + Time.time.ToString("0.00") + " s");
		EngineHost.RegisterScene("Bootstrap", () => new GameObject("Bootstrap").AddComponent<BootstrapController>());
		// The title scene is an engine asset; here it is an empty scene.
		EngineHost.RegisterScene("TitleScene", () => { });
		EngineHost.LoadFirstScene("Bootstrap");
		while (Application.loadedLevelName != "TitleScene" && Time.time < 10f)
			EngineHost.Step();
		return Application.loadedLevelName == "TitleScene" ? 0 : 1;
	}
}
