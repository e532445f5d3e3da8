/*
 * Runs one pooled enemy in a two-player shooter wave. On enable it registers in the static tables,
 * resets its per-life state and subscribes to player, spawner, switch and option events; those
 * events switch the shared allCanFireNow flag and this npc's own firing flag. Each frame Update
 * counts down the hide/show and fire timers, shows a target circle before an aimed shot, and
 * starts a shot. Fire then spawns a pooled bullet, or launches another enemy along an animated
 * path. Bullets report back through OnHitHead, OnHitBody and OnHitArmor, which apply damage,
 * score, coins and kill effects. Bosses add armor, an angry mode with a second gun, and
 * cutscene-driven moves.
 */
using UnityEngine;
using System.Collections;
using CorruptedSmileStudio.Spawner;

public class Npc : GameObjectPro
{
	private const float yToRegardedAsFly = 0.5f;
	
	public bool firedTutorial;
	public bool firedTutorial2;
	public bool infiniteHp = false;
	public int scoreKill = 10;
	/// <summary>
	/// Overwritten on enable and in Reset with the floor of hpMax times hpFactor; for example hpMax
	/// 3 and hpFactor 1.5 give 4.
	/// </summary>
	public float hp = 3;
	public float hpMax = 3;
	[HideInInspector]
	public float hpFactor = 1.0f;
	[HideInInspector]
	public float attackFactor = 1.0f;
	/// <summary>
	/// OnIdle refills ammoRemain to this value whenever they differ, and each spawned bullet or
	/// launched enemy uses one.
	/// </summary>
	public int ammo = 1;
	public bool shootConsecutive = false;
	/// <summary>
	/// Number of bullets in one burst when shootConsecutive is set; Update copies it into
	/// consecutiveCountRemain at each shot start.
	/// </summary>
	public int consecutiveCount = 0;
	public bool backToHidingOnHit = false;
	public float timeBetweenRepeatShoot = 0.1f;
	public float timeBetweenConsecutiveShoot = 0.1f;
	public float bulletSpeedForNonGunner = 15;
	public float chanceToChangeTargetOnHit = 0.1f;
	/// <summary>
	/// Only its length is used: it sizes the target array and bounds the loop that copies the two
	/// player transforms into it.
	/// </summary>
	private string[]  targetTag = new string[] {"Player1","Player2"};
	public StyleKill styleKill = StyleKill.Headshot;
	public bool isMissionTarget;
	[HideInInspector]
	public float timeRemainToDefend = 0;
	[HideInInspector]
	public int accumulatedShot = 0;
	/// <summary>
	/// A value of zero or less turns off the close-eye defence in CheckIfCloseEye; a positive value
	/// is the number of calls needed to trigger it.
	/// </summary>
	public int shootToDefend = -1;
	public float defendDuration = 5f;
	public bool explodeMyself = false;
	public float explodeDistance = 2f;
	public float explosionPower = 10;
	public float explosionRadius = 5;
	public float explosionHit = 1;
	public float explosionHitForNpc = 10;
	public int hitCount = 0;
	/// <summary>
	/// A positive value despawns the npc after that many hits. Zero or less switches
	/// CheckSelfDespawn to the timer-based branch.
	/// </summary>
	public int hitCountToDespawn = -1;
	/// <summary>
	/// Copied into timeToDespawnRemain on enable and in Reset; a value of zero or less means the
	/// timer never counts down.
	/// </summary>
	public float timeToDespawn = -1;
	public float timeToBlinkBeforeDespawn = 0;
	public bool isBoss = false;
	
	public bool randomPath = false;
	
	public bool bossWillMove = true;
	public float bossStationTime = 10;
	public Transform[] armors;
	public Transform[] armorAttachPoints;
	public Transform[] armorsBroken;
	public int[] armorSpirits = new int[]{20,20};
	public float headSpiritChance = .4f;
	public int headSpirit = 5;
	public float bodySpiritChance = .9f;
	public int bodySpirit = 5;
	public int killSpirit = 10;
	/// <summary>
	/// Index into armors, armorAttachPoints, armorsBroken and animatedMeshColorArmor, so all four
	/// arrays must be at least this long.
	/// </summary>
	public int activeArmor;
	public float hpArmorMax = 20;
	/// <summary>
	/// Armor health that OnHitArmor subtracts from. Reset refills it to hpArmorMax for bosses only.
	/// </summary>
	public float hpArmor = 20;
	public bool isAngry = false;
	public float hpToAngry = 10;
	[HideInInspector]
	public float hpRemainToAngry;
	public int angryTurns = 3;
	[HideInInspector]
	public int angryTurnRemain;
	public bool canShootWhenRunning = true;
	public bool randomAttackPointOnTop;
	public int npcType;
	public GameObject avatar;
	public Transform avatarCenter;
	public Animation tAnimation;
	public Gun gun;
	public Gun gunAngry;
	public GameObject[] effectAngry;
	[HideInInspector]
	private Gun gunNormal;
	
	/// <summary>
	/// Its integer value is fed to the animator's Attack Mode float. Reset maps any value above 4
	/// to 0, and ToggleAngry uses 4 for the angry mode.
	/// </summary>
	public AttackDirection attackDirection;
	public AttackDirection[] attackDirectionOverride;
	public int currentAttackDirectionIndex=0;
	public float hidingTime;
	public float showUpTime;
	[HideInInspector]
	public float transitionTime = 0.2f;
	[HideInInspector]
	public float transitionMagnitude = 1f;
	public Transform[] labels;
	public Transform spiritEffectPrefab;
	public Transform specialEffectPrefab;
	
	public Transform[] missionEffectPrefabs;
	public Transform[] killEffectPrefabs;
	public Transform[] killEffectFlyingPrefabs;

	public float circleCreateTime;
	public Transform[] targetCirclePrefabs;
	
	public Transform coinPrefab;
	public float coinDropRate = 0.1f;
	
	public float firingAnimationDelay = 1.0f;
	public float firingAnimationDelayUp = 0.65f;
	public float firingAnimationDelayAngry = 0.4f;
	
	[HideInInspector]
	public int id;
	[HideInInspector]
	public float timeWhenSpawned;
	[HideInInspector]
	public MoveDirection moveDirection;
	[HideInInspector]
	public bool hittedForTheFirstTime = false;
	[HideInInspector]
	public int bulletHittedCount = 0;
	[HideInInspector]
	public Transform[] target;
	[HideInInspector]
	public Transform[][] dummy;
	/// <summary>
	/// Selects the entry of target, targetCircles and killEffectPrefabs to use. In the shown code
	/// it is 0 unless another npc sets it while launching this one as a projectile.
	/// </summary>
	int targetIndex = 0;
	public bool firing = true;
	/// <summary>
	/// Repeating hit pattern for shots: a true slot means the shot may carry a target circle and be
	/// aimed to hit, and a false slot makes it a deliberate miss. With the default pattern the
	/// third of every four shots is the aimed one.
	/// </summary>
	public bool[] hitRandomSequence = new bool[] {false,false,true,false};
	/// <summary>
	/// Counts down only while firing and while elapseToFire is negative. A shot can start once it
	/// reaches zero or less.
	/// </summary>
	public float timeRemainToFire = 0;
	[HideInInspector]
	public int currentHitIndex;
	public AvatarAnimation avatarAnimation;
	public AvatarAnimation avatarAnimationEx;
	public Animator animator;
	[HideInInspector]
	public Vector3 targetPosition;
	public Renderer avatarRenderer;
	public Material materialNormal;
	public Material materialWhenHurt;
	public string specialAttackAnimation;
	
	public string functionOnDeSpawn;
	public string functionOnSpawn;
	public string functionOnShow;
	public string functionOnHide;	
	public string functionOnHit;
	public string functionOnAsBullet;

	public NpcEvent npcEvent;
	
	public AudioClip audioOnArmorHit;
	public AudioClip audioOnArmorBroken;
	public AudioClip audioOnHurt;
	public AudioClip audioOnHeadshot;
	public AudioClip audioOnKill;
	public AudioClip audioTargetPre;
	public AudioClip audioOnJump;
	
	
	public ActionState state = ActionState.Idle;
	
	[HideInInspector]
	public int locationIndex;
	public int npcIndex;
	public int spawnerId;
	
	/// <summary>
	/// Shot timings measured in Fire. They are saved to AIData and read back in AIInit, and Update
	/// compares them against circleCreateTime to decide when to show the target circle.
	/// </summary>
	public float timeShootStartToShooting = 0.0f;
	public float timeShootStartToShootingFromIdle = 0.0f;
	public float timeShootStartToShootingFromShootStart = 0.0f;
	public float timeBetweenShootingToShooting = 0.0f;
	[HideInInspector]
	public float shootStartTime = 0.0f;
	/// <summary>
	/// Records which animation state the current shot started from, so that Fire knows which timing
	/// to measure. EndFire and the change to hiding clear all three.
	/// </summary>
	public bool shootOnIdle = false;
	public bool shootOnShootStart = false;
	public bool shootOnShootIdle = false;
	/// <summary>
	/// Shortest gap seen between two consecutive shots. A value of zero or less means no gap has
	/// been measured yet.
	/// </summary>
	public float timeFromLastShotMin = 0.0f;
	public float timeAtLastShot = 0.0f;
	
	[HideInInspector]
	public SpawnerAINode aiNode;
	private float lastFireTime = -10;
	[HideInInspector]
	public int speechIconI;

	public bool running;
	public bool showing;
	/// <summary>
	/// Countdown to the next show/hide toggle in UpdateShowHide. Setting it just below zero forces
	/// a toggle on the next call.
	/// </summary>
	public float timeRemainToChange;
	public int ammoRemain;
	
	public Vector3 initialPosition = Vector3.zero;
	public Vector3 initialRotation = Vector3.zero;

	/// <summary>
	/// Vertical offset for the next floating label. Update resets it to labelHeight every frame and
	/// CreateLabel adds labelHeight after each label, so a second label made in the same frame sits
	/// 20 units higher.
	/// </summary>
	float labelOffset=0;
	float labelHeight=20;
	
	string poolName = "SpawnedEnemy";
	
	/// <summary>
	/// Remaining lifetime for timer-based despawn. A value of zero or less disables both the
	/// countdown in CheckSelfDespawn and the hiding reset for infiniteHp npcs.
	/// </summary>
	float timeToDespawnRemain = -1;
	
	/// <summary>
	/// A value of zero or less lets FireNowIfNecessary start firing. A positive value waits for a
	/// Switch press with the same id.
	/// </summary>
	public int inTrap = -1;
	public bool disappeared = false;
	
	/// <summary>
	/// Last bullet that damaged this npc. A second hit from the same Bullet instance is ignored
	/// until OnBulletGone clears it.
	/// </summary>
	Bullet lastBullet=null;
	
	//npc combo
	public UIComboHit[] uiComboHit;
	bool isHeadShot=false;
	
	//just_killed_by_player_so_give_some_score
	bool justKilled = false;
	
	
	//just_destroy_armor
	public bool justDestroyArmor = false;
	
	public Bullet bulletKilledMe = null;
	
	bool alertCreated = false;
	Collider[] colliders;
	/// <summary>
	/// Blocks a second Explode once ExplodeLogic or OnHit has started one. The Killed coroutines
	/// also set it.
	/// </summary>
	bool exploded = false;
	int consecutiveCountRemain = 0;
	
	GameController gameController;
	BgmController bgmController;
	AnimateMeshColor animatedMeshColor;
	AnimateMeshColor[] animatedMeshColorArmor;
	
	[HideInInspector]
	float[] timeOfFirstHit = new float[2];
	
	//retroman
	public bool isHostage = false;
	public bool ignoreBullet = false;
	private int hideCount = 0;
	public Cutscene[] cutscenes;
	public int cutsceneIndex = 0;
	public Cutscene escapePath;
	public Cutscene[] willBeAffectedBy;
	public bool escapeAsap;		//escape when receive boss move message
	
	[HideInInspector]
	public AudioSource audioSource;
	public GameObject hpBar;
	public Transform[] bulletPath;
	public Transform [] bulletPathPlayer2;
	public bool npcAsBullet;
	public bool shootBothWhenAngry;
	public GameObject effectOnKill;
	public float npcBulletSpeedUpOnAngry = 1.5f;
	
	//hostage
	public int killCountWhenSpawn;
	public int npcKilledToFreeHostage = 3;
	public GameObject[] emoji;
	public float elapseToFire;
	
	//boss
	public GameObject[] targetCircles = new GameObject[2];
	public Vector3 randomAttackPoint = Vector3.zero;
	
	Vector3 lastPosition=Vector3.zero;
	
	/// <summary>
	/// Seconds left before BossMove may start the next cutscene. It is refilled with
	/// bossStationTime each time it fires.
	/// </summary>
	float bossWaitToMove;
	
	/// <summary>
	/// Set by UpdateShowHide or StartFire and consumed by AnimateIfNecessary, which plays one move
	/// clip for the show/hide change.
	/// </summary>
	bool toBeAnimated = false;
	
	Vector3 moveTo,moveFrom;	
	[HideInInspector]
	public float timeRemainToMove;
	
	Vector3 hostageFreePosition=Vector3.zero;
	
	[HideInInspector]
	public Vector3 idlePosition = Vector3.zero;
	[HideInInspector]
	public Vector3 shootingPosition = Vector3.zero;
	
	int fireIndex;
	PassMessage[] passMessage;
	bool bulletCreated = false;

	/// <summary>
	/// Shared map from id to live Npc. Entries are removed on disable and at the start of every
	/// death coroutine except the physics one, which removes its entry after the launch.
	/// </summary>
	public static Hashtable activeNpcs = new Hashtable();
	/// <summary>
	/// Live count per npcType. Enable adds one and disable subtracts one, so npcType must lie in
	/// 0..57.
	/// </summary>
	public static int[] npcCounts = new int[58];
	public static int nextId=0;
	
	//class: hostage
	public static event System.Action<bool> onHostageHit;
	public static event System.Action<Vector3> onHostageFree;
	
	//class: boss
	public static event System.Action onHeadShot;
	public static event System.Action<int,bool,bool> onHit;
	public static event System.Action<int,int,int> onKill;
	public static event System.Action<Cutscene> onBossMove;
	public static event System.Action<Npc> onArmorBroken;
	
	public static Cutscene bossCutsceneCurrent=null;
	
	public static bool firstBulletFired=false;
	public static bool firstTargetBulletFired=false;
	
