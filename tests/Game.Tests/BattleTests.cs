/*
 * Builds one small battle stage per test and drives the game's own components through the engine
 * host, checking runners, camera, shooting, enemies, spawner, traps, coins and the AI partner by
 * their observable state. Each test calls Stage first. Stage resets AIData and Npc.allCanFireNow,
 * creates the prefabs and scene objects, and stores the runners, spawner, game controller, cover
 * and trap in fields the helpers share. Frames advances time and sets every Animator's state, and
 * Until repeats it against a condition; Battle, Tap, Hit, Spawned and Enemies build on these two.
 * Spawned instances are found among the children of the object named SpawnedEnemy.
 */
using System;
using System.Linq;
using CorruptedSmileStudio.Spawner;
using UnityEngine;
using Xunit;

// The battle on a small stage: the human (x 20) and the AI (x 22) run toward -x past a trap (x 15)
// and a coin (x 12) to a spawner's trigger (x 8), stop at its attack position (x 5) and fight its
// two enemies, a pirate and an axe man (paths at x 0 and -2, z 10), with a cover behind them.
public class BattleTests : EngineTest {
	/// <summary>
	/// Set by Stage and read by the helpers and tests; they hold nothing until Stage has run.
	/// </summary>
	PlayerController human, ai;
	MultiSpawner spawner;
	GameController game;
	GameObject cover, trap;
	Transform fx, bullet, coin;

	/// <summary>
	/// The tag is set before parenting, and with a parent the position is local, so spawner
	/// children sit relative to it: local (5,0,-10) under a spawner at z 10 ends at world (5,0,0).
	/// </summary>
	static GameObject Go(string _name, GameObject _parent, Vector3 _pos, string _tag = "Untagged") {
		GameObject go = new GameObject(_name) { tag = _tag };
		if (_parent != null) go.transform.parent = _parent.transform;
		go.transform.localPosition = _pos;
		return go;
	}

	/// <summary>
	/// _set runs only after AddComponent returns, so on an active object Awake has already run;
	/// Runner and the combo object stay inactive while their components are added, so Awake and
	/// OnEnable see the fields.
	/// </summary>
	static T Add<T>(GameObject _go, Action<T> _set) where T : Component {
		T c = _go.AddComponent<T>();
		_set(c);
		return c;
	}

	/// <summary>
	/// Components are added in the listed order, which Enemy relies on; InstanceManager.Spawn
	/// clones the returned transform.
	/// </summary>
	static Transform Prefab(string _name, params Type[] _components) {
		GameObject go = EngineHost.CreatePrefab(_name);
		foreach (Type t in _components) go.AddComponent(t);
		return go.transform;
	}

	/// <summary>
	/// A trigger unless _trigger is false, as it is for the solid trap, cover and barrel.
	/// </summary>
	static void Box(GameObject _go, Vector3 _size, bool _trigger = true) {
		Add<BoxCollider>(_go, b => { b.size = _size; b.isTrigger = _trigger; });
	}

	// A trigger box _h high passing hits on to _receiver as _message.
	static Transform Part(GameObject _parent, string _name, float _y, float _h, string _tag, GameObject _receiver, string _message) {
		// The box is centred _y up, so a body 2 high at y 1 spans 0 to 2 above its parent.
		GameObject go = Go(_name, _parent, new Vector3(0, _y, 0), _tag);
		Box(go, new Vector3(1, _h, 1));
		Add<PassMessage>(go, p => { p.messageReceiver = _receiver; p.message = _message; });
		return go.transform;
	}

	/// <summary>
	/// Serves as both the players' bullet and the enemies' shell; one fx prefab serves hits on
	/// targets and on obstacles, so the tests count fx instances by position to count impacts.
	/// </summary>
	Transform Bullet(string _name) {
		Transform t = Prefab(_name, typeof(Rigidbody), typeof(SpawnAI));
		t.tag = "Bullet";
		Box(t.gameObject, Vector3.one * 0.2f);
		Add<Bullet>(t.gameObject, b => { b.force = 30; b.effectPrefab = b.effectObstaclePrefab = fx; b.hitObstacleAudio = new AudioClip[0]; });
		return t;
	}

