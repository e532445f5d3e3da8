/*
 * Builds each scene by hand and checks display culling, the visual and audio helpers, and the
 * editor tools. Go places and tags objects. Part adds a component on a child named after its type.
 * Add sets fields while the object is inactive, so Awake sees them. Prefab registers an empty
 * prefab named after its last path segment. EngineHost.Step and Run drive frames, and static
 * Input, Screen, Time and QualitySettings values stand in for the device. Values a test changes
 * are put back in finally blocks, or by the next test's engine reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Display and culling, the visual helpers, audio, and the editor tools.
public class HelperTests : EngineTest {
	/// <summary>
	/// The coordinates are local to the parent; with no parent they are world coordinates.
	/// </summary>
	static GameObject Go(string _name, GameObject _parent = null, float _x = 0, float _y = 0, float _z = 0, string _tag = "Untagged") {
		GameObject go = new GameObject(_name);
		if (_parent != null) go.transform.parent = _parent.transform;
		go.transform.localPosition = new Vector3(_x, _y, _z);
		go.tag = _tag;
		return go;
	}
	static T Part<T>(GameObject _parent, float _x = 0, float _y = 0, float _z = 0) where T : Component {
		return Go(typeof(T).Name, _parent, _x, _y, _z).AddComponent<T>();
	}
	// A component with its scene values set before its Awake, as a loaded scene has them.
	static T Add<T>(GameObject _go, Action<T> _set) where T : Component {
		// Unity delays Awake on an inactive object until it is activated, so `_set` runs before
		// it.
		_go.SetActive(false);
		T c = _go.AddComponent<T>();
		_set(c);
		_go.SetActive(true);
		return c;
	}
	/// <summary>
	/// For example, "02_NPCs/Enemy_a03_p" registers a prefab named Enemy_a03_p.
	/// </summary>
	static void Prefab(string _path) { EngineHost.RegisterPrefab(_path, EngineHost.CreatePrefab(_path.Substring(_path.LastIndexOf('/') + 1))); }
	static MeshRenderer Mesh(GameObject _parent, float _z = 0) {
		MeshRenderer m = Part<MeshRenderer>(_parent, 0, 0, _z);
		// Each mesh gets its own Diffuse material, so changes to one never reach another.
		m.sharedMaterial = new Material(Shader.Find("Diffuse"));
		return m;
	}
	static bool[] Active(GameObject[] _gos) { return _gos.Select(g => g.activeSelf).ToArray(); }
	static PlayerController Runner() {
		GameObject p = Go("Player1", null, 0, 0, 0, "Player1"), avatar = Go("avatar", p);
		avatar.AddComponent<Animator>();
		// The avatar's controller points at the player root before its Awake; PlayerController is
		// added last, after the avatar is ready.
		Add<AvatarAnimation>(avatar, a => { a.objectsToActive = new GameObject[0]; a.controller = p; });
		return p.AddComponent<PlayerController>();
	}

	[Fact]
	public void DisplayFollowsQualityAndScreenAndCullsRowsTrapsAndZones() {
		QualityLevel quality = QualitySettings.currentLevel;
		try {
			// On Fastest, DisplayQuality turns off the props' mesh and animation, and the particle
			// holder deactivates its child.
			QualitySettings.currentLevel = QualityLevel.Fastest;
			GameObject props = Go("Props"), spark = Part<ParticleSystem>(Go("Fx")).gameObject;
			MeshRenderer mesh = Mesh(props);
			Animation anim = Part<Animation>(props);
			props.AddComponent<DisplayQuality>();
			spark.transform.parent.gameObject.AddComponent<OptimizeParticleProps>();
			UIRoot root = Go("UI Root").AddComponent<UIRoot>();
			root.gameObject.AddComponent<AdjustUIHeight>();
			// ranking rows, a unit apart under an orthographic UI camera
			Camera ui = Go("UICamera", null, 0, 0, -10).AddComponent<Camera>();
			ui.orthographic = true;
			ui.orthographicSize = 1;
			ScrollOptimize scroll = Add<ScrollOptimize>(Go("Ranking"), s => s.uiCamera = ui);
			GameObject[] rows = Enumerable.Range(0, 10).Select(i => Part<BoxCollider>(scroll.gameObject, 0, -i).gameObject).ToArray();
			foreach (GameObject r in rows) {
				r.GetComponent<BoxCollider>().size = Vector3.one * 0.5f;
				scroll.Add(r);
			}
			EngineHost.Step();
			// With the default 960x640 screen, AdjustUIHeight sets manualHeight to 640.
			Assert.Equal((false, false, false, 640), (mesh.enabled, anim.enabled, spark.activeSelf, root.manualHeight));	// 960x640
			// The mesh at the origin is in front of the camera; one at z -20 is behind it and not
			// visible.
			Assert.Equal((true, false), (mesh.IsVisibleFrom(ui), Mesh(null, -20).IsVisibleFrom(ui)));
			ui.transform.position = new Vector3(0, -6, -10);
			EngineHost.Step();
			// With the camera moved down to y -6, rows 0–2, at y 0 to -2, are off and rows 3–9
			// stay on.
			Assert.Equal(Enumerable.Range(0, 10).Select(i => i >= 3), Active(rows));

			Screen.width = 1024;
			Screen.height = 768;
			// A new root is made so that its AdjustUIHeight runs against the new screen size;
			// 1024x768 gives 768.
			root = Go("UI Root").AddComponent<UIRoot>();
			root.gameObject.AddComponent<AdjustUIHeight>();
			EngineHost.Step();
			Assert.Equal(768, root.manualHeight);
		} finally {
			QualitySettings.currentLevel = quality;
			Screen.width = 960;
			Screen.height = 640;
		}

		// the runner heads to lower x: traps and zones near it are shown, those it has passed hidden
		PlayerController runner = Runner();
		// timeToRun is set before the controller's Awake.
		GameController gc = Add<GameController>(Go("GameController", null, 0, 0, 0, "GameController"), g => g.timeToRun = 100);
		// Traps stand at x -10, -15, -40 and -80, and zones at 0 and -80; trapTypes below has one
		// entry for each of the four traps.
		GameObject[] traps = new[] { -10, -15, -40, -80 }.Select(x => Go("Trap", null, x)).ToArray();
		GameObject[] zones = new[] { 0, -80 }.Select(x => Go("Zone", null, x, 0, 0, "Zone")).ToArray();
		GameObject stage = Go("Stage");
		AssignTriggers at = Add<AssignTriggers>(stage, t => { t.traps = traps.Select(g => g.transform).ToArray(); t.trapTypes = new int[4]; });
		Add<SceneOptimizer>(stage, s => s.assignTriggers = at);
		stage.AddComponent<DisplayOptimizer>();
		EngineHost.Run(2f);
		// With the runner at 0, the two nearest traps and the zone at 0 are on, and the rest are
		// off.
		Assert.Equal(new[] { true, true, false, false, true, false }, Active(traps.Concat(zones).ToArray()));
		runner.transform.position = new Vector3(-60, 0, 0);
		EngineHost.Step(3);
		// At x -60, the passed traps at -10 and -15 and the zone at 0 are off; the trap at -40 and
		// the zone at -80 are on.
		Assert.Equal(new[] { false, false, true, false, false, true }, Active(traps.Concat(zones).ToArray()));

		// a restart on a device with two frames a physics step: the traps by the start are on again
		Time.deltaTime = 0.01f;	// the next test's engine reset puts it back
		gc.SendMessage("Restart");
		EngineHost.Run(2f);
		// After Restart, the traps by the start are shown again and the far ones stay hidden.
		Assert.Equal(new[] { true, true, false, false }, Active(traps));
	}

	[Fact]
	public void VisualHelpersFlashAnimateBlinkFadeFollowRotateAndPress() {
		Go("Main Camera", null, 0, 0, -10, "MainCamera").AddComponent<Camera>();
		Go("UICamera", null, 100, 0, 0, "UICamera").AddComponent<Camera>();
		MeshRenderer body = Mesh(null), sheet = Mesh(null), ghost = Mesh(null);
		Material red = new Material(body.sharedMaterial), blue = new Material(red);
		AnimateMeshColor flash = Add<AnimateMeshColor>(body.gameObject, a => { a.renderers = new Renderer[] { body }; a.materialInRed = new[] { red }; a.materialInBlue = new[] { blue }; });
		Add<AnimatedTexture>(sheet.gameObject, t => t.framesPerSecond = 1);	// 8x1 tiles
		ghost.sharedMaterial.SetFloat("_alpha", 1);
		ControlAlpha ghostFade = ghost.gameObject.AddComponent<ControlAlpha>();
		ghostFade.duration = 0.5f;	// a fade of its own length; the npc's calls give theirs
		GameObject blinker = Go("Blinker"), hpBar = Go("HpBar"), panel = Go("Panel"), tinted = Go("Tinted"), points = Go("Points");
		MeshRenderer blinkMesh = Mesh(blinker);
		blinker.AddComponent<BlinkObject>();
		BlinkObject late = Add<BlinkObject>(Go("Late"), b => { b.blinkOnStart = true; b.waitOnStart = 0.5f; });
		UISprite hpSprite = Part<UISprite>(hpBar), tintSprite = Part<UISprite>(tinted);
		Add<ControlAlpha>(hpBar, c => c.isNgui = true);
		UILabel panelLabel = Part<UILabel>(panel), pointsLabel = Part<UILabel>(points);
		UIControlAlpha panelAlpha = Add<UIControlAlpha>(panel, c => c.initialSetAsZero = true);
		UIControlColor tint = tinted.AddComponent<UIControlColor>();
		pointsLabel.color = new Color(1, 1, 0, 1);
		points.AddComponent<FadeOutNUp>();
		Transform near = Part<ScaleToCamera>(null, 0, 0, -4.5f).transform, head = Go("Head", null, 3, 4, 5).transform;
		Transform circle = Add<FollowObject>(Go("Circle"), f => { f.target = head; f.offset = Vector3.up; }).transform;
		UIFollowObject bar = Go("Bar").AddComponent<UIFollowObject>();
		UISprite fill = Part<UISprite>(bar.gameObject);
		GameObject enemy = Go("Enemy", null, 2), model = Go("Model"), up = Go("Up"), down = Go("Down");
		Add<FollowBar>(enemy, f => { f.follow = bar; f.filledSprite = fill; });
		model.AddComponent<DragToRotate>();	// the lower left 600x350 of the screen
		down.SetActive(false);
		Switch trapSwitch = Add<Switch>(Go("Switch"), s => { s.buttons = new[] { up, down }; s.traps = new Animation[0]; });
		Button3D press = Add<Button3D>(Part<BoxCollider>(null).gameObject, b => { b.target = trapSwitch.gameObject; b.functionToCall = "OnPress"; });
		EngineHost.Step();
		// initialSetAsZero has already hidden the panel's label after the first frame.
		Assert.Equal(0f, panelLabel.color.a);

		flash.AnimateColor(0, 0.1f);
		blinker.SendMessage("Blink", true);
		hpBar.BroadcastMessage("FadeOut");
		ghostFade.Fade(0.2f, 1);
		panelAlpha.alpha = 0.5f;
		tint.color_r = 0.2f;
		enemy.BroadcastMessage("OnSpawned");
		enemy.SendMessage("UpdateFillAmount", 0.4f);
		Input.SetMouse(0, true, new Vector3(300, 400, 0));	// a drag inside the model's rectangle
		Input.SetAxis("Mouse X", 5);
		EngineHost.Step(4);
		// After four frames, the body shows the red material, the blinker's mesh is off, and the
		// points label still has its starting colour.
		Assert.Equal((red, false, new Color(1, 1, 0, 1)), (body.sharedMaterial, blinkMesh.enabled, pointsLabel.color));	// the points wait to fade
		// The tint changes only the red channel. The circle follows the head at (3, 4, 5) plus the
		// up offset, which gives (3, 5, 5).
		Assert.Equal((0.5f, new Color(0.2f, 1, 1, 1), new Vector3(3, 5, 5)), (panelLabel.color.a, tintSprite.color, circle.position));
		Assert.Equal(0.0225f, near.localScale.x, 4);
		// OnSpawned binds the bar to the enemy and puts it under the UICamera object;
		// UpdateFillAmount sets the fill to 0.4.
		Assert.Equal((enemy.transform, "UICamera", 0.4f), (bar.target, bar.transform.parent.name, fill.fillAmount));
		// A positive Mouse X drag turns the model to a yaw between 300 and 360, which is a
		// negative turn.
		Assert.InRange(model.transform.rotation.eulerAngles.y, 300, 359.9f);
		// The fade goes from 1 toward 0.2 over 1 s along a straight line: 1 + (0.2 − 1) × 0.08 =
		// 0.936.
		Assert.Equal(0.936f, ghost.sharedMaterial.GetFloat("_alpha"), 3);	// 0.08 s of 1 s

		Input.SetMouse(0, false, Vector3.zero);
		Input.SetTouch(new Vector2(300, 400), TouchPhase.Moved, new Vector2(-80, 0));	// a finger turns it back
		EngineHost.Run(1.2f);
		// |y − 180| between 179 and 180 means the yaw is within 1° of 0 or 360.
		Assert.InRange(Mathf.Abs(model.transform.rotation.eulerAngles.y - 180), 179, 180);	// back to about 0
		// When the flash ends, the original material is back; ChangeColor 1 and ResetColor switch
		// to blue and back.
		Assert.Same(flash.materialOri[0], body.sharedMaterial);
		body.SendMessage("ChangeColor", 1);
		Assert.Same(blue, body.sharedMaterial);
		body.SendMessage("ResetColor");
		Assert.Same(flash.materialOri[0], body.sharedMaterial);
		// At one frame a second on eight tiles across, the offset moves by 1/8 = 0.125 a frame.
		Assert.Equal(new Vector2(0.125f, 0), sheet.sharedMaterial.GetTextureOffset("_MainTex"));	// the second tile
		// The blinker's mesh is on again, the late blinker has started its blinks, and the HP
		// sprite has faded out.
		Assert.True(blinkMesh.enabled && late.blinkRemain > 0 && hpSprite.color.a == 0);
		Assert.Equal(0.2f, ghost.sharedMaterial.GetFloat("_alpha"), 4);
		enemy.BroadcastMessage("OnDespawned");
		// OnDespawned turns the bar's fill off; the 3D button has not been used yet.
		Assert.False(fill.enabled || press.used);

		// The centre of the 960x640 screen, seen from the main camera at z -10, hits the box at
		// the origin. The press sends OnPress to the switch, which swaps its up and down buttons.
		// By then the points label has faded out.
		Input.SetTouch(new Vector2(480, 320), TouchPhase.Began);	// the screen's centre: on the cube
		EngineHost.Run(1f);
		Assert.True(press.used && down.activeSelf && !up.activeSelf && pointsLabel.color.a == 0);
	}

	[Fact]
	public void AReusable3DButtonHeldDownSendsItsMessageOnce() {
		Go("Main Camera", null, 0, 0, -10, "MainCamera").AddComponent<Camera>();
		GameObject options = Go("Options");
		UIToggle music = Part<UIToggle>(options);
		Add<OptionController>(options, o => { o.toggleBgm = music; o.toggleSfx = Part<UIToggle>(options); });
		Add<Button3D>(Part<BoxCollider>(null).gameObject, b => { b.target = music.gameObject; b.functionToCall = "OnClick"; b.useOnce = false; });
		EngineHost.Step();
		Input.SetMouse(0, true, new Vector3(480, 320, 0));	// held on the cube
		EngineHost.Step(4);
		// GetInt's default of 1 would show if nothing had been written; 0 means the music was
		// turned off.
		Assert.Equal(0, PlayerPrefs.GetInt("BGM", 1));
	}

	// A scene's music and the GameController that plays the scene's sounds.
	Bgm Music() {
		GameObject music = Go("Bgm", null, 0, 0, 0, "Bgm");
		music.AddComponent<AudioSource>();
		Bgm bgm = music.AddComponent<Bgm>();
		// The controller's music field is set before Awake, and its object has the GameController
		// tag.
		Add<BgmController>(Go("GameController", null, 0, 0, 0, "GameController"), c => c.music = bgm);
		return bgm;
	}

	[Fact]
	public void MusicFadesInAndOutForTheNextSceneEffectsPlayAndTheMicrophoneRecords() {
		Bgm next = null;
		EngineHost.RegisterScene("Next", () => next = Music());
		Bgm bgm = Music();
		AudioSource source = bgm.audio;
		EngineHost.Run(0.5f);
		// The music fades in over about a second: near half volume at 0.5 s and full at 1.1 s.
		Assert.InRange(source.volume, 0.4f, 0.6f);
		EngineHost.Run(0.6f);
		Assert.Equal(1f, source.volume, 3);
		Application.LoadLevel("Next");
		EngineHost.Step(2);
		// After Next loads, the old Bgm loses its tag; it is destroyed within another 1.1 s, while
		// the new one reaches full volume.
		Assert.Equal("Untagged", bgm.tag);
		EngineHost.Run(1.1f);
		Assert.True(bgm == null);
		Assert.Equal(1f, next.audio.volume, 3);

		AudioClip hit = (AudioClip)Resources.Load("Sfx/hit", typeof(AudioClip));
		hit.samples = 44100;
		BgmController sfx = Go("GameController").AddComponent<BgmController>();
		// With SFX at 0, PlaySfx makes no audio source. With SFX at 1, it makes one and plays the
		// clip.
		PlayerPrefs.SetInt("SFX", 0);
		sfx.PlaySfx(hit);
		Assert.Null(sfx.audio);
		PlayerPrefs.SetInt("SFX", 1);
		sfx.PlaySfx(hit);
		Assert.True(sfx.audio.isPlaying);

		GameObject recorder = Go("Recorder");
		AudioSource mic = recorder.AddComponent<AudioSource>();
		UILabel device = Part<UILabel>(recorder);
		Add<AudioRecorder>(recorder, r => r.device = device);
		EngineHost.Step();
		recorder.SendMessage("OnRecord");	// the test screen's buttons
		// The device label shows the last listed microphone, and recording makes a 2 s clip.
		Assert.Equal((Microphone.devices.Last(), 2f), (device.text, mic.clip.length));
		mic.clip.SetData(new[] { 0.01f, -0.05f }, 0);	// what it heard
		recorder.SendMessage("OnStop");
		float[] heard = new float[2];
		mic.clip.GetData(heard, 0);
		// OnStop scales the samples by ten, so 0.01 becomes 0.1 and −0.05 becomes −0.5. Rounding
		// to five places absorbs float error.
		Assert.Equal(new[] { 0.1f, -0.5f }, heard.Select(f => (float)Math.Round(f, 5)));
		recorder.SendMessage("OnPlay");
		Assert.True(mic.isPlaying);
	}

	[Fact]
	public void EditorToolsAssignOutsidePlayAndBodyPartsRelayHitsInPlay() {
		// in play: AssignTag points body parts at the character; the IK test rig holds its gun and aims
		PlayerController runner = Runner();
		GameObject bone = Go("Bip001 Head", runner.gameObject), gun = Go("Gun"), hand = Go("Hand", null, 1, 2, 3);
		bone.AddComponent<PassMessage>().message = "OnHitHead";
		runner.gameObject.AddComponent<AssignTag>();
		Animator rig = Go("Gunner").AddComponent<Animator>();
		Add<TestIK>(rig.gameObject, t => { t.weapon = gun; t.gunParentFire = hand.transform; t.targetA = hand; });
		rig.gameObject.AddComponent<NavMesh_UI>();
		EngineHost.Step(2);
		bone.SendMessage("OnHit", gun);
		// The bone takes the root's Player1 tag, and its OnHit reaches the runner as one life
		// lost. The rig's gun is moved under the hand, and the look-at weight becomes 1.
		// NavMesh_UI draws its label.
		Assert.Equal(("Player1", runner.life - 1, hand.transform, 1f, true), (bone.tag, runner.currentLife, gun.transform.parent, rig.lookAtWeight, GUILayout.labels.Contains("Basic Animator Controller, with NavMesh")));

		Application.isPlaying = false;
		// a zone's paths and placed enemy, its spawner under the stage settings; coin and camera marks
		GameObject zone = Go("Zone"), stage = Go("Stage"), presets = Go("Presets");
		AssignCoins coins = Go("Coins").AddComponent<AssignCoins>();
		AssignCamera cams = presets.AddComponent<AssignCamera>();
		DisplayOptimizer culler = presets.AddComponent<DisplayOptimizer>();
		Go("PathB___U", zone, -4, 0, 6, "PathForNpc");
		Go("PathA_L__", zone, -2, 0, 6, "PathForNpc");
		Go("Enemy_a03_p", zone, 0, 0, 0, "Enemy");
		Prefab("02_NPCs/Enemy_a03_p");
		StageSetting setting = stage.AddComponent<StageSetting>();
		// The spawner is saved with one attack direction; the assign pass replaces the array to
		// match the zone's paths.
		MultiSpawner spawner = Add<MultiSpawner>(Go("Spawner_1", stage), m => { m.id = 1; m.attackDirections = new AttackDirection[1]; });	// saved with one path
		AssignMultiSpawner ams = spawner.gameObject.AddComponent<AssignMultiSpawner>();
		ams.zoneToAssign = zone.transform;
		ams.assignNow = coins.assignNow = cams.autoAssignment = true;
		// The marks are Mark50 at (5, 0), Mark200 at (20, 0), Mark101 at (10, 1) and Mark102 at
		// (10, 2).
		foreach (int[] p in new[] { new[] { 5, 0 }, new[] { 20, 0 }, new[] { 10, 1 }, new[] { 10, 2 } }) Go("Mark" + p[0] + p[1], null, p[0], p[1], 0, "CoinMark");
		// Two preset groups, at x -50 and 0, each with a player, a camera, a look-at point and a
		// zone.
		foreach (int x in new[] { -50, 0 }) {
			Go("P", presets, x, 0, 0, "PlayerPosition");
			Go("C", presets, x, 3, -6, "CameraPosition");
			Go("L", presets, x + 4, 1, 0, "CameraTargetPosition");
			Go("Zone", presets, x - 10, 0, 0, "Zone");
		}

		// the title's message list and stage screen (two stage buttons a page)
		GameObject title = Go("GameController"), list = Go("Messages", title), stages = Go("Stages", title);
		// x / 100 + 1 names the items by position: 200 → _03, 0 → _01, 100 → _02.
		foreach (int x in new[] { 200, 0, 100 }) Go("message_item_0" + (x / 100 + 1) + "_p", list, x).AddComponent<UIMessageButton>();
		MessageController messages = Add<MessageController>(title, m => {
			m.buttonRoot = list;
			m.messageButtons = new UIMessageButton[3];
			m.messageCount = Add<UICount>(Go("Count", title), c => { c.key = "message_count"; c.label = c.gameObject.AddComponent<UILabel>(); });
		});
		UILabel any = Part<UILabel>(title);
		// stage_button_1 sits at x 100 and stage_button_2 at x 0; the list starts in that order.
		UIMyButton[] buttons = new[] { 100, 0 }.Select((x, i) => {
			GameObject b = Go("stage_button_" + (i + 1), stages, x), e = Part<UISprite>(b).gameObject;
			b.AddComponent<UIButtonMessageProp>();
			return Add<UIMyButton>(b, m => { m.sprites = Enumerable.Repeat(e.GetComponent<UISprite>(), 4).ToArray(); m.labels = new[] { any, any }; m.effects = new[] { e, e, e }; });
		}).ToArray();
		UILabel[] ten = Enumerable.Repeat(any, 10).ToArray();
		UISelectStage select = Add<UISelectStage>(title, s => {
			s.buttonRoot = s.stageButtonRoot = s.globalRoot = s.friendRoot = stages;
			s.buttons = buttons;
			s.labelGlobalNames = s.labelGlobalScores = s.labelFriendNames = s.labelFriendScores = ten;
			s.labelGlobalRanks = s.labelFriendRanks = new UILabel[0];
			s.iconGlobal = s.iconFriends = new UITexture[0];
			s.selectOpponentBackButton = Part<UIButtonMessageProp>(title);
			s.title = any.gameObject.AddComponent<UITextMulti>();
			s.dragPanel = Part<UIPanel>(title).gameObject.AddComponent<UIScrollView>();
			s.startButton = s.startButtonDisable = Go("Start", title);
			s.themeButtonsEnable = s.themeButtonsDisable = new GameObject[0];
			s.theemButtons = new UIButton[0];
		});
		select.assignNow = messages.assignNow = true;

		// debug tools
		GameObject paths = Go("Paths"), hud = Go("HUD"), seed = Go("Seed");
		foreach (string n in new[] { "Path_2_SL__", "Path_1_S__U" }) {
			GameObject path = Go(n, paths);
			path.AddComponent<Curve>().points = new[] { Go("Point0", path, 3).transform };
			Part<Cutscene>(path);
			Part<NpcEvent>(path).gameObject.AddComponent<CurveTarget>();
		}
		paths.AddComponent<CheckPath>().checkNow = true;
		paths.AddComponent<AssignCurve>().assignNow = true;
		Part<UILabel>(Go("Panel", hud));
		hud.AddComponent<CheckUILabel>().checkNow = true;
		Go("Colliders", seed);
		seed.AddComponent<RemoveSeedColliders>();
		Part<AudioListener>(hud);
		Part<FacebookController>(hud);
		foreach (Type t in new[] { typeof(FindListener), typeof(TestGetFBController) }) hud.AddComponent(t);
		EngineHost.Step();
		// stageNo is set after the first frame, so the second assign pass reads stage 100's
		// values.
		setting.stageNo = 100;
		setting.assignNow = true;
		EngineHost.Step();

		// The two paths come back in name order with the directions Left and Up.
		Assert.Equal(new[] { "PathA_L__", "PathB___U" }, spawner.spawnLocations.Select(t => t.name));
		Assert.Equal(new[] { AttackDirection.Left, AttackDirection.Up }, spawner.attackDirections);
		Assert.Equal(("Enemy_a03_p", 2), (spawner.prespawnPrefabs[0].name, spawner.prespawnNpcIds[0]));	// in play the table puts Enemy_a02_p there
		// The order is by x from high to low, and ties at x 10 put the higher y first.
		Assert.Equal(new[] { "Mark200", "Mark102", "Mark101", "Mark50" }, coins.markers.Select(m => m.name));
		Assert.Equal(new[] { true, true, true, false }, coins.withCoin);	// stage 0's table
		// Players, look-at points and zones each come in the same order, x 0 before x -50.
		Assert.Equal(new[] { 0f, -50f, 4f, -46f, -10f, -60f }, cams.players.Concat(cams.lookAts).Concat(culler.zones.Select(z => z.transform)).Select(t => t.position.x));
		Assert.Equal((4500, 1.5f), (StageSetting.currentStarScores[2], spawner.hpFactorForNpc));
		// Both the messages and the stage buttons end up ordered by x, whatever their starting
		// order.
		Assert.Equal(new[] { 0f, 100f, 200f }, messages.messageButtons.Select(b => b.transform.position.x));
		Assert.Equal(new[] { 0f, 100f }, select.buttons.Select(b => b.transform.position.x));
		// CheckPath logs one row for each path, CheckUILabel logs each label's font and hierarchy
		// path, and the two finders log the component type they found.
		Assert.Superset(new HashSet<string> { "\nPath_1_S__U\t1\t1\t0\t0\t1\nPath_2_SL__\t2\t1\t1\t0\t0",
			"font:, name:HUD>Panel>UILabel", "AudioListener", "FacebookController" }, Debug.logs.ToHashSet());
		// Each curve's target is the NpcEvent object placed at its first point, x 3.
		Assert.All(paths.GetComponentsInChildren<Curve>(), c => Assert.Equal(("NpcEvent", new Vector3(3, 0, 0)), (c.target.name, c.target.position)));
		Assert.Null(seed.transform.Find("Colliders"));

		// model rigs (an enemy under its npc, a player's); material, prefab and static passes
		GameObject npcGo = Go("Enemy"), avatar = Go("avatar", npcGo), player = Go("Player"), scene = Go("Scene");
		Npc npc = npcGo.AddComponent<Npc>();
		AnimateMeshColor npcColor = npcGo.AddComponent<AnimateMeshColor>();
		npcColor.renderers = new Renderer[1];
		foreach (GameObject a in new[] { avatar, player }) {
			a.AddComponent<Animator>();
			foreach (string n in new[] { "Bip001 Head", "Bip001 Spine1", "Bip001 Pelvis" }) Go(n, a);
		}
		MeshRenderer skin = Mesh(avatar);
		avatar.AddComponent<AssignEnemyModel>().assignNow = true;
		player.AddComponent<AssignPlayerModel>().assignNow = true;
		GameObject route = Go("Paths", scene), fire = Go("Particle System", scene, 1);
		MeshRenderer fence = Mesh(scene);
		fence.name = "pp_fence_04a_p";
		Prefab("05_Effects/_Effects_Shared/Effect fire 01");
		Add<AssignMaterial>(scene, m => m.assignMaterial = m.assignPrefab = m.assignStatic = true);
		EngineHost.Step();
		AvatarAnimation enemyAnim = avatar.GetComponent<AvatarAnimation>(), playerAnim = player.GetComponent<AvatarAnimation>();
		// The enemy pass sets the NPC's centre to the pelvis bone, fills the empty renderer slot
		// with the skin, points the animation at the NPC, and makes head hits send OnHitHead.
		Assert.Equal(("Bip001 Pelvis", skin, npcGo, "OnHitHead"), (npc.avatarCenter.name, npcColor.renderers[0], enemyAnim.controller, enemyAnim.head.GetComponent<PassMessage>().message));
		Assert.Equal((player.transform.Find("Bip001 Head/Gun Shooting Position"), "OnHitBody"), (playerAnim.gunShootingPosition, playerAnim.body.GetComponent<PassMessage>().message));
		Transform effect = scene.transform.Find("Effect fire 01");
		// The fence gets its theme material. The particle object is replaced by the registered
		// effect at local (1, 0, 0.7).
		Assert.Equal(("mtl_theme_D01_dif", true, new Vector3(1, 0, 0.7f)), (fence.sharedMaterial.name, fire == null, effect.localPosition));
		// The static pass marks the scene and the fence, but not the Paths object or the new
		// effect.
		Assert.Equal(new[] { true, true, false, false }, new[] { scene, fence.gameObject, route, effect.gameObject }.Select(g => g.isStatic));
	}
}
