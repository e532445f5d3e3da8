/*
 * Drives the title scene's stage selection, ranking, opponent choice, AP and CP spending with
 * their refills, reward draws, revenge fetches and tab switching, with a GameServer per test. The
 * constructor starts the server and points Game.Instance.MainUrl at it; tests add users and scores
 * before LoadTitle so the login and rankings see them. LoadTitle registers the loading controller
 * prefab, a TitleScene built object by object into the test's fields and a BattleBG holding the
 * versus labels, then loads TitleScene. Interaction is simulated by sending OnClick or named
 * messages, and time passes through EngineHost.Run and Step.
 */
using System;
using System.Threading;
using ChartboostSDK;
using UnityEngine;
using Xunit;

// The title scene (the GameController object with TitleSceneManager, UISelectStage,
// FacebookController and Connector; the store; the loading overlay) against a game server stand-in.
// The player logs in at start.
public class TitleTests : EngineTest, IDisposable {
	readonly GameServer server = new GameServer(0);
	GameObject gc, mainMenu, opponentMenu, messageMenu, refillHeart, refillCP, wait, overlay;
	TitleSceneManager ui;
	UISelectStage select;
	UISelectOpponent opponents;
	UILabel[] vsNames, vsLevels;

	public TitleTests() {
		server.Start();
		Game.Instance.MainUrl = server.url;
		// Chartboost.shown is static, so it is cleared for each test; the battle test then expects
		// exactly one entry.
		Chartboost.shown.Clear();
	}
	void IDisposable.Dispose() {
		base.Dispose();
		server.Dispose();
	}

	static GameObject Obj(string _name, GameObject _parent) {
		GameObject go = new GameObject(_name);
		if (_parent != null) go.transform.parent = _parent.transform;
		return go;
	}
	static T Add<T>(string _name, GameObject _parent) where T : Component {
		return Obj(_name, _parent).AddComponent<T>();
	}
	/// <summary>
	/// Names get the index as suffix, e.g. Many&lt;UILabel&gt;("Name", 3, p) makes Name0, Name1 and
	/// Name2 under p.
	/// </summary>
	static T[] Many<T>(string _name, int _count, GameObject _parent) where T : Component {
		T[] a = new T[_count];
		for (int i = 0; i < _count; i++) a[i] = Add<T>(_name + i, _parent);
		return a;
	}
	static GameObject[] Objs(string _name, int _count, GameObject _parent) {
		GameObject[] a = new GameObject[_count];
		for (int i = 0; i < _count; i++) a[i] = Obj(_name + i, _parent);
		return a;
	}
	/// <summary>
	/// The label and UITextMulti share one object; Text(GameObject) reads that label's text back.
	/// </summary>
	static UITextMulti Text(string _name, GameObject _parent) {
		return Add<UILabel>(_name, _parent).gameObject.AddComponent<UITextMulti>();
	}
	/// <summary>
	/// A click on the returned object sends _function to _target, e.g. the refill Buy buttons send
	/// OnChargeAP or OnChargeCP to the game controller.
	/// </summary>
	static GameObject Button(string _name, GameObject _parent, GameObject _target, string _function) {
		UIButtonMessage b = Add<UIButtonMessage>(_name, _parent);
		b.target = _target;
		b.functionName = _function;
		return b.gameObject;
	}
	static void Click(GameObject _button) { _button.SendMessage("OnClick"); }
	static string Text(GameObject _go) { return _go.GetComponent<UILabel>().text; }


	/// <summary>
	/// PlayerPrefs hold the points; InitAP and InitCP load them into SavedData, which the tests
	/// then read as SavedData.ap and SavedData.cp.
	/// </summary>
	static void SetPoints(int _ap, int _cp) {
		PlayerPrefs.SetInt("AP", _ap);
		PlayerPrefs.SetInt("CP", _cp);
		SavedData.InitAP();
		SavedData.InitCP();
	}

