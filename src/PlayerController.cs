using UnityEngine;
using System.Collections;
using CorruptedSmileStudio.Spawner;

/// <summary>
/// A runner: player[0] the human (tag Player1), player[1] the AI (Player2, controlByAI, with
/// PlayerAI). Its AvatarAnimation moves it along the stage toward decreasing x; it stops at the
/// spawners, shoots the npcs with its gun (ammo, then a reload), takes enemy hits, and counts its
/// score, coins and mission items. The static methods raise the run's events for the spawners and
/// the GameController.
/// </summary>
public class PlayerController : MonoBehaviour {
	public static PlayerController[] player = new PlayerController[2];
	// mission items obtained at the current spawner by both runners
	public static int missionObtained;
	static bool canFire;

	public static event System.Action<int> onSpawnerFinish;
	// the runner first at a spawner
	public static event System.Action<int> onRunFinish;
	public static event System.Action onRunStart;
	public static event System.Action<bool> onCanFire;
	public static event System.Action onFireFirst;
	public static event System.Action<float, bool> onHit;
	public static event System.Action<float, bool> onUpdateHp;
	public static event System.Action<bool> onBreakCombo;
	public static event System.Action<bool> onDead;
	public static event System.Action onPreRevive;
	public static event System.Action onRevive;
	public static event System.Action<int> onRestart;
	// runner index, its mission items, mission count
	public static event System.Action<int, int, int> onItemObtained;
	public static event System.Action onCoinUpdated;
	public static event System.Action onCollectItemObtained;
	public static event System.Action onLevelFinish;

	public bool controlByAI;
	public bool canBeShot = true;
	public bool running;
	public bool stunned;
	public bool shielded;
	public float life;
	public float currentLife;
	public int ammo;
	public int ammoRemain;
	public float reloadTime = 1f;
	public bool shootFromIdle;
	public bool shootFromReload;
	public bool isLastTimeIdle = true;
	public float lastFireTime;
	public float timeFromShootToIdleOrReload = 0.5f;
	public int spawnerId;
	public Transform[] traps = new Transform[0];
	public int[] trapTypes = new int[0];
	public int currentSuit;
	public SavedData savedData;
	public UIComboHit[] uiComboHits;
	public GameObject avatar;
	public Animator animator;
	public BlinkObject blinkObject;
	public int score;
	public int missionItems;

	AvatarAnimation avatarAnimation;
	Vector3 positionOri;
	bool reloaded;
	bool pressed;

	public static bool CanFire() {
		return canFire;
	}

	void Awake() {
		player[controlByAI ? 1 : 0] = this;
	}

	void OnEnable() {
		GameController.onRestart += OnGameRestart;
	}

	void OnDisable() {
		GameController.onRestart -= OnGameRestart;
	}

	void Start() {
		savedData = controlByAI && SavedData.tankIndex >= 0 ? SavedData.GetInstance(SavedData.tankIndex) : SavedData.Instance;
		currentSuit = savedData.currentSuit;
		life = Constant.suitHp[currentSuit][savedData.suitHpLevels[currentSuit]];
		ammo = Constant.suitAmmo[currentSuit][savedData.suitAmmoLevels[currentSuit]];
		currentLife = life;
		ammoRemain = ammo;
		avatarAnimation = GetComponentInChildren<AvatarAnimation>();
		if (avatar == null) avatar = avatarAnimation.gameObject;
		if (animator == null) animator = avatar.GetComponent<Animator>();
		if (blinkObject == null) blinkObject = GetComponent<BlinkObject>();
		RecordPositionOri();
	}

