/*
 * Drives an automatic shooter and trap runner for the attached PlayerController. Static events
 * from MultiSpawner, PlayerController, GameController and Npc set the current spawner, mission,
 * win counts and trap index, and ActiveNow opens a timed firing window that Update counts down and
 * DeactiveNow closes. While running, Update only decides a jump or slide at each trap; otherwise,
 * when firing is allowed, it aims in priority order at a shootable boss bullet, then the chosen
 * npc's armor, then (assist type 1) every non-hostage npc once, and finally one chosen npc.
 * Per-npc timings are cached in two hashtables keyed by npc name and cleared when a spawner
 * finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerAI : MonoBehaviour
{
	public float		bulletHitTime = 0.2f;
	/// <summary>
	/// All three are recomputed from the player's ammo by RandomBulletPerTap; npcsHitPerTap also
	/// drops by one each time PickNextNpcIfNeeded chooses an npc.
	/// </summary>
	public int 			bulletFiredPerTap = 1;
	public int 			npcsHitPerTap = 1;
	public int			bulletHitPerNpc = 1;
	/// <summary>
	/// Both tables are keyed by npc name and hold boxed floats; an entry is added on the first
	/// check of that name and removed when that npc's burst ends or the spawner finishes.
	/// </summary>
	public Hashtable	npcWaitTime = new Hashtable();
	public Hashtable	npcFirstShotTime = new Hashtable();

	static float[] delayAddOnBound = new float[] { -1, 1 };
	
	float timeToHoldAfterFire = 0.15f;
	public int lastStunSpawner = -1;
	public float	timeToCheckStun = 3;
	
	/// <summary>
	/// Raised by ActiveNow and DeactiveNow respectively.
	/// </summary>
	public static event System.Action	onActive;
	public static event System.Action	onInActive;
	
	public int missionCount = 1;

	/// <summary>
	/// With comboTracer set, an incoming bullet pauses fire only if no combo is running or the
	/// combo timer is above this value.
	/// </summary>
	public float comboTimeRemainToIgnoreAttack = 1.5f;

	/// <summary>
	/// Upper caps on timeBetweenShot in GetTimeBetweenShot while a combo runs, picked by whether
	/// its remaining time lies in (2,3], (1,2] or at most 1 second.
	/// </summary>
	public float timeBetweenShotBoundComboTime3to2 = 0.8f;
	public float timeBetweenShotBoundComboTime2to1 = 0.2f;
	public float timeBetweenShotBoundComboTime1to0 = 0.10f;
	
	/// <summary>
	/// Seconds of auto-play that ActiveNow grants when assistType is neither 1 nor 2; the Remain
	/// field is what Update counts down.
	/// </summary>
	public float activeDuraion = 10;
	public float activeDuraionRemain = 10;
	
	PlayerController playerController;
	
	public bool npcWithHatAvailable;
	public int spawnerId;
	public Npc chosenNpc;
	public Bullet chosenBullet;
	public Transform chosenArmor;
	
	SavedData savedData;
	
	public float timeAtSpawnStart;
	/// <summary>
	/// How far before the next trap TrapsLogic acts; zero or less makes it reload the value from
	/// SavedData.
	/// </summary>
	public float actionDistance;
	/// <summary>
	/// Ensures each trap gets one action; cleared when the trap is passed.
	/// </summary>
	public bool actionTriggered;
	/// <summary>
	/// Index into both playerController.traps and trapTypes.
	/// </summary>
	int nextTrap;
	
	/// <summary>
	/// Set only by ActiveNow; cleared by DeactiveNow, a spawner finish, and every frame spent
	/// running.
	/// </summary>
	public bool canFireNow = false;
	
	public float delayAddOnInitialShot;
	
	/// <summary>
	/// Seconds left before the next shot may fire; refilled by GetTimeBetweenShot after each burst
	/// or hold.
	/// </summary>
	public float timeBetweenShot;
	
	/// <summary>
	/// Counted by OnSpanwerFinish from the id of the player that finished.
	/// </summary>
	public int player1Win;
	public int player2Win;
	
	public int stunCount = 0;
	public float timeRemainToCheckStun;
	
	private AvatarAnimation avatarAnimation;
	
	/// <summary>
	/// Both are set in OnSpawnerReached; missionNpcType is -1 when the mission has no npc type.
	/// </summary>
	public PlayerData	missionType;
	public int			missionNpcType;
		
	public UIComboHit	comboHit;
	
	/// <summary>
	/// Skill switches; closeShaver, comboTracer, coinSnapper, armorBreaker and jumper change the
	/// firing, mission or trap choices below.
	/// </summary>
	public bool comboTracer = false;
	public bool targetOriented = false;
	public bool stunner = false;
	public bool fastShooter = false;
	public bool accurateShooter = false;
	public bool coinSnapper = false;
	public bool closeShaver = false;
	public bool bulletShooter = false;
	public bool armorBreaker = false;
	public bool jumper = false;
	
	/// <summary>
	/// Indexed by trap type; with jumper set, an entry of 1 makes TrapsLogic jump and any other
	/// value makes it slide.
	/// </summary>
	static int[] trapActions = new int[] 
	{ 0, 0, 0, 1, 1, 1, 0, 0, 1, 1, 0, 1, 0, };
	
	/// <summary>
	/// Written by CanShootNowAccordingToPlayerAI; true aims at the npc's avatar center instead of
	/// its AI node's shooting position.
	/// </summary>
	bool shootCurrentPosition = false;
	/// <summary>
	/// Last shot's time, screen point and world point, used to ease the aim toward a distant new
	/// target.
	/// </summary>
	float lastOnFireTime = 0;
	Vector2 lastOnFireScreenPoint = Vector2.zero;
	Vector3 lastOnFireShootingPosition = Vector2.zero;
	
	/// <summary>
	/// Subscriptions mirror OnDisable; PlayerController.onSpawnerFinish gets two handlers,
	/// OnSpawnerFinished and OnSpanwerFinish.
	/// </summary>
	void OnEnable ()
	{
		MultiSpawner.onSpawn 			+= OnInitAIData;
		MultiSpawner.onAIPlayerReached 	+= OnSpawnerReached;

		PlayerController.onSpawnerFinish += OnSpawnerFinished;
		
		GameController.onRestart 		+= OnRestart;
		GameController.onAction 		+= OnAction;
		GameController.onCupShown 		+= OnCupShown;
		PlayerController.onSpawnerFinish += OnSpanwerFinish;
		PlayerController.onRunFinish 	+= OnRunFinish;
		PlayerController.onCanFire		+= OnCanFire;
		Npc.onArmorBroken				+= OnNpcArmorBroken;
	}
	
	void OnDisable ()
	{
		MultiSpawner.onSpawn 			-= OnInitAIData;
		MultiSpawner.onAIPlayerReached 	-= OnSpawnerReached;
		
		PlayerController.onSpawnerFinish -= OnSpawnerFinished;
		
		GameController.onRestart 		-= OnRestart;
		GameController.onAction 		-= OnAction;
		GameController.onCupShown 		-= OnCupShown;
		PlayerController.onSpawnerFinish -= OnSpanwerFinish;
		PlayerController.onRunFinish 	-= OnRunFinish;
		PlayerController.onCanFire		-= OnCanFire;
		Npc.onArmorBroken				-= OnNpcArmorBroken;
	}
	
	void Start ()
	{
		playerController = GetComponent<PlayerController>();
		avatarAnimation = GetComponentInChildren<AvatarAnimation>();
		
		// A negative tankIndex selects the shared SavedData instance, otherwise the one for that
		// index.
		if(SavedData.tankIndex<0){
			savedData = SavedData.Instance;
		}else{
			savedData = SavedData.GetInstance(SavedData.tankIndex);
		}
		
		// Needs playerController from above, as it reads its ammo.
		RandomBulletPerTap();
		
		delayAddOnInitialShot = 0;
	}
	
	/// <summary>
	/// Clears the previous choice, resets that npc's AI hit count, then scans active npcs on this
	/// spawner that can be shot now. The first shootable one is taken; a later shootable one
	/// replaces it when it is a mission npc (once any mission npc has been seen) or when it spawned
	/// no later than the current choice. E.g. A spawned at 5 s and B at 3 s, both shootable, ends
	/// with B.
	/// </summary>
	bool PickNextNpcIfNeeded ()
	{
		Npc previousNpc = null;
		bool chooseBestImpact = false;
		if(targetOriented || Random.value < 0.20f){
			chooseBestImpact = true;
		}   
			
		if(chosenNpc!=null){
			previousNpc = chosenNpc;
			chosenNpc = null;
		}

		bool anyMissionMonster = false;
		foreach(DictionaryEntry temp in Npc.activeNpcs)
		{
			Npc npc = temp.Value as Npc;
			
			// Mission1–Mission50 match an npcType equal to the mission value,
			// Mission201–Mission250 one equal to the value minus 200, and Spirit any type from
			// SpiritShock to SpiritMagic. This runs before the spawner and liveness filter, so a
			// mission npc elsewhere still sets the flag.
			if( ((int)missionType>=(int)PlayerData.Mission1 && (int)missionType<=(int)PlayerData.Mission50 && npc.npcType==(int)missionType) || 
				((int)missionType>=(int)PlayerData.Mission201 && (int)missionType<=(int)PlayerData.Mission250 && npc.npcType==(int)missionType-200) || 
				(missionType==PlayerData.Spirit && npc.npcType>=(int)PlayerData.SpiritShock && npc.npcType<=(int)PlayerData.SpiritMagic) ){
				
				anyMissionMonster = true;
			}
			
			if(npc.spawnerId != spawnerId || npc.hp<=0 || !npc.gameObject.activeSelf || npc.disappeared)
			{
				continue;
			}
			
			bool shootNow = CanShootNowAccordingToPlayerAI(npc, (int)npc.attackDirection);
			if(shootNow)
			{
				if( chosenNpc==null || (anyMissionMonster && (npc.npcType==(int)missionType ||npc.npcType==(int)missionType-200) ) )
				{
					chosenNpc = npc;
					continue;
				}
			}

			if(chosenNpc!=null && chosenNpc.timeWhenSpawned < npc.timeWhenSpawned){
				continue;
			}

			if(shootNow){
				chosenNpc = npc;
			}
		}

		if(previousNpc!=null){
			previousNpc.ResetAIHitCount();
		}

		if(chosenNpc!=null){
			// The aim reads shootCurrentPosition, so it is taken for the chosen npc.
			CanShootNowAccordingToPlayerAI(chosenNpc, (int)chosenNpc.attackDirection);
			npcsHitPerTap --;

			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Resets shootCurrentPosition, fills the per-npc caches on first sight of a name, then decides
	/// whether the npc can be shot now and how to aim.
	/// </summary>
	bool CanShootNowAccordingToPlayerAI (Npc _npc, int _attackDirection)
	{
		bool shootNow = false;
		
		float waitTime = 0;
		float npcFirstWaitTime = 0;
		
		shootCurrentPosition = false;
		
		if(_npc.hp<=0 || !_npc.gameObject.activeSelf || _npc.disappeared){
			return false;
		}
		
		// The Hashtable indexer yields null for a missing key, so only the first check of a name
		// asks SavedData; later checks reuse the cached value.
		if(npcWaitTime[_npc.name] == null){
			waitTime = savedData.GetShootTimeRelativeToNpcAppear(_npc);
			
		}else{
			waitTime = (float)npcWaitTime[_npc.name];
		}
		
		npcWaitTime[_npc.name] = waitTime;
		
		if(npcFirstShotTime[_npc.name] == null){
			npcFirstWaitTime = savedData.GetNpcFirstShotTime(_npc) + delayAddOnInitialShot;
			npcFirstShotTime[_npc.name] = npcFirstWaitTime;

		}else{
			npcFirstWaitTime = (float)npcFirstShotTime[_npc.name] + delayAddOnInitialShot;
		}

		// A hidden npc is shootable only if a 20-unit ray from one unit above this player toward
		// one unit above the npc hits something not tagged Obstacle and the npc's x lies within
		// [player x - 3, player x + 18]; with the player at x 10 that is 7 to 28.
		if( !_npc.showing )
		{
			RaycastHit hit;
			Vector3 origin = transform.position + Vector3.up;
			
			if( Physics.Raycast(origin, (_npc.transform.position + Vector3.up - origin).normalized, out hit, 20))
			{
				if( _npc.transform.position.x + 3 >= transform.position.x)
				{
					if( _npc.transform.position.x - 18 <= transform.position.x && hit.collider.tag!="Obstacle")
					{
						shootNow = true;
						shootCurrentPosition = true;	
					}
				}
			}
		}else{
			// A showing npc is always shootable; only an Up attacker keeps aiming at the AI node
			// position.
			if (_npc.attackDirection!=AttackDirection.Up)
			{
				shootCurrentPosition = true;
			}

			shootNow = true;
		}
		
		return shootNow;
	}
	
	/// <summary>
	/// Returns the shortest estimated arrival time, distance over force, of any bullet aimed at
	/// this player that still has a lower z; 100 means none. E.g. 10 units away at force 20 gives
	/// 0.5 s.
	/// </summary>
	float CheckActiveBullet ()
	{
		float timeToTarget = 100;
		foreach(DictionaryEntry temp in Bullet.activeBullets)
		{
			Bullet bullet = temp.Value as Bullet;
			if(!bullet.ignoreTarget && bullet.target==transform && bullet.transform.position.z<transform.position.z){
				float thisTimeToTarget = Vector3.Distance(bullet.transform.position, transform.position)/bullet.force;
				timeToTarget = Mathf.Min(timeToTarget, thisTimeToTarget);
			}
		}
		
		return timeToTarget;
	}
	
	void Update ()
	{
		if(playerController.currentLife<=0){
			return;
		}
		
		// While running, only trap actions happen, fire is forced off and the auto-play countdown
		// pauses.
		if(playerController.running==true){
			// Trap logics handled here
			TrapsLogic();
			
			// make sure fire stopped
			if(canFireNow){
				canFireNow = false;
			}
			
			return;
		}else{
			// disable auto-play time out
			if(activeDuraionRemain>0){
				activeDuraionRemain -= Time.deltaTime;
				if(activeDuraionRemain<=0){
					DeactiveNow();
				}
			}
		}
		
		// Without an open window, fire is held and the gap refilled every frame, so
		// timeBetweenShot never counts down before ActiveNow.
		if(!canFireNow){
			playerController.EndFire();
			GetTimeBetweenShot();
			return;
		}
		
		//remaining time of fire used for knock back
		float timeToTarget = CheckActiveBullet();					
		// Holds fire when an incoming bullet is close: with closeShaver, once it would arrive
		// within the shoot-to-idle time plus 0.1 s (idle time 0.4 holds below 0.5 s); otherwise
		// when it is under 2 s away and the gap hasn't elapsed.
		if( (closeShaver && timeToTarget-0.1f < playerController.timeFromShootToIdleOrReload) || 
			(!closeShaver && timeToTarget<2 && timeBetweenShot>0) ){
			
			if(!comboTracer || (comboTracer && (comboHit.count==0 || (comboHit.count > 0 && comboHit.timeRemain > comboTimeRemainToIgnoreAttack)))){
				// we wait it reduced _timeRemainToRunFinish time
				playerController.EndFire();
				GetTimeBetweenShot();
				return;
			}
		}
		
		if(timeBetweenShot>0){
			timeBetweenShot -= Time.deltaTime;
		}
		
		// we focus in Spirit mission
		PickBossBullet();
		// A boss bullet outranks every npc; shots at it still wait for the gap, and an empty
		// magazine ends the burst.
		if(chosenBullet != null){
		
			if(timeBetweenShot<=0){
				Vector3 position = chosenBullet.transform.position;
				Vector3 screenPoint = Camera.main.WorldToScreenPoint(position);
				Vector2 uiPoint = new Vector2(screenPoint.x, screenPoint.y);
			
				playerController.OnFire(position, chosenBullet.transform, uiPoint, false, false);
				lastOnFireScreenPoint = uiPoint;
				lastOnFireShootingPosition = position;
				lastOnFireTime = Time.time;
			}
			
			if(playerController.ammoRemain<=0){
				playerController.EndFire();
				GetTimeBetweenShot();
			}
			
			return;
		}
		
		// we focus in Armor Breaker mission
		PickArmor();
		if(chosenArmor != null){
		
			if(timeBetweenShot<=0){
				Vector3 position = chosenArmor.position;
				Vector3 screenPoint = Camera.main.WorldToScreenPoint(position);
				Vector2 uiPoint = new Vector2(screenPoint.x, screenPoint.y);
			
				playerController.OnFire(position, chosenArmor, uiPoint, false, false);
				lastOnFireScreenPoint = uiPoint;
				lastOnFireShootingPosition = position;
				lastOnFireTime = Time.time;
			}
			
			if(playerController.ammoRemain<=0){
				playerController.EndFire();
				GetTimeBetweenShot();
			}
			
			return;
		}
		
		// spirit4 melee attack case, bot auto attack here
		if(savedData.assistType==1){
			// shootFinished limits this volley to one per ActiveNow, fired from idle at every
			// non-hostage npc on any spawner.
			if(!shootFinished && playerController.isLastTimeIdle){
				shootFinished = true;
				foreach(DictionaryEntry  temp in Npc.activeNpcs)
				{
					Npc npc = temp.Value as Npc;
					if(!npc.isHostage){
						SpawnerAINode aiNode = npc.aiNode;
						// Npcs in the Spirit range are aimed two units above their avatar center
						// and others one, plus up to 0.05 units of jitter.
						float offsetY = npc.npcType>=(int)PlayerData.SpiritShock && npc.npcType<=(int)PlayerData.SpiritMagic ? 2 : 1;
						// An npc with no AI node, or when shootCurrentPosition is set, is aimed at
						// its avatar; otherwise at the node's shooting position plus 0.3 up.
						Vector3 position = aiNode==null || shootCurrentPosition ? npc.avatarCenter.position + new Vector3(0, offsetY, 0) + Random.insideUnitSphere*0.05f : aiNode.shootingPosition+new Vector3(0, 0.3f, 0);
						Vector3 screenPoint = Camera.main.WorldToScreenPoint(position);
						Vector2 uiPoint = new Vector2(screenPoint.x, screenPoint.y);
					
						playerController.OnFire(position, npc.transform, uiPoint, true, false);
					}
				}
			}
			
			// don't shoot anymore
			return;
		}

		// we focus in 1 Npc only; no need to call it continuously
		if( 
			chosenNpc!=null && CanShootNowAccordingToPlayerAI(chosenNpc, (int)chosenNpc.attackDirection) ||
			PickNextNpcIfNeeded() )
		{
			// Getting here needs the kept npc to still be shootable, which also refreshes
			// shootCurrentPosition, or a fresh pick; a shot then needs ammo and an elapsed gap.
			// The aim point is built as in the volley above.
			if(playerController.running==false && playerController.ammoRemain>0 && timeBetweenShot<=0)
			{
				SpawnerAINode aiNode = chosenNpc.aiNode;
				float offsetY = chosenNpc.npcType>=(int)PlayerData.SpiritShock && chosenNpc.npcType<=(int)PlayerData.SpiritMagic ? 2 : 1;
				Vector3 position = aiNode==null || shootCurrentPosition ? chosenNpc.avatarCenter.position + new Vector3(0, offsetY, 0) + Random.insideUnitSphere*0.05f : aiNode.shootingPosition+new Vector3(0, 0.3f, 0);
				Vector3 screenPoint = Camera.main.WorldToScreenPoint(position);
				Vector2 uiPoint = new Vector2(screenPoint.x, screenPoint.y);

				// Within 0.7 s of the last shot, a target more than a tenth of the screen width
				// away is approached gradually: each shot moves Time.deltaTime*2 of the way, about
				// 3% at 60 fps.
				if(Time.time - lastOnFireTime < 0.7f && Vector2.Distance(lastOnFireScreenPoint, uiPoint)/Screen.width > 0.1f ){
					uiPoint = Vector2.Lerp(lastOnFireScreenPoint, uiPoint, Time.deltaTime*2);
					position = Vector3.Lerp(lastOnFireShootingPosition, position, Time.deltaTime*2);
				}
				
				// Up attackers are fired at directly; other directions go through the accuracy
				// roll.
				if( chosenNpc.attackDirection==AttackDirection.Up ||
					Random.value <= GetAccuracy(chosenNpc.attackDirection, chosenNpc.npcType) ){
					playerController.OnFire(position, chosenNpc.transform, uiPoint, false, savedData.assistType==2);
					lastOnFireScreenPoint = uiPoint;
					lastOnFireShootingPosition = position;
					lastOnFireTime = Time.time;
				}else{
					// The miss offset grows with distance capped at 15: an aim point 7.5 units
					// away is moved onto a sphere of radius 0.5 around it, while the screen point
					// stays.
					float distanceToNpc = Mathf.Min(Vector3.Distance(transform.position, position), 15);
					float accuracyRangeFactor = distanceToNpc / 15;
					Vector3 diffVector = Random.onUnitSphere * Mathf.Lerp(0, 1.0f, accuracyRangeFactor);
					position += diffVector;

					playerController.OnFire(position, chosenNpc.transform, uiPoint, false, false);
					lastOnFireShootingPosition = position;
					lastOnFireScreenPoint = uiPoint;
					lastOnFireTime = Time.time;
				}
				

				// A shot starting from idle or reload re-derives the per-tap counts.
				if(playerController.shootFromIdle || playerController.shootFromReload){
					RandomBulletPerTap();
				}
			}
		}
		
		float timeShootRemain = Time.time - playerController.lastFireTime;
	
		// A burst ends when the magazine is empty or bulletFiredPerTap rounds have left it; the
		// target's cached times are dropped so a later pick starts fresh, and the gap is refilled.
		if( playerController.ammoRemain<=0 || 
			playerController.ammo-playerController.ammoRemain >= bulletFiredPerTap )
		{
			if(chosenNpc!=null){
				npcWaitTime.Remove(chosenNpc.name);
				npcFirstShotTime.Remove(chosenNpc.name);
				chosenNpc = null;
			}
			
			playerController.EndFire();
			GetTimeBetweenShot();
		}	
	}
	
	/// <summary>
	/// Counts come from ammo alone: 6 ammo gives 6 bullets per tap, 3 npcs and 2 bullets per npc; 1
	/// ammo gives 0 npcs, and the divisor is lifted to 1 so bullets per npc is 1.
	/// </summary>
	void RandomBulletPerTap ()
	{
		bulletFiredPerTap = playerController.ammo;
		npcsHitPerTap = playerController.ammo/2;
		bulletHitPerNpc = Mathf.Max(bulletFiredPerTap/Mathf.Max(npcsHitPerTap, 1), 1);
	}
	
	void OnInitAIData (int _spawnerId, int _playerId, PlayerData _missionType, int _missionCount)
	{
	}
	
	/// <summary>
	/// Returns trap tracking to the first trap and preloads its action distance when any trap type
	/// exists.
	/// </summary>
	void OnRestart ()
	{
		nextTrap = 0;
		if(playerController.trapTypes.Length>nextTrap){
			actionDistance = savedData.GetActionDistanceFromTrap(playerController.trapTypes[nextTrap]);
		}
	}
	
	void OnSpawnerReached (int _spawnerId, PlayerData _missionType, int _missionCount)
	{
		// track current aiPlayer spawnerId
		spawnerId = _spawnerId;
		playerController.spawnerId = _spawnerId;
		
		// track mission to find target Npc
		missionType 	= _missionType;
		missionCount	= _missionCount;
		
		// CoinIn30Sec always maps to the Coin npc type and Coin does only with coinSnapper;
		// otherwise values up to Mission50 map directly, values from Mission201 subtract 200, and
		// anything else gives -1.
		if( (coinSnapper && missionType==PlayerData.Coin) || missionType==PlayerData.CoinIn30Sec){
			missionNpcType = (int)PlayerData.Coin;
			
		}else if((int)missionType<=(int)PlayerData.Mission50 ){
			missionNpcType = (int)missionType;
			
		}else if((int)missionType>=(int)PlayerData.Mission201 ){
			missionNpcType = (int)missionType-200;
			
		}else{
			missionNpcType = -1;
		}
		
		// Resets the shared static mission counter for the new spawner.
		PlayerController.missionObtained = 0;
		
		timeRemainToCheckStun = timeToCheckStun;
	}
	
	/// <summary>
	/// Records how many seconds the bullet took from creation until this call.
	/// </summary>
	void BulletHittedTarget(Bullet _bullet)
	{
		bulletHitTime = Time.time - _bullet.createdTime;
	}
	
	/// <summary>
	/// Walks playerController.traps in order. distToAction is this player's x minus the trap's x;
	/// once negative, the trap is passed and the next one's distance loaded. Within actionDistance,
	/// one action fires: player at x 12, trap at 10 and distance 3 gives 2, so it triggers.
	/// </summary>
	void TrapsLogic ()
	{
		if(playerController.traps.Length==0 || nextTrap>=playerController.traps.Length){
			return;
		}
		
		if(actionDistance<=0){
			actionDistance = savedData.GetActionDistanceFromTrap(playerController.trapTypes[nextTrap]);
		}
		
		float distToAction = transform.position.x - playerController.traps[nextTrap].position.x;		
		if(distToAction  < 0)
		{
			// pass a trap
			actionTriggered = false;
			
			nextTrap ++;
			if(playerController.trapTypes.Length>nextTrap){
				actionDistance = savedData.GetActionDistanceFromTrap(playerController.trapTypes[nextTrap]);
			}
		}
		else if(!actionTriggered && distToAction <= actionDistance)
		{		
			// action the trap
			actionTriggered = true;
			
			// random jump/slide action here
			int trapType = playerController.trapTypes[nextTrap];
			
			// One roll serves both checks, so slideChance works as a cumulative threshold: with
			// jumpChance 0.3 and slideChance 0.7, a roll of 0.5 slides and 0.8 does nothing.
			float chance = Random.value;
			
			// A jumper ignores the chances and always acts, by the trapActions table.
			if(jumper){
				if(trapActions[trapType]==1)
				{
					SendMessage("OnJump");
				}else{
					SendMessage("OnSlide");
				}
				
			}else if(chance <= savedData.jumpChance[trapType])
			{
				// auto action here
				SendMessage("OnJump");
				
			}else if(chance <= savedData.slideChance[trapType])
			{
				// auto action here	
				SendMessage("OnSlide");
			}
		}
	}
	
	void OnAction ()
	{		
	}
	
	/// <summary>
	/// Stops firing and empties both per-npc caches; runs alongside OnSpanwerFinish on the same
	/// event.
	/// </summary>
	void OnSpawnerFinished (int _player)
	{		
		chosenNpc = null;
		canFireNow = false;
		playerController.EndFire();
		GetTimeBetweenShot();
		
		npcWaitTime.Clear();
		npcFirstShotTime.Clear();
	}
	
	void OnCupShown ()
	{
	}
	
	void GetTimeBetweenShot ()
	{
		timeBetweenShot = savedData.GetTimeBetweenShot();
		
		int playerWin = 0;
		if(toWin){
			if(playerWin>=2){
				timeBetweenShot = timeBetweenShot * 0.8f;
				
			}else if(playerWin>=1){
				timeBetweenShot = timeBetweenShot * 0.9f;
				
			}else if(playerWin>=0){
				timeBetweenShot = timeBetweenShot * 1.0f;
				
			}else if(playerWin>=-1){
				timeBetweenShot = timeBetweenShot * 1.1f;
			}
			
		}else{
			if(playerWin>=2){
				timeBetweenShot = timeBetweenShot * 1.1f;
				
			}else if(playerWin>=1){
				timeBetweenShot = timeBetweenShot * 1.2f;
				
			}else if(playerWin<0){
				timeBetweenShot = timeBetweenShot * 1.3f;
			}
		}
		
		if(fastShooter){
			timeBetweenShot = timeBetweenShot * 0.9f;
		}
		
		if(comboTracer && comboHit.count>0){
			if(comboHit.timeRemain <= 3 && comboHit.timeRemain>2){
				timeBetweenShot = Mathf.Clamp(timeBetweenShot, 0, timeBetweenShotBoundComboTime3to2);
				
			}else if(comboHit.timeRemain <= 2  && comboHit.timeRemain>1){
				timeBetweenShot = Mathf.Clamp(timeBetweenShot, 0, timeBetweenShotBoundComboTime2to1);

			}else if(comboHit.timeRemain <= 1){
				timeBetweenShot = Mathf.Clamp(timeBetweenShot, 0, timeBetweenShotBoundComboTime1to0);
			}
		}
		// Every call ends here, so timeBetweenShot is 0.3 s after each refill.
		timeBetweenShot = 0.3f;
	}
	
	float GetAccuracy (AttackDirection _attackDir, int _npcType)	
	{
		float accuracy = 1;
		
		return accuracy;
	}
	
	/// <summary>
	/// Player 0 counts toward player1Win and any other id toward player2Win. toWin is read from
	/// SavedData.clipSecret at the shared instance's current spawner, and any remaining auto-play
	/// time is cut off.
	/// </summary>
	void OnSpanwerFinish (int _player)
	{
		if(_player == 0){
			player1Win ++;
		}else{
			player2Win ++;
		}
		
		toWin = SavedData.clipSecret[SavedData.Instance.currentSpawner]; 

		// disable auto-play
		if(activeDuraionRemain>0){
			activeDuraionRemain = 0;
			DeactiveNow();
		}
	}
	
	/// <summary>
	/// A finished run is handled exactly like a finished spawner.
	/// </summary>
	void OnRunFinish (int _player)
	{
		OnSpanwerFinish(_player);
	}
	
	void CheckStunOpponent ()
	{
		if(!stunner){
			return;
		}
		
		timeRemainToCheckStun -= Time.deltaTime;
		if(timeRemainToCheckStun<0){
			timeRemainToCheckStun = timeToCheckStun;
			
			// just out of our reach to seek & destroy opponent
			if(player1Win>player2Win && stunCount>0 && (player1Win+player2Win)>lastStunSpawner){
				float stunChance = Random.value;
				if(stunChance<0.1f){
					stunCount --;
					
					lastStunSpawner = player1Win + player2Win;
					
					SendMessage("StunOpponent");
				}
			}
		}
	}	

	/// <summary>
	/// Keeps the current boss bullet while it has hp and is active; otherwise drops it, ends fire,
	/// and takes the first active shootable bullet with hp that targets this player, in Hashtable
	/// order.
	/// </summary>
	bool PickBossBullet (){
		bool chosen = false;
		
		if(chosenBullet != null){
			if(chosenBullet.hpCurrent>0 && chosenBullet.gameObject.activeSelf){
				return true;
				
			}else{
				chosenBullet = null;
				playerController.EndFire();
			}
		}
		
		foreach(DictionaryEntry temp in Bullet.activeBullets)
		{
			Bullet bullet = temp.Value as Bullet;
			
			if(bullet.canBeShot && bullet.target==transform && bullet.hpCurrent>0 && bullet.gameObject.activeSelf){
				chosenBullet = bullet;
				chosen = true;
				break;
			}
		}
		
		return chosen;
	}

	/// <summary>
	/// Keeps the chosen npc's armour selected while it stands; the shot delay starts when it is
	/// first chosen.
	/// </summary>
	bool PickArmor ()
	{
		// make better choice that lead to victory battle
		if(armorBreaker && chosenNpc!=null && chosenNpc.armors.Length>0 && !chosenNpc.justDestroyArmor && !chosenNpc.disappeared){
			if(chosenArmor==null){
				GetTimeBetweenShot();
			}
			// Reassigned every frame, so the aim follows the npc's current activeArmor index.
			chosenArmor = chosenNpc.armors[chosenNpc.activeArmor];
			return true;
		}
		
		chosenArmor = null;

		return false;
	}

	void OnNpcArmorBroken (Npc _npc)
	{
		// Any npc's break clears the choice, so the next PickArmor refills the gap before aiming
		// at the following armor.
		chosenArmor = null;
	}

	void OnCanFire (bool _canFire)
	{
	}
	
	/// <summary>
	/// Ignored while already firing; otherwise leaves the running state, enables fire, re-arms the
	/// assist volley and sets the window to 2 s for assistType 1, 4 s for 2, or activeDuraion
	/// otherwise.
	/// </summary>
	void ActiveNow ()
	{
		Debug.Log("PlayerAI::ActiveNow");
		if(canFireNow){
			return;
		}
		
		//don't auto play on running state
		playerController.running = false;
		canFireNow = true;

		shootFinished = false;
		
		if(savedData.assistType==1){
			activeDuraionRemain = 2f;
		}else if(savedData.assistType==2){
			activeDuraionRemain = 4f;
		}else{
			activeDuraionRemain = activeDuraion;
		}	
		
		if(onActive!=null)
		{
			onActive();
		}
	}
	
	/// <summary>
	/// Closes the window on both this component and the PlayerController before notifying
	/// listeners.
	/// </summary>
	void DeactiveNow ()
	{
		canFireNow = false;
		playerController.DeactiveNow();
		
		if(onInActive!=null)
		{
			onInActive();
		}
	}
	
	/// <summary>
	/// Set when a spawner or run finishes and read in GetTimeBetweenShot.
	/// </summary>
	public bool toWin = false;
	
	/// <summary>
	/// Guards the assist-type-1 volley; reset by ActiveNow.
	/// </summary>
	bool shootFinished = false;
}
