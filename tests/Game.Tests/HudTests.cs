/*
 * Checks the battle HUD, result window, timer and costume menu against GameController's flow. The
 * constructor builds an inactive "Battle" root with the controller, music, cameras and stage
 * setting. Each test adds the parts it needs before Show activates the root. Tests then drive play
 * by raising the game classes' private static events through reflection and advancing EngineHost
 * time. Part and Wire recursively fill a component's public fields with child objects. State
 * shared between tests lives in SavedData.Instance and statics such as UIResult.score, so tests
 * set what they rely on before Show.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// GameController's flow and the battle scene's HUD, result window and costume menu,
// shown once built (as a scene loads), driven by the battle's events. Stage 0: stars at 1000,
// 2000 and 3000.
public class HudTests : EngineTest {
	/// <summary>
	/// The SavedData singleton: tests seed its fields before Show and read them back after play.
	/// </summary>
	readonly SavedData data;
	readonly GameObject root;
	readonly GameController game;

	/// <summary>
	/// Builds a named object under _parent and sets its active state, so a caller can make
	/// something that starts hidden.
	/// </summary>
	static GameObject Obj(string _name, Transform _parent, bool _active = true) {
		GameObject go = new GameObject(_name);
		go.transform.parent = _parent;
		go.SetActive(_active);
		return go;
	}
	// A static event, raised as its class raises it.
	static void Raise(Type _type, string _event, params object[] _args) {
		// Reads the private static delegate field by name and invokes every handler with _args.
		// With no subscriber the field is null and the raise is skipped. A wrong event name makes
		// GetField return null and the line throw.
		Delegate d = (Delegate)_type.GetField(_event, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		if (d != null) d.DynamicInvoke(_args);
	}
	/// <summary>
	/// Each raise is one combo hit. Test one expects 25 calls to give count 25 and killed 25.
	/// </summary>
	static void Hits(int _n) { for (int i = 0; i < _n; i++) Raise(typeof(Npc), "onHit", 100, true, false); }

	// A game component wired as its prefab is: each object (hidden) or widget field a child, game
	// components alike, arrays of _n; runners, cameras, prefabs and targets left to the test.
	static T Add<T>(Transform _parent, int _n = 5) where T : Component { return (T)Part(typeof(T), _parent, _n); }
	/// <summary>
	/// Plain GameObject fields get an inactive object; component types get an active one.
	/// Animation, UIButton and UISprite are added first, skipping the requested type itself, so its
	/// own AddComponent below is not a duplicate.
	/// </summary>
	static object Part(Type _t, Transform _parent, int _n) {
		GameObject go = Obj(_t.Name, _parent, _t != typeof(GameObject));
		foreach (Type x in new[] { typeof(Animation), typeof(UIButton), typeof(UISprite) })
			if (x != _t) go.AddComponent(x);
		return _t == typeof(GameObject) ? (object)go : Wire(go.AddComponent(_t), _n);
	}
	/// <summary>
	/// Only components from the game's assembly are filled in; engine and library components come
	/// back untouched. Because Part calls Wire, nested game components are filled to any depth with
	/// the same _n.
	/// </summary>
	static T Wire<T>(T _c, int _n = 5) where T : Component {
		if (_c is UIMyButton) _c.gameObject.AddComponent<UIButtonMessageProp>();
		if (_c.GetType().Assembly != typeof(UIResult).Assembly) return _c;
		Type[] left = { typeof(Transform), typeof(Camera), typeof(PlayerController), typeof(SuperEffectController), typeof(GameController) };
		// DeclaredOnly limits filling to fields the type itself declares, not inherited ones.
		foreach (FieldInfo f in _c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
			Type e = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			// Fields already holding a value keep it. target and currentModel are left for the
			// test or the game to assign.
			if (f.GetValue(_c) != null || f.Name == "target" || f.Name == "currentModel") continue;
			// An AudioClip array gets _n null entries. AudioClip is not a Component, so the next
			// line then skips the field.
			if (e == typeof(AudioClip) && f.FieldType.IsArray) f.SetValue(_c, Array.CreateInstance(e, _n));
			if (e != typeof(GameObject) && (!e.IsSubclassOf(typeof(Component)) || left.Contains(e))) continue;
			// A single field uses a one-element array and takes element 0, so arrays and single
			// fields share one path.
			Array a = Array.CreateInstance(e, f.FieldType.IsArray ? _n : 1);
			for (int i = 0; i < a.Length; i++) a.SetValue(Part(e, _c.transform, _n), i);
			f.SetValue(_c, f.FieldType.IsArray ? a : a.GetValue(0));
		}
		return _c;
	}

	/// <summary>
	/// The root starts inactive so no component awakes until Show. The tags let the game find the
	/// controller and both cameras.
	/// </summary>
	public HudTests() {
		data = SavedData.Instance;
		root = new GameObject("Battle");
		root.SetActive(false);
		GameObject g = Obj("GameController", root.transform);
		g.tag = "GameController";
		game = g.AddComponent<GameController>();
		g.AddComponent<BgmController>();
		Obj("Main Camera", root.transform).AddComponent<Camera>().tag = "MainCamera";
		Obj("UI Camera", root.transform).AddComponent<Camera>().tag = "UICamera";
		root.AddComponent<StageSetting>();
	}

	/// <summary>
	/// Activating the root wakes every component added so far; the single step lets start-up work
	/// finish before a test asserts.
	/// </summary>
	void Show() {
		root.SetActive(true);
		EngineHost.Step(1);
	}

	// A runner with its avatar, made before Show so that its Awake sees controlByAI.
	PlayerController Runner(bool _ai) {
		// Player1 or Player2 serves as both name and tag, chosen by the AI flag. The avatar's
		// controller points back at the runner object.
		GameObject go = Obj(_ai ? "Player2" : "Player1", root.transform);
		go.tag = go.name;
		go.AddComponent<BlinkObject>();
		AvatarAnimation a = Obj("avatar", go.transform).AddComponent<AvatarAnimation>();
		a.gameObject.AddComponent<Animator>();
		a.objectsToActive = new GameObject[0];
		a.controller = go;
		PlayerController p = go.AddComponent<PlayerController>();
		p.controlByAI = _ai;
		return p;
	}

	// UIResult on the GameController object, beside its BgmController.
	UIResult Hud(PlayerController _player) {
		// The blood overlay starts hidden so the damage check can see it appear. Only the first
		// combo counter is tied to the runner.
		UIResult r = game.uiResult = Wire(game.gameObject.AddComponent<UIResult>());
		r.players = new[] { _player };
		r.starAnimations = new[] { "star1", "star2", "star3" };
		r.uiComboHit[0].player = _player;
		r.triggerPassedEffect.AddComponent<UIFollowObject>();
		r.uiBloodDamage.gameObject.SetActive(false);
		return r;
	}

	// The time add-on prefab: it flies to the timer, handing its time on at once.
	static Transform TimeEffect() {
		// Returned as a Transform because the timeAddOnEffect fields take one.
		GameObject e = EngineHost.CreatePrefab("time_add_on");
		e.AddComponent<TimeAddOn>();
		e.AddComponent<MoveToScreen>().messageOnKill = "UpdateTime";
		return e.transform;
	}

	UIBattleResult Result() {
		// Kept hidden until the level ends; later asserts read whether the game has shown it.
		UIBattleResult r = game.battleResult = Add<UIBattleResult>(root.transform);
		r.gameObject.SetActive(false);
		return r;
	}

	[Fact]
	public void HitsScoreTimesTheComboMultiplierPassStarsAndHeadshotCombosPayABonus() {
		// Worked numbers: 19 hits at ×1 plus 6 at ×2 give 3100. That clears the 1000, 2000 and
		// 3000 thresholds, so three stars and the first three star effects are lit.
		PlayerController human = Runner(false);
		UIResult r = Hud(human);
		UIHeadShot hs = Add<UIHeadShot>(root.transform);
		hs.timeAddOnEffect = TimeEffect();
		Show();
		PlayerController.RunFinish(0);
		Hits(25);
		UIComboHit c = r.uiComboHit[0];
		Assert.Equal(new[] { 25, 2, 25, 1 }, new[] { c.count, c.scoreMultiply, r.killed, r.cup });
		Assert.Equal(new[] { 19 * 100 + 6 * 200, 3100, 3 }, new[] { UIResult.score, data.score, SavedData.starObtainedThisGame });
		Assert.All(r.starEffects.Take(3), s => Assert.True(s.activeSelf));

		// passing a trap: 100 x (combo + 1) x the suit's running multiple, then the combo's
		Transform trap = Obj("trap", root.transform).transform;
		Raise(typeof(PositionTrigger), "onTriggerPassed", trap);
		// 100 × (25 + 1) = 2600, doubled by the combo's ×2, added to 3100 gives 8300. The label
		// catches up within 0.6 s.
		Assert.Equal(3100 + 2600 * 2, UIResult.score);
		EngineHost.Run(0.6f);
		Assert.Equal("8300", r.scoreLabel.label.text);

		// three headshots bank 500 + 1000, paid unmultiplied 2.5 s after their combo lapses
		for (int i = 0; i < 3; i++) Raise(typeof(Npc), "onHeadShot");
		Assert.Equal(1, data.headshotComboQuest1Count[0]);
		EngineHost.Run(3.6f);
		// 8300 plus the 1500 bonus gives 9800, with no multiplier applied.
		Assert.Equal(8300 + 1500, UIResult.score);
		Assert.Equal("1500", hs.bonusScores[0].label.text);	// the running bonus
		Raise(typeof(PlayerController), "onBreakCombo", false);
		Assert.Equal(0, c.count);

		// the human's life and the blood overlay; a revive restores the suit's life
		Raise(typeof(PlayerController), "onHit", 2f, false);
		Raise(typeof(PlayerController), "onHit", 1f, true);
		Assert.True(r.currentLife == 3 && r.uiBloodDamage.gameObject.activeSelf && r.uiDamage.gameObject.activeSelf);
		human.Revive();
		Assert.False(r.uiBloodDamage.gameObject.activeSelf || r.uiDamage.gameObject.activeSelf);
		Assert.Equal((float)Constant.suitHp[1][1], r.currentLife);

		// a tutorial shows its own page only, once
		UITutorial tutorial = game.uiTutorial = Obj("Tutorial", root.transform).AddComponent<UITutorial>();
		tutorial.pages = new[] { Obj("Page0", tutorial.transform), Obj("Page1", tutorial.transform) };
		// Tutorial 1 returns true and shows only page index 1. Once finished, the same id returns
		// false, while unseen id 7 still returns true.
		Assert.True(game.CheckTutorialHelper(1));
		Assert.True(!tutorial.pages[0].activeSelf && tutorial.pages[1].activeSelf);
		game.OnTutorialFinish();
		Assert.False(tutorial.pages[1].activeSelf || game.CheckTutorialHelper(1));
		Assert.True(game.CheckTutorialHelper(7));
		Assert.False(r.uiStars.gameObject.activeSelf);
	}

	[Fact]
	public void TheMultiplierRisesEveryTenHitsAndTheComboBreaksOnTimeoutHostagesAndTraps() {
		PlayerController human = Runner(false);
		UIResult r = Hud(human);
		game.timeToRun = 60;
		Show();
		PlayerController.RunFinish(0);
		UIComboHit c = r.uiComboHit[0];
		bool feverBefore40 = false;
		// Entry i-1 records the multiplier after hit i. feverBefore40 flags the fever effect
		// showing during hits 1 to 39.
		int[] tiers = Enumerable.Range(1, 45).Select(i => { Hits(1); feverBefore40 |= i < 40 && c.effectFever.activeSelf; return c.scoreMultiply; }).ToArray();
		// The multiplier is ×1 through hit 19, ×2 from hit 20 and ×3 from hit 30, still ×3 at hit
		// 45.
		Assert.Equal(new[] { 1, 1, 2, 3, 3 }, new[] { tiers[8], tiers[18], tiers[19], tiers[29], tiers[44] });
		Assert.False(feverBefore40);
		Assert.True(c.IsFever() && c.effectFever.activeSelf);

		// A hostage hit raised with true leaves the combo alone. Raised with false, it clears
		// count and multiplier and shows the fever-break effect.
		Raise(typeof(Npc), "onHostageHit", true);
		Assert.Equal(45, c.count);
		Raise(typeof(Npc), "onHostageHit", false);
		Assert.True(c.count == 0 && c.scoreMultiply == 1 && c.effectFeverBreak.activeSelf);

		Hits(1);
		// The combo outlives 4.9 s idle but not 5.1 s.
		EngineHost.Run(4.9f);
		Assert.Equal(1, c.count);
		EngineHost.Run(0.2f);
		Assert.Equal(0, c.count);

		Hits(1);
		// While shielded, a trap hit keeps the combo; unshielded, the same hit breaks it.
		human.shielded = true;
		Raise(typeof(PositionTrigger), "onTriggerHitted");
		Assert.Equal(1, c.count);
		human.shielded = false;
		Raise(typeof(PositionTrigger), "onTriggerHitted");
		Assert.Equal(0, c.count);
	}

	[Fact]
	public void AHiddenComboCounterCountsHitsIntoFever() {
		UIResult r = Hud(Runner(false));
		UIComboHit c = r.uiComboHit[0];
		// Even with the counter hidden, 40 hits still count, reach fever and tally 40 kills.
		c.visible = false;
		Show();
		Hits(40);
		Assert.True(c.count == 40 && c.IsFever() && c.killedCount == 40);
	}

	[Fact]
	public void TheTimerCountsDownWithExtraTimePausesForDeathAndTakesTheTimeAddOn() {
		// With extraTime set, a 30 s duration shows 00:40, so extra time adds 10 s.
		data.extraTime = true;
		UITimer timer = game.timer = Add<UITimer>(root.transform);
		timer.duration = 30;
		// The continue dialog starts hidden; time-up is what shows it.
		game.continueDialog = Obj("Continue", root.transform, false);
		UIHeadShot hs = Add<UIHeadShot>(root.transform);
		hs.timeAddOnEffect = TimeEffect();
		Show();
		Assert.Equal("00:40", timer.label.text);
		EngineHost.Run(1f);
		Assert.Equal("00:39", timer.label.text);

		// the third headshot's time reaches the timer through the effect, while a death pauses it
		for (int i = 0; i < 3; i++) Raise(typeof(Npc), "onHeadShot");
		// The label reads "+n"; Substring(1) drops the plus sign.
		int n = int.Parse(hs.labelTimeAddOn.text.Substring(1));
		Assert.True(hs.objectTimeAddOn.activeSelf && n >= 1 && n <= 3);
		Raise(typeof(PlayerController), "onDead", false);
		EngineHost.Run(1.9f);
		// While the runner is dead the clock holds at 39 + n through 1.9 s. After the revive, one
		// second takes it to 38 + n.
		Assert.Equal(string.Format("00:{0}", 39 + n), timer.label.text);
		Raise(typeof(PlayerController), "onRevive");
		EngineHost.Run(1f);
		Assert.Equal(string.Format("00:{0}", 38 + n), timer.label.text);

		PlayerController.LevelFinish(true);
		// A won level pauses the timer and counts the fast-gunner quest once.
		Assert.True(timer.pause && data.fastGunnerQuestCount == 1);
	}

	[Fact]
	public void TheTimeAddOnRollsEqualBandsDoubledByDoubleBonusTime() {
		Show();
		Transform npc = Obj("npc", root.transform).transform;
		// seeds drawing 0.25, 0.43, 0.82 and 0.43
		int[] seeds = { 1, 9, 4, 9 };
		float[] want = { 1, 2, 3, 4 };
		for (int i = 0; i < seeds.Length; i++) {
			// Only the fourth add-on has doubleBonusTime. Its seed repeats the second one's draw,
			// so the expected 4 is the doubled 2.
			data.doubleBonusTime = i == 3;
			UnityEngine.Random.seed = seeds[i];
			// Created inactive so every field is set before the add-on's setup runs on
			// SetActive(true).
			GameObject go = Obj("time add-on", root.transform, false);
			UITimeAddOn a = go.AddComponent<UITimeAddOn>();
			a.labelTimeAddOn = go.AddComponent<UILabel>();
			a.timeAddOnEffect = TimeEffect();
			go.AddComponent<UIFollowObject>().target = npc;
			go.SetActive(true);
			Assert.Equal("+" + want[i], a.labelTimeAddOn.text);
		}
		EngineHost.Run(1.9f);
		// FindObjectsOfType gives no set order, so the amounts are sorted before comparing.
		Assert.Equal(want, UnityEngine.Object.FindObjectsOfType(typeof(TimeAddOn)).Cast<TimeAddOn>().Select(t => t.timeToBeAdded).OrderBy(t => t));
	}

	[Fact]
	public void MissionPickupsFillCupsSkullGroupsBarAndLabels() {
		// Both event flags are set before Show so the HUD sets up for an event run.
		SavedData.stageIsEvent = SavedData.eventIsRun = true;
		Transform t = root.transform;
		UIResult r = Hud(Runner(false));
		MultiSpawner spawner = Obj("spawner", t).AddComponent<MultiSpawner>();
		spawner.missionType = PlayerData.Coin;
		spawner.missionCount = 7;
		UICups cups = Add<UICups>(t);
		UISkullsIntegrated skulls = Add<UISkullsIntegrated>(t);
		UIMissionCount bar = Add<UIMissionCount>(t);
		UICollectItem items = Add<UICollectItem>(t);
		Show();
		Assert.Equal(Constant.eventCollectItemSprites[0], items.itemSprite.spriteName);

		spawner.SendMessage("ShowMissionUI");
		Assert.True(GameController.currentMission == PlayerData.Coin && game.missionCount == 7);
		Assert.Equal("v2_mission_coin", bar.icon.spriteName);
		GameObject pickup = Obj("coin", t);
		pickup.AddComponent<PlayerUpdate>().data = 6;
		// One pickup worth 6 of the 7 needed: the cup count reads 6, the item count 1 and the bars
		// fill to 6/7.
		pickup.SendMessage("UpdatePlayer", "Player1");
		Assert.Equal(new[] { "6", "1" }, new[] { cups.counts[0].label.text, items.count.text });
		Assert.Equal(6 / 7f, cups.progress[0].fillAmount);
		Assert.All(cups.cupsPlayer1, s => Assert.True(s.enabled));
		Assert.Equal(0, skulls.count);
		EngineHost.Run(1.6f);
		// After 1.6 s the 6 is shown as skull groups of 5 and 1.
		Assert.Equal(new[] { 5, 1, 0 }, skulls.uiSkulls.Take(3).Select(s => s.count));
		Assert.Equal("v5_battle_top_coin_p1_2", skulls.uiSkulls[0].skullMerged.GetComponent<UISprite>().spriteName);
		Assert.Equal(6 / 7f, bar.fillCount.fillAmount);
		Assert.Equal("6", r.scoreLabelForMission[0].label.text);

		// Restart clears the skull groups and both bars.
		game.Restart();
		EngineHost.Step(1);
		Assert.All(skulls.uiSkulls, s => Assert.Equal(0, s.count));
		Assert.Equal(new[] { 0f, 0f }, new[] { bar.fillCount.fillAmount, cups.progress[0].fillAmount });
		// a pickup still waiting to show when the game restarts is dropped
		pickup.SendMessage("UpdatePlayer", "Player1");
		game.Restart();
		EngineHost.Run(1.1f);
		Assert.All(skulls.uiSkulls, s => Assert.Equal(0, s.count));

		// the mission effect's icon as its npc assigns it: an npc's group's
		MissionIcon icon = Add<MissionIcon>(t);
		// Ten materials, so the group index plus one stays in range. The test expects enemy05 to
		// map through npcIdToGroup[5].
		icon.iconMaterials = Enumerable.Range(0, 10).Select(i => new Material(Shader.Find("icon"))).ToArray();
		icon.icon.gameObject.AddComponent<MeshRenderer>();
		icon.gameObject.AddComponent<PlayerUpdate>().type = PlayerData.enemy05;
		icon.AssignIcon();
		Assert.Same(icon.iconMaterials[Constant.npcIdToGroup[5] + 1], icon.icon.renderer.sharedMaterial);
	}

	[Fact]
	public void StunShieldAndTankChargesDriveTheirButtons() {
		data.lightning = 1;
		data.shield = 1;
		PlayerController human = Runner(false), ai = Runner(true);
		SuperEffectController h = Wire(human.gameObject.AddComponent<SuperEffectController>()), a = Wire(ai.gameObject.AddComponent<SuperEffectController>());
		(h.myself, a.myself, h.opponent, a.opponent) = (human, ai, a, h);
		h.stunDuration = h.shieldDuration = a.stunDuration = 1;
		UIButton tank = a.tankButton.GetComponent<UIButton>();
		Show();
		Assert.Equal("2", h.stunLabel.text);
		Assert.False(h.shieldButton.isEnabled || tank.isEnabled);
		// The shield button stays disabled until tutorial 17 has been checked.
		game.CheckTutorialHelper(17);
		Assert.True(h.shieldButton.isEnabled);

		// the buttons' messages to the runner
		Assert.True(h.stunButton.isEnabled);
		human.SendMessage("StunOpponent");
		// A stun uses up the single lightning, counts one stun and freezes the AI runner.
		Assert.True(ai.stunned && h.stunCount == 1 && data.lightning == 0 && data.lightningUsed == 1);
		EngineHost.Step(1);
		Assert.False(h.stunButton.isEnabled);
		// With a 1 s stun the AI recovers by 1.5 s and the button comes back.
		EngineHost.Run(1.5f);
		Assert.True(!ai.stunned && h.stunButton.isEnabled);

		human.SendMessage("OnShield");
		Assert.True(human.shielded && h.shieldEffect.activeSelf && h.shieldButtonDisable.activeSelf && data.shield == 0);
		EngineHost.Run(1.1f);
		// The 1 s shield lapses by 1.1 s. Having spent the only shield, the button is hidden.
		Assert.False(human.shielded || h.shieldEffect.activeSelf || h.shieldButton.gameObject.activeSelf);

		game.OnTutorialFinish();
		game.CheckTutorialHelper(10);
		// The tank button enables only after tutorial 10 is checked, once the earlier tutorial is
		// finished.
		Assert.True(tank.isEnabled);
		Raise(typeof(PlayerAI), "onActive");
		Assert.True(a.tankLabel.text == "1" && !tank.gameObject.activeSelf);
		Raise(typeof(PlayerAI), "onInActive");
		Assert.True(tank.gameObject.activeSelf);
	}

	[Fact]
	public void AWonLevelBanksCoinsAndExpAndTheResultAddsTheStarBonus() {
		data.coins = 100;
		data.currentExp = 195;
		PlayerController human = Runner(false);
		UIResult r = Hud(human);
		UIBattleResult w = Result();
		Show();
		PlayerController.RunFinish(0);
		Hits(12);
		human.UpdateData(PlayerData.Coin, 7);
		PlayerController.SpawnerFinish(0);
		game.LevelFinish();
		Assert.True(game.state == GameState.LevelWin && human.animator.GetBool("Win"));
		// 100 + 7 coins gives 107. Exp 195 becomes 205 and the level is 2.
		Assert.Equal(new[] { 107, 205, 2 }, new[] { data.coins, data.currentExp, data.currentLevel });
		Assert.True(r.uiStars.gameObject.activeSelf && r.winningEffects[0].isPlaying);
		// Twelve hits, all under the ×2 tier, score 1200, which is one star and the stage's saved
		// score.
		Assert.Equal("1200", r.scoreOneBoard.text);
		Assert.True(data.stageScores[0] == 1200 && data.stageUnlocked == 1 && SavedData.isStageUnlocked);

		EngineHost.Run(3.2f);
		Assert.Equal(new[] { "7", "10" }, w.coin.Take(2).Select(c => c.label.text));
		// The result adds a 10-coin star bonus: 107 + 10 = 117. The run's score is then cleared.
		Assert.Equal(117, data.coins);
		Assert.Equal(new[] { true, false, false }, w.stars.Take(3).Select(s => s.activeSelf));
		Assert.Equal(string.Format(Language.Get("Lv"), 3), w.level[0].label.text);
		Assert.Equal(0.05f, w.level[0].bar.fillAmount, 3);
		Assert.True(w.addFriendBtn.gameObject.activeSelf && !w.addFriendDisable.activeSelf && data.score == 0);
	}

	[Fact]
	public void TimeUpOffersAContinueGivingUpLosesAndRestartStartsAgain() {
		UITimer timer = game.timer = Add<UITimer>(root.transform);
		timer.duration = 30;
		UIBattleResult w = Result();
		GameObject dialog = game.continueDialog = Obj("continue", root.transform, false);
		Show();
		// Time-up after the full 30 s opens the continue dialog. Continuing adds 10 s, which also
		// runs out.
		EngineHost.Run(30f);
		Assert.True(dialog.activeSelf);
		game.SendMessage("OnContinue");
		Assert.True(!dialog.activeSelf && timer.label.text == "00:10");
		EngineHost.Run(10f);
		Assert.True(dialog.activeSelf);

		game.SendMessage("GameOver");
		// Giving up leaves the state at zero, saves no score or unlock, lights no stars and pays
		// no coins.
		Assert.Equal((GameState)0, game.state);
		Assert.True(data.stageScores[0] == 0 && data.stageUnlocked == 0);
		EngineHost.Run(3.2f);
		Assert.All(w.stars, s => Assert.False(s.activeSelf));
		Assert.True(w.coin[1].label.text == "0" && data.coins == 0);
		Assert.Equal(0.1f, w.level[0].bar.fillAmount, 3);

		game.SendMessage("Restart");
		Assert.False(w.gameObject.activeSelf);
		EngineHost.Run(1f);
		// Restart hides the result and starts the timer from 30 again, so one second later it
		// reads 00:29.
		Assert.Equal("00:29", timer.label.text);
	}

	[Fact]
	public void TheCostumeScreenFromTheResultGivesTheEquippedSuitToThePlayerWithTheWin() {
		GameObject suit = EngineHost.CreatePrefab("suit");
		suit.AddComponent<Animator>();
		suit.AddComponent<AvatarAnimation>().objectsToActive = new GameObject[0];
		suit.AddComponent<SkinnedMeshRenderer>();
		Materials m = suit.AddComponent<Materials>();
		m.materialBlack = m.materialPlain = new[] { new Material(Shader.Find("plain")) };
		foreach (int s in new[] { 1, 3 }) {
			// Suits 1 and 3 share one prefab, each with its own gun prefab, for the starting and
			// chosen suits.
			EngineHost.RegisterPrefab(Constant.suitAssets[s], suit);
			EngineHost.RegisterPrefab(Constant.gunAssets[s], EngineHost.CreatePrefab("gun").AddComponent<Gun>().gameObject);
		}
		GameObject modelRoot = Obj("model root", root.transform);
		modelRoot.tag = "CostumeModelRoot";
		modelRoot.AddComponent<DragToRotate>();
		// Marks suit 3 as owned so it can be equipped.
		data.suits[3] = 1;
		PlayerController human = Runner(false);
		game.players = new[] { human.transform };
		UIBattleResult w = Result();
		CostumeSceneController cs = Add<CostumeSceneController>(root.transform, 18);
		game.costumeMenu = cs.gameObject;
		cs.gameObject.SetActive(false);
		Show();
		PlayerController.RunFinish(0);
		game.LevelFinish();
		// The 2.2 s wait lets the result window appear before the costume menu opens.
		EngineHost.Run(2.2f);

		game.SendMessage("OnCostumeMenu");
		EngineHost.Step(1);
		// The costume menu hides the result window and the runner's avatar.
		Assert.False(w.gameObject.activeSelf || human.avatar.activeSelf);
		cs.SendMessage("OnSelectCostume", 3);
		cs.SendMessage("OnEquip");
		EngineHost.Run(0.6f);
		Assert.Equal(3, data.currentSuit);

		cs.SendMessage("OnCostumeBack");
		// Going back makes the costume model the runner's avatar, parented under the runner. The
		// win pose stays and the result reopens.
		Assert.Same(cs.currentModel, human.avatar);
		Assert.Same(human.transform, cs.currentModel.transform.parent);
		Assert.True(human.animator.GetBool("Win") && w.gameObject.activeSelf && !cs.gameObject.activeSelf);
	}
}
