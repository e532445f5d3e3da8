/*
 * Runs the in-game result HUD: score, life, stars, mission counters and coins. Hits from Npc and
 * Bullet add score scaled by the combo multiplier. Headshot bonuses and trigger passes also go
 * through AddScore, which advances the combo, updates both the static score and
 * SavedData.Instance.score, and awards stars against StageSetting.currentStarScores. ResultData
 * carries a player index and value so mission counters can be shown after a delay.
 */
using System.Collections;
using UnityEngine;
using CorruptedSmileStudio.Spawner;
using CodeStage.AntiCheat.ObscuredTypes;

public class ResultData
{
	public int playerIndex;
	public int value;
	
	public ResultData()
	{
		playerIndex = 0;
		value = 0;		
	}
	
	public ResultData(int _playerIndex, int _value)
	{
		playerIndex = _playerIndex;
		value = _value;		
	}
}

public class UIResult : MonoBehaviour {
	public UIDamage uiDamage;
	public UIComboHit[] uiComboHit;
	public Animation uiBloodDamage;
	public int killed;
	public float life = 5f;
	public float currentLife;
	public int cup;
	public UIAnimatedText scoreLabel;
	public UIAnimatedText[] scoreLabelForMission;
	public UILabel scoreOneBoard;
	public Animation uiStars;
	public string[] starAnimations;
	public ParticleSystem[] winningEffects;
	public int[] scoreForEffects = new int[]{1000, 10000, 100000};
	public GameObject[] scoreEffects;
	public Animation[] starEffectAnimations;
	public GameObject[] starEffects;
	public GameObject triggerPassedEffect;
	public PlayerController[] players;
	public AudioClip sfxStar;
	public UIAnimatedText coinsTotal;

	/// <summary>
	/// Static, so it is shared by every instance. It is reset in Start; ResetScore clears only the
	/// mission labels.
	/// </summary>
	public static int score = 0;
	
    private int coinsOri;
	private BgmController bgmController;	
	private int starObtained = 0;
	private ArrayList missionData = new ArrayList();
	
	private int playerFinishedSpawner;
	
	void OnEnable()
	{
		PlayerController.onHit += DeductHp;
		PlayerController.onUpdateHp += UpdateHp;
		Npc.onHit += AddScoreWithMultiply;
		Bullet.onHit += AddScoreWithMultiply;
		PlayerController.onRestart += OnRestart;
		PlayerController.onItemObtained += OnMissionTargetObtained;
		PlayerController.onSpawnerFinish += OnSpanwerFinish;
		PlayerController.onRunFinish += OnRunFinish;
		MultiSpawner.onPreSpawn += ResetScore;
		PlayerController.onPreRevive += OnPreRevive;
		PlayerController.onRevive += OnRevive;
		UIHeadShot.onUpdateScore += AddHeadShotScore;
		PositionTrigger.onTriggerPassed += OnTriggerPassed;
		GameController.onTutorial += OnTutorial;
		GameController.onBattleUI += OnBattleUI;
	}
	
	void OnDisable()
	{
		PlayerController.onHit -= DeductHp;
		PlayerController.onUpdateHp -= UpdateHp;
		Npc.onHit -= AddScoreWithMultiply;
		Bullet.onHit -= AddScoreWithMultiply;
		PlayerController.onRestart -= OnRestart;
		PlayerController.onItemObtained -= OnMissionTargetObtained;
		PlayerController.onSpawnerFinish -= OnSpanwerFinish;
		PlayerController.onRunFinish -= OnRunFinish;
		MultiSpawner.onPreSpawn -= ResetScore;
		PlayerController.onPreRevive -= OnPreRevive;
		PlayerController.onRevive -= OnRevive;
		UIHeadShot.onUpdateScore -= AddHeadShotScore;
		PositionTrigger.onTriggerPassed -= OnTriggerPassed;
		GameController.onTutorial -= OnTutorial;
		GameController.onBattleUI -= OnBattleUI;
	}
		
	void OnRestart(int _life)
	{
		life = _life;
		currentLife = life;
		killed = 0;
	}
	
