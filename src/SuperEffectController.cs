/*
 * Tracks one player's stun, shield and tank charges, shows them on NGUI buttons and labels, and
 * runs the stun and shield timers. Charge counts are seeded from SavedData, and the static events
 * subscribed in OnEnable re-run EvaluateButtons. StunOpponent on one instance calls Stun on the
 * linked opponent, whose StunLoop coroutine raises the static onStunFinish when it ends; every
 * enabled instance receives that event, which clears the stunner's stunningOpponent flag. OnShield
 * starts a countdown that Update runs until the shield effect and button are restored.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class SuperEffectController : MonoBehaviour {
    public static event System.Action onStunFinish;
    public static event System.Action onShield;

    void OnEnable() {
        onStunFinish += OnStunFinish;
        PlayerController.onSpawnerFinish += OnSpawnerFinish;
        PlayerController.onRunStart += EvaluateButtons;
        MultiSpawner.onPrepareBattle += EvaluateButtonsOnPrepareBattle;
        GameController.onTutorial += OnTutorialStart;
        PlayerAI.onActive += OnTankActive;
        PlayerAI.onInActive += OnTankInActive;
    }

    void OnDisable() {
        onStunFinish -= OnStunFinish;
        PlayerController.onSpawnerFinish -= OnSpawnerFinish;
        PlayerController.onRunStart -= EvaluateButtons;
        MultiSpawner.onPrepareBattle -= EvaluateButtonsOnPrepareBattle;
        GameController.onTutorial -= OnTutorialStart;
        PlayerAI.onActive -= OnTankActive;
        PlayerAI.onInActive -= OnTankInActive;
    }

    public GameObject lighteningEffect;
    public GameObject stunEffect;
    public GameObject shieldEffect;
    public UIButton stunButton;
    public UIButton shieldButton;
    public GameObject shieldButtonDisable;
    public UIButtonMessageProp tankButton;
    public GameObject tankButtonDisable;
    public UILabel stunLabel;
    public UILabel shieldLabel;
    public UILabel tankLabel;

    public float stunDuration = 8f;
    public float shieldDuration = 8f;

    public ObscuredInt stunCount = 3;
    public ObscuredInt shieldCount = 3;
    public ObscuredInt tankCount = 3;

    /// <summary>
    /// Set by OnTankActive and read by OnPlayerRevive to decide whether the extra tank charge was
    /// already spent.
    /// </summary>
    public bool tankCalled = false;

    public PlayerController myself;
    public SuperEffectController opponent;
    /// <summary>
    /// Seconds of stun left; StunLoop counts it down, and zeroing it ends the loop within 0.1 s.
    /// </summary>
    public float stunDurationRemain;
    public float shieldDurationRemain;

    public AudioClip audioStun;
    public AudioClip audioShield;

    [HideInInspector]
    public BgmController bgmController;

    /// <summary>
    /// True from StunOpponent until onStunFinish fires, and it keeps the stun button disabled
    /// during that time.
    /// </summary>
    public bool stunningOpponent = false;
    bool shieldOn;
    /// <summary>
    /// Makes EvaluateButtons seed stunCount only once, so later calls keep the in-battle count.
    /// </summary>
    bool battleStarted = false;

    /// <summary>
    /// Runs before Start, so shieldCount is set before the first EvaluateButtons.
    /// </summary>
    void Awake() {
        shieldCount = SavedData.Instance.shield;
    }
    void Start() {
        stunEffect.SetActive(false);
        lighteningEffect.SetActive(false);

        if(shieldEffect != null) {
            shieldEffect.SetActive(false);
        }

        // Stun plays its sound through bgmController, so it must be found here if no reference was
        // assigned.
        if(bgmController == null) {
            GameObject gameController = GameObject.FindWithTag("GameController");
            if(gameController != null) {
                bgmController = gameController.GetComponent<BgmController>();
            }
        }

        if(tankButton != null) {
            // Tank charges are saved lightning plus one, and they are seeded only when a tank
            // button exists.
            tankCount = SavedData.Instance.lightning + 1;
        }

        EvaluateButtons();

    }

    void Update() {
        if(stunButton != null) {
            // Re-checked every frame: the button is enabled only when this player is not stunned,
            // is not already stunning the opponent, and has charges left.
            stunButton.isEnabled = (myself.stunned == false && stunningOpponent == false && stunCount > 0);
        }

        if(shieldDurationRemain > 0) {
            shieldDurationRemain -= Time.deltaTime;
            // When the shield countdown crosses zero, the button returns only if shields remain.
            // OnShieldOff goes to this GameObject's components, and a missing receiver is allowed.
            if(shieldDurationRemain <= 0) {
                if(shieldButton != null && shieldCount > 0) {
                    shieldButton.gameObject.SetActive(true);
                    shieldButtonDisable.SetActive(false);
                }

                if(shieldEffect != null) {
                    shieldEffect.SetActive(false);
                    SendMessage("OnShieldOff", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    public void StunOpponent() {
        if(stunCount <= 0) {
            return;
        }

        // This stays true until the opponent's StunLoop raises onStunFinish.
        stunningOpponent = true;

        stunCount--;
        // Keeps saved lightning no higher than the stuns left: lightning 5 and stunCount 2 gives
        // min(4, 2) = 2.
        SavedData.Instance.lightning = Mathf.Clamp(SavedData.Instance.lightning - 1, 0, stunCount);
        if (stunLabel != null){
			// Label shows "99+" above 99.
			if (stunCount > 99)
				stunLabel.text = "99+";
			else
                stunLabel.text = string.Format("{0}", stunCount);
        }

        opponent.Stun();

        // Only a human-controlled player's uses are counted.
        if (myself.controlByAI == false)
            SavedData.Instance.lightningUsed++;
    }

    /// <summary>
    /// Called by opponent when they are stunning me
    /// </summary>
    public void Stun() {
        // An AI-controlled player with the saved superPowerUp flag is stunned 1.5 times as long,
        // so 8 s becomes 12 s.
        if(SavedData.Instance.superPowerUp && myself.controlByAI) {
            stunDurationRemain = stunDuration * 1.5f;
        }
        else {
            stunDurationRemain = stunDuration;
        }

        // Restarting by name means a second stun resets the timer in a single loop instead of
        // running two loops.
        StopCoroutine("StunLoop");
        StartCoroutine("StunLoop");

        bgmController.PlaySfx(audioStun);
    }

    /// <summary>
    /// Waits 0.2 s before showing the stun effect, then drains stunDurationRemain in 0.1 s steps,
    /// so 8 s takes about 80 iterations. StunOn and StunOff are sent without DontRequireReceiver.
    /// </summary>
    System.Collections.IEnumerator StunLoop() {
        myself.stunned = true;
        lighteningEffect.SetActive(true);
        Debug.Log("Stunloop");
        SendMessage("StunOn");
        yield return new WaitForSeconds(0.2f);
        stunEffect.SetActive(true);

        while(stunDurationRemain > 0) {
            stunDurationRemain -= 0.1f;
            yield return new WaitForSeconds(0.1f);
        }

        stunEffect.SetActive(false);
        lighteningEffect.SetActive(false);

        myself.stunned = false;
        SendMessage("StunOff");

        // Static event, so every enabled controller's OnStunFinish runs, including the stunner's.
        if(onStunFinish != null) {
            onStunFinish();
        }
    }

    void OnStunFinish() {
        if(stunningOpponent) {
            stunningOpponent = false;
        }
    }

    /// <summary>
    /// Adapter for the onPrepareBattle signature, which ignores both arguments.
    /// </summary>
    void EvaluateButtonsOnPrepareBattle(int _dummy, Vector3 _dummy2) {
        EvaluateButtons();
    }

    void EvaluateButtons() {
        if(!battleStarted) {
            battleStarted = true;
            // For example, saved lightning 2 gives 3 stuns for the battle.
            stunCount = SavedData.Instance.lightning + 1;
        }

        if (stunLabel != null) {
            if (stunCount > 99)
                stunLabel.text = "99+";
            else
                stunLabel.text = string.Format("{0}", stunCount);
        }

        // Unlike stunCount, the shield count is re-read from SavedData on every call.
        shieldCount = SavedData.Instance.shield;
        if (shieldLabel != null) {
            if (shieldCount > 99)
                shieldLabel.text = "99+";
            else
                shieldLabel.text = string.Format("{0}", shieldCount);
        }

        // The shield button is enabled only with shields left and the PlayerPrefs key "Tutorial17"
        // set to a nonzero value.
        if(shieldButton != null && (shieldCount <= 0 || PlayerPrefs.GetInt("Tutorial17", 0) == 0)) {
            shieldButton.isEnabled = false;
        }
        else if(shieldButton != null) {
            shieldButton.isEnabled = true;
        }

        // The tank button is re-shown here even if OnTankActive hid it; it is enabled only after
        // "Tutorial10" is set and while charges remain.
        if(tankButton != null) {
            tankButton.gameObject.SetActive(true);
            tankButton.GetComponent<UIButton>().isEnabled = (PlayerPrefs.GetInt("Tutorial10", 0) != 0 && tankCount > 0);
            tankButtonDisable.SetActive(false);
            tankLabel.text = string.Format("{0}", tankCount);
        }
    }

    void OnSpawnerFinish(int _playerIndex) {
        // Zeroing the timer lets a running StunLoop finish on its next step and raise
        // onStunFinish.
        stunDurationRemain = 0;
    }

    public void OnPlayerRevive() {
        Debug.Log("OnPlayerRevive");
        Debug.Log("lightning:" + SavedData.Instance.lightning);
        stunDurationRemain = 0;
        // With saved lightning 2, the count is 2 if a tank was already called and 3 if not.
        if(tankCalled) {
            tankCount = SavedData.Instance.lightning;
            
        }
        else {
            tankCount = SavedData.Instance.lightning + 1;
        }

        shieldCount = SavedData.Instance.shield;
        EvaluateButtons();
        Debug.Log("tankCount:" + tankCount);
    }

    void OnShield() {
        // Consumes from the saved stock directly, so the spend is kept in SavedData.
        SavedData.Instance.shield--;
        shieldCount = SavedData.Instance.shield;
        shieldEffect.SetActive(true);
        shieldDurationRemain = shieldDuration;
        // EvaluateButtons runs before the button is hidden below, so the hide is the final state.
        EvaluateButtons();

        if(shieldButton != null) {
            shieldButton.gameObject.SetActive(false);
            shieldButtonDisable.SetActive(true);
        }

        if(onShield != null) {
            onShield();
        }
    }

    void OnTutorialStart(int _tutorialIndex) {
        EvaluateButtons();
    }

    void OnTankActive() {
        // PlayerAI.onActive is static, so every instance receives it; only AI-controlled ones
        // react.
        if (myself.controlByAI == false)
            return;
        
        tankCount = Mathf.Max(tankCount - 1, 0);
        tankCalled = true;


        Debug.Log(string.Format("tank count tankCount:{0} SavedData: {1}", tankCount, SavedData.Instance.lightning));
        // Lightning drops only when tankCount falls below it: tankCount 2 and lightning 2 gives
        // tankCount 1, so lightning becomes 1. Starting from tankCount 3, lightning 2 stays 2.
        if (tankCount < SavedData.Instance.lightning)
            SavedData.Instance.lightning = Mathf.Max(SavedData.Instance.lightning - 1, 0);

        tankLabel.text = string.Format("{0}", tankCount);
        if (tankButton != null) {
            tankButton.gameObject.SetActive(false);
            tankButtonDisable.SetActive(true);
        }
        Debug.Log(string.Format("OnTankActive lightning:{0}", SavedData.Instance.lightning));
    }

    void OnTankInActive() {
        if (myself.controlByAI == false)
            return;
        
        // The button comes back only if tank charges remain.
        if(tankCount > 0 && tankButton != null) {
            tankButton.gameObject.SetActive(true);
            tankButtonDisable.SetActive(false);
        }
    }
}