	/// <summary>
	/// Built inactive so PlayerController, PlayerAI and AvatarAnimation are enabled only at
	/// p.SetActive(true), after every field, part and gun is in place. The tag is also the object's
	/// name and the body part's tag.
	/// </summary>
	PlayerController Runner(string _tag, bool _ai, float _x, float _z) {
		GameObject p = Go(_tag, null, new Vector3(_x, 0, _z), _tag);
		p.SetActive(false);
		p.AddComponent<BlinkObject>();
		PlayerController pc = Add<PlayerController>(p, c => { c.controlByAI = _ai; c.uiComboHits = game.uiComboHits; });
		// Only the AI runner gets a PlayerAI, set as a jumper; TheAIPartner test expects it to
		// jump at the trap.
		if (_ai) p.AddComponent<PlayerAI>().jumper = true;
		Part(p, "body", 1, 2, _tag, p, "OnHit");
		GameObject av = Go("avatar", p, Vector3.zero);
		av.AddComponent<Animator>();
		Go("Bip001 R Hand", av, new Vector3(0.3f, 1.2f, 0));
		// The gun sits under the avatar and fires the shared player bullet from its own transform;
		// the first test expects it to end up under the hand object.
		Add<AvatarAnimation>(av, a => { a.controller = p; a.objectsToActive = new GameObject[0]; a.gun = Add<Gun>(Go("gun", av, Vector3.zero), g => { g.bullet = bullet.gameObject; g.muzzle = g.transform; }); });
		p.SetActive(true);
		return pc;
	}

	/// <summary>
	/// Returns an enemy prefab of npcType _type with 2 hp, head and body triggers that forward
	/// OnHitHead and OnHitBody to the root, and a gun firing its own shell prefab. Tests change
	/// these prefab fields before Battle to change the npcs spawned from them.
	/// </summary>
	Transform Enemy(string _name, int _type) {
		// Npc first: its OnDisable needs the Rigidbody, which the engine's teardown destroys in order
		Transform e = Prefab(_name, typeof(Npc), typeof(Rigidbody), typeof(AudioSource), typeof(BlinkObject), typeof(SpawnAI));
		e.tag = "Enemy";
		// One empty renderer array serves both components.
		e.GetComponent<BlinkObject>().renderers = e.gameObject.AddComponent<AnimateMeshColor>().renderers = new Renderer[0];
		GameObject av = Go("avatar", e.gameObject, Vector3.zero);
		av.AddComponent<Animator>();
		AvatarAnimation aa = Add<AvatarAnimation>(av, a => a.objectsToActive = new GameObject[0]);
		aa.head = Part(av, "head", 1.8f, 0.8f, "Enemy", e.gameObject, "OnHitHead");
		aa.body = Part(av, "body", 1, 0.8f, "Enemy", e.gameObject, "OnHitBody");
		// Mission effect prefab whose MoveToScreen carries UpdatePlayer as its kill message; the
		// kill tests expect the human's missionItems to count up.
		Transform mission = Prefab("mission", typeof(PlayerUpdate), typeof(SpawnAI));
		Add<MoveToScreen>(mission.gameObject, m => m.messageOnKill = "UpdatePlayer");
		Npc n = e.GetComponent<Npc>();
		n.npcType = _type; n.hpMax = 2; n.avatar = av; n.avatarCenter = aa.body; n.avatarRenderer = av.AddComponent<MeshRenderer>();
		n.gun = Add<Gun>(Go("gun", av, new Vector3(0, 1, -0.6f)), g => { g.bullet = g.bulletWontHit = Bullet("shell").gameObject; g.muzzle = g.transform; });
		n.emoji = new GameObject[0]; n.armors = new Transform[0]; n.circleCreateTime = 0.5f; n.elapseToFire = -1; n.coinPrefab = coin;
		// Both slots of each array hold the same prefab, so either slot spawns fx or the mission
		// effect.
		n.killEffectPrefabs = n.labels = new[] { fx, fx }; n.missionEffectPrefabs = new[] { mission, mission };
		n.targetCirclePrefabs = new[] { Prefab("circle", typeof(FollowObject), typeof(TargetCircle), typeof(SpawnAI)) };
		return e;
	}

