/*
 * Drives a pooled projectile that steps forward each frame toward targetPosition and works out
 * what it struck through the trigger callbacks, which all funnel into CheckCollide. OnSpawned
 * resets the per-flight state (hit list, HP, target flags, collider delay) and starts
 * TimedDespawn, which sends Remove after lifespan. OnDespawned undoes the registrations. OnSpawned
 * reads fromPlayer and isFromPlayer, which only CheckFrom sets, so it uses the shooter from
 * CheckFrom's latest call. Hits on shootable bullets go through HandleBulletHelper and
 * OnHitByBullet, which adjust score and HP.
 */
using UnityEngine;
using System.Collections;

public class Bullet : GameObjectPro {
	/// <summary>
	/// When true, hitting a person spawns the effect but skips RemoveObject, so the bullet keeps
	/// flying.
	/// </summary>
	public bool shootThrough = false;
	
	public AudioClip startAudio = null;
	public AudioClip alertAudio = null;
	public AudioClip[] hitObstacleAudio = null;
	
	/// <summary>
	/// Lets player bullets damage this bullet through HandleBulletHelper; it also lets this bullet
	/// hit a PlayerController whose own canBeShot is false.
	/// </summary>
	public bool canBeShot = false;
	/// <summary>
	/// HP taken from a shootable bullet that this one hits.
	/// </summary>
	public float deduct = 1;
	public float deductFactor = 1;
	/// <summary>
	/// Travel speed in units per second; each frame moves Time.deltaTime * force.
	/// </summary>
	public float force = 2;
	public float bulletKillForce = 200;
	public float mass = 0.1f;
	/// <summary>
	/// Seconds from OnSpawned until TimedDespawn sends Remove.
	/// </summary>
	public float lifespan = 2;
	/// <summary>
	/// Seconds this bullet stops moving after OnHitByBullet.
	/// </summary>
	public float holdTimeOnHit = 0;
	/// <summary>
	/// Copied into hpCurrent on spawn and used as the divisor for the fill fraction.
	/// </summary>
	public float hpMax = 0;
	/// <summary>
	/// Seconds the collider stays disabled after spawn, so nothing is hit near the muzzle.
	/// </summary>
	public float collideCheckDelay = 0;
	/// <summary>
	/// Pool used for trails and effects.
	/// </summary>
	public string poolName = "SpawnedEnemy";
	private float collideCheckDelayRemain = 0;
	
	public Transform trailPrefab;
	public Transform effectPrefab;
	public Transform effectObstaclePrefab;
	public Transform target;
	
	public bool ignoreObstacleTag = false;
	public bool ignoreCoverTag = false;
	public bool ignoreTarget = false;
	
	public bool targetHitted = false;
	[HideInInspector]public int killCount = 0;
	[HideInInspector]public GameObject targetCircle;
	[HideInInspector]public GameObject from;
	[HideInInspector]public PlayerController targetPlayer;
	[HideInInspector]public bool isFromPlayer = false;
	[HideInInspector]public float createdTime = 0;
	[HideInInspector]public Vector3 startPosition = Vector3.zero;
	[HideInInspector]public SpawnerAINode aiNode = null;
	[HideInInspector]public UIComboHit[] uiComboHit = null;
	public Vector3 targetPosition;
	[HideInInspector]public int effectIndex = 0;
	/// <summary>
	/// Keyed by GameObject name, so two live bullets with the same name share one entry, and the
	/// last one spawned wins.
	/// </summary>
	public static Hashtable activeBullets = new Hashtable();

	public float hpCurrent = 0;
	[HideInInspector]private Transform trail;
	[HideInInspector]private TransformConstraint trailCns;
	/// <summary>
	/// Transforms already handled during this flight. CheckCollide returns early for them, so
	/// enter, stay and exit events on one object act only once.
	/// </summary>
	[HideInInspector]public ArrayList hittedObjects;
	
	public static event System.Action<Bullet> onBulletStart;
	public static event System.Action<Bullet> onBulletGone;
	
	[HideInInspector]public PlayerController fromPlayer;
	[HideInInspector]public float holdTimeRemain = 0;
	
