/*
 * Loads the battle scene for a given stage and checks what its build produced: zones placed from
 * the stage's sheet, spawners configured from table rows and zone markers, enemy and breakable
 * pools, coins, camera presets and the runner's start. LoadBattle sets SavedData's stage and
 * registers zone, barrel and coin prefabs plus a BattleBG builder that stores key scene objects in
 * the test's fields. It then loads that scene, so those fields are set only afterwards. Other
 * cases cover the event stage, a restart, a missing sheet and a sheet naming an unknown zone.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The battle scene builds the stage of SavedData's current stage from its scene sheet, then
// wires it on GameController's load events.
public class StageTests : EngineTest {
	/// <summary>
	/// Set inside the BattleBG scene callback and null until LoadBattle has loaded the scene.
	/// </summary>
	GameObject stage, player, start0, start1, trap;
	FollowCamera followCamera;

	/// <summary>
	/// Returns the new child so calls nest; Zone uses this to put Point1 under en_curve under
	/// PathA_L__.
	/// </summary>
	static GameObject Child(GameObject _parent, string _name, string _tag, Vector3 _pos) {
		GameObject go = new GameObject(_name);
		go.transform.parent = _parent.transform;
		go.transform.localPosition = _pos;
		go.tag = _tag;
		return go;
	}

	// A zone prefab: two enemy paths (the first with its start point), the runner's attack
	// position, a coin marker, a placed enemy and the trigger that stops the run there.
	static void Zone(string _path) {
		// The prefab is named after the last path segment, so "03_Stages/E01/E01_zone_p" gives
		// "E01_zone_p", and the build's copies are found as "E01_zone_p(Clone)".
		GameObject z = EngineHost.CreatePrefab(_path.Substring(_path.LastIndexOf('/') + 1));
		// Only PathA has a start point, nested two levels down; the stage-0 test expects spawner
		// 1's first start point to be this Point1.
		GameObject curve = Child(Child(z, "PathA_L__", "PathForNpc", new Vector3(-2, 0, 6)), "en_curve", "Untagged", Vector3.zero);
		Child(curve, "Point1", "Untagged", new Vector3(0, 0, 4));
		// The stage-0 test expects spawner 1 to list PathA_L__ then PathB___U as spawn locations,
		// with attack directions Left then Up.
		Child(z, "PathB___U", "PathForNpc", new Vector3(-4, 0, 6));
		Child(z, "AttackPosition", "AttackPosition", Vector3.zero);
		Child(z, "CoinMark", "CoinMark", new Vector3(8, 1, 0));
		Child(z, "Enemy_a01_p", "Enemy", new Vector3(-6, 0, 8));
		Child(z, "Trigger", "Untagged", new Vector3(10, 0, 0)).AddComponent<PointTrigger>().message = "StopRunNStartSpawn";
		EngineHost.RegisterPrefab(_path, z);
	}

	/// <summary>
	/// Adds the component and applies the setter before returning it, so scene fields are filled
	/// inline inside the callback.
	/// </summary>
	static T Add<T>(GameObject _go, Action<T> _set) where T : Component {
		T c = _go.AddComponent<T>();
		_set(c);
		return c;
	}

	// The battle scene: game controller, the stage builder with its prespawner, coins, camera
	// presets, the runner with its start markers, and a trap.
	void LoadBattle(int _stage) {
		// Each stage reads its own sheet: in these tests stage 0 builds _B01_01_BG, 1 looks for
		// _B01_02_BG, 2 for _B01_03_BG and 100 builds _E01_01_BG.
		SavedData.Instance.currentStage = _stage;
		Zone("03_Stages/B01/B01_zone_p");
		Zone("03_Stages/E01/E01_zone_p");
		GameObject barrel = EngineHost.CreatePrefab("barrel_a01_p");
		// Tagged Breakable, a barrel placed by the sheet is expected under Zone_01 and recorded by
		// BreakableManager together with this prefab.
		barrel.tag = "Breakable";
		EngineHost.RegisterPrefab("06_Props/Breakables/T01/barrel_a01_p", barrel);
		GameObject coin = EngineHost.CreatePrefab("coin_for_trap_p");
		coin.AddComponent<PlayerUpdate>();
		EngineHost.RegisterPrefab("06_Props/Coin_a01/coin_for_trap_p", coin);
		EngineHost.RegisterScene("BattleBG", () => {
			new GameObject("GameController") { tag = "GameController" }.AddComponent<GameController>();
			stage = new GameObject("Stage");
			stage.AddComponent<AutoConstructScene>();
			stage.AddComponent<StageSetting>();
			GameObject pre = Child(stage, "Prespawner", "Untagged", Vector3.zero);
			pre.AddComponent<AssignPrespawner>().assignOnLoad = true;
			pre.AddComponent<PreSpawner>();
			pre.AddComponent<BreakableManager>();
			// assignOnLoad set before OnEnable reads it, as a scene's saved value is
			GameObject coins = new GameObject("Coins");
			// AddComponent on an active object runs OnEnable at once, so the object is made
			// inactive first and OnEnable runs at SetActive(true).
			coins.SetActive(false);
			coins.AddComponent<AssignCoins>().assignOnLoad = true;
			coins.SetActive(true);

			player = new GameObject("Player1") { tag = "Player1" };
			player.AddComponent<PlayerController>();
			GameObject avatar = Child(player, "avatar", "Untagged", Vector3.zero);
			avatar.AddComponent<Animator>();
			Add<AvatarAnimation>(avatar, a => { a.objectsToActive = new GameObject[0]; a.controller = player; });
			start0 = new GameObject("Start0") { tag = "PositionTrigger0" };
			start1 = new GameObject("Start1") { tag = "PositionTrigger1" };
			// Start1 begins 2 ahead of Start0 on z; the stage-0 test expects Start0 and the player
			// at (5, 0, -3) and Start1 at (5, 0, -1), so the 2 unit gap is kept.
			start1.transform.position = new Vector3(0, 0, 2);
			trap = new GameObject("Trap");
			Add<AssignTriggers>(new GameObject("Traps"), t => { t.traps = new[] { trap.transform }; t.trapTypes = new[] { 2 }; });

			GameObject rig = new GameObject("CameraRig");
			followCamera = Add<FollowCamera>(rig, f => f.target = player.transform);
			Child(rig, "Main Camera", "MainCamera", Vector3.zero).AddComponent<Camera>();
			GameObject presets = new GameObject("CameraPresets");
			presets.transform.position = new Vector3(5, 0, 0);
			Add<AssignCamera>(presets, a => {
				// P, C and L sit at local (0,0,0), (0,3,-6) and (4,1,0); the test expects
				// offset[0] and lookAtOffset[0] to equal C's and L's positions, which are also
				// their offsets from P.
				a.players = new[] { Child(presets, "P", "Untagged", Vector3.zero).transform };
				a.cameras = new[] { Child(presets, "C", "Untagged", new Vector3(0, 3, -6)).transform };
				a.lookAts = new[] { Child(presets, "L", "Untagged", new Vector3(4, 1, 0)).transform };
			});
		});
		EngineHost.LoadFirstScene("BattleBG");
	}

	MultiSpawner[] Spawners() { return stage.GetComponentsInChildren<MultiSpawner>(); }

	[Fact]
	public void StageZeroIsBuiltFromItsSheetAndWiredOnLoad() {
		LoadBattle(0);
		// Two steps run before any assertion so both the build and the wiring on load have
		// happened.
		EngineHost.Step(2);

		Transform root = GameObject.Find("_B01_01_BG").transform;
		// GetComponentsInChildren also returns the root and deeper descendants, so the parent
		// filter keeps just the four zones, in order.
		Assert.Equal(new[] { "Zone_01", "Zone_02", "Zone_03", "Zone_04" }, root.GetComponentsInChildren<Transform>().Where(t => t.parent == root).Select(t => t.name));
		Transform zone2 = root.Find("Zone_02");
		Assert.Equal(-60f, zone2.position.x);
		Assert.NotNull(zone2.Find("B01_zone_p(Clone)/PathA_L__"));
		Assert.NotNull(root.Find("Zone_01/barrel_a01_p(Clone)"));

		MultiSpawner[] sp = Spawners();
		Assert.Equal(new[] { 0, 1, 2, 3 }, sp.Select(s => s.id));
		Assert.Equal(new[] { "Spawner_0", "Spawner_1", "Spawner_2", "Spawner_3" }, sp.Select(s => s.name));
		Assert.Same(zone2, sp[1].GetComponent<AssignMultiSpawner>().zoneToAssign);
		Assert.Same(sp[1].transform, zone2.GetComponentInChildren<PointTrigger>().targetToMessage);
		Assert.Equal(1, sp[3].belongToBossRoute[0]);
		Assert.Equal(new[] { 0 }, sp[1].prespawnNpcI);
		Assert.Equal("Enemy_a07_p", sp[1].treasureBoxPrefab.name);

		// spawner 1 from its table rows and its zone's markers
		MultiSpawner s1 = sp[1];
		Assert.Equal(new[] { "PathA_L__", "PathB___U" }, s1.spawnLocations.Select(t => t.name));
		Assert.Equal(new[] { AttackDirection.Left, AttackDirection.Up }, s1.attackDirections.Take(2));
		Assert.Equal("Point1", s1.spawnStartPoints[0].name);
		Assert.Equal("AttackPosition", s1.playerPositions[0].name);
		Assert.Equal(new[] { 2f, 2f }, s1.showUpTime);
		Assert.Equal(new[] { true, true }, s1.choosen);
		Assert.Equal(PlayerData.enemy00, s1.missionType);
		Assert.Equal(4, s1.missionCount);
		Assert.Equal(new[] { 4, 5 }, s1.missionCountBound);
		Assert.Equal(new[] { 0f, 1.5f, 3f }, s1.delaySequences[0]);
		Assert.Equal(new[] { 0, 1, 0 }, s1.pathSequences[0]);
		Assert.Equal("Enemy_a03_p", s1.enemyPrefabs[0][2].name);
		Assert.Equal(3, s1.maxSpawnAllowed);
		Assert.Equal(0.3f, s1.coinDropRate);
		Assert.Equal(new[] { true, true, false, true }, s1.hitRandomSequence15);
		Assert.Equal("Enemy_a02_p", s1.prespawnPrefabs[0].name);
		Assert.Equal(1, s1.prespawnNpcIds[0]);
		Assert.Equal(new[] { 0, 1, 2 }, s1.spawnTriggers[0]);

		// pools sized by the most one spawner needs; the breakable kept with its prefab
		PreSpawner pool = stage.GetComponentInChildren<PreSpawner>();
		// Reads a pool count through the parallel arrays prefabList and prefabCount; an absent
		// name gives index -1, which throws.
		int Count(string _name) { return pool.prefabCount[Array.FindIndex(pool.prefabList, p => p.name == _name)]; }
		Assert.Equal(new[] { 2, 2, 1 }, new[] { Count("Enemy_a01_p"), Count("Enemy_a02_p"), Count("Enemy_a03_p") });
		// Counts inactive enemies too (the true argument); the 2 copies match the pool count for
		// Enemy_a01_p.
		Assert.Equal(2, GameObject.Find("SpawnedEnemy").GetComponentsInChildren<Transform>(true).Count(t => t.name.StartsWith("Enemy_a01_p")));
		BreakableManager breakables = stage.GetComponentInChildren<BreakableManager>();
		Assert.Equal("barrel_a01_p(Clone)", breakables.objectsOnStart[0].name);
		Assert.Equal("barrel_a01_p", breakables.prefabs[0].name);

		// coins at the three markers furthest along x
		PlayerUpdate[] coins = UnityEngine.Object.FindObjectsOfType(typeof(PlayerUpdate)).Cast<PlayerUpdate>().ToArray();
		// Sorted because FindObjectsOfType gives no set order; the expected coins lie 40 apart on
		// x.
		Assert.Equal(new[] { -12f, -52f, -92f }, coins.Select(c => c.transform.position.x).OrderByDescending(x => x));
		Assert.All(coins, c => Assert.Equal(5, c.data));

		// the camera presets, the runner and both start markers placed
		Assert.Equal(new Vector3(0, 3, -6), followCamera.offset[0]);
		Assert.Equal(new Vector3(4, 1, 0), followCamera.lookAtOffset[0]);
		Assert.Equal(new Vector3(5, 0, -3), player.transform.position);
		Assert.Equal(new Vector3(5, 0, -3), start0.transform.position);
		Assert.Equal(new Vector3(5, 0, -1), start1.transform.position);
		Assert.Equal(new[] { trap.transform }, player.GetComponent<PlayerController>().traps);
		// Stage 0 expects the T01 lightmap; the event stage expects E01.
		Assert.Equal("LightmapFar_T01", LightmapSettings.lightmaps[0].lightmapFar.name);
	}

	[Fact]
	public void TheEventStageIsBuiltFromItsOwnSheetWithItsStarsAndFactors() {
		LoadBattle(100);
		EngineHost.Step(2);

		Assert.NotNull(GameObject.Find("_E01_01_BG/Zone_03/E01_zone_p(Clone)"));
		Assert.Equal(new[] { 4, 5, 6 }, Spawners().Select(s => s.id));
		Assert.Equal(new[] { 1500, 3000, 4500 }, StageSetting.currentStarScores);
		// The tuple compares both factors at once for every spawner of the stage.
		Assert.All(Spawners(), s => Assert.Equal((1.5f, 1.2f), (s.hpFactorForNpc, s.attackFactorForNpc)));
		Assert.Equal("LightmapFar_E01", LightmapSettings.lightmaps[0].lightmapFar.name);
	}

	[Fact]
	public void ARestartPutsABrokenBreakableBack() {
		LoadBattle(0);
		EngineHost.Step(2);
		GameObject barrel = GameObject.Find("_B01_01_BG/Zone_01/barrel_a01_p(Clone)");
		// Destroy takes effect at the end of the frame, so a step runs before the restart.
		UnityEngine.Object.Destroy(barrel);
		EngineHost.Step();

		GameController.instance.Restart();
		// The restored barrel is looked up by the same path and must sit where the destroyed one
		// did.
		Assert.Equal(barrel.transform.position, GameObject.Find("_B01_01_BG/Zone_01/barrel_a01_p(Clone)").transform.position);
	}

	[Fact]
	public void AMissingSheetIsLoggedAndLeavesAnEmptyStage() {
		LoadBattle(1);
		EngineHost.Step(2);

		Assert.Contains("Data/_B01_02_BG not found or not readable", Debug.logs);
		// The stage root still exists but gets no zones.
		Assert.Equal(0, GameObject.Find("_B01_02_BG").transform.childCount);
		Assert.Empty(Spawners());
		// The runner still gets the same start as stage 0, without any sheet rows.
		Assert.Equal(new Vector3(5, 0, -3), player.transform.position);
	}

	[Fact]
	public void ASpawnerOfAnUnknownZoneStopsTheBuild() {
		string routes = string.Concat(Enumerable.Repeat("\t0", 16));
		// Registered before LoadBattle as stage 2's sheet; its middle row names Zone_09, which no
		// row creates, between rows for Zone_01 and Zone_02.
		EngineHost.RegisterPrefab("Data/_B01_03_BG", new TextAsset { text =
			"0\tZone_01\t-20\t0\t0\t0\t0\t0\t1\t1\t1\n2\tZone_09\t0\t0\tFalse" + routes + "\t0\n0\tZone_02\t-60\t0\t0\t0\t0\t0\t1\t1\t1\n" });
		LoadBattle(2);

		// The unknown zone throws during the first step, stopping the build at that row.
		Assert.Throws<NullReferenceException>(() => EngineHost.Step());
		// The spawner made for that row exists with no zone, and Zone_02 on the next row is never
		// built.
		Assert.Null(Spawners().Single().GetComponent<AssignMultiSpawner>().zoneToAssign);
		Assert.Null(GameObject.Find("_B01_03_BG/Zone_02"));
	}
}
