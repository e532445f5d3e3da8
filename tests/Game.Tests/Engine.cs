using System;
using System.IO;
using UnityEngine;
using Xunit;

// Every test starts from a fresh engine with its own data folder; tests share static state, so none run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class EngineTest : IDisposable {
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	// A new player record, in English, logged out, on a fresh engine.
	protected EngineTest() {
		EngineHost.Reset();
		Application.persistentDataPath = dataPath;
		SavedData.Instance = new SavedData();
		Language.SwitchLanguage(LanguageCode.EN);
		Game.Instance.loggedIn = false;
		Billing.paid = false;
	}

	public void Dispose() {
		EngineHost.Reset();
		if (Directory.Exists(dataPath))
			Directory.Delete(dataPath, true);
	}
}