	// The title scene as the designer built it; returns once logged in with the first ranking shown.
	void LoadTitle() {
		GameObject loader = EngineHost.CreatePrefab("LoadSceneController");
		loader.tag = "LoadSceneController";
		loader.AddComponent<LoadSceneController>();
		EngineHost.RegisterPrefab("11_GamePlay/LoadSceneController", loader);
		// The versus labels are kept in the test's fields so the battle test can read what the
		// battle scene shows.
		EngineHost.RegisterScene("BattleBG", () => {
			new GameObject("GameController").AddComponent<GameController>();
			UIvs vs = new GameObject("VS").AddComponent<UIvs>();
			vs.playerNames = vsNames = Many<UILabel>("Name", 2, vs.gameObject);
			vs.levels = vsLevels = Many<UILabel>("Level", 2, vs.gameObject);
		});
		EngineHost.RegisterScene("TitleScene", () => {
			Obj("Store", null).AddComponent<StoreManager>().gameObject.tag = "StoreController";
			GameObject root = Obj("UI Root (2D)", null);
			gc = Obj("GameController", null);
			gc.tag = "GameController";
			ui = gc.AddComponent<TitleSceneManager>();
			select = gc.AddComponent<UISelectStage>();
			gc.AddComponent<FacebookController>();
			gc.AddComponent<Connector>();

			ui.mainMenu = mainMenu = Obj("Main", root);
			ui.messageMenu = messageMenu = Obj("Messages", root);
			ui.opponentMenu = opponentMenu = Obj("Opponents", root);
			// The opponents menu starts hidden, and the tests expect Start to show it.
			opponentMenu.SetActive(false);
			opponents = opponentMenu.AddComponent<UISelectOpponent>();
			opponents.slots = Objs("Slot", 3, opponentMenu);
			opponents.names = Many<UILabel>("Name", 3, opponentMenu);
			opponents.levels = Many<UILabel>("Level", 3, opponentMenu);
			opponents.buttons = Many<UIButtonMessageProp>("Fight", 3, opponentMenu);
			ui.refillHeartDialog = refillHeart = Obj("RefillHeart", root);
			Button("Buy", refillHeart, gc, "OnChargeAP");
			ui.refillCPDialog = refillCP = Obj("RefillCP", root);
			Button("Buy", refillCP, gc, "OnChargeCP");
			ui.dialog = Add<UIMessageBox>("Dialog", root);
			ui.dialog.guiTitle = Text("Title", ui.dialog.gameObject);
			ui.dialog.guiTextMulti = new UITextMulti[] { Text("Text", ui.dialog.gameObject) };
			ui.dialog.buttons = new UIButtonMessage[] { Add<UIButtonMessage>("OK", ui.dialog.gameObject) };
			ui.dialog.gameObject.SetActive(false);
			ui.wait = wait = Obj("Wait", root);
			ui.waitBackground = Obj("Background", wait);
			ui.waitText = Text("Text", wait);

			// Fifteen stage buttons form one page: page p shows stages 15p to 15p+14, each
			// labelled stage+1, so on page 1 button 1 is stage 16 with label "17".
			select.buttons = new UIMyButton[15];
			for (int i = 0; i < 15; i++) {
				UIMyButton b = select.buttons[i] = Add<UIMyButton>("Stage" + i, mainMenu);
				b.gameObject.AddComponent<UIButtonMessageProp>().functionName = "OnSelectStage";
				b.sprites = Many<UISprite>("Sprite", 4, b.gameObject);
				b.labels = Many<UILabel>("Label", 2, b.gameObject);
				b.effects = Objs("Effect", 3, b.gameObject);
			}
			select.labelGlobalNames = Many<UILabel>("GlobalName", 10, mainMenu);
			select.labelGlobalScores = Many<UILabel>("GlobalScore", 10, mainMenu);
			select.labelFriendNames = Many<UILabel>("FriendName", 10, mainMenu);
			select.labelFriendScores = Many<UILabel>("FriendScore", 10, mainMenu);
			select.iconGlobal = Many<UITexture>("GlobalIcon", 10, mainMenu);
			select.iconFriends = Many<UITexture>("FriendIcon", 10, mainMenu);
			select.globalTitle = Text("GlobalTitle", mainMenu);
			select.friendTitle = Text("FriendTitle", mainMenu);
			select.title = Text("Title", mainMenu);
			select.dragPanel = Add<UIScrollView>("Stages", mainMenu);
			select.dragPanel.gameObject.AddComponent<UIPanel>().clipRange = new Vector4(0, 0, 960, 400);
			select.themeButtonsEnable = Objs("ThemeOn", 4, mainMenu);
			select.themeButtonsDisable = Objs("ThemeOff", 4, mainMenu);
			select.theemButtons = Many<UIButton>("Theme", 4, mainMenu);
			select.selectOpponentBackButton = Add<UIButtonMessageProp>("Back", opponentMenu);
			select.startButton = Button("Start", mainMenu, gc, "OnLoadOpponent");
			select.startButtonDisable = Obj("StartDisabled", mainMenu);
			select.startLevelButton = Obj("StartLevel", opponentMenu);
			select.stageButtonRoot = Obj("StageButtons", mainMenu);

			overlay = Obj("Loading", null);
			UILoadingStage loading = overlay.AddComponent<UILoadingStage>();
			loading.ui = Obj("UI", overlay);
			loading.map = Obj("Map", loading.ui).transform;
			loading.tip = Text("Tip", loading.ui);
		});
		EngineHost.LoadFirstScene("TitleScene");
		Wait(() => Text(select.globalTitle.gameObject).StartsWith("Global"));
	}