	/// <summary>
	/// Shared by every npc: Update, ExplodeLogic, OnHit, OnHitArmor and CheckScoreForMission do
	/// nothing while it is false. It is raised by first fire, revive, any spawn and the onAction
	/// event, and lowered by player death and spawner finish.
	/// </summary>
	public static bool allCanFireNow=false;

	/// <summary>
	/// Zeroes the per-type live counts only; activeNpcs and nextId keep their contents.
	/// </summary>
	public static void Init()
	{
		for (int i=0;i<npcCounts.Length;i++)
		{
			npcCounts[i]=0;
		}
	}
	
	//METHODS
	private void OnEnable()
	{
		PlayerController.onFireFirst += FireNowIfNecessary;
		
		PlayerController.onDead += OnPlayerDead;
		PlayerController.onRevive += OnPlayerRevive;
		PlayerController.onSpawnerFinish += OnSpawnerFinish;				//enemy disappear when spawn finish
		MultiSpawner.onSpawn += OnSpawn;
		
		Switch.onPressed += FireNowOnTrapOpen;								//fire when trap open			
		
		GameController.onAction += OnPositionHPBar;
		GameController.onAction += FireNowIfNecessary;
		
		Bullet.onBulletGone += OnBulletGone;								//reset lastBullet
		
		OptionController.onSFXChanged += OnSFXChanged;
		
		if (!isBoss)
		{
			Npc.onBossMove += OnBossMove;
		}
		
		hp = Mathf.FloorToInt(hpMax * hpFactor);
		
		id = Npc.nextId;
		Npc.nextId++;
		
		Npc.activeNpcs[id] = this;
		Npc.npcCounts[npcType]++;
		justKilled = false;
		justDestroyArmor = false;
		shootingPosition = Vector3.zero;
		// A small positive delay, so the fire countdown needs at least one frame before a shot can
		// start.
		timeRemainToFire = 0.01f;
		shootOnIdle = false;
		shootOnShootStart = false;
		shootOnShootIdle = false;
		timeWhenSpawned = Time.time;
		hittedForTheFirstTime=false;
		alertCreated = false;										//alert / danger / target created
		currentHitIndex = 0;
		timeOfFirstHit[0] = -1f;
		timeOfFirstHit[1] = -1f;
		hideCount = 0;
		hpRemainToAngry = hpToAngry;
		angryTurnRemain = angryTurns;
		escapeAsap = false;
		
		firedTutorial = false;
		firedTutorial2 = false;
		
		// Colliders start as triggers; Explode and the physics Killed variant switch them back to
		// solid.
		colliders = GetComponentsInChildren<Collider>();
		for (int i=0;i<colliders.Length;i++)
		{
			colliders[i].isTrigger=true;
		}
		
		// If no object has the GameController tag, both controllers stay null. PlaySfx tolerates a
		// null bgmController.
		GameObject gc = GameObject.FindWithTag("GameController");
		if (gc != null)
		{
			gameController = gc.GetComponent<GameController>();
			bgmController = gc.GetComponent<BgmController>();
		}
		
		timeToDespawnRemain = timeToDespawn;
		// Other MoveDirection values leave the avatar's move direction as it was.
		switch (moveDirection)
		{
			case MoveDirection.left		:	avatarAnimation.moveDirection = -Vector3.right;break;
			case MoveDirection.right	:	avatarAnimation.moveDirection = Vector3.right;break;
			case MoveDirection.forward	:	avatarAnimation.moveDirection = Vector3.forward;break;
		}
		
		if (isBoss)
		{
			// Picks a random armor index; the 0.01 keeps the floor below Length, so with two
			// armors the range 0..1.99 floors to 0 or 1.
			activeArmor = Mathf.FloorToInt(Random.Range(0, armors.Length -0.01f));
			for (int i=0;i<armors.Length;i++)
			{
				armors[i].parent = armorAttachPoints[i];
				armors[i].gameObject.SetActive(i == activeArmor);
			}
			for (int i=0;i<armorsBroken.Length;i++)
			{
				armorsBroken[i].gameObject.SetActive(false);
			}
		}
		
		GetComponent<BlinkObject>().Blink(false);
		
		// An existing array of two or more entries is reused, so a slot whose player is missing
		// keeps its previous transform.
		if (target == null || target.Length < 2)
		{
			target = new Transform[targetTag.Length];
		}
		for (int i=0;i<targetTag.Length;i++)
		{
			if (PlayerController.player[i] != null)
			{
				target[i] = PlayerController.player[i].transform;
			}
		}
		
		//check is mission target
		if (gameController != null && 
			(npcType == (int)gameController.missionType ||
			npcType == (int)gameController.missionType - 200 ||
			gameController.missionType == PlayerData.Coin ||
			gameController.missionType == PlayerData.CoinIn30Sec)
		)
		{
			isMissionTarget = true;
		}
		else
		{
			isMissionTarget = false;
		}
	}
	
	/// <summary>
	/// Loads learned shot timings for this spawn slot. The key is locationIndex times 100 plus
	/// npcIndex, so location 3, npc 7 gives 307; OnIdle and Fire use the same key.
	/// </summary>
	public void AIInit()
	{
		aiNode = AIData.Instance.Get(spawnerId, locationIndex * 100 + npcIndex);
		if (aiNode != null)
		{
			timeShootStartToShooting = aiNode.timeShootStartToShooting;
			timeShootStartToShootingFromIdle = aiNode.timeShootStartToShootingFromIdle;
			timeShootStartToShootingFromShootStart = aiNode.timeShootStartToShootingFromShootStart;
			timeBetweenShootingToShooting = aiNode.timeBetweenShootingToShooting;
		}
		if (avatarAnimation)
		{
			avatarAnimation.transform.localPosition = initialPosition;
			avatarAnimation.transform.localEulerAngles = initialRotation;
		}
	}
	
	private void OnDisable()
	{
		PlayerController.onFireFirst -= FireNowIfNecessary;
		
		PlayerController.onDead -= OnPlayerDead;
		PlayerController.onRevive -= OnPlayerRevive;
		PlayerController.onSpawnerFinish -= OnSpawnerFinish;				//enemy disappear when spawn finish	
		MultiSpawner.onSpawn -= OnSpawn;
		
		Switch.onPressed -= FireNowOnTrapOpen;								//fire when trap open			
		
		GameController.onAction -= OnPositionHPBar;
		GameController.onAction -= FireNowIfNecessary;
		
		Bullet.onBulletGone -= OnBulletGone;								//reset lastBullet
		
		OptionController.onSFXChanged -= OnSFXChanged;
		
		if (!isBoss)
		{
			Npc.onBossMove -= OnBossMove;
		}
		// Undoes the physics that the knock-back death turns on, so a reused pooled instance
		// starts kinematic again.
		rigidbody.isKinematic = true;
		rigidbody.useGravity = false;
		Npc.activeNpcs.Remove(id);
		Npc.npcCounts[npcType]-=1;
		
		if (tAnimation != null)
		{
			tAnimation.Stop();
		}
		
		// Puts the avatar back to the pose given in the inspector fields.
		avatar.transform.localPosition = initialPosition;
		avatar.transform.localRotation = Quaternion.Euler(initialRotation);
		
		RemoveFollowTarget();
		
		foreach(GameObject e in emoji)
		{
			e.SetActive(false);
		}
	}

	/// <summary>
	/// Resets per-life counters. The ordering matters: OnIdle refills ammo before the spawn
	/// message, and the shot history is cleared before any hit arrives.
	/// </summary>
	public void 	OnSpawned()
	{
		timeWhenSpawned = Time.time;
		hittedForTheFirstTime = false;
		SavedData.Instance.npcAppearCounts[npcType]++;
		ResetAIHitCount();
		lastBullet = null;													//have to reset or no collider occur when spawned
		exploded = false;
		timeOfFirstHit[0] = -1f;
		timeOfFirstHit[1] = -1f;
		hideCount = 0;
		hitCount = 0;
		// Explosion damage comes from the per-type bullet damage table, overriding the inspector
		// values.
		explosionHit = Constant.enemyBulletDamage[npcType];
		explosionHitForNpc = Constant.enemyBulletDamage[npcType];
		
		if (tAnimation != null)
		{
			tAnimation.Stop();
		}
		
		OnIdle();
		
		// An empty name skips the call. A non-empty name is sent without DontRequireReceiver, so
		// some component must implement it.
		if (functionOnSpawn != string.Empty)
		{
			SendMessage(functionOnSpawn);
		}
		
		shotByPlayerHistory[0] = -1;
		shotByPlayerHistory[1] = -1;
		
		// First hiding period: showUpTime scaled by the shared idle ratio. Reset and StopRun use
		// the same values.
		timeRemainToChange = showUpTime * Constant.npcIdleTimeRatio;
		
		OnSFXChanged();
		
		if (effectOnKill != null)
		{
			effectOnKill.SetActive(false);
		}
	}

	/// <summary>
	/// Runs before OnEnable. It hands both guns and this GameObject to the AvatarAnimation, which
	/// OnEnable and Update depend on.
	/// </summary>
	void Awake()
	{
		if (avatar)
		{
			avatarAnimation = avatar.GetComponentInChildren<AvatarAnimation>();
			animator = avatar.GetComponentInChildren<Animator>();
			avatarAnimation.controller = gameObject;
			avatarAnimation.gun = gun;
			avatarAnimation.gunAngry = gunAngry;
		}
		
		animatedMeshColor = GetComponent<AnimateMeshColor>();
		
		// One colour animator per armor piece, indexed the same way as armors, so OnHitArmor can
		// flash the active piece.
		if (isBoss)
		{
			animatedMeshColorArmor = new AnimateMeshColor[armors.Length];
			for (int i=0;i<animatedMeshColorArmor.Length;i++)
			{
				animatedMeshColorArmor[i] = armors[i].GetComponent<AnimateMeshColor>();
			}
		}
		
		timeRemainToChange = showUpTime * Constant.npcIdleTimeRatio;
		
		audioSource = GetComponent<AudioSource>();
	}