	[HideInInspector]private BgmController bgmController;
	
	public static event System.Action<int, bool, bool> onHit;
	
	private bool reachedTarget = false;
	
	void OnEnable() {
		PlayerController.onSpawnerFinish += OnSpanwerFinish;
	}
	
	private void OnDisable() {
		PlayerController.onSpawnerFinish -= OnSpanwerFinish;
	}
	
	void Awake() {
	}

	void Start() {
		rigidbody.mass = mass;
		hittedObjects = new ArrayList();
	}
	
	void Update() {
		if (collideCheckDelayRemain > 0) {
			collideCheckDelayRemain -= Time.deltaTime;
			if (collideCheckDelayRemain <= 0) {
				collider.enabled = true;
			}
		}
		
		// While held, the bullet does not move at all.
		if (holdTimeRemain > 0) {
			holdTimeRemain -= Time.deltaTime;
		} else {
			// Both distances are measured from the spawn point, so the clamp assumes straight-line
			// travel along forward.
			float distanceStartToEnd = Vector3.Distance(startPosition, targetPosition);
			float distanceStartToCurrent = Vector3.Distance(startPosition, transform.position);
			float t = Time.deltaTime * force;
			// Clamp the last step so the bullet stops exactly at targetPosition instead of
			// overshooting; e.g. start-to-end 10, travelled 9.7, step 0.5 gives a step of 0.3.
			// reachedTarget makes this happen once, after which steps are no longer clamped.
			if (!reachedTarget && distanceStartToEnd > distanceStartToCurrent && distanceStartToEnd < (distanceStartToCurrent + t)) {
				reachedTarget = true;
				t = distanceStartToEnd - distanceStartToCurrent;
			}	
			// Moves along the bullet's own forward axis, so its rotation sets the direction.
			transform.Translate(Vector3.forward * t);
		}
	}
	
	public void CheckFrom() {
		// Set on every shot, as a pooled bullet may be fired by a player and later by an enemy.
		fromPlayer = from != null ? from.gameObject.GetComponent<PlayerController>() : null;
		isFromPlayer = fromPlayer != null;
	}

	/// <summary>
	/// Called for each reuse from the pool, so every flight starts from reset state.
	/// </summary>
	public void OnSpawned() {
		if (bgmController == null) {
			GameObject go = GameObject.FindWithTag("GameController"); 
			if (go != null) {
	            bgmController = go.GetComponent<BgmController>();
			}
		}
		activeBullets[name] = this;
		hittedObjects = new ArrayList();
		StartCoroutine(TimedDespawn());
		killCount = 0;
		if (trailPrefab != null) {
			// The trail is tagged with the id from this object's SpawnAI, which must be present
			// whenever trailPrefab is set.
			trail = PoolManager.Pools[poolName].Spawn(trailPrefab, transform.position, transform.rotation);
			trail.SendMessage("SetId", GetComponent<SpawnAI>().GetId(), SendMessageOptions.DontRequireReceiver);
		}
		
		if (fromPlayer != null && fromPlayer.controlByAI) {
			if (startAudio != null) {
				bgmController.PlaySfx(startAudio);
			}
		} else {
			if (startAudio != null) {
				bgmController.PlaySfx(startAudio);
			}
		}
		
		if (alertAudio != null && !ignoreTarget) {
			bgmController.PlaySfx(alertAudio);
		}
		
		// Only announces targeted bullets that do not come from a player.
		if (!ignoreTarget && !isFromPlayer && onBulletStart != null) {
			onBulletStart(this);
		}
		
		// Enabled here and then disabled again below if a delay is set, so Update turns it back on
		// once the delay runs out.
		collider.enabled = true;
		targetHitted = false;
		startPosition = transform.position;
		rigidbody.velocity = Vector3.zero;
		createdTime = Time.time;
		reachedTarget = false;
		hpCurrent = hpMax;
		if (collideCheckDelay > 0) {
			collider.enabled = false;
			collideCheckDelayRemain = collideCheckDelay;
		}
	}
	