	/// <summary>
	/// Statics are reset first so no state carries over from an earlier test. The order matters: fx
	/// must exist before Bullet and Enemy read it, bullet before Runner hands it to the gun, and
	/// game before Runner reads its combo UI.
	/// </summary>
	void Stage() {
		AIData.Instance = new AIData();
		Npc.allCanFireNow = false;
		fx = Prefab("fx", typeof(SpawnAI));
		bullet = Bullet("bullet");
		coin = Prefab("coin", typeof(SpawnAI), typeof(DespawnOnFinish));
		Box(coin.gameObject, Vector3.one);
		Add<Coin>(coin.gameObject, c => { c.effect = fx; c.audioEffect = (AudioClip)Resources.Load("Sfx/coin", typeof(AudioClip)); c.audioEffect.samples = 44100; });
		// Each picked coin carries data 5; the coin and barrel tests expect coinsObtained to rise
		// by 5.
		Add<PlayerUpdate>(coin.gameObject, u => u.data = 5);
		Transform pirate = Enemy("Enemy_a01_p", 1), axe = Enemy("Enemy_a07_p", 7);

		GameObject gc = Go("GameController", null, Vector3.zero, "GameController");
		gc.AddComponent<BgmController>();
		GameObject c = Go("combo", gc, Vector3.zero);
		// Inactive while UIComboHit is added, so visible is false before the component is enabled.
		c.SetActive(false);
		UIComboHit combo = Add<UIComboHit>(c, u => u.visible = false);
		c.SetActive(true);
		game = Add<GameController>(gc, g => g.uiComboHits = new[] { combo });
		// The human starts at x 20 and the AI at x 22, z 3; the camera rig follows the human.
		human = Runner("Player1", false, 20, 0);
		ai = Runner("Player2", true, 22, 3);
		GameObject rig = Go("CameraRig", null, Vector3.zero);
		Add<FollowCamera>(rig, f => f.target = human.transform);
		Go("Main Camera", rig, Vector3.zero, "MainCamera").AddComponent<Camera>();

		trap = Go("trap", null, new Vector3(15, 0, 0));
		Box(trap, new Vector3(0.5f, 1, 8), false);
		trap.AddComponent<PositionTrigger>();
		trap.AddComponent<TrapCube>();
		// The trap is listed for the Player2 tag with type 3; the AI test expects a jump near x
		// 18, and the coin test expects the human's Hurt flag after passing x 15.
		Add<AssignTriggers>(Go("Traps", null, Vector3.zero), t => { t.playerTag = "Player2"; t.traps = new[] { trap.transform }; t.trapTypes = new[] { 3 }; });
		// The coin at x 12 has no spawn effect, so the coin test can expect exactly one fx after
		// the pickup.
		InstanceManager.Spawn(coin, new Vector3(12, 1, 0), Quaternion.identity, "SpawnedEnemy").GetComponent<Coin>().createEffectOnSpawned = false;
		// The cover is behind the enemies at z 10 as seen from the runners at z 0; the power-shot
		// test counts fx beyond z 13 as hits on it.
		cover = Go("Cover", null, new Vector3(-5, 1, 14), "Cover");
		Box(cover, new Vector3(2, 2, 1), false);

		// World positions of the children: attack position (5,0,0), paths (0,0,10) and (-2,0,10),
		// dummy (8,1,-3) and trigger (8,0,0).
		GameObject s = Go("Spawner_1", null, new Vector3(0, 0, 10));
		spawner = Add<MultiSpawner>(s, m => {
			m.id = 1; m.missionType = PlayerData.enemy00; m.missionCount = 2;
			m.playerPositions = new[] { Go("AttackPosition", s, new Vector3(5, 0, -10)).transform };
			m.spawnLocations = new[] { Go("Path0", s, Vector3.zero).transform, Go("Path1", s, new Vector3(-2, 0, 0)).transform };
			m.dummyForNpc = new[] { Go("Dummy", s, new Vector3(8, 1, -13)).transform };
			// One sequence: path 0, then path 1, each after a 0.1 s delay, spawning the pirate and
			// then the axe man; tests set delaySequences[0][0] to 1 so the runners arrive before
			// the first enemy.
			m.delaySequences = new[] { new[] { 0.1f, 0.1f } };
			m.pathSequences = new[] { new[] { 0, 1 } };
			m.enemyPrefabs = new[] { new[] { pirate, axe } };
			m.showUpTime = m.hidingTime = new[] { 1f };
			m.hitRandomSequence0 = m.hitRandomSequence1 = new[] { true };
		});
		// A PointTrigger at world x 8 sends StopRunNStartSpawn to the spawner; Battle then waits
		// for both runners at x 5.
		Add<PointTrigger>(Go("Trigger", s, new Vector3(8, 0, -10)), t => { t.message = "StopRunNStartSpawn"; t.targetToMessage = s.transform; });
	}

	// The host's animator controllers: shooting while Shoot is set, running at speed, else idle.
	static void Frames(float _seconds) {
		// end stops 0.01 s short so float error in Time.time cannot add one more step; the body
		// sets every Animator's state before each Step, and Shoot takes precedence over a Speed
		// above 0.5.
		for (float end = Time.time + _seconds - 0.01f; Time.time < end; EngineHost.Step()) {
			foreach (Animator a in UnityEngine.Object.FindObjectsOfType(typeof(Animator)))
				a.SetState(0, "s", a.GetBool("Shoot") ? "shooting" : a.GetFloat("Speed") > 0.5f ? "running" : "idle");
		}
	}

	static void Until(Func<bool> _done) {
		// At most 500 calls of Frames(0.02f); the final Assert makes a condition that is never
		// reached fail the test instead of looping on.
		for (int i = 0; i < 500 && !_done(); i++) Frames(0.02f);
		Assert.True(_done());
	}

	// Both runners at the attack position, the enemies out and free to fire.
	void Battle() {
		// x is compared exactly with 5, so both runners must stop precisely on the attack
		// position.
		Until(() => Npc.activeNpcs.Count == 2 && Npc.allCanFireNow && human.transform.position.x == 5 && ai.transform.position.x == 5);
	}

