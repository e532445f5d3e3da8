using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using UnityEngine;
using Xunit;

public class DataTests : EngineTest {
	/// <summary>
	/// In C# the base constructor runs first, so persistentDataPath already points at this test's
	/// new folder when the record is reloaded from it.
	/// </summary>
	public DataTests() {
		Relaunch();
		AssetBundleTracker.Instance = new AssetBundleTracker();
	}

	// As a new run of the game would: SavedData reads its record again from this test's data folder.
	static void Relaunch() {
		// GetMethod returns null if LoadFromDisk is renamed or its binding changes, and Invoke on
		// that null throws, so every test in this class fails at construction.
		SavedData.Instance = (SavedData)typeof(SavedData).GetMethod("LoadFromDisk", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { "SavedData" });
	}

	/// <summary>
	/// The widget becomes a child of the parent, so it is activated and deactivated together with
	/// the parent.
	/// </summary>
	static T Widget<T>(GameObject _parent, string _name) where T : Component {
		GameObject go = new GameObject(_name);
		go.transform.parent = _parent.transform;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// A UILabel with a UIAnimatedText on the same object; the tests read the shown number through
	/// the counter's label.
	/// </summary>
	static UIAnimatedText Counter(GameObject _parent, string _name) {
		return Widget<UILabel>(_parent, _name).gameObject.AddComponent<UIAnimatedText>();
	}

	// Bundle files (zips of "entry=text" assets) in a folder; returns the folder as SceneLoader.path.
	string Bundles(params string[] _bundles) {
		string dir = Path.Combine(dataPath, "bundles");
		Directory.CreateDirectory(dir);
		foreach (string b in _bundles) {
			// Each argument has the form "bundle:entry=text". For example,
			// "Resources:Props/Tree.prefab=Bundled/Tree" makes Resources.unity3d with one entry
			// Props/Tree.prefab holding "Bundled/Tree"; without "=", the entry is empty.
			string[] parts = b.Split(':');
			// Create mode makes a new archive and throws if the file already exists, so a test may
			// name each bundle only once.
			using (ZipArchive zip = ZipFile.Open(Path.Combine(dir, parts[0] + ".unity3d"), ZipArchiveMode.Create)) {
				string[] entry = parts[1].Split('=');
				using (StreamWriter w = new StreamWriter(zip.CreateEntry(entry[0]).Open()))
					w.Write(entry.Length > 1 ? entry[1] : "");
			}
		}
		// The result ends in a slash. With no arguments, the folder exists but holds no bundle, so
		// every fetch from it fails.
		return "file://" + dir + "/";
	}

	[Fact]
	public void LoaderIsFoundOrMadeFromItsPrefabAndLoadsScenesFromResourcesOrTheScenesBundle() {
		// The prefab carries the tag and is registered under the resource path, so GetInstance can
		// build a loader from it when the scene has none.
		GameObject prefab = EngineHost.CreatePrefab("LoadSceneController");
		prefab.tag = "LoadSceneController";
		prefab.AddComponent<LoadSceneController>();
		EngineHost.RegisterPrefab("11_GamePlay/LoadSceneController", prefab);
		EngineHost.RegisterScene("TitleScene", () => { });
		EngineHost.RegisterScene("BattleBG", () => { });
		EngineHost.LoadFirstScene("TitleScene");
		LoadSceneController loader = LoadSceneController.GetInstance();
		// A different object shows that GetInstance instantiated a copy instead of returning the
		// prefab itself; the next line shows that later calls reuse that copy.
		Assert.NotSame(prefab, loader.gameObject);
		Assert.Same(loader, LoadSceneController.GetInstance());
		loader.LoadScene("BattleBG");
		EngineHost.Step(2);
		Assert.Equal("BattleBG", Application.loadedLevelName);
		// The loader is still the same instance after the scene change, so it survives the load of
		// BattleBG.
		Assert.Same(loader, LoadSceneController.GetInstance());

		Constant.useAssetBundle = true;
		try {
			// With bundles on and no GameScenes file, the load of TitleScene fails and BattleBG
			// stays loaded.
			loader.path = Bundles();
			loader.LoadScene("TitleScene");
			EngineHost.Step(2);
			Assert.Equal("BattleBG", Application.loadedLevelName);
			// The bundle file name is GameScenes, and its entry path is Scenes/TitleScene.unity.
			loader.path = Bundles("GameScenes:Scenes/TitleScene.unity");
			loader.LoadScene("TitleScene");
			EngineHost.Step(2);
			Assert.True(AssetBundleTracker.Instance.IsLoaded("GameScenes"));
			Assert.Equal("TitleScene", Application.loadedLevelName);
		} finally {
			Constant.useAssetBundle = false;
		}
	}

	/// <summary>
	/// The Download scene's setup makes the controller with every field it uses, then keeps it in
	/// the captured variable. The setup runs only when the scene loads, so `download` is set only
	/// after LoadFirstScene and one Step. TitleScene is registered so the downloader has a scene to
	/// load when it finishes.
	/// </summary>
	DownloadController DownloadScene(string _path) {
		DownloadController download = null;
		EngineHost.RegisterScene("TitleScene", () => { });
		EngineHost.RegisterScene("Download", () => {
			GameObject ui = new GameObject("UI");
			download = ui.AddComponent<DownloadController>();
			download.path = _path;
			download.buttonDownload = new GameObject("Download");
			download.buttonRestartDownload = new GameObject("Restart");
			download.progressPanel = new GameObject("Progress");
			download.loadingPanel = new GameObject("Loading");
			download.messageBox = new GameObject("MessageBox");
			download.progressBar = Widget<UISprite>(ui, "Bar");
			download.progressLabel = Widget<UILabel>(ui, "File");
			download.topMessage = Widget<UILabel>(ui, "Top").gameObject.AddComponent<UITextMulti>();
			// The message label is a child of messageBox, so it is shown and hidden together with
			// the box.
			download.message = Widget<UILabel>(download.messageBox, "Message");
		});
		EngineHost.LoadFirstScene("Download");
		EngineHost.Step();
		return download;
	}

	[Fact]
	public void DownloadFetchesTheThreeBundlesLoadsTitleAndInTheNextRunAssetsComeFromTheCachedResourcesBundle() {
		GameObject tree = EngineHost.CreatePrefab("Tree");
		EngineHost.RegisterPrefab("Bundled/Tree", tree);
		string path = Bundles("Resources:Props/Tree.prefab=Bundled/Tree", "GameScenes:TitleScene.unity", "Levels:B01_01.unity");
		DownloadController download = DownloadScene(path);
		Assert.True(download.buttonDownload.activeSelf);
		download.SendMessage("OnDownload");
		EngineHost.Step(5);
		Assert.Equal(1f, download.progressBar.fillAmount);
		Assert.Equal(string.Format(Language.Get("Dowloading_file"), "Levels"), download.progressLabel.text);
		foreach (string bundle in new[] { "Resources", "GameScenes", "Levels" }) {
			Assert.True(AssetBundleTracker.Instance.IsLoaded(bundle));
			// The mark is stored under the bundle name plus "_2" and holds 1, for example
			// "Resources_2".
			Assert.Equal(1, PlayerPrefs.GetInt(bundle + "_2"));
		}
		Assert.Equal("TitleScene", Application.loadedLevelName);

		// the next run: nothing loaded yet, the bundle files gone from the server
		AssetBundleTracker.Instance = new AssetBundleTracker();
		// Once the folder is gone, the second download can find no bundle on the path.
		Directory.Delete(Path.Combine(dataPath, "bundles"), true);
		DownloadScene(path).SendMessage("OnDownload");
		EngineHost.Step(5);
		Constant.useAssetBundle = true;
		try {
			Assert.Same(tree, GameObjectPro.Load("06_Props/Tree"));
		} finally {
			Constant.useAssetBundle = false;
		}
	}

	[Fact]
	public void AMissingBundleShowsTheErrorBoxAndContinueStillLoadsTitle() {
		DownloadController download = DownloadScene(Bundles());
		download.SendMessage("OnDownload");
		EngineHost.Step(2);
		Assert.True(download.messageBox.activeSelf);
		Assert.Contains("Resources.unity3d", download.topMessage.label.text);
		Assert.False(AssetBundleTracker.Instance.IsLoaded("Resources"));
		Assert.Equal("Download", Application.loadedLevelName);

		download.SendMessage("OnContinue");
		// OnContinue shows the loading panel at once; the title loads after a delay.
		Assert.True(download.loadingPanel.activeSelf);
		EngineHost.Run(0.9f);
		Assert.Equal("Download", Application.loadedLevelName);
		// 0.9 s still shows Download and 1.1 s in total shows TitleScene, so the delay ends
		// between those times.
		EngineHost.Run(0.2f);
		Assert.Equal("TitleScene", Application.loadedLevelName);
	}

	[Fact]
	public void TopBarShowsNameAndCurrenciesAndCountsUpToTheNewValuesAfterAPurchase() {
		SavedData.Instance.name = "Ann";
		SavedData.Instance.coins = 120;
		SavedData.Instance.iapCoins = 7;
		GameObject ui = new GameObject("UI");
		// AddComponent on an inactive object delays Awake and OnEnable until activation, so the
		// fields set below are in place when the widgets first read them.
		ui.SetActive(false);
		UITopbar bar = ui.AddComponent<UITopbar>();
		bar.userName = Widget<UILabel>(ui, "Name");
		bar.crystal = Counter(ui, "Crystal");
		bar.coin = Counter(ui, "Coin");
		UICoin coin = Widget<UICoin>(ui, "Coins");
		coin.coin = Counter(coin.gameObject, "Coin");
		StoreManager store = Widget<StoreManager>(ui, "Store");
		ui.SetActive(true);
		EngineHost.Step();
		Assert.Equal("Ann", bar.userName.text);
		Assert.Equal("7", bar.crystal.label.text);
		Assert.Equal("120", bar.coin.label.text);
		Assert.Equal("120", coin.coin.label.text);

		SavedData.Instance.coins = 300;
		store.PurchaseProductByCredit(21);
		EngineHost.Run(0.2f);
		Assert.NotEqual("300", bar.coin.label.text);
		EngineHost.Run(0.4f);
		Assert.Equal("2", bar.crystal.label.text);
		Assert.Equal("300", bar.coin.label.text);
		Assert.Equal("300", coin.coin.label.text);
	}

	[Fact]
	public void ApBarCountsPointsEarnedWhileAwayShowsTheWaitsAndStagesSpendTheirAp() {
		// one AP left, last point counted 2:05 ago: one point earned, the next in 1:55
		PlayerPrefs.SetInt("AP", 1);
		// APTime is stored as a tick count in a string, 125.1 s before now.
		PlayerPrefs.SetString("APTime", DateTime.Now.AddSeconds(-125.1).Ticks.ToString());
		GameObject ui = new GameObject("UI");
		ui.SetActive(false);
		UIAp ap = ui.AddComponent<UIAp>();
		ap.apNum = Widget<UILabel>(ui, "Num");
		ap.apTime = Widget<UILabel>(ui, "Time");
		ap.apSprite = Widget<UISprite>(ui, "Bar");
		UIApRefill refill = Widget<UIApRefill>(ui, "Refill");
		refill.refillTime = Widget<UILabel>(ui, "RefillTime");
		ui.SetActive(true);
		EngineHost.Step();
		Assert.Equal("2", ap.apNum.text);
		Assert.Equal("01:54", ap.apTime.text);
		Assert.Equal(0.4f, ap.apSprite.fillAmount);
		Assert.Equal("00:05:54", refill.refillTime.text);

		// Asking for 30 with 2 AP succeeds and leaves 0. After that, even a request for 0 returns
		// false.
		Assert.True(SavedData.ConsumeAP(30, false));
		Assert.False(SavedData.ConsumeAP(0, false));
		EngineHost.Step();
		Assert.Equal("0", ap.apNum.text);

		SavedData.RechargeAP();
		EngineHost.Step();
		Assert.Equal("5", ap.apNum.text);
		// At full AP, the next-point wait is blank and the refill shows "--:--".
		Assert.Equal("", ap.apTime.text);
		Assert.Equal("--:--", refill.refillTime.text);
	}

	[Fact]
	public void SavedRecordSurvivesARelaunch() {
		SavedData saved = SavedData.Instance;
		saved.name = "Ann";
		saved.coins = 1234;
		saved.suits[4] = 3;
		saved.stageScores[100] = 2500;
		saved.suitBrokenByName[5] = "Bob";
		saved.jumpChance[3] = 0.25f;
		saved.lastAssistTime = new DateTime(2024, 5, 6);
		// A new SavedData already has a list at [2][7]; the code adds to it without creating it.
		saved.npcFirstShotTimeData[2][7].Add(0.75f);
		saved.Save();
		Relaunch();
		SavedData loaded = SavedData.Instance;
		Assert.NotSame(saved, loaded);
		Assert.Equal("Ann", loaded.name);
		Assert.Equal(1234, loaded.coins);
		Assert.Equal(3, loaded.suits[4]);
		Assert.Equal(2500, loaded.stageScores[100]);
		Assert.Equal("Bob", loaded.suitBrokenByName[5]);
		Assert.Equal(0.25f, loaded.jumpChance[3]);
		Assert.Equal(new DateTime(2024, 5, 6), loaded.lastAssistTime);
		Assert.Equal(new[] { 0.75f }, loaded.npcFirstShotTimeData[2][7]);
	}
}