	public void OnDespawned() {
		// Removal is by name, so it also drops a same-named entry added by another bullet.
		activeBullets.Remove(name);
		if (trailCns != null) {
			trailCns.target = null;
			trailCns = null;
		}
		if (trail != null) {
			trail.GetComponent<TrailHeader>().target = null;
		}
		if (targetCircle != null) {
			targetCircle.SendMessage("Remove", SendMessageOptions.DontRequireReceiver);	
		}
		if (onBulletGone != null) {
			onBulletGone(this);
		}
	}
	
	IEnumerator TimedDespawn() {
		// One coroutine starts for each spawn; the bullet is removed after lifespan whether or not
		// it hit anything.
		yield return new WaitForSeconds(lifespan);
		targetHitted = false;
		collider.enabled = false;
		transform.SendMessage("Remove", SendMessageOptions.DontRequireReceiver);
	}
	
	Texture2D GetScreenshot(bool argb32) {
		Rect r = Camera.main.pixelRect;
        Texture2D tx = new Texture2D((int)r.width, (int)r.height,
		                             (argb32 ? TextureFormat.ARGB32 : TextureFormat.RGB24),
		                             false);
       tx.Apply(false);
       return tx;
	}
	
	/// <summary>
	/// Casts from the spawn point along forward to find where the obstacle was entered, then pulls
	/// the effect 0.5 units toward the camera so it draws in front. If the ray misses, the bullet's
	/// current position is used.
	/// </summary>
	void SpawnObstacleEffect(Collider other) {
		RaycastHit hit = new RaycastHit();
		
		Vector3 pos = transform.position;
		if (other != null && other.Raycast(new Ray(startPosition, transform.forward), out hit, 100f)) {
			pos = hit.point - Camera.main.transform.forward * 0.5f;
		}
		
		// A ColliderType on the obstacle can override the default obstacle effect.
		ColliderType ct = other.GetComponent<ColliderType>();
		if (ct != null && ct.effectPrefab != null) {
			PoolManager.Pools[poolName].Spawn(ct.effectPrefab, pos, Quaternion.identity);
		} else {
			PoolManager.Pools[poolName].Spawn(effectObstaclePrefab, pos, Quaternion.identity);
		}
		
		if (hitObstacleAudio.Length > 0) {
			// Random.Range with ints excludes the upper bound, so with 3 clips the index is 0 to
			// 2.
			int index = Mathf.Min(Random.Range(0, hitObstacleAudio.Length), hitObstacleAudio.Length - 1);
			// Sound plays only for bullets without a shooter or with a shooter not run by AI.
			if (fromPlayer == null || !fromPlayer.controlByAI) {
				bgmController.PlaySfx(hitObstacleAudio[index]);
			}
		}
		
	}
	
	/// <summary>
	/// Sends Remove and disables the collider, so no further triggers arrive during removal.
	/// </summary>
	void RemoveObject() {
		transform.SendMessage("Remove", SendMessageOptions.DontRequireReceiver);
		collider.enabled = false;
	}
	
	void SpawnEffect(Collider other) {
		RaycastHit hit = new RaycastHit();
		
		Vector3 position = transform.position;
		// Unlike SpawnObstacleEffect, this casts from the current position and only 10 units
		// ahead.
		if (other != null && other.Raycast(new Ray(transform.position, transform.forward), out hit, 10f)) {
			position = hit.point;
		}
		
		Transform t = PoolManager.Pools[poolName].Spawn(effectPrefab, position, transform.rotation);
		SwapMaterial sm = t.GetComponent<SwapMaterial>();
		if (sm != null) {
			// effectIndex picks the material variant on the spawned effect.
			sm.ChangeMaterial(effectIndex);
		}
	}
	
	/// <summary>
	/// The label follows this bullet. The default -1 means no number is written.
	/// </summary>
	GameObject CreateLabel(string _labelName, int _number = -1) {
		GameObject go = InstantiateObject(_labelName, null, Vector3.zero, Vector3.zero, Vector3.one);
		go.GetComponentInChildren<UIFollowObject>().target = transform;
		go.GetComponentInChildren<UIFollowObject>().offset = Vector3.zero;
		if (_number != -1) {
			UILabel label = go.GetComponentInChildren<UILabel>();
			if (label != null) {
				label.text = string.Format("{0}", _number);
			}
		}
		return go;
	}
	