	/// <summary>
	/// Ordered by id, so indexes stay stable between calls; the tests take 0 as the pirate and 1 as
	/// the axe man.
	/// </summary>
	static Npc[] Enemies() { return Npc.activeNpcs.Values.Cast<Npc>().OrderBy(n => n.id).ToArray(); }

	// A tap on what is at _target's screen point.
	static void Tap(Vector3 _target) {
		// Button 0 is held for one Frames call at the target's screen point and released for
		// another, so press and release fall on separate frames.
		Input.SetMouse(0, true, Camera.main.WorldToScreenPoint(_target));
		Frames(0.02f);
		Input.SetMouse(0, false, Vector3.zero);
		Frames(0.02f);
	}

	static Transform[] Spawned(string _prefab) {
		// Matches by name prefix so clones are found; the tests take Last() as the one just
		// spawned.
		return GameObject.Find("SpawnedEnemy").GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith(_prefab)).ToArray();
	}

	// What a bullet of _from does to the part it touches.
	void Hit(Transform _part, PlayerController _from) {
		Bullet b = InstanceManager.Spawn(bullet, Vector3.zero, Quaternion.identity, "SpawnedEnemy").GetComponent<Bullet>();
		b.from = _from.gameObject;
		b.CheckFrom();
		_part.SendMessage("OnHit", b);
	}

	[Fact]
	public void ThePlayerRunsShootsWhatItTapsReloadsAndIsHitKilledAndRevived() {
		Stage();
		Frames(1.5f);
		// From x 20, 1.5 s of running leaves the human between x 15 and 17; the rig matches its x
		// to 3 decimals.
		Assert.InRange(human.transform.position.x, 15f, 17f);
		Transform rig = Camera.main.transform.parent;
		Assert.Equal(human.transform.position.x, rig.position.x, 3);
		// a preset change blends into the new offset over changeCameraTime
		FollowCamera follow = rig.GetComponent<FollowCamera>();
		// Preset 1 is preset 0 raised 4 with the same look offset: after 0.5 s the rig is 1 to 3
		// higher, and after 1.1 s it is exactly 4 higher.
		follow.offset = new[] { follow.offset[0], follow.offset[0] + Vector3.up * 4 };
		follow.lookAtOffset = new[] { follow.lookAtOffset[0], follow.lookAtOffset[0] };
		float y = rig.position.y;
		follow.ChangeCamera(1);
		Frames(0.5f);
		Assert.InRange(rig.position.y, y + 1, y + 3);
		Frames(0.6f);
		Assert.Equal(y + 4, rig.position.y, 3);
		Assert.Equal("Bip001 R Hand", human.GetComponentInChildren<Gun>().transform.parent.name);
		Battle();
		Npc npc = Enemies()[0];
		// The tapped npc becomes the newest bullet's target at the cost of one round; ammo taps at
		// the cover then empty the clip, and one second later it is full again.
		Tap(npc.avatarCenter.position);
		Assert.Same(npc.transform, Spawned("bullet").Last().GetComponent<Bullet>().target);
		Assert.Equal(human.ammo - 1, human.ammoRemain);
		for (int i = 0; i < human.ammo; i++) Tap(cover.transform.position);
		Assert.Equal(0, human.ammoRemain);
		Frames(1f);
		Assert.Equal(human.ammo, human.ammoRemain);

		// Each hit from the AI's bullet costs one life and raises onHit once; the loop ends at the
		// hit that reaches zero, which raises onDead once, and OnContinue with a continue dialog
		// set restores full life.
		int hits = 0, dead = 0;
		PlayerController.onHit += (d, a) => hits++;
		PlayerController.onDead += a => dead++;
		Transform body = human.transform.Find("body");
		float life = human.currentLife;
		Hit(body, ai);
		Assert.Equal((life - 1, 1, 0), (human.currentLife, hits, dead));
		while (human.currentLife > 0) Hit(body, ai);
		Assert.Equal(1, dead);
		game.continueDialog = new GameObject("Continue");
		game.SendMessage("OnContinue");
		Assert.Equal(human.life, human.currentLife);
	}

	[Fact]
	public void ASpawnerSpawnsItsSequenceCountsKillsAndFinishes() {
		Stage();
		int finished = -1;
		PlayerController.onSpawnerFinish += p => finished = p;
		Battle();
		Npc[] npcs = Enemies();
		// npcs[1] stands on path 1 and npcs[0] belongs to spawner 1. Each headshot kill counts a
		// mission item, and only the second kill, with missionCount 2, raises onSpawnerFinish with
		// 0 and leaves no active npc.
		Assert.Equal((spawner.spawnLocations[1].position, 1), (npcs[1].transform.position, npcs[0].spawnerId));
		Tap(npcs[0].avatarAnimation.head.position);
		Frames(1f);
		Assert.Equal((1, -1), (human.missionItems, finished));
		Tap(npcs[1].avatarAnimation.head.position);
		Frames(1f);
		Assert.Equal(0, finished);
		Assert.Empty(Npc.activeNpcs);
		Assert.False(npcs[1].gameObject.activeSelf);
	}

	[Fact]
	public void AnEnemyAimsWithACircleShootsThePlayerAndDiesForScoreAndTheMission() {
		Stage();
		spawner.missionCount = 1;
		// no runner shoots, and both are there before the enemies: they fire once they are out
		ai.stunned = true;
		spawner.delaySequences[0][0] = 1;
		Battle();
		Npc npc = Enemies()[0], other = Enemies()[1];
		// With the AI stunned and a first delay of 1 s, both runners are in place before the
		// enemies. The circle first follows the npc's avatarCenter while the npc is not showing,
		// then the enemy bullet that targets the human and carries the circle.
		Until(() => npc.targetCircles[0] != null);
		GameObject circle = npc.targetCircles[0];
		FollowObject follow = circle.GetComponent<FollowObject>();
		Assert.Equal((false, npc.avatarCenter), (npc.showing, follow.target));
		Until(() => follow.target != npc.avatarCenter);
		Bullet shot = follow.target.GetComponent<Bullet>();
		Assert.Equal((true, human.transform, circle), (npc.showing, shot.target, shot.targetCircle));
		float life = human.currentLife;
		// The hit on the human is expected to leave the circle inactive with no target and no
		// player bullet out.
		Until(() => human.currentLife < life);
		Assert.Equal((false, null, 0), (circle.activeSelf, follow.target, Spawned("bullet").Length));

		// A headshot kill gives score 2 through onHit, one headshot and human.score 2; with
		// missionCount 1 that kill completes the mission, and the other enemy is expected inactive
		// as well.
		int score = 0, headshots = 0;
		Npc.onHit += (s, k, a) => { if (k) score += s; };
		Npc.onHeadShot += () => headshots++;
		Tap(npc.avatarAnimation.head.position);
		Frames(1f);
		Assert.Equal((2, 1, 2), (score, headshots, human.score));
		Assert.Equal((1, 1), (human.missionItems, SavedData.Instance.killQuestCount[0]));
		Assert.False(npc.gameObject.activeSelf || other.gameObject.activeSelf);
	}

	[Fact]
	public void BulletsCreditABreakableHitAShootableBulletAndBurstAtTheEnd() {
		Stage();
		spawner.missionCount = 1;
		GameObject barrel = Go("Barrel", null, new Vector3(2, 0.5f, 4), "Breakable");
		Box(barrel, Vector3.one, false);
		Add<DropCoin>(barrel, d => d.rewardPrefabs = new[] { coin });
		Battle();
		// The Breakable barrel credits 0 and drops the coin, adding 5 to coinsObtained;
		// Random.seed is fixed before the tap so the drop repeats from run to run.
		int credit = -1, coins = SavedData.coinsObtained;
		global::Bullet.onHit += (sc, k, a) => credit = sc;
		UnityEngine.Random.seed = 1;
		Tap(barrel.transform.position);
		Frames(0.5f);
		Assert.Equal((0, coins + 5), (credit, SavedData.coinsObtained));
		Transform reward = Spawned("coin").Last();

		// a shell as a type 51 npc fires it, hanging in the air: one hit leaves it half its hp
		Bullet shell = InstanceManager.Spawn(Enemies()[0].gun.bullet.transform, new Vector3(3, 1, 3), Quaternion.identity, "SpawnedEnemy").GetComponent<Bullet>();
		shell.from = Enemies()[0].gameObject; shell.target = human.transform; shell.force = 0; shell.canBeShot = true;
		shell.deduct = Constant.enemyBulletDamage[51]; shell.hpMax = shell.hpCurrent = Constant.enemyBulletHp[51];
		// Tapping the shell is expected to leave it at 1 hp and give human.score 10; killing its
		// enemy then clears the shell and the reward coin, and an fx appears at the shell's spot
		// (3,1,3).
		Tap(shell.transform.position);
		Frames(0.2f);
		Assert.Equal((1f, 10), (shell.hpCurrent, human.score));

		Tap(Enemies()[0].avatarAnimation.head.position);
		Frames(0.5f);
		Assert.False(shell.gameObject.activeSelf || reward.gameObject.activeSelf);
		Assert.Equal(new Vector3(3, 1, 3), Spawned("fx").Last().position);
	}

	[Fact]
	public void TheAIPartnerDodgesTheTrapAndWhenActiveShootsTheEnemiesForItsAssistTime() {
		Stage();
		// With assistType 2 the AI jumps between x 17.5 and 18.1, joins spawner 1, fires at one of
		// the enemies after ActiveNow, and within 4 s its assist starts and ends once each.
		SavedData.Instance.assistType = 2;
		Animator animator = ai.GetComponentInChildren<Animator>();
		Until(() => animator.GetBool("Jump"));
		Assert.InRange(ai.transform.position.x, 17.5f, 18.1f);
		Battle();
		Assert.Equal(1, ai.GetComponent<PlayerAI>().spawnerId);
		int active = 0, inactive = 0;
		PlayerAI.onActive += () => active++;
		PlayerAI.onInActive += () => inactive++;
		Npc[] npcs = Enemies();
		ai.SendMessage("ActiveNow");
		Frames(1f);
		Assert.True(ai.ammoRemain < ai.ammo);
		Assert.Contains(Spawned("bullet").Last().GetComponent<Bullet>().target.GetComponent<Npc>(), npcs);
		Frames(3f);
		Assert.Equal((1, 1), (active, inactive));
	}

	[Fact]
	public void ACoinIsPickedUpTheTrapHurtsTheSwitchLetsCagedEnemiesFireAndASpearHits() {
		Stage();
		// The switch becomes the spawner's trapSwitch, turned on 1 s after the spawn; the axe man
		// prefab is caged with inTrap 2 and not firing, and the spear device waits on a
		// DistanceTrigger at x 5.5.
		Switch sw = spawner.trapSwitch = Add<Switch>(Go("Switch", null, Vector3.zero), w => { w.trapId = 2; w.buttons = new[] { Go("Off", null, Vector3.zero), Go("On", null, Vector3.zero) }; w.traps = new Animation[0]; });
		spawner.turnOnSwitchafterTime = 1;
		Npc caged = spawner.enemyPrefabs[0][1].GetComponent<Npc>();
		caged.inTrap = 2;
		caged.firing = false;
		GameObject device = Go("SpearDevice", null, new Vector3(5, 1, -3));
		Transform spear = Prefab("spear", typeof(TrapSpear));
		Box(spear.gameObject, Vector3.one);
		Add<TrapSpearDevice>(device, d => d.spearPrefab = spear);
		Add<DistanceTrigger>(Go("Distance", null, new Vector3(5.5f, 0, 0)), t => { t.messageReceiver = device; t.message = "OnPlayAnimation"; t.param = 1; });
		Animator animator = human.GetComponentInChildren<Animator>();
		int passes = 0;
		PositionTrigger.onTriggerPassed += t => passes++;
		// After 1.8 s the human has passed the trap (Hurt set, hittedPlayer, no pass event) and
		// the coin (5 coins, audio playing, one fx).
		Frames(1.8f);
		TrapCube cube = trap.GetComponent<TrapCube>();
		Assert.True(animator.GetBool("Hurt") && cube.hittedPlayer && !cube.playerPassed && passes == 0);
		animator.SetBool("Hurt", false);
		Assert.Equal((5, true), (SavedData.coinsObtained, game.audio.isPlaying));
		Assert.Single(Spawned("fx"));

		Battle();
		// The caged enemy starts firing only after the switch's 1 s and the On button shows; Hurt
		// is set again while the spear device has not started.
		Assert.False(Enemies()[1].firing);
		Frames(1f);
		Assert.True(Enemies()[1].firing && sw.buttons[1].activeSelf);
		Assert.True(animator.GetBool("Hurt"));
		Assert.False(device.GetComponent<TrapSpearDevice>().started);
	}

	// A placed enemy comes out at its marker for the battle; the first kill brings a treasure box
	// running to its point's side and a hostage, to be freed by the kills the spawner sets.
	[Fact]
	public void APlacedEnemyIsThereAndAKillBringsATreasureBoxAndAHostage() {
		Stage();
		Npc box = Enemy("Treasure", 9).GetComponent<Npc>(), hostage = Enemy("Enemy_a08_p", 8).GetComponent<Npc>();
		box.gun = hostage.gun = null;
		hostage.isHostage = true;
		hostage.armors = new Transform[0];
		hostage.functionOnDeSpawn = "OnHostageDeSpawn";
		hostage.emoji = new[] { Go("sad", hostage.gameObject, Vector3.zero), Go("glad", hostage.gameObject, Vector3.zero) };
		// The marker, named like the pirate prefab and tagged Enemy, sits at spawner-local x -4;
		// prespawn index 0 uses the pirate prefab.
		GameObject s = spawner.gameObject, marker = Go("Enemy_a01_p", s, new Vector3(-4, 0, 0), "Enemy");
		spawner.missionCount = 9;
		spawner.prespawnNpcs = new[] { marker.transform };
		spawner.prespawnPrefabs = new[] { spawner.enemyPrefabs[0][0] };
		spawner.prespawnNpcI = new[] { 0 };
		spawner.treasureBoxPrefab = box.transform;
		spawner.treasurePosition = new[] { Go("Treasure0", s, new Vector3(3, 0, 0)).transform };
		spawner.treasureDirection = new[] { MoveDirection.right };
		spawner.treasureBoxAppearAfterNKilled = spawner.enemyKilledToTriggerHostage = 1;
		spawner.enemyKilledToFreeHostage = 2;
		spawner.treasureCreateChance = 1;
		spawner.hostageTreasureBoxPrefab = hostage.transform;
		spawner.hostagePoints = new[] { Go("Hostage0", s, new Vector3(1, 0, 0)).transform };

		// Three active npcs: the placed one plus the two from the sequence. The placed one takes
		// the marker's world spot (-4,0,10) and the marker is hidden.
		Until(() => Npc.activeNpcs.Count == 3 && human.transform.position.x == 5);
		Npc placed = Enemies()[0];
		Assert.Equal((marker.transform.position, 1, false), (placed.transform.position, placed.spawnerId, marker.activeSelf));
		Hit(Enemies()[1].avatarAnimation.head, human);
		Frames(1.1f);
		box = Spawned("Treasure")[0].GetComponent<Npc>();
		hostage = Spawned("Enemy_a08_p")[0].GetComponent<Npc>();
		// Treasure0 at local x 3 gives world (3,0,10) and Hostage0 gives (1,0,10); the hostage
		// stores the 2 kills that free it and the combo's killedCount at its spawn.
		Assert.Equal((new Vector3(3, 0, 10), Vector3.right), (box.transform.position, box.avatarAnimation.moveDirection));
		Assert.Equal((new Vector3(1, 0, 10), 2, game.uiComboHits[0].killedCount), (hostage.transform.position, hostage.npcKilledToFreeHostage, hostage.killCountWhenSpawn));
	}

	// The bullet's deduct, twice on the head, times the suit's rate against the npc's group at the
	// suit's skill level; a headshot is a kill in one from full hp.
	[Fact]
	public void AHitDealsTheBulletDamageDoubledOnTheHeadTimesTheSuitRate() {
		Stage();
		SavedData.Instance.suitSkillLevels[1] = 2;
		int headshots = 0;
		Npc.onHeadShot += () => headshots++;
		Battle();
		Npc pirate = Enemies()[0], axe = Enemies()[1];
		// A body hit takes the pirate from 2 to 1, and a head hit from 1 to -1 without a headshot
		// because hp was not full; the axe man's head hit from full leaves 2 - 2 * 1.3 and counts
		// one headshot.
		Hit(pirate.avatarAnimation.body, human);
		Assert.Equal(1f, pirate.hp);
		Hit(pirate.avatarAnimation.head, human);
		Assert.Equal((-1f, 0), (pirate.hp, headshots));
		Hit(axe.avatarAnimation.head, human);
		Assert.Equal((2 - 2 * 1.3f, 1), (axe.hp, headshots));
	}

	[Fact]
	public void KillsDropCoinsOnlyUnderTheCoinCap() {
		Stage();
		spawner.coinDropRate = 1;
		spawner.missionCount = 3;
		Battle();
		// coinsObtained starts at coinMax - 1; the first kill adds the stage's treasure coins, and
		// the second kill is expected to add none.
		int coins = SavedData.coinsObtained = Constant.coinMax - 1;
		Hit(Enemies()[0].avatarAnimation.head, human);
		Frames(0.1f);
		Assert.Equal(coins + Constant.coinsForTreasureBoxPerStage[0], SavedData.coinsObtained);
		Hit(Enemies()[0].avatarAnimation.head, human);
		Frames(0.1f);
		Assert.Equal(coins + Constant.coinsForTreasureBoxPerStage[0], SavedData.coinsObtained);
	}

	// A power shot through an enemy hurts it once with one effect over all the frames it is in
	// it, then stops at the cover behind with one effect.
	[Fact]
	public void ABulletHitsEachColliderOnce() {
		Stage();
		Battle();
		Npc pirate = Enemies()[0], axe = Enemies()[1];
		human.OnFire(axe.avatarCenter.position, axe.transform, Vector2.zero, false, true);
		Transform shot = Spawned("bullet").Last();
		Frames(1f);
		// The axe man loses 1.1 once; there is one fx near z 10 at the enemy and one beyond z 13
		// at the cover.
		Assert.Equal((2 - 1.1f, false), (axe.hp, shot.gameObject.activeSelf));
		Assert.Equal(1, Spawned("fx").Count(t => t.position.z > 9 && t.position.z < 11));
		Assert.Equal(1, Spawned("fx").Count(t => t.position.z > 13));
		// a breakable stops it too: behind a power shot through the head, and before the target
		cover.tag = "Breakable";
		cover.transform.position += Vector3.up;
		human.OnFire(axe.avatarAnimation.head.position, axe.transform, Vector2.zero, false, true);
		Frames(1f);
		// The raised, retagged cover still gives a second fx beyond z 13; moved to (2,1,6) between
		// the human and the pirate, it stops a normal shot, so the pirate keeps 2 hp.
		Assert.Equal(2, Spawned("fx").Count(t => t.position.z > 13));
		cover.transform.position = new Vector3(2, 1, 6);
		human.OnFire(pirate.avatarCenter.position, pirate.transform, Vector2.zero, false, false);
		Frames(1f);
		Assert.Equal(2f, pirate.hp);
	}

	// The human's shot at the cover goes back to the pool, and the pool gives it to the axe man's
	// gun next: as his it hits the human. The human's next shot, at the axe man, passes the
	// hostage standing in its way.
	[Fact]
	public void ABulletTakesTheSideOfItsNextShooterAndPassesAHostageItIsNotAimedAt() {
		Stage();
		ai.stunned = true;
		spawner.delaySequences[0][0] = 1;
		Npc hostage = spawner.enemyPrefabs[0][0].GetComponent<Npc>(), axe = spawner.enemyPrefabs[0][1].GetComponent<Npc>();
		hostage.isHostage = true;
		hostage.gun = null;
		foreach (PassMessage p in hostage.GetComponentsInChildren<PassMessage>(true)) p.message = "OnHostageHit";
		axe.gun.bullet = bullet.gameObject;
		int hostageHits = 0;
		Npc.onHostageHit += a => hostageHits++;
		Battle();
		hostage = Enemies()[0]; axe = Enemies()[1];
		// The human's shot at the cover is awaited going inactive, active again, and inactive
		// again; on its return its from is the axe man, and by the end the human has lost life.
		human.OnFire(cover.transform.position, cover.transform, Vector2.zero, false, false);
		Transform shot = Spawned("bullet").Last();
		float life = human.currentLife;
		Until(() => !shot.gameObject.activeSelf);
		Until(() => shot.gameObject.activeSelf);
		Assert.Same(axe.gameObject, shot.GetComponent<Bullet>().from);
		Until(() => !shot.gameObject.activeSelf);
		Assert.True(human.currentLife < life);

		Vector3 from = human.GetComponentInChildren<Gun>().muzzle.position, aim = axe.avatarAnimation.head.position;
		// Lowered by 1.8, the hostage's head part, 1.8 above its root, lies midway on the line
		// from muzzle to aim.
		hostage.transform.position = Vector3.Lerp(from, aim, 0.5f) - new Vector3(0, 1.8f, 0);
		human.OnFire(aim, axe.transform, Vector2.zero, false, false);
		Frames(1f);
		Assert.Equal((0, true), (hostageHits, axe.hp < 2));
	}

	// A left-handed boss holds its angry gun turned the same way as its gun, both in the left
	// hand; an armour-breaking partner keeps to the boss's armour and shoots it.
	[Fact]
	public void ALeftHandedBossHoldsBothGunsAlikeAndTheArmorBreakerShootsItsArmor() {
		Stage();
		Npc boss = spawner.enemyPrefabs[0][0].GetComponent<Npc>();
		boss.isBoss = true;
		boss.effectAngry = new GameObject[0];
		// maxSpawnAllowed 1 leaves one enemy; the boss gets a left hand and an angry gun that
		// shares the normal gun's bullet.
		spawner.maxSpawnAllowed = 1;
		GameObject av = boss.avatar;
		av.GetComponent<AvatarAnimation>().leftHanded = true;
		Go("Bip001 L Hand", av, new Vector3(-0.3f, 1.2f, 0));
		boss.gunAngry = Add<Gun>(Go("angry gun", av, Vector3.zero), g => { g.bullet = g.bulletWontHit = boss.gun.bullet; g.muzzle = g.transform; });
		GameObject point = Go("armor point", av, new Vector3(0, 2.6f, 0));
		// An armour trigger 0.4 high, 2.6 up on the avatar, forwarding OnHitArmor to the boss
		// root.
		Transform armor = Part(point, "armor", 0, 0.4f, "Enemy", boss.gameObject, "OnHitArmor");
		armor.gameObject.AddComponent<AnimateMeshColor>().renderers = new Renderer[0];
		boss.armors = new[] { armor };
		boss.armorAttachPoints = new[] { point.transform };
		boss.armorsBroken = new[] { Go("armor broken", point, Vector3.zero).transform };
		ai.GetComponent<PlayerAI>().armorBreaker = true;
		// Waits only for the AI runner. The two guns' forward vectors must agree within 1 degree,
		// and after ActiveNow the armour breaker must lower hpArmor.
		Until(() => Npc.activeNpcs.Count == 1 && Npc.allCanFireNow && ai.transform.position.x == 5);
		boss = Enemies()[0];
		Assert.True(Vector3.Angle(boss.gun.transform.forward, boss.gunAngry.transform.forward) < 1);
		ai.SendMessage("ActiveNow");
		Until(() => boss.hpArmor < boss.hpArmorMax);
	}
}