	// Use this for initialization
	void Start () {
		// Reset life
		currentLife = life;
		SavedData.Instance.score = 0;
		score = 0;
		starObtained = 0;
		SavedData.starObtainedThisGame = 0;
		Vector3 v = Vector3.one * 1.5f;
		// A 16:9 screen such as 1920×1080 (ratio 1.778) falls within 0.1 of 1.775 and gets scale
		// 1.44. A 1024×768 screen (1.333) keeps 1.5.
		if (Mathf.Abs((float)Screen.width / Screen.height - 1.775f) < 0.1f)
		{
			v = Vector3.one * 1.44f;
		}
		uiBloodDamage.transform.localScale = v;
		coinsTotal.SetValue(SavedData.Instance.coins, "{0}", 0.5f, Animated.False);
		coinsOri = SavedData.Instance.coins;
		// With score 0 and delta 0 no threshold is crossed, so this hides every score effect and
		// writes 0 to the labels.
		UpdateScore(0);
		
		bgmController = GetComponent<BgmController>();
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void DeductHp(float _deduct, bool _controlledByAI)
	{
		// Damage to AI-controlled players does not touch this HUD's life.
		if (!_controlledByAI)
		{
			currentLife -= _deduct;
			uiBloodDamage.gameObject.SetActive(true);
			// Stopping first makes the blood animation restart from the beginning on every hit.
			uiBloodDamage.Stop();
			uiBloodDamage.Play();
		}
	}
	
	void UpdateHp(float _currentLife, bool _controlledByAI)
	{
		if (!_controlledByAI)
		{
			currentLife = _currentLife;
		}
	}
	
	void AddScoreWithMultiply(int _score, bool _killed, bool _controlByAI)
	{
		AddScore(_score, _killed, _controlByAI, true);
	}
	
	void AddScore(int _score, bool _killed, bool _controlByAI, bool _useScoreMultiply)
	{
		// Increase combo
		int id = 0;
		// Every call advances combo 0, including headshot bonuses and trigger passes.
		uiComboHit[id].Increase(_killed, 1);
		
		// For example, a hit worth 100 at multiplier 3 adds 300. Headshot bonuses pass false and
		// are added as they are.
		int delta = _score * (_useScoreMultiply ? uiComboHit[id].scoreMultiply : 1);
		if (_killed)
		{
			killed++;
		}
		
		UpdateScore(delta);
		
		// Thresholds are checked from the highest down to the stars already earned, so earned
		// stars never re-trigger. With thresholds {1000, 3000, 6000}, no stars yet and a score of
		// 3500, i = 2 fails and i = 1 passes, giving 2 stars and playing only effect 1.
		for (int i = StageSetting.currentStarScores.Length - 1; i >= starObtained; i--)
		{
			if (score >= StageSetting.currentStarScores[i])
			{							
				starObtained = i + 1;
				SavedData.starObtainedThisGame = starObtained;
				starEffects[i].SetActive(true);
				starEffectAnimations[i].Play();

				bgmController.PlaySfx(sfxStar);
				break;
			}
		}
	}
	
	void AddHeadShotScore(int _score)
	{
		Debug.Log("AddHeadShotScore " + _score.ToString());
		AddScore(_score, false, false, false);
	}
	
	void UpdateScore(int _score)
	{
		int strongerI = -1;
		// Crossing 1000 shows effect 0; crossing 10000 shows effect 1 and hides effect 0.
		for (int i = scoreForEffects.Length - 1; i >= 0; i --)
		{
			if (score + _score >= scoreForEffects[i] && score < scoreForEffects[i])
			{
				scoreEffects[i].SetActive(true);
				strongerI = i;
				break;
			}
			else
			{
				scoreEffects[i].SetActive(false);
			}
		}
		if (strongerI >= 0)
		{
			for (int i = 0; i < strongerI; i++)
			{
				scoreEffects[i].SetActive(false);
			}			
		}

		score += _score;
		// The saved score is changed by the same delta, so the two stay in step only while both
		// start from zero in Start.
		SavedData.Instance.score += _score;
		scoreLabel.SetValue(score, "{0}", 0.5f, Animated.True);
		scoreOneBoard.text = score.ToString();
	}
	
	public void UpdateCoins()
	{
		coinsTotal.SetValue(SavedData.Instance.coins, "{0}", 0.5f, Animated.True);
	}
	
	void OnMissionTargetObtained(int _playerIndex, int _value, int _target)
	{
		missionData.Add(new ResultData(_playerIndex, _value));
		// Like the mission bar, each event queues one entry and one delayed call that shows it one
		// second later.
		Invoke("OnMissionTargetObtainedAsync", 1.0f);		
	}
	
	void OnMissionTargetObtainedAsync()
	{
		if (missionData.Count > 0)
		{
			ResultData data = (ResultData)missionData[0];
			missionData.RemoveAt(0);
			if (scoreLabelForMission[data.playerIndex].gameObject.activeInHierarchy)
			{
				scoreLabelForMission[data.playerIndex].SetValue(data.value, "{0}", 0.5f, Animated.True);
				scoreLabelForMission[data.playerIndex].animation.Play("score_increase");
			}
			// Each player has a second label at playerIndex + 2. Each one is updated only if it is
			// active in the hierarchy.
			if (scoreLabelForMission[data.playerIndex + 2].gameObject.activeInHierarchy)
			{
				scoreLabelForMission[data.playerIndex + 2].SetValue(data.value, "{0}", 0.5f, Animated.True);
				scoreLabelForMission[data.playerIndex + 2].animation.Play("score_increase");
			}
		}
	}
	
	void ResetScore(int _playerId, PlayerData _missionType, int _missionCount)
	{
		missionData.Clear();
		CancelInvoke("OnMissionTargetObtainedAsync");
		foreach (UIAnimatedText text in scoreLabelForMission)
		{
			text.SetValue(0, "{0}", 0, Animated.False);
		}
	}
	
	void OnSpanwerFinish(int _player)
	{
		// Only player 0 adds to cup.
		if (_player == 0) cup++;
		playerFinishedSpawner = _player;
		UpdateCoins();
	}
	
	void OnRunFinish(int _player)
	{
		if (_player == 0) cup++;
		UpdateCoins();
	}
	
	public void UpdateBoard()
	{
		Debug.Log("UpdateBoard: score=" + SavedData.Instance.score);
		int count = 0;
		foreach (int cup in SavedData.cups)
		{
			if (cup == 0) count++;
		}
		
		scoreOneBoard.text = SavedData.Instance.score.ToString();		
		if (starObtained > 0)
		{
			uiStars.gameObject.SetActive(true);
			// starAnimations is indexed by star count, so 2 stars plays starAnimations[1].
			uiStars.Play(starAnimations[starObtained - 1]);
			bgmController.PlaySfx(sfxStar);
		}
	}
		
	void OnPreRevive()
	{
		uiBloodDamage.gameObject.SetActive(false);
		uiDamage.gameObject.SetActive(false);
	}
	
	void OnRevive()
	{
		int suit = SavedData.Instance.currentSuit;
		int skillLevel = SavedData.Instance.suits[SavedData.Instance.currentSuit];
		Debug.Log(string.Format("suit: {0} level:{1}", suit, skillLevel));
		// Life after revive is looked up by suit and that suit's saved skill level.
		life = Constant.suitHp[suit][skillLevel];
		currentLife = life;
	}
	
	public void PlayWinningEffect()
	{
		winningEffects[0].Play();
	}
	
	void OnTriggerPassed(Transform _trigger)
	{
		// With combo count 4 and a running multiple of 1.5, this gives 100 × 5 × 1.5 = 750,
		// truncated to an int. AddScore then also applies the combo multiplier.
		int delta = (int)(100 * (uiComboHit[0].count + 1) * Constant.ScoreMultipleOnRunning(players[0].currentSuit, players[0].savedData.CurrentSkillLevel()));
		AddScore(delta, false, false, true);
		if (triggerPassedEffect != null)
		{
			triggerPassedEffect.SetActive(true);
			UIFollowObject script = triggerPassedEffect.GetComponent<UIFollowObject>();
			if (script != null)
			{
				script.FindAnchorAsParent();
				script.target = _trigger;
			}			
		}
	}
	
	/// <summary>
	/// Hides the star display and every score milestone effect.
	/// </summary>
	void SetEffectInactiveHelper()
	{
		uiStars.gameObject.SetActive(false);
		for (int i = scoreForEffects.Length - 1; i >= 0; i --)
		{
			scoreEffects[i].SetActive(false);
		}		
	}
	
	void OnTutorial(int _step)
	{
		SetEffectInactiveHelper();
	}
	
	void OnBattleUI(bool _status)
	{
		if (_status) SetEffectInactiveHelper();
	}
}