	GameObject LoadingUI() { return overlay.GetComponent<UILoadingStage>().ui; }

	[Fact]
	public void AStageSelectShowsItsPageAndTheRankingWithThePlayersOwnRow() {
		GameServer.User best = server.AddUser("Best", ""), last = server.AddUser("Last", "");
		server.AddScore(best, 16, 2500);
		server.AddScore(last, 16, 1500);
		// Hero's device id is this device's, so Hero's row is the player's own and shown in cyan
		// [00ffff], others in white.
		server.AddScore(server.AddUser("Hero", SystemInfo.deviceUniqueIdentifier), 16, 1500);
		SavedData.Instance.name = "Hero";
		SavedData.Instance.stageUnlocked = 16;
		SavedData.Instance.currentStage = 15;
		SavedData.Instance.stageScores[14] = 3000;
		SavedData.Instance.stageScores[16] = 1500;
		LoadTitle();
		// Current stage 15 lies on page 1, whose theme button is enabled; page 2 starts above
		// stageUnlocked 16, so its button is not.
		Assert.True(select.theemButtons[1].isEnabled);
		Assert.False(select.theemButtons[2].isEnabled);
		// Button 1 of page 1 is stage 16, unlocked; button 3 is stage 18, past stageUnlocked 16.
		UIMyButton open = select.buttons[1], locked = select.buttons[3];
		Assert.Equal(new[] { "17", "1 AP" }, new[] { open.labels[0].text, open.labels[1].text });
		Assert.True(open.sprites[1].gameObject.activeSelf);
		Assert.False(open.sprites[2].gameObject.activeSelf);
		Assert.True(locked.effects[2].activeSelf);
		Assert.False(locked.labels[0].gameObject.activeSelf);

		Click(open.gameObject);
		Assert.True(select.startButton.activeSelf);
		Assert.False(select.startButtonDisable.activeSelf);
		Assert.True(open.sprites[0].gameObject.activeSelf);
		// The ranking arrives from the server after the click, so the test waits for its third
		// row.
		Wait(() => select.labelGlobalNames[2].text != "");
		// Hero and Last tie at 1500; Hero is expected before Last, and the fourth row stays empty.
		Assert.Equal(new[] { "[ffffff]Best[-]", "[00ffff]Hero[-]", "[ffffff]Last[-]", "" },
			new[] { select.labelGlobalNames[0].text, select.labelGlobalNames[1].text, select.labelGlobalNames[2].text, select.labelGlobalNames[3].text });
		Assert.Equal("[00ffff]1500[-]", select.labelGlobalScores[1].text);

		Click(locked.gameObject);
		Assert.False(select.startButton.activeSelf);
		Assert.True(select.startButtonDisable.activeSelf);
		Assert.Equal("", select.labelGlobalNames[0].text);
	}