	bool CreateLabelIfFromPlayer() {
		PlayerController con = from != null ? from.GetComponent<PlayerController>() : null;
			
		if (con != null) {
			CreateLabel("10_Gui/Prefab/Battle/shootname_bullet_p");
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Acts only when a player bullet meets a shootable bullet. It damages the other bullet,
	/// scores, and removes this one.
	/// </summary>
	void HandleBulletHelper(Transform _transformToStore, Collider other) {
		Bullet bulletScript = _transformToStore.gameObject.GetComponent<Bullet>();
		if (isFromPlayer && bulletScript != null && bulletScript.canBeShot) {
			
			Debug.Log("HandleBulletHelper: " + deduct);
			
			bulletScript.OnHitByBullet(deduct, collider);
		
			if (fromPlayer != null) {
				int combo = 0;
				// Score scales with combo slot 0's count, at least 1: scoreBullet 10 and count 3
				// give 30, and count 0 gives 10.
				int hit	= Mathf.Max(uiComboHit[combo].count, 1);
				int dpScore = Constant.scoreBullet * hit;
				fromPlayer.UpdateData(PlayerData.Score, dpScore);
				
				if (onHit != null) {
					onHit(dpScore, false, fromPlayer.controlByAI);
				}
			}
		
			SpawnObstacleEffect(other);
			RemoveObject();
		}
	}
	
	/// <summary>
	/// Reports a hit with zero score, so listeners still get the event.
	/// </summary>
	public void OnHitBreakable() {
		if (fromPlayer != null) {
			int dpScore = 0;
			fromPlayer.UpdateData(PlayerData.Score, dpScore);
				
			if (onHit != null) {
				onHit(dpScore, false, fromPlayer.controlByAI);
			}
		}
	}
	
	/// <summary>
	/// The threshold 0.01 absorbs float error. With hpMax 3 and deduct 1, the fills are 2/3, 1/3
	/// and 0, and the third hit removes the bullet.
	/// </summary>
	public void OnHitByBullet(float _deduct, Collider _other) {
		hpCurrent -= _deduct;
		holdTimeRemain = holdTimeOnHit;
		SendMessage("UpdateFillAmount", hpCurrent / hpMax, SendMessageOptions.DontRequireReceiver);
		if (hpCurrent <= 0.01f) {
			SpawnObstacleEffect(_other);
			RemoveObject();
		}
	}
	
	/// <summary>
	/// Chooses between three cases: the target is a blocking object, the target is a person, or
	/// there is no usable target, in which case only obstacles and bullets matter.
	/// </summary>
	void CheckCollide(Collider other) {
			
		PassMessage pm = other.GetComponent<PassMessage>();
		// A PassMessage collider stands in for its receiver, so repeat checks and OnHit go to the
		// receiving object.
		Transform transformToStore = pm == null ? other.transform : pm.messageReceiver.transform;
		foreach (Transform t in hittedObjects) {
			if (transformToStore == t) {
				return;
			}
		}
		
		// if bullet is moving toward target  && target is block => block protect target
		if (!ignoreTarget && target!= null
			&& (target.tag == "Obstacle" || target.tag == "Cover" || target.tag == "Transparent" || target.tag == "Breakable" || target.tag == "Rock")) {
			// A direct first hit on the blocking target.
			if (targetHitted == false && transformToStore == target) {
				hittedObjects.Add(transformToStore);
				SpawnObstacleEffect(other);
				target.SendMessage("OnHit", this, SendMessageOptions.DontRequireReceiver);
				RemoveObject();
				targetHitted = true;
			} else {
				hittedObjects.Add(transformToStore);
				RaycastHit hit = new RaycastHit();
				RaycastHit hit2 = new RaycastHit();
				// Two rays from the spawn point along forward, one against the target and one
				// against this collider. Whichever surface is nearer is treated as struck first.
				Collider c = target.GetComponentInChildren<Collider>();
				if (c!= null && c.Raycast(new Ray(startPosition, transform.forward), out hit, 100f)
					&& other != null && other.collider.Raycast(new Ray(startPosition, transform.forward), out hit2, 100f)) {
						// 障碍物离开始位置更近 && the bullet have not hit the target yet => only spwan effect of owstacle
						if (targetHitted == false && Vector3.Distance(hit.point, startPosition) < Vector3.Distance(hit2.point, startPosition)) {
							SpawnObstacleEffect(c);
							RemoveObject();
							target.SendMessage("OnHit", this, SendMessageOptions.DontRequireReceiver);
							targetHitted = true;
							hittedObjects.Add(target);
						// 人比障碍物的离开始位置近
						} else if ((other.tag == "Player1" || other.tag == "Player2" || other.tag == "Friend") && isFromPlayer == false 
							|| other.tag == "Enemy" && Vector3.Distance(hit.point, hit2.point) < 2) {
							if (pm != null) {
								PlayerController pc = transformToStore.GetComponent<PlayerController>();
								Npc npc = transformToStore.GetComponent<Npc>();
								if ((npc != null && (!npc.isHostage || transformToStore == target)) || (pc != null && (canBeShot || pc.canBeShot))) {
									SpawnEffect(other);
									pm.SendMessage("OnHit", this, SendMessageOptions.DontRequireReceiver);
									if (!shootThrough) {
										RemoveObject();
									}
								}
							} else {
								SpawnEffect(other);
								if (!shootThrough) {
									RemoveObject();
								}
							}
						// 撞到子弹
						} else if (other.tag == "Bullet") {
							HandleBulletHelper(transformToStore, other);
						}
						
					// 互相看不到 或者 后面中的子弹
				} else if (targetHitted || other.tag == "Bullet") {
					HandleBulletHelper(transformToStore, other);
				}
			}
			
		// if(bullet is moving toward target && target is person) => person protect target
		} else if (!ignoreTarget && target != null 
			&& other.tag != from.tag 
			&& (((target.tag == "Player1" || target.tag == "Player2" || target.tag == "Friend") && isFromPlayer == false ) || target.tag == "Enemy")) {
			// Recorded before any checks, so this object is never examined again during this
			// flight.
			hittedObjects.Add(transformToStore);
			// A direct hit on the person aimed at, provided they may be hit.
			if (targetHitted == false && transformToStore == target) {
				PlayerController pc = transformToStore.GetComponent<PlayerController>();
				Npc npc = transformToStore.GetComponent<Npc>();
				
				// transformToStore.gameObject equals npc.gameObject whenever npc was found on it,
				// so hostages pass this check too.
				if ((npc != null && (!npc.isHostage || transformToStore.gameObject == npc.gameObject)) || (pc != null && (canBeShot || pc.canBeShot))) {
					SpawnEffect(other);
					if (pm != null) { 
						pm.SendMessage("OnHit", this, SendMessageOptions.DontRequireReceiver);
					}
					targetHitted = true;
					if (from != null) {
						from.SendMessage("BulletHittedTarget", this, SendMessageOptions.DontRequireReceiver);
					}
					if (!shootThrough) {
						RemoveObject();
					}
				}
				
			} else {
				RaycastHit hit = new RaycastHit();
				RaycastHit hit2 = new RaycastHit();
				Collider c = target.GetComponentInChildren<Collider>();
				if (c!= null && c.Raycast(new Ray(startPosition, transform.forward), out hit, 100f)
						&& other != null && other.collider.Raycast(new Ray(startPosition, transform.forward), out hit2, 100f)) {
						// The target lies in front of this collider, so the hit goes to the target
						// instead. Here the bullet is not removed.
						if (targetHitted == false && Vector3.Distance(hit.point, startPosition) < Vector3.Distance(hit2.point, startPosition)) {
							PassMessage pm2 = target.GetComponentInChildren<PassMessage>();
							if (pm2 != null) {
								PlayerController pc = pm2.messageReceiver.GetComponent<PlayerController>();
								Npc npc = pm2.messageReceiver.GetComponent<Npc>();
				
								if ((npc != null && (!npc.isHostage || transformToStore.gameObject == npc.gameObject)) || (pc != null && (canBeShot || pc.canBeShot))) {
									pm2.SendMessage("OnHit", this, SendMessageOptions.DontRequireReceiver);
									targetHitted = true;
									hittedObjects.Add(target);
									SpawnEffect(c);
									if (from != null) {
										from.SendMessage("BulletHittedTarget", this, SendMessageOptions.DontRequireReceiver);
									}
								}
							} else {
								targetHitted = true;
								hittedObjects.Add(target);
								SpawnEffect(c);
								if (from != null) {
									from.SendMessage("BulletHittedTarget", this, SendMessageOptions.DontRequireReceiver);
								}
							}
						} else if ((((other.tag == "Player1" || other.tag == "Player2" || other.tag == "Friend") && isFromPlayer == false) || other.tag == "Enemy")) {
							PlayerController pc = transformToStore.GetComponent<PlayerController>();
							Npc npc = transformToStore.GetComponent<Npc>();
							if ((npc != null && (!npc.isHostage || transformToStore == target)) || (pc != null && (canBeShot || pc.canBeShot))) {
								SpawnEffect(other);
								if (pm != null) {
									pm.SendMessage("OnHit", this, SendMessageOptions.DontRequireReceiver);
								}
								if (!shootThrough) {
									RemoveObject();
								}
							}
						} else if (other.tag == "Bullet") {
							HandleBulletHelper(transformToStore, other);
						} else if (targetHitted) {
							if ((!ignoreObstacleTag && other.tag == "Obstacle")
								|| (!ignoreCoverTag && other.tag == "Cover") || other.tag == "Transparent" || other.tag == "Rock" || other.tag == "Breakable") {
								SpawnObstacleEffect(other);
								RemoveObject();
							}
						}
				} else {
					// end up hitting Target
					if ((((other.tag == "Player1" || other.tag == "Player2" || other.tag == "Friend") && isFromPlayer == false) || other.tag == "Enemy")) {
						PlayerController pc = transformToStore.GetComponent<PlayerController>();
						Npc npc = transformToStore.GetComponent<Npc>();
						if ((npc != null && (!npc.isHostage || transformToStore == target)) || (pc != null && (canBeShot || pc.canBeShot))) {
							SpawnEffect(other);
							if (pm != null) {
								pm.SendMessage("OnHit", this, SendMessageOptions.DontRequireReceiver);
							}
							if (!shootThrough) {
								RemoveObject();
							}
						}
					} 
					// Runs after the person check, so a person who has been hit can also end the
					// flight here once targetHitted is set.
					if (other.tag == "Bullet") {
						HandleBulletHelper(transformToStore, other);
					} else if (targetHitted) {
						SpawnObstacleEffect(other);
						RemoveObject();
					} else if (other.tag == "Rock" || (!ignoreCoverTag && other.tag == "Cover") || other.tag == "Breakable") {
						SpawnObstacleEffect(other);
						RemoveObject();
					}
				}
			}
		} else if ((!ignoreObstacleTag && other.tag == "Obstacle")
			|| (!ignoreCoverTag && other.tag == "Cover") || other.tag == "Rock") {
			SpawnObstacleEffect(other);
			RemoveObject();
		} else if (other.tag == "Bullet") {
			HandleBulletHelper(transformToStore, other);
		}
	}
	
	/// <summary>
	/// Enter, stay and exit all route to CheckCollide; hittedObjects keeps repeats from acting
	/// again.
	/// </summary>
	public void OnTriggerEnter(Collider other) {
		CheckCollide(other);
	}
	
	public void OnTriggerStay(Collider other) {
		CheckCollide(other);
	}
	
	public void OnTriggerExit(Collider other) {
		CheckCollide(other);
	}
	
	/// <summary>
	/// Every enabled bullet reacts when any spawner finishes, showing its effect and removing
	/// itself.
	/// </summary>
	void OnSpanwerFinish(int _playerIndex) {
		PoolManager.Pools[poolName].Spawn(effectPrefab, transform.position, transform.rotation);
		RemoveObject();
	}
}
