using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// Every test starts from a fresh engine with its own data folder; tests share static state, so none run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class EngineTest : IDisposable {
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	// A new player record, no battle, in English, logged out, on a fresh engine.
	protected EngineTest() {
		EngineHost.Reset();
		Application.persistentDataPath = dataPath;
		SavedData.Instance = new SavedData();
		SavedData.Opponent = new SavedData();
		SavedData.cups.Clear();
		SavedData.coinsObtained = 0;
		SavedData.tankIndex = -1;
		SavedData.stageIsEvent = SavedData.eventIsRun = SavedData.isStageUnlocked = false;
		Friend.hash.Clear();
		Message.messages.Clear();
		SavedData.messagesToDelete.Clear();
		FacebookController.appRequests.Clear();
		FacebookController.loginDone = FacebookController.loggingIn = false;
		Language.SwitchLanguage(LanguageCode.EN);
		Game.Instance.loggedIn = false;
		Billing.paid = false;
	}

	// Steps frames until a server reply has been applied.
	protected static void Wait(Func<bool> _done) {
		int tries = 0;
		while (!_done() && tries++ < 2500) { Thread.Sleep(2); EngineHost.Step(); }
		Assert.True(_done());
	}

	protected static GameObject Node(string _name, Transform _parent) {
		GameObject g = new GameObject(_name);
		g.transform.parent = _parent;
		return g;
	}
	protected static T Part<T>(string _name, Transform _parent) where T : Component {
		return Node(_name, _parent).AddComponent<T>();
	}

	public void Dispose() {
		EngineHost.Reset();
		if (Directory.Exists(dataPath))
			Directory.Delete(dataPath, true);
	}
}