	// The human shoots what a tap hits.
	void Update() {
		if (controlByAI || !canFire) return;
		bool down = Input.GetMouseButton(0);
		RaycastHit hit;
		if (down && !pressed && Camera.main != null && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit)) {
			PassMessage pm = hit.collider.GetComponent<PassMessage>();
			OnFire(hit.point, pm != null && pm.messageReceiver != null ? pm.messageReceiver.transform : hit.transform, Input.mousePosition, false, false);
		} else if (!down && pressed) {
			EndFire();
		}
		pressed = down;
	}

	public void RecordPositionOri() {
		positionOri = transform.position;
	}

	public void Run() {
		if (currentLife <= 0) return;
		running = true;
		// keeps its lane while running
		avatarAnimation.targetZValue = transform.position.z;
		avatarAnimation.SetRun(true);
		if (!controlByAI && onRunStart != null) onRunStart();
	}

	// Stops running at _position's x.
	public void RunTo(Vector3 _position) {
		avatarAnimation.targetZValue = transform.position.z;
		avatarAnimation.RunTo(_position);
		avatarAnimation.SetRun(false);
	}

	void OnRun(bool _status) {
		running = _status;
	}

	/// <summary>
	/// One shot at _target through _position. A melee shot spends no ammo and a power shot goes
	/// through; the last round starts the reload.
	/// </summary>
	public void OnFire(Vector3 _position, Transform _target, Vector2 _screenPoint, bool _melee, bool _power) {
		if (stunned || currentLife <= 0 || (ammoRemain <= 0 && !_melee)) return;
		shootFromIdle = isLastTimeIdle;
		shootFromReload = reloaded;
		reloaded = false;
		isLastTimeIdle = false;
		if (shootFromIdle && onFireFirst != null) onFireFirst();
		lastFireTime = Time.time;
		avatarAnimation.SetShoot(true, _position);
		Gun gun = avatarAnimation.gun;
		Vector3 from = gun.muzzle != null ? gun.muzzle.position : transform.position;
		Transform t = InstanceManager.Spawn(gun.bullet.transform, from, Quaternion.LookRotation(_position - from), gun.bullet.GetComponent<Bullet>().poolName);
		Bullet b = t.GetComponent<Bullet>();
		b.from = gameObject;
		b.target = _target;
		b.targetPosition = _position;
		b.uiComboHit = uiComboHits;
		b.shootThrough = gun.shootThrough || _power;
		b.effectIndex = controlByAI ? 1 : 0;
		b.CheckFrom();
		if (!_melee && --ammoRemain <= 0) StartCoroutine(Reload());
	}

	IEnumerator Reload() {
		avatarAnimation.SetReload(true);
		yield return new WaitForSeconds(reloadTime);
		ammoRemain = ammo;
		reloaded = true;
	}

	public void EndFire() {
		isLastTimeIdle = true;
		if (avatarAnimation != null) avatarAnimation.SetShoot(false, Vector3.zero);
	}

	public void DeactiveNow() {
		EndFire();
	}

	void OnJump() {
		animator.SetBool("Jump", true);
	}

	void OnSlide() {
		animator.SetBool("Slide", true);
	}

	// a trap
	void OnHurt() {
		if (shielded || blinkObject.blinkRemain > 0) return;
		animator.SetBool("Hurt", true);
		if (onBreakCombo != null) onBreakCombo(controlByAI);
	}

	// SuperEffectController on this object: its shield and stun
	void OnShield() {
		shielded = true;
	}

	void OnShieldOff() {
		shielded = false;
	}

	void StunOn() {
		EndFire();
	}

	// OnFire already waits while stunned
	void StunOff() {
	}

	// A Bullet, or the GameObject of an npc exploding by the runner.
	void OnHit(Object _object) {
		Bullet b = _object as Bullet;
		GameObject g = _object as GameObject;
		Npc bomber = g != null ? g.GetComponent<Npc>() : null;
		Damage(b != null ? b.deduct * b.deductFactor : bomber != null ? bomber.explosionHit : 1);
	}

	void OnHitHead(Object _object) {
		OnHit(_object);
	}

	void OnHitBody(Object _object) {
		OnHit(_object);
	}

	// Shooting a hostage costs life.
	public void OnHitHostage(int _deduct) {
		Damage(_deduct);
	}

	void Damage(float _deduct) {
		if (currentLife <= 0 || shielded) return;
		currentLife -= _deduct;
		avatarAnimation.SetHit(true);
		if (onHit != null) onHit(_deduct, controlByAI);
		if (onBreakCombo != null) onBreakCombo(controlByAI);
		if (currentLife > 0) return;
		EndFire();
		avatarAnimation.Dead(true);
		if (onDead != null) onDead(controlByAI);
	}

	public void Revive() {
		if (onPreRevive != null) onPreRevive();
		currentLife = life;
		avatarAnimation.Dead(false);
		if (onUpdateHp != null) onUpdateHp(currentLife, controlByAI);
		if (onRevive != null) onRevive();
	}

	/// <summary>
	/// Score adds to the score; coins are banked for the human (in an event run they are the
	/// event's items); what the current mission asks for counts toward it.
	/// </summary>
	public void UpdateData(PlayerData _type, int _value) {
		GameController gc = GameController.instance;
		bool coin = _type == PlayerData.Coin || _type == PlayerData.CoinIn30Sec;
		if (_type == PlayerData.Score) {
			score += _value;
		} else if (coin && !controlByAI && SavedData.stageIsEvent && SavedData.eventIsRun) {
			SavedData.Instance.collectedItems++;
			if (onCollectItemObtained != null) onCollectItemObtained();
		} else if (coin && !controlByAI) {
			SavedData.coinsObtained += _value;
			if (onCoinUpdated != null) onCoinUpdated();
		}
		if (gc != null && (_type == gc.missionType || (coin && (gc.missionType == PlayerData.Coin || gc.missionType == PlayerData.CoinIn30Sec)))) {
			missionItems += _value;
			missionObtained += _value;
			if (onItemObtained != null) onItemObtained(controlByAI ? 1 : 0, missionItems, gc.missionCount);
		}
	}

	public void Win() {
		animator.SetBool("Win", true);
	}

	public void Lose() {
		animator.SetBool("Lose", true);
	}

	void OnGameRestart() {
		StopAllCoroutines();
		CancelInvoke();
		transform.position = positionOri;
		currentLife = life;
		ammoRemain = ammo;
		missionItems = 0;
		score = 0;
		EndFire();
		avatarAnimation.SetRun(false);
		avatarAnimation.Dead(false);
		animator.SetBool("Win", false);
		animator.SetBool("Lose", false);
		if (!controlByAI && onRestart != null) onRestart((int)life);
	}

	// The first runner at a spawner wins the run; the battle starts.
	public static void RunFinish(int _player) {
		SavedData.cups.Add(_player);
		SetCanFire(true);
		if (onRunFinish != null) onRunFinish(_player);
	}

	public static void SpawnerFinish(int _player) {
		SavedData.cups.Add(_player);
		SetCanFire(false);
		if (onSpawnerFinish != null) onSpawnerFinish(_player);
	}

	public static void LevelFinish(bool _humanWon) {
		SetCanFire(false);
		if (onLevelFinish != null) onLevelFinish();
		for (int i = 0; i < player.Length; i++) {
			if (player[i] == null) continue;
			if ((i == 0) == _humanWon) player[i].Win();
			else player[i].Lose();
		}
	}

	static void SetCanFire(bool _canFire) {
		canFire = _canFire;
		if (onCanFire != null) onCanFire(_canFire);
	}
}