	[Fact]
	public void StartingABattleSpendsApShowsTheLoadingOverlayAndTheVersusScreen() {
		SetPoints(5, 3);
		SavedData.Instance.stageUnlocked = 1;
		LoadTitle();
		Click(select.buttons[1].gameObject);
		Click(select.startButton);
		Assert.True(opponentMenu.activeSelf);
		Assert.Equal(1, SavedData.Instance.currentStage);
		Assert.Equal(Constant.possibleStageRewards[1].Length, SavedData.currentStageRewardList.Length);
		string rival = opponents.names[0].text;
		Click(opponents.buttons[0].gameObject);
		// Fighting spends one AP: 5 becomes 4.
		Assert.Equal(4, SavedData.ap);
		Assert.Equal(rival, SavedData.Opponent.name);

		// At 1.1 s the overlay shows while TitleScene is still loaded; by 1.5 s BattleBG has
		// loaded.
		EngineHost.Run(1.1f);
		Assert.True(LoadingUI().activeSelf);
		Assert.Equal(-80f, overlay.GetComponent<UILoadingStage>().map.localPosition.x);
		Assert.StartsWith("tips ", overlay.GetComponent<UILoadingStage>().tip.key);
		Assert.Equal("TitleScene", Application.loadedLevelName);
		EngineHost.Run(0.4f);
		Assert.Equal("BattleBG", Application.loadedLevelName);
		// One entry has been added to Chartboost.shown by the time BattleBG loads.
		Assert.Single(Chartboost.shown);
		EngineHost.Step(2);
		// Unity's overloaded == treats a destroyed object as null, so this checks the overlay
		// survived the scene change.
		Assert.True(overlay != null);
		Assert.False(LoadingUI().activeSelf);
		Assert.Equal(new[] { SavedData.Instance.name, rival }, new[] { vsNames[0].text, vsNames[1].text });
		Assert.Equal("Lv 1", vsLevels[1].text);
	}

	[Fact]
	public void EachStageRewardIsDrawnWithItsListedChance() {
		SetPoints(5, 3);
		SavedData.Instance.stageUnlocked = 1;
		LoadTitle();
		float[] chances = Constant.stageRewardChances[1];
		int[] rewards = Constant.possibleStageRewards[1];
		int[] drawn = new int[3];
		// Constant's arrays are static and shared, so the originals are restored in finally even
		// if the loop throws.
		try {
			// a stage row of three rewards
			Constant.stageRewardChances[1] = new float[] { 0.5f, 0.3f, 0.2f };
			Constant.possibleStageRewards[1] = new int[] { (int)Constant.QuestReward.Coin, (int)Constant.QuestReward.Diamond, (int)Constant.QuestReward.DoubleCoinDrop };
			Click(select.buttons[1].gameObject);
			// A fixed seed makes the 3000 draws repeat the same sequence on every run.
			UnityEngine.Random.seed = 1;
			for (int i = 0; i < 3000; i++) {
				gc.SendMessage("OnMain");	// back from the opponents, then start again
				Click(select.startButton);
				// currentStageReward is the drawn index, 0 to 2, into the three-reward row.
				drawn[SavedData.currentStageReward]++;
			}
		} finally {
			Constant.stageRewardChances[1] = chances;
			Constant.possibleStageRewards[1] = rewards;
		}
		// 3000 draws at 0.5, 0.3 and 0.2 give 1500, 900 and 600; ±100 is about 3.6, 4.0 and 4.6
		// standard deviations (27, 25 and 22 draws).
		int[] listed = { 1500, 900, 600 };
		for (int i = 0; i < 3; i++) Assert.InRange(drawn[i], listed[i] - 100, listed[i] + 100);
	}

	[Fact]
	public void TooLittleApOpensTheRefillWhichDiamondsPayAndTheBattleStarts() {
		SetPoints(0, 3);
		SavedData.Instance.iapCoins = Constant.rechargeCost + 2;
		LoadTitle();
		Click(select.startButton);
		Click(opponents.buttons[0].gameObject);
		// Fighting without AP opens the heart refill instead of loading; 2 s later nothing has
		// changed.
		Assert.True(refillHeart.activeSelf);
		EngineHost.Run(2f);
		Assert.Equal("TitleScene", Application.loadedLevelName);
		Assert.Equal(0, SavedData.ap);

		Click(refillHeart.transform.Find("Buy").gameObject);
		Assert.Equal(2, SavedData.Instance.iapCoins);
		// Buying costs rechargeCost, leaving 2 diamonds, fills AP to its maximum and then spends
		// one for the battle.
		Assert.Equal(SavedData.GetApMax() - 1, SavedData.ap);
		EngineHost.Run(1.5f);
		Assert.Equal("BattleBG", Application.loadedLevelName);
	}