	/// <summary>
	/// Bosses begin calm: the normal gun is visible, and the angry gun and angry effects are
	/// hidden.
	/// </summary>
	void Start()
	{
		lastPosition = transform.position;
		
		if (isBoss)
		{
			bossWaitToMove = bossStationTime;
			gunNormal = gun;
			gunAngry.gameObject.SetActive(false);
			gunNormal.gameObject.SetActive(true);
			
			for (int i=0;i<armorsBroken.Length;i++)
			{	
				armorsBroken[i].gameObject.SetActive(false);
			}
			
			
			for (int i=0;i<effectAngry.Length;i++)
			{
				effectAngry[i].SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Chooses one of three despawn rules. Hostages leave after enough kills since they spawned.
	/// Other npcs leave after hitCountToDespawn hits or, if that is not positive, when their timer
	/// runs out.
	/// </summary>
	private void CheckSelfDespawn()
	{
		//npc despawn when
		
		if (isHostage)
		{
			//pass the killed count to the hostage when spawned , and check here.
			if (uiComboHit[0].killedCount - killCountWhenSpawn >= npcKilledToFreeHostage)
			{
				// A large stored count makes the difference negative from then on, so the release
				// fires once.
				killCountWhenSpawn = 100000;
				//function to activate Animator
				if (functionOnDeSpawn != string.Empty)
				{
					SendMessage(functionOnDeSpawn, SendMessageOptions.DontRequireReceiver);
				}
				
				SendMessage("RemoveAsync", 2.2f, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			if (hitCountToDespawn > 0)
			{
				if (hitCount >= hitCountToDespawn)
				{
					//function to activate Animator
					if (functionOnDeSpawn != string.Empty)
					{
						SendMessage(functionOnDeSpawn, SendMessageOptions.DontRequireReceiver);
					}
					
					// With an escapePath set, no RemoveAsync is sent here.
					if (escapePath == null)
					{
						SendMessage("RemoveAsync", 1f, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			else
			{
				if (timeToDespawnRemain > 0)
				{
					// True only on the frame where the remaining time first drops below the blink
					// lead. With a lead of 2 s and 0.02 s frames, the window is remaining time in
					// [1.98, 2).
					if (timeToBlinkBeforeDespawn > 0 &&
						timeToBlinkBeforeDespawn > timeToDespawnRemain && 
						timeToBlinkBeforeDespawn - Time.deltaTime <= timeToDespawnRemain)
					{
						SendMessage("Blink", true, SendMessageOptions.DontRequireReceiver);
					}
					timeToDespawnRemain -= Time.deltaTime;
					if (timeToDespawnRemain <= 0)
					{
						// Triples the avatar's move speed for its exit once the timer expires.
						avatarAnimation.moveDirection = avatarAnimation.moveDirection * 3;
						//function to activate Animator
						if (functionOnDeSpawn != string.Empty)
						{
							SendMessage(functionOnDeSpawn, SendMessageOptions.DontRequireReceiver);
						}
						if (escapePath == null)
						{
							SendMessage("RemoveAsync", 2f, SendMessageOptions.DontRequireReceiver);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// labelOffset is reset before the early returns, so labels created by hit callbacks during the
	/// frame stack from the base height even after death.
	/// </summary>
	private void Update()
	{
		labelOffset = labelHeight;

		if (hp <= 0)	return;
		
		if (!allCanFireNow)	return;
		
		// Records the head position while hidden and idle; Fire stores it in AIData together with
		// the shooting position.
		if (!showing && avatarAnimation.stateInfo.IsTag("idle"))
		{
			idlePosition = avatarAnimation.head.transform.position;
		}
		
		// Jumping-up attacks use a shorter firing delay, and an angry npc uses its own delay in
		// place of both.
		float firingAnimationDelay = attackDirection == AttackDirection.Up ? firingAnimationDelayUp : this.firingAnimationDelay;
		if (isAngry) firingAnimationDelay = firingAnimationDelayAngry;
		
		bool stateInfoShootIdle = avatarAnimation.stateInfo.IsTag("shoot_idle");
		bool stateInfoIdle = avatarAnimation.stateInfo.IsTag("idle");
		bool stateInfoShootStart = avatarAnimation.stateInfo.IsTag("shoot_start");
		bool stateInfoShooting = avatarAnimation.stateInfo.IsTag("shooting");
		bool stateInfoShootEnd = avatarAnimation.stateInfo.IsTag("shoot_end");
		
		if (firing)
		{
				// The fire countdown pauses while a firing animation delay is still running, that
				// is while elapseToFire is not negative.
				if(elapseToFire < 0)
				{
					timeRemainToFire -= Time.deltaTime;
				}
		}
		
		if (!running || (running && canShootWhenRunning))
		{
			if (ammoRemain > 0)
			{
				float viewingTime = Time.time - shootStartTime;
				
				// Shows the target circle at most once per shot, and only for a pattern slot meant
				// to hit. Each npc family uses three alternatives with its learned timings: a long
				// lead while idle, a lead while already aiming, or a short lead measured from the
				// shot start.
				if (!alertCreated && gun!=null)
				{
					switch (npcType)
					{
						//Pirate
						case 000 :
						case 001 : 
						case 002 : 
						case 003 :
						case 004 :
						case 005 :
						case 006 :
							//only made to match timing
							if (!alertCreated && hitRandomSequence[currentHitIndex] == true)
							{
								if (circleCreateTime > timeShootStartToShootingFromIdle && (stateInfoIdle || stateInfoShootEnd) && timeRemainToChange > 0 && timeRemainToChange + timeShootStartToShootingFromIdle <= circleCreateTime ||
									circleCreateTime > timeShootStartToShooting && (stateInfoShootIdle || stateInfoShooting) && showing && timeRemainToChange > 0 && timeRemainToChange > timeRemainToFire + timeShootStartToShooting && timeRemainToFire + timeShootStartToShooting <= circleCreateTime ||
									circleCreateTime <= timeShootStartToShootingFromIdle && showing && (shootOnIdle || shootOnShootIdle || shootOnShootStart || stateInfoShootEnd) && viewingTime < timeShootStartToShootingFromIdle && viewingTime + circleCreateTime >= timeShootStartToShootingFromIdle && timeRemainToChange > timeShootStartToShootingFromIdle)
								{
									alertCreated = true;
									CreateTarCircle(gun.bullet.GetComponent<Bullet>().force);
									PlayAudioTargetIfNecessary();
								}
							}
							
						break;
						
						//Axe
						case 007 :
						case 008 : 
						case 009 : 
						case 010 :
						case 011 :
						case 012 :
						// Types not listed in any case fall through to this branch and use the
						// same timing rules.
						default 	:
							if (!alertCreated && hitRandomSequence[currentHitIndex] == true)
							{
								if (circleCreateTime > timeShootStartToShootingFromIdle && (stateInfoIdle || stateInfoShootEnd || stateInfoShootStart) && timeRemainToChange > 0 && timeRemainToChange > timeRemainToFire + timeShootStartToShootingFromIdle && timeRemainToFire + timeShootStartToShootingFromIdle <= circleCreateTime ||
									circleCreateTime > timeShootStartToShooting && (stateInfoShootIdle || stateInfoShooting) && showing && timeRemainToChange >= 0 && timeRemainToFire > 0 && timeRemainToChange > timeRemainToFire + timeShootStartToShooting && timeRemainToFire + timeShootStartToShooting <= circleCreateTime ||
									circleCreateTime <= timeShootStartToShootingFromIdle && (shootOnIdle || shootOnShootIdle || shootOnShootStart || stateInfoShootEnd) && viewingTime < timeShootStartToShootingFromIdle && viewingTime + circleCreateTime >= timeShootStartToShootingFromIdle && timeRemainToChange > timeShootStartToShootingFromIdle)
								{
									alertCreated = true;
									CreateTarCircle(gun.bullet.GetComponent<Bullet>().force);
									PlayAudioTargetIfNecessary();
								}
							}
							
						break;
						
						//Shotgun
						case 013 	:	//Shotgun A
						case 014 	: 	//Shotgun B
						//Queen Bee behave like Shotgun Type now.
						case 051 	: 
						case 052 	: 
						case 053 	: 
							if (!alertCreated && hitRandomSequence[currentHitIndex] == true && hitRandomSequence[currentHitIndex] == true)
							{
								// The third alternative here has no viewing-time window, so the
								// circle appears as soon as a shot-start flag is set or the
								// shoot_end state is reached.
								if (circleCreateTime > timeShootStartToShootingFromIdle && (stateInfoIdle || stateInfoShootEnd || stateInfoShootStart) && timeRemainToChange > 0 && timeRemainToChange > timeRemainToFire + timeShootStartToShootingFromIdle && timeRemainToFire + timeShootStartToShootingFromIdle <= circleCreateTime ||
									circleCreateTime > timeShootStartToShooting && (stateInfoShootIdle || stateInfoShooting) && showing && timeRemainToChange >= 0 && timeRemainToFire > 0 && timeRemainToChange > timeRemainToFire + timeShootStartToShooting && timeRemainToFire + timeShootStartToShooting <= circleCreateTime ||
									circleCreateTime <= timeShootStartToShootingFromIdle && (shootOnIdle || shootOnShootIdle || shootOnShootStart || stateInfoShootEnd))
								{
									alertCreated = true;
									CreateTarCircle(gun.bullet.GetComponent<Bullet>().force);
									PlayAudioTargetIfNecessary();
								}
							}
							
						break;
						
						//Mutant Zombie / Ninja Joe
						case 015 : 
						case 016 : 
						case 017 : 
						case 018 : 
						case 019 : 
						case 020 : 
							if (!alertCreated && hitRandomSequence[currentHitIndex] == true && hitRandomSequence[currentHitIndex] == true)
							{
								if (circleCreateTime > timeShootStartToShootingFromIdle && (stateInfoIdle || stateInfoShootStart) && timeRemainToChange > 0 && timeRemainToChange > timeRemainToFire + timeShootStartToShootingFromIdle && timeRemainToFire + timeShootStartToShootingFromIdle <= circleCreateTime ||
									circleCreateTime > timeShootStartToShooting && (stateInfoShootIdle || stateInfoShooting) && showing && timeRemainToChange >= 0 && timeRemainToFire > 0 && timeRemainToChange > timeRemainToFire + timeShootStartToShooting && timeRemainToFire + timeShootStartToShooting <= circleCreateTime ||
									circleCreateTime <= timeShootStartToShootingFromIdle && (shootOnIdle || shootOnShootIdle || shootOnShootStart || stateInfoShootEnd) && viewingTime < timeShootStartToShootingFromIdle && viewingTime + circleCreateTime >= timeShootStartToShootingFromIdle && timeRemainToChange > timeShootStartToShootingFromIdle)
								{
									alertCreated = true;
									CreateTarCircle(gun.bullet.GetComponent<Bullet>().force);
									PlayAudioTargetIfNecessary();
								}
							}
							
						break;
						
						//Fish
						case 044 :
						break;
						
						//Zombie
						case 027 : 
						case 028 : 
						case 029 :
						case 030 :
							if (!alertCreated && hitRandomSequence[currentHitIndex] == true && hitRandomSequence[currentHitIndex] == true)
							{
								if (circleCreateTime > timeShootStartToShootingFromIdle && (stateInfoIdle || stateInfoShootEnd) && timeRemainToChange > 0 && timeRemainToChange + timeShootStartToShootingFromIdle <= circleCreateTime  ||
									circleCreateTime > timeShootStartToShooting && (stateInfoShootIdle || stateInfoShooting) && showing && timeRemainToChange > 0 && timeRemainToChange > timeRemainToFire + timeShootStartToShooting && timeRemainToFire + timeShootStartToShooting <= circleCreateTime ||
									circleCreateTime <= timeShootStartToShootingFromIdle && showing && (shootOnIdle || shootOnShootIdle || shootOnShootStart || stateInfoShootEnd) && viewingTime < timeShootStartToShootingFromIdle && viewingTime + circleCreateTime >= timeShootStartToShootingFromIdle && timeRemainToChange > timeShootStartToShootingFromIdle)
								{
									alertCreated = true;
									CreateTarCircle(gun.bullet.GetComponent<Bullet>().force);
									PlayAudioTargetIfNecessary();
								}
							}
						break;
					}
				}
				
				if (gun != null && timeRemainToFire <= 0 && target[targetIndex] != null)
				{
					// A shot may begin when the npc is hidden and idle with at most 0.05 s of
					// hiding left, when it is showing in shoot idle with enough time or an
					// existing circle, or when it is already in shoot start.
					if ((!showing && stateInfoIdle && timeRemainToChange <= 0.05f) || (showing && stateInfoShootIdle && (timeShootStartToShooting <= timeRemainToChange || alertCreated) || stateInfoShootStart) )
					{
						if (firing)
						{
							// Only from Idle or ShootEnd, so a shot already in progress is not
							// restarted.
							if (state == ActionState.Idle || state == ActionState.ShootEnd)
							{
								shootOnIdle = stateInfoIdle;
								shootOnShootIdle = stateInfoShootIdle;
								shootOnShootStart = stateInfoShootStart;
								shootStartTime = Time.time;
								StartFire();
								
								// Bosses get a circle at shot start if the timing rules above did
								// not create one, whatever the hit pattern says.
								if (isBoss && !alertCreated && !npcAsBullet)
								{
									alertCreated = true;
									Bullet cBullet = gun.bullet.GetComponent<Bullet>();
									if (cBullet != null)
									{
										CreateTarCircle(cBullet.force);
										PlayAudioTargetIfNecessary();
									}
								}
								
								// The delay before Fire may spawn the bullet, counted down only
								// while in the shooting state.
								elapseToFire = firingAnimationDelay;
								consecutiveCountRemain = consecutiveCount;
							}
						}
					}
				}
			}
		}
		// While firing is off, show/hide timers freeze and a pending escape waits; the escape
		// starts once the npc is idle.
		if (firing)
		{
			UpdateShowHide();
			if (stateInfoIdle && escapeAsap)
			{
				escapeAsap = false;
				EscapeNow();
			}
		}

		AnimateIfNecessary();
		ExplodeLogic();
		CheckSelfDespawn();
		
		
		// Bosses on a random path skip the timed cutscene moves.
		if (isBoss && !randomPath)
		{
			BossMove();
		}
	}
	
	/// <summary>
	/// The warning sound plays only when targetIndex is 0.
	/// </summary>
	private void PlayAudioTargetIfNecessary()
	{
		if (targetIndex == 0)
		{
			bgmController.PlayStandalone(audioTargetPre);
		}
	}
	
	/// <summary>
	/// Moves the boss after it has waited bossStationTime at one spot, but not while a circle for
	/// the coming shot is still pending in its slot.
	/// </summary>
	private void BossMove()
	{
		
		if (!firing) return;
		
		bossWaitToMove -= Time.deltaTime;
		
		if (bossWaitToMove < 0 && targetCircles[targetIndex]==null)
		{
			bossWaitToMove = bossStationTime;
			if (bossWillMove && cutscenes != null && cutscenes.Length > 0)
			{
				cutscenes[cutsceneIndex].transform.parent.gameObject.SetActive(true);
				
				// Advances cyclically through the cutscenes; with three cutscenes the index runs
				// 0, 1, 2, 0.
				cutsceneIndex = (cutsceneIndex + 1) % cutscenes.Length;
				NpcEvent cNpcEvent = cutscenes[cutsceneIndex].transform.parent.GetComponentInChildren<NpcEvent>();
				if (cNpcEvent != null)
				{
					Debug.Log("Move " + cutscenes[cutsceneIndex].name);
					npcEvent = cNpcEvent;
					npcEvent.npc = transform;
					cutscenes[cutsceneIndex].Stop();
					cutscenes[cutsceneIndex].Play();
					bossCutsceneCurrent = cutscenes[cutsceneIndex];
					if (onBossMove!=null)
					{
						onBossMove(cutscenes[cutsceneIndex]);
					}
				}
			}
			// Each move made while angry uses one turn. With angryTurns 3 the third move calms the
			// boss and refills its turns and its damage budget.
			if (isAngry)
			{
				angryTurnRemain--;
				if (angryTurnRemain <= 0)
				{
					ToggleAngry();
					angryTurnRemain = angryTurns;
					hpRemainToAngry = hpToAngry;
				}
			}
			else if(hpRemainToAngry < 0)
			{
				ToggleAngry();
			}
		}
	}
	
	/// <summary>
	/// Flips anger and swaps the active gun; the new gun takes over the old gun's visibility. Start
	/// must have run first, since it sets gunNormal.
	/// </summary>
	private void ToggleAngry()
	{
		isAngry = !isAngry;
		
		bool gunOn = gun.gameObject.activeSelf;
		
		gun = isAngry ? gunAngry : gunNormal;
		
		if (isAngry)
		{
			// A boss that does not move stays put when it turns angry and shows its angry effects.
			if (!isBoss || (isBoss && bossWillMove))
			{
				StartRun();
			}
			if (!bossWillMove)
			{
				for (int i=0;i<effectAngry.Length;i++)
				{
					effectAngry[i].SetActive(true);
				}
			}
			gunNormal.gameObject.SetActive(false);
			gunAngry.gameObject.SetActive(gunOn);
			
			animator.SetFloat("Attack Mode",4);
		}
		else
		{
			for (int i=0;i<effectAngry.Length;i++)
			{
				effectAngry[i].SetActive(false);
			}
			gunAngry.gameObject.SetActive(false);
			gunNormal.gameObject.SetActive(gunOn);
			animator.SetFloat("Attack Mode",(int)attackDirection);
		}
	}
	
	/// <summary>
	/// With shootBothWhenAngry while angry, both slots are requested, but the helper only fills
	/// slot 0.
	/// </summary>
	private void CreateTarCircle(float _bulletSpeed)
	{
		if (isAngry && shootBothWhenAngry)
		{
			//Both
			CreateTarCircleHelper(0,_bulletSpeed);
			CreateTarCircleHelper(1,_bulletSpeed);
		}
		else
		{
			CreateTarCircleHelper(0,_bulletSpeed);
		}
	}
	
	private void CreateTarCircleHelper(int _targetIndex, float _bulletSpeed)
	{
		if (_targetIndex > 0)
		{
			return;
		}
		
		if (isBoss)
		{
			// With randomAttackPointOnTop, the circle starts up to 2 units to either side and 3
			// units above the avatar centre; InstantiateBullet also uses this point as the muzzle.
			randomAttackPoint = randomAttackPointOnTop ? avatarCenter.position + new Vector3(Random.Range(-2f, 2f),3f,0) : avatarCenter.position;
			targetCircles[_targetIndex] = InstanceManager.Spawn(targetCirclePrefabs[_targetIndex],randomAttackPoint,Quaternion.identity,poolName).gameObject;
			FollowObject cFollow = targetCircles[_targetIndex].GetComponent<FollowObject>();
			cFollow.target = gun.transform;
			// Keeps the circle at the same offset from the gun, plus 0.8 up, while it follows the
			// gun.
			cFollow.offset = new Vector3(0,0.8f,0) + randomAttackPoint - avatarCenter.position;
		}
		else
		{
			targetCircles[_targetIndex] = InstanceManager.Spawn(targetCirclePrefabs[_targetIndex],avatarCenter.position,Quaternion.identity,poolName).gameObject;
			FollowObject cFollow = targetCircles[_targetIndex].GetComponent<FollowObject>();
			cFollow.target = avatarCenter;
			cFollow.offset = new Vector3(0,0.8f,0);
		}
		ParticleSystem[] cTarCircleParticle = targetCircles[_targetIndex].GetComponentsInChildren<ParticleSystem>();
		// Clears particles left from the pooled circle's previous use.
		for (int i=0;i<cTarCircleParticle.Length;i++)
		{
			cTarCircleParticle[i].Clear();
		}
	}
	
	/// <summary>
	/// Runs only for self-exploding npcs while they are in a dashing state: within explodeDistance
	/// of the target they explode, otherwise they turn toward it and advance at the avatar's z
	/// speed.
	/// </summary>
	private void ExplodeLogic()
	{
		if (!explodeMyself) 
			return;
		
		if (exploded) 
			return;
		
		if (running) 
			return;
		
		if (!allCanFireNow)	return;
		
		Transform t = target[targetIndex];
		
		float d = Vector3.Distance(avatar.transform.position,t.position);
		if (avatarAnimation.stateInfo.IsTag("dashing") || avatarAnimation.stateInfo.IsTag("dash_hit"))
		{
			if (d < explodeDistance)
			{
				// No player is passed, so no kill credit is given, and the target is damaged if it
				// lies within explosionRadius.
				StartCoroutine(Explode(null));
			}
			else
			{
				transform.LookAt(t.position);
				transform.Translate(Vector3.forward * Time.deltaTime * avatarAnimation.zSpeed);
			}
		}
	}
	
	private void LateUpdate()
	{
		//looking at the direction where they moving
		if (running || infiniteHp)
		{
			Vector3 forward = (transform.position - lastPosition).normalized;
			// A normalized vector has length about 1 after a real move and 0 when standing still, so
			// a still frame keeps the old facing.
			if (forward.magnitude > 0.5f)
			{
				transform.forward = forward;
			}
			// Updated only while running or with infiniteHp, so after standing still the first
			// running frame measures from the older position.
			lastPosition = transform.position;
		}
	}
	
	/// <summary>
	/// Refills ammo at each change to hiding and on spawn. It also looks up the AI node if AIInit
	/// has not found one.
	/// </summary>
	private void OnIdle()
	{
		if (ammoRemain != ammo)
		{
			ammoRemain = ammo;
		}
		
        	if (aiNode == null)
		{
			aiNode = AIData.Instance.Get(spawnerId, locationIndex * 100 + npcIndex);
		}
	}

	private void AnimateIfNecessary()
	{
		if (toBeAnimated == false) return;
		
		// The jump for an upward attack waits until the avatar reaches shoot idle. The flag stays
		// set until then, so it is checked again every frame.
		if (attackDirection == AttackDirection.Up)
		{
			if (avatarAnimation.stateInfo.IsTag("shoot_idle"))
			{
				if (tAnimation != null)
				{
					tAnimation.Play("Jump");
					toBeAnimated = false;
					PlaySfx(audioOnJump);
				}
			}
			return;
		}
		
		// Showing plays the move-out clip for the attack direction; hiding plays the matching
		// return clip.
		if (showing)
		{
			switch (attackDirection)
			{
				case AttackDirection.Left : 
					
					if (tAnimation != null) {
						tAnimation.Play("MoveLeft");
					}
					PlaySfx(audioOnJump);
					break;
				
				case AttackDirection.StepLeft : 
					
					if (tAnimation != null)	{
						tAnimation.Play("StepLeft");
					}
					PlaySfx(audioOnJump);
					break;
				
				case AttackDirection.Right : 
					
					if (tAnimation != null) {
						tAnimation.Play("MoveRight");
					}
					PlaySfx(audioOnJump);
					break;
				
				case AttackDirection.StepRight : 
					
					if (tAnimation != null) {
						tAnimation.Play("StepRight");
					}
					PlaySfx(audioOnJump);
					break;
					
				case AttackDirection.StepUp	: 
			
					if (tAnimation != null) {
						tAnimation.Play("StepUp");
					}
					PlaySfx(audioOnJump);
					break;
				
				
				case AttackDirection.StandStill : 
					if (!explodeMyself && !running)
					{	
						transform.forward = Vector3.forward;
					}
					break;
			}
			
			if (functionOnShow != string.Empty)
			{
				SendMessage(functionOnShow);
			}
			toBeAnimated = false;
		}
		else
		{
			switch (attackDirection)
			{
				case AttackDirection.Left : 
					
					if (tAnimation != null) {
						tAnimation.Play("MoveLeftBack");
					}
					break;
				
				case AttackDirection.StepLeft : 
							
					if (tAnimation != null)	{
						tAnimation.Play("StepLeftBack");
					}
					break;
				
				case AttackDirection.Right : 
					
					if (tAnimation != null) {
						tAnimation.Play("MoveRightBack");
					}
					break;
				
				case AttackDirection.StepRight : 
					
					if (tAnimation != null) {
						tAnimation.Play("StepRightBack");
					}
					break;
				
				case AttackDirection.StepUp	: 
				
					if (tAnimation != null) {
						tAnimation.Play("StepDown");
					}
					break;
					
				case AttackDirection.StandStill : 
				
					transform.forward = Vector3.forward;
					break;
			}
			
			if (functionOnHide != string.Empty)
			{
				SendMessage(functionOnHide);
			}
			toBeAnimated = false;
		}
	}
	
	/// <summary>
	/// Does nothing while running. A toggle also starts the transition timer, records the start
	/// position and sets the animator's Hiding flag.
	/// </summary>
	private void UpdateShowHide()
	{
		if (running) return;
		
		if (!showing)
		{
            timeRemainToChange -= Time.deltaTime;
		}
		else
		{
			timeRemainToChange -= Time.deltaTime;
		}

		if (timeRemainToChange <= 0)
		{
			showing = !showing;
			timeRemainToMove = transitionTime;
			moveFrom = transform.position;
			animator.SetBool("Hiding",!showing);
			
			if (showing)
			{
				timeRemainToChange = showUpTime;
				
				// Allows a shot to start on the first frame after showing.
				timeRemainToFire = 0;
			}
			else
			{
				// An infiniteHp npc without a despawn timer keeps a non-positive timer here, so on
				// the next call it toggles straight back to showing.
				if (!infiniteHp || timeToDespawnRemain > 0)
				{
					
					timeRemainToFire = timeBetweenRepeatShoot;
					state = ActionState.Idle;
					
					timeRemainToChange = hidingTime;
						
					shootOnIdle = false;
					shootOnShootIdle = false;
					shootOnShootStart = false;
					
		 			OnIdle();
				}
			}
			// StandStill is not in this list, so changes of show/hide never set toBeAnimated for
			// it.
			if (attackDirection == AttackDirection.Left ||
				attackDirection == AttackDirection.Right ||
				attackDirection == AttackDirection.Up ||
				attackDirection == AttackDirection.StepLeft ||
				attackDirection == AttackDirection.StepRight ||
				attackDirection == AttackDirection.StepUp
			)
			{
				toBeAnimated = true;
			}
		}
		else
		{
			timeRemainToMove = Mathf.Max(timeRemainToMove - Time.deltaTime, 0);
		}
	}
	
	/// <summary>
	/// Aims at a random PassMessage child of player one's transform, so at least one such child
	/// must exist.
	/// </summary>
	private void StartFire()
	{
		state = ActionState.ShootStart;
		
		passMessage = target[0].GetComponentsInChildren<PassMessage>();
		fireIndex = Random.Range(0,passMessage.Length);
		Transform passed = passMessage[fireIndex].transform;
		targetPosition = passed.position;
		
		bulletCreated = false;
		
		avatarAnimation.SetShoot(true,targetPosition);
		
		if (gun!=null && gun.disappearWhenShoot)
		{
			gun.gameObject.SetActive(true);
		}
		
		if (attackDirection == AttackDirection.Up)
		{
			toBeAnimated = true;
		}
	}
	
	/// <summary>
	/// Spawns the bullet once the firing delay has run out. A burst can spawn further bullets,
	/// spaced by timeBetweenConsecutiveShoot, until consecutiveCountRemain reaches zero.
	/// </summary>
	private void Fire()
	{
		if (avatarAnimation.stateInfo.IsTag("shooting"))
		{
			elapseToFire -= Time.deltaTime;
		}
		
		if (hp > 0)
		{
			if (!bulletCreated || (shootConsecutive && consecutiveCountRemain > 0))
			{
				if (elapseToFire < 0 && ammoRemain > 0)
				{
					if (!npcAsBullet)
					{
						if (shootBothWhenAngry && isAngry)
						{
							targetPosition = target[0].position;
							InstantiateBullet(0);
						}
						else
						{
							InstantiateBullet(0);
						}
					}
					else
					{
						// If the chosen path is still playing, nothing changes and another attempt
						// is made on the next call.
						if (!InstantiateEnemyAsBullet(bulletPath, 0)) return;
					}
					alertCreated = false;
					shootingPosition = avatarAnimation.head.transform.position;
					
					
					// Keeps the smallest gap between shots; gaps of 2.0, 1.2 and 1.5 s leave it at
					// 2.0, then 1.2, then 1.2.
					timeFromLastShotMin = timeFromLastShotMin <= 0 ? Time.time - timeAtLastShot : Mathf.Min(Time.time-timeAtLastShot,timeFromLastShotMin);
					timeAtLastShot = Time.time;
					
					// Measures the time from shot start to bullet for whichever state the shot
					// started in; that timing steers the circle rules in Update.
					if (shootOnIdle)
					{
						timeShootStartToShootingFromIdle = Time.time - shootStartTime;
					}
					else if (shootOnShootStart)
					{
						timeShootStartToShootingFromShootStart = Time.time - shootStartTime;
					}
					else if (shootOnShootIdle) 
					{
						timeBetweenShootingToShooting = (Time.time - lastFireTime);
						timeShootStartToShooting = Time.time - shootStartTime;
					}
					
					lastFireTime = Time.time;
					
					// Stores the measured timings under the same slot key that AIInit and OnIdle
					// read.
					aiNode = AIData.Instance.Add(spawnerId,
											locationIndex * 100 + npcIndex, 
											npcType,
											idlePosition,
											shootingPosition,
											timeShootStartToShooting,
											timeShootStartToShootingFromIdle,
											timeShootStartToShootingFromShootStart,
											timeBetweenShootingToShooting);
					
					timeRemainToFire = timeBetweenRepeatShoot;
					bulletCreated = true;
					if (shootConsecutive)
					{
						elapseToFire = timeBetweenConsecutiveShoot;
						consecutiveCountRemain-=1;
						// In a burst the hit pattern advances only after the last bullet; with
						// consecutiveCount 3 all three bullets use one pattern slot.
						if (consecutiveCountRemain <= 0)
						{
							currentHitIndex = (currentHitIndex + 1) % hitRandomSequence.Length;
						}
					}
					else
					{
						currentHitIndex = (currentHitIndex + 1) % hitRandomSequence.Length;
					}
					EndFire();
				}
			}
		}
	}
	
	private Transform lastConsecutiveShootHit;
	
	/// <summary>
	/// A pattern slot set to hit with a pending circle gets the hitting prefab aimed at
	/// targetPosition; otherwise the miss prefab flies to a random dummy point.
	/// </summary>
	private void InstantiateBullet(int _targetIndex)
	{
		Quaternion cRotation = Quaternion.identity;
		
		state = ActionState.Shooting;
		ammoRemain--;
		
		Transform cpBullet = hitRandomSequence[currentHitIndex] && targetCircles[_targetIndex]!=null ? gun.bullet.transform : gun.bulletWontHit.transform;
		
		// The first bullet of a burst fixes the prefab, and the rest of the burst reuse it, so a
		// burst either all hits or all misses.
		if (shootConsecutive)
		{
			if (consecutiveCountRemain == consecutiveCount)
			{
				lastConsecutiveShootHit = cpBullet;
			}
			else
			{
				if (lastConsecutiveShootHit != null)
				{
					cpBullet = lastConsecutiveShootHit;
				}
			}
		}
		
		
		Vector3 muzzlePosition = avatarAnimation.gun.muzzle.position;
		if (isBoss && randomAttackPointOnTop)
		{
			muzzlePosition = randomAttackPoint;
		}
			
		
		cRotation.SetLookRotation((targetPosition - muzzlePosition).normalized);
		
		Transform cBullet = InstanceManager.Spawn(cpBullet,muzzlePosition,cRotation,poolName);
		
		Bullet cBulletScript = cBullet.gameObject.GetComponentInChildren<Bullet>();
		
		if (hitRandomSequence[currentHitIndex] && targetCircles[_targetIndex]!=null)
		{
			cBulletScript.target = target[0];
			cBulletScript.targetPosition = targetPosition;
		
			cBullet.forward = (targetPosition - muzzlePosition).normalized;
		}
		else
		{
			// The int overload of Random.Range excludes the upper bound, so the index runs from 0
			// to Length minus 1.
			cBulletScript.target = dummy[0][Mathf.Clamp(Random.Range(0,dummy[0].Length),0,dummy[0].Length)];
			cBulletScript.targetPosition = cBulletScript.target.position;
			
			cBullet.forward = (cBulletScript.targetPosition - muzzlePosition).normalized;
		}
		
		cBulletScript.from = gameObject;
		
		cBulletScript.shootThrough = gun.shootThrough;
		
		cBulletScript.deductFactor = attackFactor;
		// Damage and speed come from per-type tables indexed by npcType.
		cBulletScript.deduct = Constant.enemyBulletDamage[npcType];
		cBulletScript.force = Constant.enemyBulletSpeed[npcType];
		cBulletScript.uiComboHit = uiComboHit;
		// Boss bullets and aimed bullets ignore cover tags; other misses do not.
		cBulletScript.ignoreCoverTag = 
		(isBoss) || 
		(hitRandomSequence[currentHitIndex] && targetCircles[_targetIndex]!=null);
		
		// Angry bullets get 25% more hit points, so a table value of 4 becomes 5.
		if (isAngry)
		{
			cBulletScript.hpMax = Constant.enemyBulletHp[npcType] * 1.25f;
			cBulletScript.hpCurrent = cBulletScript.hpMax;
		}
		else
		{
			cBulletScript.hpMax = Constant.enemyBulletHp[npcType];
			cBulletScript.hpCurrent = cBulletScript.hpMax;
		}
		cBulletScript.CheckFrom();
		
		//Tutorial
		{
			// The flags are static: the first bullet fired in the session triggers tutorial 7, the
			// first aimed bullet after it triggers 8, and later boss bullets trigger 16 and then
			// 17.
			if (!firstBulletFired)
			{
				firstBulletFired = true;
				firedTutorial = gameController.CheckTutorialHelper(7);
			}
			else if (hitRandomSequence[currentHitIndex] && targetCircles[_targetIndex]!=null && !firstTargetBulletFired)
			{
				firstTargetBulletFired = true;
				firedTutorial = gameController.CheckTutorialHelper(8);
			}
			else if (isBoss)
			{
				if (!firedTutorial)
				{
					firedTutorial = gameController.CheckTutorialHelper(16);
				}
				else if (!firedTutorial2)
				{
					firedTutorial2 = gameController.CheckTutorialHelper(17);
				}
			}
		}


		
		// Hands the circle to the bullet: the circle follows the bullet and the bullet keeps a
		// reference to it. The slot is then cleared, which lets BossMove continue and allows a new
		// circle.
		if (hitRandomSequence[currentHitIndex] && targetCircles[_targetIndex] != null)
		{
			if (_targetIndex == 0) 
			{
				SavedData.Instance.enemyAttackCount++;
			}
			
			//follow
			if (targetCircles[_targetIndex] != null)
			{
				FollowObject cFollowObject = targetCircles[_targetIndex].GetComponent<FollowObject>();
				if (cFollowObject != null)
				{
					cFollowObject.target = cBulletScript.transform;
					cFollowObject.offset = Vector3.zero;
				}
				cBulletScript.targetCircle = targetCircles[_targetIndex];
				ScaleToCamera cScaleToCamera = targetCircles[_targetIndex].GetComponentInChildren<ScaleToCamera>();
				if (cScaleToCamera != null)
				{
					cScaleToCamera.enabled = true;
				}
				targetCircles[_targetIndex] = null;
			}
		}
	}
	
	/// <summary>
	/// Launches a pooled enemy as the projectile along one of the given animated paths. Returns
	/// false without spending ammo when the chosen path is busy.
	/// </summary>
	private bool InstantiateEnemyAsBullet(Transform[] _path,int _targetIndex)
	{
		int e = Random.Range(0,_path.Length);
		if (_path[e].animation.isPlaying)
		{
			return false;
		}
		
		Quaternion cRotation = Quaternion.identity;
		
		Vector3 direction = targetPosition - avatarAnimation.gun.muzzle.position;
		cRotation.SetLookRotation(direction.normalized);
		
		Transform cpBullet = hitRandomSequence[currentHitIndex] ? gun.bullet.transform : gun.bulletWontHit.transform;
		
		state = ActionState.Shooting;
		ammoRemain--;
		
		Transform cBullet = InstanceManager.Spawn(cpBullet,avatarAnimation.gun.muzzle.position,cRotation,poolName);
		
		Npc npc = cBullet.gameObject.GetComponentInChildren<Npc>();
		npc.targetIndex=_targetIndex;
		npc.coinDropRate = coinDropRate;
		npc.uiComboHit = gameController.uiComboHits;
		// Table health is truncated to an integer, so 7.5 becomes 7.
		npc.hpMax = (int)Constant.enemyHp[npc.npcType];
		npc.hp = npc.hpMax;
		npc.explosionHitForNpc = (int)Constant.enemyBulletDamage[npcType];
		
		npc.AIInit();
		cBullet.SendMessage(npc.functionOnAsBullet);
		
		FollowObject cFollowObject = cBullet.gameObject.GetComponentInChildren<FollowObject>();
		if (cFollowObject == null)
		{
			cFollowObject = cBullet.gameObject.AddComponent<FollowObject>();
		}
		cFollowObject.target = _path[e];
		
		_path[e].animation.Stop();
		foreach (AnimationState a in _path[e].animation)
		{
			// Angry launches play the path animation faster, 1.5 times by default.
			if (isAngry)
			{
				a.speed = npcBulletSpeedUpOnAngry;
			}
			else
			{
				a.speed = 1;
			}
		}
		_path[e].animation.Play();
		
		return true;
	}
	
	/// <summary>
	/// Clears the shot-start flags, so the next shot measures afresh. It also hides a gun that is
	/// visible only while shooting.
	/// </summary>
	private void EndFire()
	{
		state = ActionState.ShootEnd;	
		shootOnIdle = false;
		shootOnShootIdle = false;
		shootOnShootStart = false;
		
		avatarAnimation.SetShoot(false,targetPosition);

		if (gun!=null && gun.disappearWhenShoot)
		{
			gun.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Death by explosion. The npc leaves activeNpcs at once, damage to the target waits one
	/// physics step and uses the positions at that point, and removal follows 0.35 s later.
	/// </summary>
	private IEnumerator Explode(PlayerController _playerController,bool hitTarget=true)
	{
		Npc.activeNpcs.Remove(id);
		exploded = true;
		
		
		if (npcEvent != null)
		{
			npcEvent.npc = null;
		}
		
		PlaySfx(audioOnKill);
		
		Transform _target = target[targetIndex];
		Transform effect = null;
		
		//change side print		
		Vector3 _forward = (_playerController != null) ? (_playerController.transform.position - transform.position).normalized : Vector3.forward;
		// The kill effect is chosen by targetIndex rather than by the killer, unlike the Killed
		// coroutines.
		effect = PoolManager.Pools["SpawnedEnemy"].Spawn(killEffectPrefabs[targetIndex],avatarCenter.position,Quaternion.identity);
		effect.forward = _forward;
		//end changing site print
		
		avatarAnimation.Dead(true);
		avatarAnimation.SetShoot(true,Vector3.zero);
		showing = false;
		
		yield return new WaitForFixedUpdate();
		
		Vector3 explosionPos = transform.position;
		
		if (hitTarget && Vector3.Distance(_target.position,explosionPos) <= explosionRadius)
		{
			_target.SendMessage("OnHit",gameObject);
		}
		// Turns the colliders solid again.
		for (int i=0;i<colliders.Length;i++)
		{
			colliders[i].isTrigger = false;
		}
		
		RemoveTargetCircleIfNecessary();
		
		SendMessage("RemoveAsync",0.35f,SendMessageOptions.DontRequireReceiver);
		
		if (_playerController != null)
		{
			UpdatePlayerOnKill(_playerController);
		}
	}
	
	/// <summary>
	/// Drops any FollowObject on this GameObject, so a reused instance is not pinned to an old
	/// path.
	/// </summary>
	private void RemoveFollowTarget()
	{
		FollowObject cFO = GetComponent<FollowObject>();
		if (cFO != null)
		{
			Destroy(cFO);
		}
	}
	
	/// <summary>
	/// Normal death. The effect index is 1 for an AI killer and 0 otherwise. Quest stats and
	/// mission credit are skipped when the death comes from the spawner finishing, and the trailing
	/// CancelInvoke cancels pending Invoke calls such as StopRunning or OpenEye.
	/// </summary>
	private IEnumerator Killed(PlayerController _playerController,bool _killWhenSpawnerFinish)
	{
		Npc.activeNpcs.Remove(id);
		exploded = true;
		
		if (npcEvent != null)
		{
			npcEvent.npc = null;
		}
		
		if (onKill!=null)
		{
			onKill(spawnerId,locationIndex,currentHitIndex);
		}
		
		if (effectOnKill != null)
		{
			effectOnKill.SetActive(true);
		}
		
		// The same index selects the kill effect prefab, its material and the colour flash.
		int _effectIndex = ((_playerController != null) && _playerController.controlByAI) ? 1 : 0;
		
		//change side print
		
		Vector3 _forward = (_playerController != null) ? (_playerController.transform.position - transform.position).normalized : Vector3.zero;
		Transform effect = PoolManager.Pools["SpawnedEnemy"].Spawn(killEffectPrefabs[_effectIndex],avatarCenter.position,Quaternion.identity);
		effect.forward = _forward;
		
		SwapMaterial _sw = effect.GetComponent<SwapMaterial>();
		if (_sw != null)
		{
			_sw.ChangeMaterial(_effectIndex);
		}
		
		ParticleSystem _p = effect.GetComponent<ParticleSystem>();
		if (_p != null)
		{
			_p.Play();
		}
		
		//end changing site print
		
		if (isHeadShot && audioOnHeadshot != null)
		{
			PlaySfx(audioOnHeadshot);
		}
		else
		{
			PlaySfx(audioOnKill);
		}
		
		if (!_killWhenSpawnerFinish)
		{	
			UpdatePlayerOnKill(_playerController);
			
			if (isHeadShot)
			{
				SavedData.Instance.headshotQuestCount++;
			}
			// Counts toward the current kill quest only when this type's group matches that
			// quest's group and quests remain.
			if (Constant.killQuests.Length > SavedData.Instance.killQuest)
			{
				if (Constant.npcIdToGroup[npcType] == Constant.killQuestNpcGroup[SavedData.Instance.killQuest])
				{
					SavedData.Instance.killQuestCount[Constant.npcIdToGroup[npcType]]++;
				}
			}
			
		}
		
		avatarAnimation.Dead(true);
		avatarAnimation.SetShoot(false,Vector3.zero);
		showing = false;
		
		timeRemainToMove = transitionTime;
		animator.SetBool("Hiding",!showing);
		
		RemoveTargetCircleIfNecessary();
		animatedMeshColor.AnimateColor(_effectIndex, 1f);
		SendMessage("Blink",true,SendMessageOptions.DontRequireReceiver);
		
		if (avatarAnimationEx != null)
		{
			avatarAnimationEx.SetHit(false);
		}
		
		if (isBoss)
		{
			animator.SetBool("Dead",true);
			for (int i=0;i<effectAngry.Length;i++)
			{
				effectAngry[i].SetActive(false);
			}
			
			//just fix to match timing
			yield return new WaitForSeconds(3f);
		}
		
		SendMessage("RemoveAsync",0.2f,SendMessageOptions.DontRequireReceiver);
		
		yield return new WaitForFixedUpdate();
		
		CancelInvoke();
	}
	
	
	/// <summary>
	/// Death by another npc's explosion: physics is turned on and the body is launched away. Credit
	/// goes to the player passed in, which may be null.
	/// </summary>
	private IEnumerator Killed(Vector3 _forwardForce,Npc _bomberMan,PlayerController _playerController)
	{
		exploded = true;
		
		if (npcEvent != null)
		{
			npcEvent.npc = null;
		}

		int _effectIndex = ((_playerController != null) && _playerController.controlByAI) ? 1 : 0;
		
		PoolManager.Pools["SpawnedEnemy"].Spawn(killEffectPrefabs[_effectIndex],avatarCenter.position,Quaternion.identity);
		
		avatarAnimation.Dead(true);
		avatarAnimation.SetShoot(false,Vector3.zero);
		showing = false;
		
		timeRemainToMove = transitionTime;
		animator.SetBool("Hiding",!showing);
		
		rigidbody.isKinematic = false;
		rigidbody.useGravity = true;
		for (int i=0;i<colliders.Length;i++)
		{
			colliders[i].isTrigger = false;
		}
		// The force is the push direction plus 5.2 up, times the exploder's power and this npc's
		// mass; power 10 and mass 2 give an upward part of 104.
		rigidbody.AddForce((_forwardForce + Vector3.up * 5.2f) * _bomberMan.explosionPower * rigidbody.mass);
		
		RemoveTargetCircleIfNecessary();
		
		UpdatePlayerOnKill(_playerController);
		
		if (isHeadShot)
		{
			SavedData.Instance.headshotQuestCount++;
		}
		if (Constant.killQuests.Length > SavedData.Instance.killQuest)
		{
			if (Constant.npcIdToGroup[npcType] == Constant.killQuestNpcGroup[SavedData.Instance.killQuest])
			{
				SavedData.Instance.killQuestCount[Constant.npcIdToGroup[npcType]]++;
			}
		}
		
		Npc.activeNpcs.Remove(id);
		
		
		if (isBoss)
		{
			animator.SetBool("Dead",true);
			for (int i=0;i<effectAngry.Length;i++)
			{
				effectAngry[i].SetActive(false);
			}
			//just fix to match timing
			yield return new WaitForSeconds(2f);
		}
		
		// Bosses wait 2 s plus this 1 s; other npcs wait 1 s before blinking and removal.
		yield return new WaitForSeconds(1f);
		SendMessage("Blink",true,SendMessageOptions.DontRequireReceiver);
		SendMessage("RemoveAsync",1f,SendMessageOptions.DontRequireReceiver);
		
		yield return new WaitForFixedUpdate();
		CancelInvoke();
	}
	
	/// <summary>
	/// Spawns a label from the UI pool that follows the avatar centre at the current stack offset.
	/// A number of -1 leaves the text unchanged.
	/// </summary>
	private GameObject CreateLabel(Transform _labelPrefab,int _number=-1,string _format="{0}")
	{
		Transform title = InstanceManager.Spawn(_labelPrefab,Vector3.zero,Quaternion.identity,"UIPool");
		UIFollowObject cFollowTitle = title.GetComponentInChildren<UIFollowObject>();
		if (cFollowTitle != null)
		{
			cFollowTitle.target = avatarCenter;
			cFollowTitle.offset = new Vector3(0,labelOffset,0);
		}
		if (_number != -1)
		{
			UILabel pLabel = title.GetComponentInChildren<UILabel>();
			if (pLabel != null)
			{
				pLabel.text = string.Format(_format,_number);
			}
		}
		
		int checkForAlert = -1;
		if (uiComboHit[0].count > 0 && uiComboHit[0].count % 50 == 0)
		{
			checkForAlert = 1;
		}
		else if(uiComboHit[0].count > 0 && uiComboHit[0].count % 10 == 0)
		{
			checkForAlert = 0;
		}
		
		labelOffset += labelHeight;
		
		return title.gameObject;
	}
	
	int[] shotByPlayerHistory = new int[2];
	float[] shotByTimeHistory = new float[2];
	/// <summary>
	/// Scores a hit or kill: the value is the damage times the combo count, with a minimum combo of
	/// 1. Damage 3 at combo 0 gives 3, and at combo 5 gives 15.
	/// </summary>
	private void CheckScoreForMission(PlayerController _player, int _deduct)
	{
		if (!allCanFireNow) return;
		//print score
		
		int comboValue = 0;
		
		int comboPeriod = Mathf.Max(uiComboHit[0].count,1);
		
		if (justKilled)
		{
			comboValue = _deduct * comboPeriod;
			
			bool cIsHeadshot = false;
			bool cIsKillSteal = false;
			// A kill counts as stolen when the killing hit came from the human player less than
			// killStealDuration after an AI hit; a stolen kill gets no headshot bonus.
			if (shotByPlayerHistory[0] == 0 && shotByPlayerHistory[1] == 1 && shotByTimeHistory[0] - shotByTimeHistory[1] < Constant.killStealDuration && shotByTimeHistory[0] - shotByTimeHistory[1] > 0)
			{
				cIsKillSteal = true;
			}
			else if (isHeadShot)
			{
				cIsHeadshot = true;
			}
			
			
			if (cIsHeadshot)
			{
				CreateLabel(labels[1],_deduct,"{0}");
				CreateLabel(labels[0],-1,"{0}");
				
					SavedData.Instance.iStyleKill++;
				if (onHeadShot!=null)
				{
					onHeadShot();
				}
			}
			else
			{
				CreateLabel(labels[1],_deduct,"{0}");
			}
		}
		else
		{
			comboValue = _deduct * comboPeriod;
			
			if (!_player.controlByAI && _deduct > 0)
			{
				CreateLabel(labels[1],_deduct,"{0}");
			}
		}
		
		// The player receives the value before the suit and skill multiplier. Only the onHit event
		// receives the multiplied value.
		_player.UpdateData(PlayerData.Score,comboValue);
		
		if (_player.uiComboHits[0].IsFever())
		{
			comboValue = (int)(comboValue * Constant.ScoreMultipleOnFever(_player.currentSuit,_player.savedData.CurrentSkillLevel(),npcType) * (SavedData.Instance.doubleScoreInFever ? 2 : 1));
		}
		else
		{
			comboValue = (int)(comboValue * Constant.ScoreMultiple(_player.currentSuit,_player.savedData.CurrentSkillLevel(),npcType));
		}
		
		if (onHit!=null)
		{
			onHit(comboValue,justKilled,_player.controlByAI);
		}
		
		// Cleared after scoring, so the next hit must set it again.
		isHeadShot = false;
		
	}
	
	private void UpdatePlayerStatHelper(int _attackDirection)
	{
		SavedData.Instance.npcHitSum[_attackDirection][npcType]++;
		if (!hittedForTheFirstTime)
		{
			hittedForTheFirstTime = true;
			SavedData.Instance.npcFirstShotTimeData[_attackDirection][npcType].Add(Time.time - timeWhenSpawned);
		}
	}
	
	private void UpdatePlayerStat()
	{
		UpdatePlayerStatHelper((int)attackDirection);
	}
	
	/// <summary>
	/// Sends Remove to both circle slots and empties them; the npc must not reference pooled
	/// circles after this.
	/// </summary>
	private void RemoveTargetCircleIfNecessary()
	{
		for (int i=0;i<2;i++)
		{
			if (targetCircles[i]!=null)
			{
				targetCircles[i].SendMessage("Remove",SendMessageOptions.DontRequireReceiver);
				targetCircles[i]=null;
			}
		}
	}
	
	/// <summary>
	/// Spawns a mission icon when the kill counts for the current mission. The enemy00 mission
	/// counts every type except 55, 56 and 57; other enemy missions need a matching type.
	/// </summary>
	private void UpdatePlayerOnKill(PlayerController _player)
	{
		if (_player != null)
		{
			bool missionCompleted = false;
			
			switch (gameController.missionType)
			{
				case PlayerData.enemy00 : if(npcType != 55 && npcType != 56 && npcType != 57) missionCompleted = true;
				break;
				
				case PlayerData.enemy01 :	
				case PlayerData.enemy02 : 	
				case PlayerData.enemy03 :
				case PlayerData.enemy04 : 	
				case PlayerData.enemy05 :
				case PlayerData.enemy06 : 	
				case PlayerData.enemy07 :
				case PlayerData.enemy08 : 
				case PlayerData.enemy09 : 
				case PlayerData.enemy10 :
				case PlayerData.enemy11 : 
				case PlayerData.enemy12 : 
				case PlayerData.enemy13 :
				case PlayerData.enemy14 : 
				case PlayerData.enemy15 : 
				case PlayerData.enemy16 :
				case PlayerData.enemy17 : 
				case PlayerData.enemy18 : 
				case PlayerData.enemy19 :
				case PlayerData.enemy20 : 
				case PlayerData.enemy21 : 
				case PlayerData.enemy22 :
				case PlayerData.enemy23 : 
				case PlayerData.enemy24 : 
				case PlayerData.enemy25 :
				case PlayerData.enemy26 : 
				case PlayerData.enemy27 : 
				case PlayerData.enemy28 :
				case PlayerData.enemy29 : 
				case PlayerData.enemy30 : 
				case PlayerData.enemy31 :
				case PlayerData.enemy32 : 
				case PlayerData.enemy33 : 
				case PlayerData.enemy34 :
				case PlayerData.enemy35 : 
				case PlayerData.enemy36 : 
				case PlayerData.enemy37 :
				case PlayerData.enemy38 : 
				case PlayerData.enemy39 : 
				case PlayerData.enemy40 :
				case PlayerData.enemy41 : 
				case PlayerData.enemy42 : 
				case PlayerData.enemy43 :
				case PlayerData.enemy44 : 
				case PlayerData.enemy45 : 
				case PlayerData.enemy46 :
				case PlayerData.enemy47 : 
				case PlayerData.enemy48 : 
				case PlayerData.enemy49 :
				case PlayerData.enemy50 : 
				case PlayerData.enemy51 : 
				case PlayerData.enemy52 :
				case PlayerData.enemy53 : 
				case PlayerData.enemy54 :
				case PlayerData.enemy201 :	
				case PlayerData.enemy202 : 	
				case PlayerData.enemy203 :
				case PlayerData.enemy204 : 	
				case PlayerData.enemy205 :
				case PlayerData.enemy206 : 	
				case PlayerData.enemy207 :
				case PlayerData.enemy208 : 
				case PlayerData.enemy209 : 
				case PlayerData.enemy210 :
				case PlayerData.enemy211 : 
				case PlayerData.enemy212 : 
				case PlayerData.enemy213 :
				case PlayerData.enemy214 : 
				case PlayerData.enemy215 : 
				case PlayerData.enemy216 :
				case PlayerData.enemy217 : 
				case PlayerData.enemy218 : 
				case PlayerData.enemy219 :
				case PlayerData.enemy220 : 
				case PlayerData.enemy221 : 
				case PlayerData.enemy222 :
				case PlayerData.enemy223 : 
				case PlayerData.enemy224 : 
				case PlayerData.enemy225 :
				case PlayerData.enemy226 : 
				case PlayerData.enemy227 : 
				case PlayerData.enemy228 :
				case PlayerData.enemy229 : 
				case PlayerData.enemy230 : 
				case PlayerData.enemy231 :
				case PlayerData.enemy232 : 
				case PlayerData.enemy233 : 
				case PlayerData.enemy234 :
				case PlayerData.enemy235 : 
				case PlayerData.enemy236 : 
				case PlayerData.enemy237 :
				case PlayerData.enemy238 : 
				case PlayerData.enemy239 : 
				case PlayerData.enemy240 :
				case PlayerData.enemy241 : 
				case PlayerData.enemy242 : 
				case PlayerData.enemy243 :
				case PlayerData.enemy244 : 
				case PlayerData.enemy245 : 
				case PlayerData.enemy246 :
				case PlayerData.enemy247 : 
				case PlayerData.enemy248 : 
				case PlayerData.enemy249 :
				case PlayerData.enemy250 : 
					// A mission value of 205 matches npcType 5 through the minus-200 rule, as on
					// enable.
					if (npcType == (int)gameController.missionType ||
						npcType == (int)gameController.missionType - 200)
						{
							missionCompleted = true;
						}
				break;
			}
			if (missionCompleted)
			{
				Transform mission;
				
				// AI kills use the second effect prefab and a right-anchored screen target.
				if (_player.controlByAI)
				{
					mission = PoolManager.Pools["SpawnedEnemy"].Spawn(missionEffectPrefabs[1],avatarCenter.position,Quaternion.identity);
				}
				else
				{
					mission = PoolManager.Pools["SpawnedEnemy"].Spawn(missionEffectPrefabs[0],avatarCenter.position,Quaternion.identity);
				}
				
				MoveToScreen _m = mission.GetComponent<MoveToScreen>();
				_m.isRightAnchor = _player.controlByAI;
				_m.parameterOnKill = _player.tag;
				
				PlayerUpdate _p = mission.GetComponent<PlayerUpdate>();
				_p.type = gameController.missionType;
				
				MissionIcon _mi = mission.GetComponent<MissionIcon>();
				if (_mi != null)
				{
					_mi.AssignIcon();
				}
				
				ParticleSystem _ps = mission.GetComponentInChildren<ParticleSystem>();
				if (_ps != null)
				{
					_ps.Emit(1);
				}
			}
		}
	}
	
	/// <summary>
	/// Damages boss armor. Bullets are deduplicated as in OnHit, and damage is scaled by the
	/// shooter's suit and skill, with the fever rate while the combo UI is in fever.
	/// </summary>
	private void OnHitArmor(Object _bObject)
	{		
		
		if (ignoreBullet) return;
		if (hpArmor <= 0) return;
		if (!allCanFireNow) return;
		
		Bullet cBullet = null;
		
		try
		{
			cBullet = (Bullet)_bObject;
		}
		catch{}
		
		float cDeduct = cBullet.deduct;
		
		if (cBullet != null && lastBullet == cBullet)
		{
			Debug.Log(string.Format("Npc: bullet hited me already"));
			return;
		}
		lastBullet = cBullet;


		
		float hpPre = hpArmor;
		
		PlayerController cPlayer = cBullet.from.GetComponent<PlayerController>();
		if (cPlayer != null)
		{
			if (uiComboHit[0].IsFever())
			{
				cDeduct = cDeduct * Constant.DamageRateOnFever(cPlayer.currentSuit,cPlayer.savedData.CurrentSkillLevel(),npcType);
			}
			else
			{
				cDeduct = cDeduct * Constant.DamageRate(cPlayer.currentSuit,cPlayer.savedData.CurrentSkillLevel(),npcType);
			}
		}
		hpArmor -= cDeduct;

		
		if (cBullet != null)
		{
			if (cPlayer != null)
			{
				if (!cPlayer.controlByAI && timeOfFirstHit[0] < 0)
				{
					timeOfFirstHit[0] = Time.time;
				}
				else if (cPlayer.controlByAI && timeOfFirstHit[1] < 0)
				{
					timeOfFirstHit[1] = Time.time;
				}
				
				if (cPlayer.controlByAI)
				{
					bulletHittedCount++;
				}
				else
				{
					SavedData.Instance.iHit++;
				}
			}
			
			//armor broken
			if (hpPre > 0.01f && hpArmor <= 0.01f && !justDestroyArmor)
			{
				PlaySfx(audioOnHurt);
				
				justDestroyArmor=true;
				
				if (cPlayer != null)
				{
					int comboPeriod = 0;
					int cScore = 0;
					if (cPlayer.uiComboHits[0].IsFever())
					{
						comboPeriod = uiComboHit[0].count + 1;
						// Armor score is 5 times the combo count plus one, times the multiplier;
						// combo 4 with multiplier 1 gives 25.
						cScore = (int)(5 * comboPeriod * Constant.ScoreMultipleOnFever(cPlayer.currentSuit,cPlayer.savedData.CurrentSkillLevel(),npcType) * (SavedData.Instance.doubleScoreInFever ? 2 : 1));
					}
					else
					{
						comboPeriod = uiComboHit[0].count + 1;
						cScore = (int)(5 * comboPeriod * Constant.ScoreMultiple(cPlayer.currentSuit,cPlayer.savedData.CurrentSkillLevel(),npcType));
					}

					if (onHit!=null)
					{
						onHit(cScore,false,cPlayer.controlByAI);
					}
					cPlayer.UpdateData(PlayerData.Score,cScore);
					
					if (!cPlayer.controlByAI)
					{
						CreateLabel(labels[1],(int)cDeduct,"{0}");
						UpdatePlayerStat();
						SavedData.Instance.iBossArmorBrokenByMe++;
					}
				}
				
				armors[activeArmor].gameObject.SetActive(false);
				armorsBroken[activeArmor].gameObject.SetActive(true);
				animatedMeshColorArmor[activeArmor].AnimateColor(cBullet.effectIndex,0.2f);
				
				if (onArmorBroken!=null)
				{
					onArmorBroken(this);
				}
				
			//hit
			}
			else if (hpArmor > 0)
			{
				PlaySfx(audioOnArmorHit);
				
				animatedMeshColorArmor[activeArmor].AnimateColor(cBullet.effectIndex,0.2f);
				if (cPlayer != null)
				{
					int cScore = 0;
					if (cPlayer.uiComboHits[0].IsFever())
					{
						cScore = (int)(5 * (uiComboHit[0].count + 1) * Constant.ScoreMultipleOnFever(cPlayer.currentSuit,cPlayer.savedData.CurrentSkillLevel(),npcType) * (SavedData.Instance.doubleScoreInFever ? 2 : 1));
					}
					else
					{
						cScore = (int)(5 * (uiComboHit[0].count + 1) * Constant.ScoreMultiple(cPlayer.currentSuit,cPlayer.savedData.CurrentSkillLevel(),npcType));
					}
					
					if (!cPlayer.controlByAI && cDeduct > 0)
					{
						CreateLabel(labels[1],(int)cDeduct,"{0}");
					}
					cPlayer.UpdateData(PlayerData.Score,cScore);
					
					if (onHit!=null)
					{
						onHit(cScore,false,cPlayer.controlByAI);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Shifts the last shooter into slot 1 and records the new one in slot 0 (0 for human, 1 for
	/// AI). CheckScoreForMission reads this history to detect kill steals.
	/// </summary>
	private void UpdateKillStealStat(PlayerController _player)
	{
		shotByPlayerHistory[1] = shotByPlayerHistory[0];
		shotByTimeHistory[1] = shotByTimeHistory[0];
		
		if (_player.controlByAI)
		{
			shotByPlayerHistory[0] = 1;
		}
		else
		{
			shotByPlayerHistory[0] = 0;
		}
		shotByTimeHistory[0] = Time.time;
	}
	
	/// <summary>
	/// Main damage entry. The argument is either a Bullet or the GameObject of an npc used as a
	/// projectile. Death starts Explode or Killed exactly once, through justKilled.
	/// </summary>
	void OnHit(Object _bObject,bool _isHeadShot=false)
	{
		Bullet cBullet = null;
		Npc cBulletFromNpc = null;
		
		//target bullet
		try
		{
			cBullet = (Bullet)_bObject;	
		}
		catch{}
		
		if (ignoreBullet)
		{
			// While defending, bullets do no damage; a special effect appears where the bullet's
			// ray meets its collider, moved 0.5 toward the camera.
			if (cBullet!=null && specialEffectPrefab != null)
			{
				GameObject _bo = cBullet.gameObject;
				Collider cCollider = _bo.GetComponentInChildren<Collider>();
				if (cCollider!=null)
				{
					RaycastHit hit = new RaycastHit();
					Vector3 targetPosition = transform.position;
					
					if (cCollider != null && cCollider.Raycast(new Ray(_bo.transform.position,_bo.transform.forward),out hit,10))
					{
						targetPosition = hit.point - Camera.main.transform.forward * 0.5f;
					}
					PoolManager.Pools["SpawnedEnemy"].Spawn(specialEffectPrefab,targetPosition,Quaternion.identity);
				}
				
				
			}
			return;
		}
		
		if (!allCanFireNow) return;
		
		try
		{
			cBulletFromNpc = ((GameObject)_bObject).GetComponent<Npc>();
		}
		catch{}
		
		float cDeduct = 0;
		
		PlayerController cPlayer = null;
		
		// Counted before deduplication and the infiniteHp return, so every call adds to the
		// hit-based despawn count.
		hitCount++;
		if (!infiniteHp)
		{
			
			if (cBullet != null)
			{
				// A headshot doubles the bullet's damage before deductFactor and the player's
				// rates are applied.
				cDeduct = _isHeadShot ? cBullet.deduct * 2 : cBullet.deduct;
				cDeduct = cDeduct * cBullet.deductFactor;
				cPlayer = cBullet.from.GetComponent<PlayerController>();
				
				if (cPlayer != null)
				{
					if (uiComboHit[0].IsFever())
					{
						cDeduct = cDeduct * Constant.DamageRateOnFever(cPlayer.currentSuit,cPlayer.savedData.CurrentSkillLevel(),npcType);
					}
					else
					{
						cDeduct = cDeduct * Constant.DamageRate(cPlayer.currentSuit,cPlayer.savedData.CurrentSkillLevel(),npcType);
					}
				}
			}
			else if (cBulletFromNpc != null) 
			{
				//hit by npc as bullet
				cDeduct = cBulletFromNpc.explosionHitForNpc;
			}
		}
		
		// The headshot flag survives only for a one-shot kill from full health: at hpMax 3 with hp
		// 3, a damage of 4 keeps it.
		if (isHeadShot)
		{
			if (hp < hpMax || cDeduct < hp)
			{
				isHeadShot = false;
			}
		}
		
		if (cBullet != null && lastBullet == cBullet)
		{
			Debug.Log(string.Format("Npc: bullet hited me already"));
			return;
		}
		lastBullet = cBullet;
		
		// An infiniteHp npc without a despawn timer takes no damage or score, but the duplicate
		// check above has already recorded the bullet.
		if (infiniteHp && timeToDespawnRemain < 0)
		{
			return;
		}
		
		if (!isBoss)
		{
			RemoveTargetCircleIfNecessary();
		}
		
		float hpPre = hp;	//before hitted
		
		hp -= cDeduct;
		
		// Sends the health bar its fill fraction; 2 of 4 gives 0.5.
		SendMessage("UpdateFillAmount",hp / (hpMax * hpFactor + 0.0f),SendMessageOptions.DontRequireReceiver);
		avatarRenderer.material = materialWhenHurt;
		
		//actual bullet include enemyBullet
		if (cBullet != null)
		{
			cPlayer = cBullet.from.GetComponent<PlayerController>();
			
			if (cPlayer != null)
			{
				if (!cPlayer.controlByAI && timeOfFirstHit[0] < 0)
				{
					timeOfFirstHit[0] = Time.time;
				}
				else if (cPlayer.controlByAI && timeOfFirstHit[1] < 0)
				{
					timeOfFirstHit[1] = Time.time;
				}
				
				if (cPlayer.controlByAI)
				{
					bulletHittedCount++;
				}
				else
				{
					if (isMissionTarget)
					{
						SavedData.Instance.iTargetHitted++;
					}
					SavedData.Instance.iHit++;
				}

				UpdateKillStealStat(cPlayer);

			}
			
			//death
			if (hpPre > 0.01f && hp <= 0.01f && !justKilled)
			{ 
				cBullet.killCount++;
                
				justKilled = true;
				bulletKilledMe = cBullet;
				if (explodeMyself)
				{
						if (!exploded)
						{
							StartCoroutine(Explode(cPlayer,false));
						}
				}
				else
				{
					StartCoroutine(Killed(cPlayer,false));
				}
				
				if (cPlayer != null)
				{
					OnTreasureHit(_bObject);
				}
				if (cPlayer != null)
				{
					CheckScoreForMission(cPlayer,(int)cDeduct);
					if (!cPlayer.controlByAI)
					{
						UpdatePlayerStat();
					}
				}
				
				SpawnCoinIfPlayerSuitMatch(_bObject);
	
				animatedMeshColor.AnimateColor(cBullet.effectIndex, 0.2f);
			}
			else if (hp <= 0)
			{
				//already dead
				rigidbody.AddForce(Vector3.up*1.2f*cBullet.bulletKillForce*rigidbody.mass);
			}
			else //hit
			{
				if (cPlayer != null)
				{
					PlaySfx(audioOnHurt);
				}
				
				//body shot
				if (!isBoss)
				{
					avatarAnimation.SetHit(true);
				}
				
					animatedMeshColor.AnimateColor(cBullet.effectIndex,0.2f);
				
				if (cPlayer != null && !isHostage)
				{
					
					CheckScoreForMission(cPlayer,(int)cDeduct);
				}

				// Forces an immediate hide through the normal toggle.
				if (backToHidingOnHit && showing)
				{
					timeRemainToChange = -0.01f;
					UpdateShowHide();
				}
				
				if (isBoss)
				{
					if (!isAngry)
					{
						// Only a calm boss spends its anger budget.
						hpRemainToAngry -= cDeduct;
					}
				}
			}
		}
		
		if (functionOnHit != string.Empty)
		{
			SendMessage(functionOnHit,_bObject,SendMessageOptions.DontRequireReceiver);
		}
		
		//this is != null only when npc bomb bomberMan.
		if (cBulletFromNpc != null && hpPre > 0 && hp <= 0  && !justKilled)
		{
			//update player
			if (cBulletFromNpc.bulletKilledMe != null && cBulletFromNpc.bulletKilledMe.from != null)
			{
				cPlayer = cBulletFromNpc.bulletKilledMe.from.GetComponent<PlayerController>();
			}
			justKilled = true;
			StartCoroutine(Killed((transform.position - cBulletFromNpc.transform.position).normalized,cBulletFromNpc,cPlayer));
		}
		
		if (firedTutorial)
		{
			gameController.OnTutorialFinish();
		}
	}
	
	/// <summary>
	/// Only bosses change target, and they always go back to index 0.
	/// </summary>
	private void ChangeTargetIfNecessary(Transform _player)
	{
		if (_player == target[targetIndex])	return;
		
		if (!isBoss)	return;
		targetIndex = 0;
	}
	
	/// <summary>
	/// Sets the flag before OnHit, which then keeps it only for a one-shot kill.
	/// </summary>
	private void OnHitHead(Object _bObject)
	{
		isHeadShot=true;
		
		OnHit(_bObject,true);
	}
	
	private void OnHitBody(Object _bObject)
	{
		isHeadShot=false;
		
		OnHit(_bObject);
	}
	
	private void OnExplode()
	{
		if (animation != null)
		{
			animation.Stop();
		}
		
		firing = false;
		
		Invoke("OnHit",1);
	}
	
	/// <summary>
	/// Prepares the npc for another appearance: full health, unhurt material, animator modes,
	/// despawn timer and boss armor. Bosses show again after 0.1 s; others wait hidingTime.
	/// </summary>
	public void Reset()
	{
		showing = false;
		running = false;
		
		hp = Mathf.FloorToInt(hpMax * hpFactor);
		
		if (isBoss)
		{
			timeRemainToChange = 0.1f;
		}
		else
		{
			timeRemainToChange = hidingTime;
		}
		
		
		avatarRenderer.material = materialNormal;
		
		if ((int)attackDirection > 4)
		{
			animator.SetFloat("Attack Mode",0);
		}
		else
		{
			animator.SetFloat("Attack Mode",(int)attackDirection);
		}
		avatarAnimation.SetShoot(false,Vector3.zero);
		avatarAnimation.Dead(false);
		
		timeToDespawnRemain = timeToDespawn;
		
		if (isBoss)
		{
			hpArmor = hpArmorMax;
		}
		switch (moveDirection)
		{
			case MoveDirection.left : 
				avatarAnimation.moveDirection = -Vector3.right;
				animator.SetFloat("Angle",90);
			break;
			case MoveDirection.right : 
				avatarAnimation.moveDirection = Vector3.right;
				animator.SetFloat("Angle",-90);
			break;
			case MoveDirection.forward : 
				avatarAnimation.moveDirection = Vector3.forward;
				animator.SetFloat("Angle",0);
			break;
		}
		
		if (tAnimation!=null)
		{
			tAnimation.Stop();
		}
	}
	
	/// <summary>
	/// Running sets state to Running; while running, Update skips shooting unless
	/// canShootWhenRunning is set.
	/// </summary>
	public void StartRun()
	{
		avatarAnimation.SetRun(true);
		running = true;
		
		state = ActionState.Running;
		
		audioSource.Play();
	}
	
	public void StopRun()
	{
		avatarAnimation.SetRun(false);
		
		audioSource.Stop();
		
		// Running ends 0.1 s later through StopRunning, which returns the state to Idle.
		Invoke("StopRunning",0.1f);
		firing = true;
		showing = false;
		
		if (!isBoss)
		{
			timeRemainToChange = showUpTime * Constant.npcIdleTimeRatio;
		}
		
		// Self-exploders aim at and face their target when they stop and send ChangeColor; other
		// npcs face forward.
		if (explodeMyself)
		{
			avatarAnimation.SetShoot(true,target[targetIndex].position);
			transform.LookAt(target[targetIndex].position);
			
			SendMessage("ChangeColor",targetIndex);
		}
		else
		{
			transform.forward = Vector3.forward;
		}

		if (isBoss && isAngry && showing)
		{
			for (int i=0;i<effectAngry.Length;i++)
			{
				effectAngry[i].SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Stops shooting and leaves the npc in the showing state; firing stays off until an event
	/// turns it on again.
	/// </summary>
	public void StopRunOrShoot()
	{
		avatarAnimation.SetRun(false);
		Invoke("StopRunning",0.1f);
		
		firing = false;
		
		showing = true;
	}
	
	
	/// <summary>
	/// A negative delay lets the fire countdown run at once, and 0.01 s lets a shot start almost
	/// immediately.
	/// </summary>
	private void PreSpawnNpcAttackNow()
	{
		FireNowIfNecessary();
		
		elapseToFire = -0.1f;
		timeRemainToFire = 0.01f;
	}
	
	
	/// <summary>
	/// Sets the shared fire flag for all npcs, but only npcs outside a trap start firing.
	/// </summary>
	private void FireNowIfNecessary()
	{
		allCanFireNow = true;
		if (inTrap <= 0)
		{
			firing = true;
		}
	}
	
	private void FireNowOnTrapOpen(int _trapId)
	{
		if (inTrap == _trapId)
		{
			firing = true;
		}
	}
	
	private void StopRunning()
	{
		running = false;
		state = ActionState.Idle;
		if (!explodeMyself)
			transform.forward = Vector3.forward;
	}
	
	/// <summary>
	/// Ghost helpers fade the model and switch colliders; on appearing, colliders come back only
	/// after the 1 s fade.
	/// </summary>
	private void GhostSpawn()
	{
		SendMessage("ResetColor");
		ControlAlpha cControlAlpha = GetComponentInChildren<ControlAlpha>();
		if (cControlAlpha!=null)
		{
			cControlAlpha.Fade(0.1f,0.01f);
		}
		SetCollider(false);
	}
	
	private void GhostAppear()
	{
		Debug.Log("GhostAppear");
		SendMessage("ResetColor");
		ControlAlpha cControlAlpha = GetComponentInChildren<ControlAlpha>();
		if (cControlAlpha!=null)
		{
			cControlAlpha.Fade(1,1);
		}
		Invoke("SetColliderTrue",1f);
	}
	
	private void GhostDisappear()
	{
		Debug.Log("GhostDisappear");
		
		SendMessage("ResetColor");
		ControlAlpha cControlAlpha = GetComponentInChildren<ControlAlpha>();
		if (cControlAlpha!=null)
		{
			cControlAlpha.Fade(0.2f,1);
		}
		SetCollider(false);
		// Counts disappearances that happen while not defending.
		if (!ignoreBullet)
		{
			hideCount++;
		}
	}
	
	/// <summary>
	/// Fades the captain out. After 1 s, if still firing, it starts a random cutscene and spends an
	/// angry turn or turns angry, as BossMove does.
	/// </summary>
	private IEnumerator GhostCaptainDisappearAsync()
	{
		BroadcastMessage("FadeOut",SendMessageOptions.DontRequireReceiver);
		
		if (hpBar!=null)
		{
			hpBar.SendMessage("FadeOut");
		}
		
		SetCollider(false);
		
		if (!ignoreBullet)
		{
			hideCount++;
		}
		
		for (int i=0;i<effectAngry.Length;i++)
		{
			effectAngry[i].SetActive(false);
		}
		
		yield return new WaitForSeconds(1f);
		
		if (firing)
		{
			//When captain go , boss captain move
			cutsceneIndex = Mathf.Clamp((int)Random.Range(-0.5f,cutscenes.Length - 0.5f),0,cutscenes.Length-1);
			NpcEvent _ne = cutscenes[cutsceneIndex].transform.parent.GetComponentInChildren<NpcEvent>();
			if (_ne != null)
			{
				Debug.Log("Move " + cutscenes[cutsceneIndex].name);
				npcEvent = _ne;
				npcEvent.npc = transform;
				cutscenes[cutsceneIndex].Stop();
				cutscenes[cutsceneIndex].Play();
				bossCutsceneCurrent = cutscenes[cutsceneIndex];
				if (onBossMove!=null)
				{
					onBossMove(cutscenes[cutsceneIndex]);
				}
				if (isAngry)
				{
					angryTurnRemain--;
					if (angryTurnRemain <= 0)
					{
						ToggleAngry();
						angryTurnRemain = angryTurns;
						hpRemainToAngry = hpToAngry;
					}
				}
				else if(hpRemainToAngry < 0)
				{
					ToggleAngry();
				}
			}
		}
	}
	
	private void GhostCaptainAppear()
	{
		Debug.Log(Time.time + " GhostCaptainAppear");
		
		// Stops any running appear or disappear sequence before starting a new one.
		StopCoroutine("GhostCaptainAppearAsync");
		StopCoroutine("GhostCaptainDisappearAsync");
		StartCoroutine(GhostCaptainAppearAsync());
	}
	
	private IEnumerator GhostCaptainAppearAsync()
	{
		BroadcastMessage("FadeIn",SendMessageOptions.DontRequireReceiver);
		
		if (hpBar!=null)
		{
			hpBar.SendMessage("FadeIn");
		}
		
		Debug.Log(Time.time + " GhostCaptainAppearAsync: showing? " + showing);
		
		yield return new WaitForSeconds(0.5f);
		
		if (isAngry)
		{
			for (int i=0;i<effectAngry.Length;i++)
			{
				effectAngry[i].SetActive(true);
			}
		}
		
		SetCollider(true);
	}
	
	private void GhostCaptainDisappear()
	{
		Debug.Log(Time.time + " GhostCaptainDisappear");
		
		StopCoroutine("GhostCaptainAppearAsync");
		StopCoroutine("GhostCaptainDisappearAsync");
		StartCoroutine(GhostCaptainDisappearAsync());
	}
	
	private void SetColliderTrue()
	{
		SetCollider(true);
	}
	
	/// <summary>
	/// Switches body, head and every armor collider together; disappeared mirrors the result.
	/// </summary>
	public void SetCollider(bool _status)
	{
		avatarAnimation.body.collider.enabled = _status;
		avatarAnimation.head.collider.enabled = _status;
		
		foreach (Transform cArmor in armors)
		{
			cArmor.collider.enabled = _status;
		}
		
		disappeared = !_status;
	}
	
	//spider
	
	
	private void SpiderBossSpawned()
	{
		running = false;
		avatarAnimationEx.transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		Invoke("SpiderAppear",0.5f);
	}
	
	private void SpiderBossDisappear()
	{
		SpiderStringUp();
		
		Invoke("SpiderBossMove",1f);
	}
	
	/// <summary>
	/// Picks a random cutscene that differs from the last one. -1 is clamped to 0, and a repeat
	/// moves one step on, so with three cutscenes, an old index of 2 and a roll of 2, index 0 is
	/// chosen.
	/// </summary>
	private void SpiderBossMove()
	{
		int cOldIndex = cutsceneIndex;

		cutsceneIndex = Mathf.Clamp(Random.Range(-1,cutscenes.Length),0,cutscenes.Length-1);
		
		if (cutsceneIndex == cOldIndex)
		{
			cutsceneIndex = (cutsceneIndex + 1) % cutscenes.Length;
		}
		
		NpcEvent _ne = cutscenes[cutsceneIndex].transform.parent.GetComponentInChildren<NpcEvent>();
		if (_ne != null)
		{
			Debug.Log("Move " + cutscenes[cutsceneIndex].name);
			cutscenes[cutsceneIndex].transform.parent.gameObject.SetActive(true);
			npcEvent = _ne;
			npcEvent.npc = transform;
			cutscenes[cutsceneIndex].Stop();
			cutscenes[cutsceneIndex].Play();
			bossCutsceneCurrent = cutscenes[cutsceneIndex];
		}
	}
	
	private void SpiderSpawned()
	{
		Debug.Log("SpiderSpawned");
		
		avatarAnimationEx.transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
	}
	
	private void SpiderHit()
	{
		if (avatarAnimationEx != null)
		{
			avatarAnimationEx.SetHit(true);
		}
	}
	
	/// <summary>
	/// The Speed float is -1 while descending and 0 a second later through ZeroSpeed.
	/// </summary>
	private void SpiderAppear()
	{
		tAnimation.Play("web_move_down");
		avatarAnimation.body.collider.enabled = true;
		avatarAnimation.head.collider.enabled = true;
		animator.SetFloat("Speed",-1);
		Invoke("ZeroSpeed",1f);
	}
	
	private void SpiderStringUp()
	{
		tAnimation.Play("web_move_up");
		avatarAnimation.body.collider.enabled = false;
		avatarAnimation.head.collider.enabled = false;
		animator.SetFloat("Speed",1);
		Invoke("ZeroSpeed",0.5f);
	}
	
	private void ZeroSpeed()
	{
		animator.SetFloat("Speed",0);
	}
	
	private void SpiderDisappear()
	{
		Debug.Log("SpiderDisappear");
		avatarAnimation.body.collider.enabled = false;
		avatarAnimation.head.collider.enabled = false;
		animator.SetFloat("Speed",1);
		Invoke("SpiderStringUp",0.3f);
	}
	
	//treasure chest
	
	private void OnTreasureShow()
	{
		Debug.Log("OnTreasureShow");
		if (hitCountToDespawn <= 0)
		{
			avatarAnimation.SetRun(true);
		}
	}
		
	private void OnTreasureHide()
	{
		Debug.Log("OnTreasureHide");
		avatarAnimation.SetRun(false);
	}
	
	/// <summary>
	/// While the stored coins are below the cap, drops a coin with chance coinDropRate. The coin is
	/// credited to the shooter's tag, or to Player1 if it cannot be read, and is worth the stage's
	/// treasure value, doubled when double drop is on.
	/// </summary>
	private void OnTreasureHit(Object _bObject)
	{
		if (SavedData.coinsObtained < Constant.coinMax)
		{
			
			float _rate = coinDropRate;
			if (Random.value <= _rate)
			{
				string _playerTag = "Player1";
				Bullet cBullet = null;
	
				try
				{
					cBullet = (Bullet)_bObject;
					PlayerController cPlayer = cBullet.from.GetComponent<PlayerController>();
					
					if (cPlayer != null)
					{
						_playerTag = cPlayer.tag;
					}
				}
				catch{}
				
				GameObject coin = InstanceManager.Spawn(coinPrefab,avatarCenter.position + Vector3.up,Quaternion.identity,poolName).gameObject;
				coin.GetComponent<Coin>().playerTag = _playerTag;
				
				Debug.Log(string.Format("npc:{0}, coin:{1}, double coin drop?{2}",npcType,Constant.npcCoin[npcType],SavedData.Instance.doubleCoinDrop));
				coin.GetComponent<PlayerUpdate>().data = Constant.coinsForTreasureBoxPerStage[SavedData.Instance.currentStage] * (SavedData.Instance.doubleCoinDrop ? 2 : 1);
			}
		}
	}
	
	/// <summary>
	/// During fever the drop chance is the larger of the fever and normal rates. Any exception
	/// inside this block stops the drop.
	/// </summary>
	private void SpawnCoinIfPlayerSuitMatch(Object _bObject)
	{
		if (SavedData.coinsObtained < Constant.coinMax)
		{
			Bullet cBullet = null;
	
			try
			{
				cBullet = (Bullet)_bObject;
				PlayerController cPlayer = cBullet.from.GetComponent<PlayerController>();
				
				if (cPlayer != null)
				{
					float _rate = 0;
					if (uiComboHit[0].IsFever())
					{
						_rate = Mathf.Max(Constant.CoinDropRateOnFever(cPlayer.currentSuit,cPlayer.savedData.CurrentSkillLevel(),npcType),Constant.CoinDropRate(cPlayer.currentSuit,cPlayer.savedData.CurrentSkillLevel(),npcType));
						
					}
					else
					{
						_rate = Constant.CoinDropRate(cPlayer.currentSuit,cPlayer.savedData.CurrentSkillLevel(),npcType);
					}
					
					if (_rate > 0)
					{
						if (Random.value <= _rate)
						{
							string _playerTag = cPlayer.tag;
							GameObject c = InstanceManager.Spawn(coinPrefab,avatarCenter.position + Vector3.up,Quaternion.identity,poolName).gameObject;
							c.GetComponent<Coin>().playerTag = _playerTag;
							c.GetComponent<PlayerUpdate>().data = Constant.npcCoin[npcType] * (SavedData.Instance.doubleCoinDrop ? 2 : 1);
							Debug.Log("Coin Added: " + c.GetComponent<PlayerUpdate>().data);
						}
					}
				}
			}
			catch{}
		}
	}
	
	//hostage
	private void OnHostageDeSpawn()
	{
		Debug.Log("OnHostageDeSpawn");
		animator.SetBool("Safe",true);
		SetCollider(false);
		GetComponent<BlinkObject>().Blink(true);
		hostageFreePosition = transform.position + new Vector3(0,0,1f);
		Invoke("OnHostageFree",1f);
		
		emoji[0].SetActive(false);
		emoji[1].SetActive(true);
	}
	
	private void OnHostageFree()
	{
		if (onHostageFree!=null)
		{
			onHostageFree(hostageFreePosition);
		}
		
		if (escapePath!=null)
		{
			EscapeNow();
		}
	}
	
	private void OnHostageShow()
	{
		Debug.Log("OnHostageShow");
		
		emoji[0].SetActive(true);
		emoji[1].SetActive(false);
	}
		
	private void OnHostageIdle()
	{
		Debug.Log("OnHostageIdle");
	}
	
	/// <summary>
	/// A hit hostage leaves after 1 s; the event and penalty apply only when a human player shot
	/// it.
	/// </summary>
	private void OnHostageHit(Object _bObject)
	{
		GetComponent<BlinkObject>().Blink(true);
		SetCollider(false);
		avatarAnimation.SetHit(true);
		
		Bullet cBullet = null;
		
		SendMessage("RemoveAsync",1f,SendMessageOptions.DontRequireReceiver);
		
		try
		{
			cBullet = (Bullet)_bObject;
			PlayerController cPlayer = cBullet.from.GetComponent<PlayerController>();
			
			if (cPlayer != null && !cPlayer.controlByAI)
			{
				if (onHostageHit!=null)
				{
					onHostageHit(cPlayer.controlByAI);
				}
				
				cPlayer.OnHitHostage(1);
			}
		}
		catch{}
		
	}
	
	//retroman
	//if shoot sequentialy n times , defend m seconds
	void CheckIfCloseEye()
	{
		if (shootToDefend > 0)
		{
			accumulatedShot++;
			
			if (accumulatedShot >= shootToDefend)
			{
				CloseEye();
				Invoke("OpenEye",defendDuration);
			}
		}
	}
	
	void CloseEye()
	{
		animator.SetBool("Defend",true);
		ignoreBullet = true;
	}
	
	void OpenEye()
	{
		accumulatedShot = 0;
		animator.SetBool("Defend",false);
		ignoreBullet = false;
	}
	
	private void ChangeColor()
	{
		// The long duration keeps the target colour showing.
		animatedMeshColor.AnimateColor(targetIndex,1000);
	}
	
	//escape logic
	private void OnBossMove(Cutscene _bossCut)
	{
		if (willBeAffectedBy == null || escapePath == null)
		{
			return;
		}
		
		for (int i=0;i<willBeAffectedBy.Length;i++)
		{
			if (willBeAffectedBy[i] == _bossCut)
			{
				escapeAsap = true;
				break;
			}
		}
	}
	
	/// <summary>
	/// Activates and replays the escape cutscene, and links its NpcEvent to this npc if one is
	/// found.
	/// </summary>
	private void EscapeNow()
	{
		if (escapePath == null)
		{
			return;
		}
		escapePath.transform.parent.gameObject.SetActive(true);
		
		NpcEvent _ne = escapePath.transform.parent.GetComponentInChildren<NpcEvent>();
		if (_ne != null)
		{
			Debug.Log("EscapeNow");
			escapePath.Stop();
			escapePath.Play();
			npcEvent = _ne;
			npcEvent.npc = transform;
		}
	}
	
	public void StopRunAndDespawn()
	{
		avatarAnimation.SetRun(false);
		Invoke("StopRunning",0.1f);
		
		SendMessage("Remove",SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Every npc stops firing. Self-exploders die at once, with the spawner-finish flag set so no
	/// score is given.
	/// </summary>
	private void OnPlayerDead(bool _controlByAI)
	{
		allCanFireNow = false;
				if (explodeMyself && !justKilled)
				{
					justKilled = true;
					StartCoroutine(Killed(PlayerController.player[1],true));
				}
	}
	
	private void OnPlayerRevive()
	{
		allCanFireNow = true;
	}
	
	/// <summary>
	/// Non-boss npcs die without score, crediting the given player slot.
	/// </summary>
	private void OnSpawnerFinish(int _playerIndex)
	{
		//boss will not despawn
		if (isBoss)
		{
			return;
		}
		
		allCanFireNow = false;
		
		if (!justKilled)
		{
			justKilled = true;
			StartCoroutine(Killed(PlayerController.player[_playerIndex],true));
		}
	}
	
	/// <summary>
	/// Any spawn lets all npcs fire again; the arguments are ignored.
	/// </summary>
	private void OnSpawn(int _dummy1,int _dummy2,PlayerData _dummy3,int _dummy4)
	{
		allCanFireNow = true;
	}
	
	public void ResetAIHitCount()
	{
		bulletHittedCount = 0;
	}
	
	//call by game controller onAction() since npc is child of spawner for performance issue
	public void OnPositionHPBar()
	{
		if (hpBar != null)
		{
			hpBar.SendMessage("FindAnchorAsParent",SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void PlaySfx(AudioClip _clip)
	{
		if (_clip != null && bgmController != null)
		{
			bgmController.PlaySfx(_clip);
		}
	}
	
	//Fish us Bullet
	public void FishAsBullet()
	{
		StopRun();
		avatarAnimation.ignoreSpeed = true;
	}
	
	public void ResetAvatarSpeed()
	{
		avatarAnimation.ignoreSpeed = false;
	}
	
	/// <summary>
	/// Pooled bullets are reused, so forgetting a finished bullet lets the same instance hit again
	/// later.
	/// </summary>
	private void OnBulletGone(Bullet _b)
	{
		if (lastBullet == _b)
		{
			lastBullet = null;
		}
	}
	
	public void OnSFXChanged()
	{
		// The key defaults to 1, so sound stays on when the option has never been saved.
		if (PlayerPrefs.GetInt("SFX",1) == 0)
		{
			OnMute(true);
		}
		else
		{
			OnMute(false);
		}
	}
	
	private void OnMute(bool _status)
	{
		if (audioSource != null)
		{
			audioSource.mute = _status;
		}
	}
	
}
