/*
 * Builds the title scene's costume screen by hand and checks it through messages. The constructor
 * registers a suit prefab and a gun prefab under each Constant asset name, wires the menu's
 * buttons, labels and dialogs into CostumeSceneController by field, and steps one frame. Each test
 * sets SavedData or PlayerPrefs, Open sends OnCostume and steps a frame, and Select, Send and the
 * dialog buttons then drive the screen. Body and Gun read the shown model's material to tell a
 * black, stage-locked suit from a plain one. Dispose removes the two static handlers the
 * constructor added, then calls the base Dispose.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The costume screen in the title scene. The GameController object holds TitleSceneManager,
// TitleSceneBG the model roots, and the costume menu its buttons, panels and dialogs; every suit
// and gun is a prefab.
public class CostumeTests : EngineTest, IDisposable {
	/// <summary>
	/// Distinct instances that the tests compare by reference with the shown model's materials.
	/// </summary>
	readonly Material black = new Material(Shader.Find("black")), plain = new Material(Shader.Find("plain"));
	readonly GameObject mainMenu, storeMenu, menu, modelRoot, playerPosition;
	readonly CostumeSceneController cs;
	readonly TitleSceneManager ui;
	/// <summary>
	/// Counted by the handlers; xUnit creates a new instance per test, so they start at zero each
	/// time.
	/// </summary>
	int coinEvents, tutorialEnds;
	readonly Action onCoin, onTutorialEnd;
	readonly SavedData data;

	static GameObject Obj(string _name, Transform _parent) {
		GameObject go = new GameObject(_name);
		go.transform.parent = _parent;
		return go;
	}
	static T Add<T>(Transform _parent) where T : Component { return Obj(typeof(T).Name, _parent).AddComponent<T>(); }
	/// <summary>
	/// Calls _make _n times, giving _n separate objects.
	/// </summary>
	static T[] Many<T>(int _n, Func<T> _make) { return Enumerable.Range(0, _n).Select(i => _make()).ToArray(); }
	static UITextMulti Text(Transform _parent) {
		GameObject go = Obj("text", _parent);
		go.AddComponent<UILabel>();
		return go.AddComponent<UITextMulti>();
	}
	/// <summary>
	/// An inactive dialog with 3 multi texts, 4 labels, one sprite and one button, closing in 0.2
	/// s; the tests wait 0.2 s after its OK before checking that it has closed.
	/// </summary>
	static UIMessageBox Box(Transform _parent) {
		GameObject go = Obj("dialog", _parent);
		go.SetActive(false);
		UIMessageBox b = go.AddComponent<UIMessageBox>();
		b.guiTitle = Text(go.transform);
		b.guiTextMulti = Many(3, () => Text(go.transform));
		b.guiLabels = Many(4, () => Add<UILabel>(go.transform));
		b.sprites = new[] { Add<UISprite>(go.transform) };
		b.buttons = new[] { Add<UIButtonMessage>(go.transform) };
		b.closeTime = 0.2f;
		return b;
	}
	static GameObject Button(Transform _parent) {
		GameObject go = Obj("button", _parent);
		go.AddComponent<UIButton>();
		return go;
	}

	public CostumeTests() {
		data = SavedData.Instance;
		coinEvents = tutorialEnds = 0;
		// The delegates are kept in fields so Dispose can remove the same instances.
		CostumeSceneController.onUpdateCoin += onCoin = () => coinEvents++;
		CostumeSceneController.onUnlockTutorialFiniah += onTutorialEnd = () => tutorialEnds++;
		// One suit and one gun per costume, each registered under the asset name at that index.
		for (int s = 0; s < Constant.costumeCount; s++) {
			GameObject suit = EngineHost.CreatePrefab("suit");
			suit.AddComponent<Animator>();
			suit.AddComponent<AvatarAnimation>().objectsToActive = new GameObject[0];
			GameObject body = Obj("body", suit.transform);
			body.AddComponent<SkinnedMeshRenderer>();
			Materials m = body.AddComponent<Materials>();
			m.materialBlack = new[] { black };
			m.materialPlain = new[] { plain };
			EngineHost.RegisterPrefab(Constant.suitAssets[s], suit);
			GameObject gun = EngineHost.CreatePrefab("gun");
			gun.AddComponent<Gun>().gunRenderer = gun.AddComponent<MeshRenderer>();
			EngineHost.RegisterPrefab(Constant.gunAssets[s], gun);
		}

		GameObject bg = new GameObject("TitleSceneBG");
		modelRoot = Obj("costume_model_root", bg.transform);
		modelRoot.AddComponent<DragToRotate>();
		playerPosition = Obj("player_position", bg.transform);

		GameObject gc = new GameObject("GameController") { tag = "GameController" };
		ui = gc.AddComponent<TitleSceneManager>();
		Transform root = new GameObject("UI Root (2D)").transform;
		ui.mainMenu = mainMenu = Obj("main", root);
		ui.storeMenu = storeMenu = Obj("store", root);
		ui.costumeMenu = menu = Obj("costume", root);
		// Inactive while the controller and its fields are set up, so it is never enabled with
		// fields left empty.
		menu.SetActive(false);
		Transform t = menu.transform;
		cs = menu.AddComponent<CostumeSceneController>();
		// 18 buttons, each sending OnSelectCostume to the menu and holding five sprites; the tests
		// read sprite 1 as the icon, 3 as the equipped mark and 4 as the lock mark.
		cs.costumeButtons = Many(18, () => {
			GameObject b = Button(t);
			UIButtonMessageProp p = b.AddComponent<UIButtonMessageProp>();
			p.target = menu;
			p.functionName = "OnSelectCostume";
			UIMyButton my = b.AddComponent<UIMyButton>();
			my.sprites = Many(5, () => Add<UISprite>(b.transform));
			return my;
		});
		cs.cubeCount = Add<UILabel>(t);
		cs.currentName = Text(t);
		cs.currentNum = Text(t);
		cs.skillTitle = Text(t);
		cs.skillInfo = Many(2, () => Text(t));
		cs.labelStageLock = Text(t);
		// Each of these public fields, found by name, gets an empty object of the same name.
		foreach (string f in new[] { "unlock", "upgrade", "info", "unlockBubble", "bubbleForLockButton", "bubbleForEquipButton", "buyBtn", "buyBtnDisable", "equipped", "stageLock" })
			typeof(CostumeSceneController).GetField(f).SetValue(cs, Obj(f, t));
		cs.equipbutton = Button(t);
		cs.costumePiecesRoot = Many(3, () => Obj("piece", t));
		cs.unlockIAPButton = Add<UIButtonMessageProp>(t);
		cs.unlockIAPButton.target = menu;
		cs.unlockIAPButton.functionName = "UnlockByDiamond";
		cs.unlockDiamondNum = Add<UILabel>(t);
		cs.dragPanel = Add<UIScrollView>(t);
		cs.backButton = Add<UIButton>(t);
		cs.backButtonBg = Add<UISprite>(t);
		cs.currentValues = Many(4, () => Add<UILabel>(t));
		cs.upgradeCoins = Many(4, () => Add<UILabel>(t));
		cs.upgradeObjects = Many(4, () => Obj("upgrade object", t));
		cs.upgradeMax = Many(4, () => Obj("max", t));
		cs.upgradeButtons = Many(4, () => Add<UIButton>(t));
		cs.attributeBar = Many(3, () => Add<UISprite>(t));
		cs.pieceDetail = Box(t);
		cs.upgradeSuccess = Box(t);
		cs.unlockedDialog = Box(t);
		cs.equippedDialog = Box(t);
		cs.notEnoughPiecesDialog = Box(t);
		cs.noMoneyDialog = Box(t);
		cs.connecting = Box(t);
		// One frame lets the added components start before any test runs.
		EngineHost.Step(1);
	}

	void IDisposable.Dispose() {
		CostumeSceneController.onUpdateCoin -= onCoin;
		CostumeSceneController.onUnlockTutorialFiniah -= onTutorialEnd;
		base.Dispose();
	}

	// The main menu's costume button, then the frame that starts the screen.
	void Open() {
		ui.gameObject.SendMessage("OnCostume");
		EngineHost.Step(1);
	}
	void Select(int _slot) { cs.costumeButtons[_slot].SendMessage("OnClick"); }
	void Send(string _message) { menu.SendMessage(_message); }
	Material Body() { return cs.currentModel.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial; }
	Material Gun() { return cs.currentModel.GetComponent<AvatarAnimation>().gun.gunRenderer.sharedMaterial; }

	[Fact]
	public void OpeningMarksLockedAndEquippedSuitsShowsTheSavedOneAndReplaysThePendingCommand() {
		// Suit 2 is owned and current: the lock sprite shows on every slot but 1 and 2 and the
		// equipped sprite only on 2. The model sits under the model root turned to 200 degrees,
		// and the pending command opens the store and is cleared.
		data.suits[2] = 1;
		data.currentSuit = 2;
		PlayerPrefs.SetString("PendingCostumeCommand", "OnStoreDiamond");
		Open();
		Assert.Equal(2, cs.currentDisplayIndex);
		Assert.Equal("v2_general_costume_06a", cs.costumeButtons[5].sprites[1].spriteName);
		Assert.Equal(new[] { 0, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17 }, Enumerable.Range(0, 18).Where(i => cs.costumeButtons[i].sprites[4].gameObject.activeSelf));
		Assert.Equal(new[] { 2 }, Enumerable.Range(0, 18).Where(i => cs.costumeButtons[i].sprites[3].gameObject.activeSelf));
		Assert.Same(modelRoot.transform, cs.currentModel.transform.parent);
		Assert.Equal(200f, modelRoot.transform.localEulerAngles.y, 2);
		Assert.True(cs.equipped.activeSelf);
		Assert.False(cs.equipbutton.activeSelf);
		Assert.True(storeMenu.activeSelf);
		Assert.Equal("", PlayerPrefs.GetString("PendingCostumeCommand"));
	}

	[Fact]
	public void BrowsingShowsTheStatsPiecesAndPriceOrTheStageLockInBlack() {
		// At stage 8 with 5 pieces, suit 4 shows its name and number as slot plus 1, a bar at 4/6,
		// a price of 25 diamonds and a plain body; suit 5 needs stage 11 and shows in black with
		// no buy button.
		data.stageUnlocked = 8;
		data.suitPieces[4] = 5;
		Open();
		Select(4);
		Assert.Equal("Costume 5", cs.currentName.label.text);
		Assert.Equal("No. 5", cs.currentNum.label.text);
		Assert.Equal("5", cs.cubeCount.text);
		Assert.Equal(4f / 6f, cs.attributeBar[0].fillAmount, 4);
		Assert.True(cs.unlock.activeSelf);
		Assert.False(cs.upgrade.activeSelf);
		Assert.True(cs.buyBtn.activeSelf);
		Assert.False(cs.stageLock.activeSelf);
		Assert.Equal("25", cs.unlockDiamondNum.text);
		Assert.Same(plain, Body());

		Select(5);
		Assert.True(cs.stageLock.activeSelf);
		Assert.Equal("Clear stage 11 to unlock", cs.labelStageLock.label.text);
		Assert.False(cs.buyBtn.activeSelf || cs.buyBtnDisable.activeSelf);
		Assert.Same(black, Body());
		Assert.Same(black, Gun());
	}

	[Fact]
	public void UpgradeWithEnoughCoinsRaisesTheLevelThenShowsSuccessAndMaxAtLevelFive() {
		// A power upgrade of suit 1 costs 100 (1500 to 1400), counts a power quest and raises
		// onUpdateCoin; after 0.5 s the success dialog shows level 2, value 11 and a next cost of
		// 200.
		data.coins = 1500;
		data.suitHpLevels[1] = 4;
		Open();
		menu.SendMessage("OnUpgradeCostume", 1);
		Assert.Equal(1, data.suitPwLevels[1]);
		Assert.Equal(1400, data.coins);
		Assert.Equal(1, data.powerQuestCount);
		Assert.Equal(1, coinEvents);
		Assert.False(cs.upgradeSuccess.gameObject.activeSelf);
		EngineHost.Run(0.5f);
		Assert.True(cs.upgradeSuccess.gameObject.activeSelf);
		Assert.Equal("Power upgraded to", cs.upgradeSuccess.guiTextMulti[1].label.text);
		Assert.Equal("Level 2", cs.upgradeSuccess.guiLabels[3].text);
		Assert.Equal("11", cs.currentValues[1].text);
		Assert.Equal("200", cs.upgradeCoins[1].text);
		Assert.Equal(2, coinEvents);
		Send("OnCostumeUpgradeOK");
		EngineHost.Run(0.2f);
		Assert.False(cs.upgradeSuccess.gameObject.activeSelf);

		Assert.True(cs.upgradeObjects[0].activeSelf);
		// From hp level 4 two taps reach only level 5, costing 500 (1400 to 900), and the max mark
		// replaces the upgrade object.
		menu.SendMessage("OnUpgradeCostume", (object)0);
		// a second tap before the refresh hides the button: level 5 is the maximum
		menu.SendMessage("OnUpgradeCostume", (object)0);
		EngineHost.Run(0.5f);
		Assert.Equal(5, data.suitHpLevels[1]);
		Assert.Equal(900, data.coins);
		Assert.True(cs.upgradeMax[0].activeSelf);
		Assert.False(cs.upgradeObjects[0].activeSelf);
	}

	[Fact]
	public void UpgradeWithoutEnoughCoinsShowsTheNoMoneyDialogUntilItsOk() {
		// 99 coins fall short of the 100 price, so nothing changes and the no-money dialog closes
		// 0.2 s after its button.
		data.coins = 99;
		Open();
		menu.SendMessage("OnUpgradeCostume", (object)0);
		Assert.Equal(0, data.suitHpLevels[1]);
		Assert.Equal(99, data.coins);
		Assert.True(cs.noMoneyDialog.gameObject.activeSelf);
		Assert.Equal("Not enough coins.", cs.noMoneyDialog.guiTextMulti[0].label.text);
		cs.noMoneyDialog.buttons[0].SendMessage("OnClick");
		EngineHost.Run(0.2f);
		Assert.False(cs.noMoneyDialog.gameObject.activeSelf);
	}

	[Fact]
	public void UnlockByPiecesNeedsTheSuitsPieceCountAndSpendsOnlyThose() {
		// 3 pieces with 2 more needed means 5 are required; at 7 the unlock spends 5 and leaves 2
		// without touching the diamonds, and counts a gear quest.
		data.suitPieces[0] = 3;
		data.iapCoins = 7;
		Open();
		Select(0);
		Send("OnUnlock");
		Assert.Equal(0, data.suits[0]);
		Assert.True(cs.notEnoughPiecesDialog.gameObject.activeSelf);
		Assert.Equal("You need 2 pieces more to unlock.", cs.notEnoughPiecesDialog.guiTextMulti[0].label.text);

		data.suitPieces[0] = 7;
		Send("OnUnlock");
		Assert.Equal(1, data.suits[0]);
		Assert.Equal(2, data.suitPieces[0]);
		Assert.Equal(7, data.iapCoins);
		Assert.Equal(1, data.gearQuestCount);
		Assert.False(cs.costumeButtons[0].sprites[4].gameObject.activeSelf);
		Assert.Same(plain, Body());
		EngineHost.Run(0.5f);
		Assert.True(cs.unlockedDialog.gameObject.activeSelf);
		Assert.Equal("Costume 1", cs.unlockedDialog.guiTextMulti[1].label.text);
		Assert.True(cs.upgrade.activeSelf);
		Assert.False(cs.unlock.activeSelf);
	}

	[Fact]
	public void UnlockByDiamondsPaysTheMissingPiecesShareOrOpensTheStore() {
		// 5 pieces on suit 2 leave a price of 25 diamonds: with 24 the store opens and nothing is
		// spent, and with 30 the suit unlocks, leaving 5 diamonds and 0 pieces.
		data.stageUnlocked = 2;
		data.suitPieces[2] = 5;
		data.iapCoins = 24;
		Open();
		Select(2);
		Assert.Equal("25", cs.unlockDiamondNum.text);
		cs.unlockIAPButton.SendMessage("OnClick");
		Assert.Equal(0, data.suits[2]);
		Assert.Equal(24, data.iapCoins);
		Assert.True(storeMenu.activeSelf);

		data.iapCoins = 30;
		Open();
		Select(2);
		cs.unlockIAPButton.SendMessage("OnClick");
		Assert.Equal(1, data.suits[2]);
		Assert.Equal(5, data.iapCoins);
		Assert.Equal(0, data.suitPieces[2]);
	}

	[Fact]
	public void EquipSavesTheShownSuitAndShowsTheEquippedDialog() {
		// Equipping saves index 3 as currentSuit, and the dialog names it slot plus 1, Costume 4.
		data.suits[3] = 1;
		data.stageUnlocked = 5;
		Open();
		Select(3);
		Assert.True(cs.equipbutton.activeSelf);
		Send("OnEquip");
		EngineHost.Run(0.5f);
		Assert.Equal(3, data.currentSuit);
		Assert.True(cs.equippedDialog.gameObject.activeSelf);
		Assert.Equal("Costume 4", cs.equippedDialog.guiTextMulti[1].label.text);
		Assert.True(cs.equipped.activeSelf);
		Assert.False(cs.equipbutton.activeSelf);
		Send("OnEquippedOK");
		EngineHost.Run(0.2f);
		Assert.False(cs.equippedDialog.gameObject.activeSelf);
	}

	[Fact]
	public void FirstGearTutorialLocksTheOtherSuitsAndBackUntilTheSuitIsUnlockedAndEquipped() {
		// The tutorial flag is cleared on opening; only slot 0 and no back button are enabled
		// until the suit is both unlocked and equipped, after which every button is enabled and
		// onUnlockTutorialFiniah fires once.
		PlayerPrefs.SetInt("unlock1stGearTutorial", 1);
		data.suitPieces[0] = 5;
		Open();
		Assert.Equal(0, PlayerPrefs.GetInt("unlock1stGearTutorial"));
		Assert.Equal(0, cs.currentDisplayIndex);
		Assert.False(cs.backButton.isEnabled);
		Assert.Equal(new[] { 0 }, Enumerable.Range(0, 18).Where(i => cs.costumeButtons[i].GetComponent<UIButton>().isEnabled));
		Assert.True(cs.bubbleForLockButton.activeSelf && cs.bubbleForEquipButton.activeSelf);

		Send("OnUnlock");
		EngineHost.Run(0.5f);
		Assert.False(cs.backButton.isEnabled);
		Assert.Equal(0, tutorialEnds);
		Send("OnEquip");
		EngineHost.Run(0.5f);
		Assert.Equal(0, data.currentSuit);
		Assert.True(cs.backButton.isEnabled);
		Assert.Equal("v5_result_bgbtn3", cs.backButtonBg.spriteName);
		Assert.All(cs.costumeButtons, b => Assert.True(b.GetComponent<UIButton>().isEnabled));
		Assert.False(cs.bubbleForEquipButton.activeSelf);
		Assert.Equal(1, tutorialEnds);
	}

	[Fact]
	public void BackPutsTheModelOnTheMainMenuPosition() {
		// Back moves the model under the player position at local zero and switches from the
		// costume menu to the main menu.
		Open();
		Send("OnCostumeBack");
		Assert.Same(playerPosition.transform, cs.currentModel.transform.parent);
		Assert.Equal(Vector3.zero, cs.currentModel.transform.localPosition);
		Assert.True(mainMenu.activeSelf);
		Assert.False(menu.activeSelf);
	}
}