	[Fact]
	public void AChallengeWithoutCpGoesToTheStoreWhoseUnpaidAnswerOffersARetry() {
		SetPoints(5, 0);
		LoadTitle();
		// -1 selects stage 100, the event stage, which the start button allows with 5 AP and no
		// CP.
		gc.SendMessage("OnStageMenu", -1);
		Assert.Equal(100, select.stageSelected);
		Assert.False(select.startButtonDisable.activeSelf);
		Click(select.startButton);
		Click(opponents.buttons[0].gameObject);
		// With no CP the challenge opens the CP refill.
		Assert.True(refillCP.activeSelf);

		Click(refillCP.transform.Find("Buy").gameObject);
		Assert.True(ui.dialog.gameObject.activeSelf);
		// An unpaid purchase leaves CP at 0 and asks to retry.
		Assert.EndsWith("Retry?", Text(ui.dialog.guiTextMulti[0].gameObject));
		Assert.Equal(0, SavedData.cp);
		// Billing.paid makes the retried purchase succeed; OK closes the dialog and the battle
		// follows with CP 2 and AP untouched at 5.
		Billing.paid = true;
		Click(ui.dialog.buttons[0].gameObject);
		Assert.False(ui.dialog.gameObject.activeSelf);
		Assert.Equal(2, SavedData.cp);
		Assert.Equal(5, SavedData.ap);
		EngineHost.Run(1.5f);
		Assert.Equal("BattleBG", Application.loadedLevelName);
	}

	[Fact]
	public void RevengeFetchesTheOpponentAndAFailureDialogReturnsToTheMessages() {
		GameServer.User rival = server.AddUser("Rival", "");
		// Stored level 7 is shown as "Lv 8".
		rival.level = 7;
		server.AddScore(rival, 4, 2222);
		LoadTitle();
		// An id the server does not know ends in the network-fail dialog; the wait overlay shows
		// while the request runs.
		select.OnLoadRevenge(4, 999, 9);
		Assert.True(wait.activeSelf);
		Wait(() => ui.dialog.gameObject.activeSelf);
		Assert.Equal(Language.Get("network_fail"), Text(ui.dialog.guiTextMulti[0].gameObject));
		// OK on the failure returns to the messages menu and hides the main menu.
		Click(ui.dialog.buttons[0].gameObject);
		Assert.True(messageMenu.activeSelf);
		Assert.False(mainMenu.activeSelf);

		select.OnLoadRevenge(4, rival.id, 9);
		Wait(() => opponentMenu.activeSelf);
		Assert.False(wait.activeSelf);
		// The rival's stage 4 score is stored in SavedData's instance for that id.
		Assert.Equal(2222, SavedData.GetInstance(rival.id).stageScores[4]);
		Assert.Equal(new[] { "Rival", "Lv 8" }, new[] { opponents.names[0].text, opponents.levels[0].text });
		Click(opponents.buttons[0].gameObject);
		Assert.Equal("Rival", SavedData.Opponent.name);
	}

	[Fact]
	public void ATabSwitchShowsOnlyItsTabAndSendsItsIndex() {
		SavedData.Instance.stageUnlocked = 20;
		SavedData.Instance.currentStage = 7;
		LoadTitle();
		GameObject bar = Obj("Themes", null);
		UITabControl tabs = bar.AddComponent<UITabControl>();
		tabs.messageToSend = "OnStageMenu";
		tabs.widgetOn = Objs("On", 2, bar);
		tabs.widgetOff = Objs("Off", 2, bar);
		UIButtonMessageProp tab = Add<UIButtonMessageProp>("Tab1", bar);
		tab.target = bar;
		tab.functionName = "OnTabActive";
		tab.commandParam = 1;
		// One step lets the new tab objects start before the click.
		EngineHost.Step();
		Click(tab.gameObject);
		Assert.Equal(new[] { false, true, true, false }, new[] { tabs.widgetOn[0].activeSelf, tabs.widgetOn[1].activeSelf, tabs.widgetOff[0].activeSelf, tabs.widgetOff[1].activeSelf });
		Assert.Equal(15, select.buttons[0].GetComponent<UIButtonMessageProp>().commandParam);
		Assert.Equal("16", select.buttons[0].labels[0].text);
		EngineHost.Run(0.2f);
		Assert.Equal(0f, select.dragPanel.GetComponent<SpringPanel>().target.x);
	}
}
