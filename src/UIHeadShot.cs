/*
 * Tracks a run of consecutive headshots, shows the combo counter, and turns the combo into a bonus
 * score once the run ends. Npc.onHeadShot drives AddScore, which grows the combo count and its
 * score. Update ends the combo after duration seconds without a headshot, and a hostage hit or a
 * combo break from a non-AI player ends it at once. StopCombo moves the combo score into
 * scoreTobeAdded and schedules UpdateScore, which passes the total to onUpdateScore listeners.
 * Every nShotsToAddTime headshots, a random time bonus is picked and an effect carrying it is
 * spawned later.
 */
using UnityEngine;
using System.Collections;
using CorruptedSmileStudio.Spawner;
using System;

public class UIHeadShot : MonoBehaviour {
	public GameObject bonusCounter;
	public GameObject bonusEnd;
	public GameObject bonusEndEffect;
	public UIAnimatedText[] bonusScores;
	public UIAnimatedText bonusCount;
	public GameObject objectTimeAddOn;
	public Transform timeAddOnEffect;
	public UILabel labelTimeAddOn;

	/// <summary>
	/// Set in AddScore and read by InstantiateTimeAddOn 1.8 s later, so a newer pick made before
	/// that invoke fires overwrites it.
	/// </summary>
	private float timeToBeAdded;
	public int bonusBase = 500;
	public float duration = 1.0f;
	public string spawnPoolName = "SpawnedEnemy";

	public int nShotsToAddTime = 3;
	public float[] addOns = new float[] { 1.0f, 2.0f, 3.0f };
	private float probability = 0.333f;
	
	public static event Action<int> onUpdateScore;	
	private int score = 0;
	private int consecutiveCount = 0;
	/// <summary>
	/// The combo timeout is measured from this value. OnPrepareBattle and OnSpawn restart it so the
	/// wait is counted from those moments.
	/// </summary>
	private float timeOfLastScore = 0;
	/// <summary>
	/// Holds the scores of ended combos until UpdateScore sends them. A nonzero value means a send
	/// is already scheduled.
	/// </summary>
	private int scoreTobeAdded = 0;
	
	public static event Action<int> onUpdateHeadShotCount;
	private ArrayList scoreList = new ArrayList();

	void OnEnable() {
		Npc.onHeadShot += AddScore;
		Npc.onHostageHit += StopCombo;
		PlayerController.onLevelFinish += OnLevelFinish;
		PlayerController.onBreakCombo += OnBreakCombo;
		MultiSpawner.onPrepareBattle += OnPrepareBattle;
		MultiSpawner.onSpawn += OnSpawn;		
	}
	
	void OnDisable()
	{
		Npc.onHeadShot -= AddScore;
		Npc.onHostageHit -= StopCombo;
		PlayerController.onLevelFinish -= OnLevelFinish;
		PlayerController.onBreakCombo -= OnBreakCombo;
		MultiSpawner.onPrepareBattle -= OnPrepareBattle;
		MultiSpawner.onSpawn -= OnSpawn;		
	}

	// Use this for initialization
	void Start () {
		bonusScores[0].SetValue(score, string.Empty, 0f, Animated.False);
		bonusCounter.SetActive(false);
		objectTimeAddOn.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		// While firing is blocked the timeout is not checked. When firing resumes, a combo whose
		// timer has already run out ends on the next frame.
		if (!PlayerController.CanFire()) return;
		
		if (consecutiveCount > 0 && Time.time - timeOfLastScore > duration)
		{
			StopCombo(false);
		}
	}
	
	void UpdateScore()
	{
		// UpdateScore is also called from OnLevelFinish, so a delayed invoke can arrive after the
		// total was already sent; the zero check makes that call do nothing.
		if (scoreTobeAdded > 0)
		{
			if (onUpdateScore != null)
			{
				onUpdateScore(scoreTobeAdded);
			}
			
			scoreTobeAdded = 0;
		}
	}
	
	void AddScore()
	{
		timeOfLastScore = Time.time;
		bonusCounter.SetActive(true);
		bonusCounter.animation.Stop();
		// The first headshot of a run plays the intro animation, and every later one plays the
		// increase animation.
		if (consecutiveCount <= 0)
		{
			bonusCounter.animation.Stop();
			bonusCounter.animation.Play("headshot_bonus_in");
		}
		else
		{
			bonusCounter.animation.Play("headshot_bonus_increase");			
		}
		
		consecutiveCount++;
		
		// With bonusBase 500, the first shot adds 0, the second 500 and the third 1000, so a
		// three-shot combo is worth 1500.
		int delta = consecutiveCount <= 1 ? 0 : (consecutiveCount - 1) * bonusBase;
		score += delta;
		Debug.Log(Time.time.ToString() + " add score:" + score.ToString());
		
		// The count-up animation is used only when the score actually changed.
		if (delta == 0)
		{
			bonusScores[0].SetValue(score, string.Empty, 0f, Animated.False);
		}
		else
		{
			bonusScores[0].SetValue(score, "{0}", 0.5f, Animated.True);
		}
		
		bonusCount.SetValue(consecutiveCount, "{0}", 0f, Animated.False);
		
		bonusEnd.SetActive(false);
		if (onUpdateHeadShotCount != null)
		{
			onUpdateHeadShotCount(consecutiveCount);
		}
		
		// A quest counter is bumped only when the combo exactly equals the current quest's
		// minimum, so each run counts at most once per quest. An index past the table means
		// nothing is counted.
		int index = SavedData.Instance.headshotComboQuest1;
		if (index < Constant.headshotComboQuest1.Length && consecutiveCount == Constant.headshotComboQuest1Min[index])
		{
			SavedData.Instance.headshotComboQuest1Count[Constant.headshotComboQuest1Type[index]]++;
		}
		
		index  = SavedData.Instance.headshotComboQuest2;
		if (index < Constant.headshotComboQuest2.Length && consecutiveCount == Constant.headshotComboQuest2Min[index])
		{
			SavedData.Instance.headshotComboQuest2Count[Constant.headshotComboQuest2Type[index]]++;
		}
		
		// With nShotsToAddTime 3, this fires on the 3rd, 6th, 9th… shot of a run.
		if (consecutiveCount % nShotsToAddTime == 0)
		{		
			// The [0,1] range is split into equal slices, one per addOns entry. With three entries
			// the edges are 0.333, 0.667 and 1.0, so p = 0.5 picks addOns[1] = 2, which becomes 4
			// when doubleBonusTime is set.
			probability = 1.0f / addOns.Length;
			float p = UnityEngine.Random.value;
			objectTimeAddOn.SetActive(true);
			for (int i = 0; i < addOns.Length; i ++)
			{
				if (p <= probability * (i + 1))
				{
					timeToBeAdded = addOns[i] * (SavedData.Instance.doubleBonusTime ? 2 : 1);
					labelTimeAddOn.text = string.Format("+{0}", timeToBeAdded);
					break;					
				}
			}
			
			Invoke("InstantiateTimeAddOn", 1.8f);
		}
	}
	
	void InstantiateTimeAddOn()
	{
		// Viewport point (0.9, 0.7) is near the upper right of the screen, 20 units in front of
		// the main camera.
		Vector3 pos = Camera.main.ViewportToWorldPoint(new Vector3(0.9f, 0.7f, 20f));
		Transform timeEffect = InstanceManager.Spawn(timeAddOnEffect, pos, Quaternion.identity, spawnPoolName);
		TimeAddOn script = timeEffect.GetComponent<TimeAddOn>();
		script.timeToBeAdded = timeToBeAdded;
	}

	void StopCombo(bool _controlByAI)
	{
		Debug.Log(Time.time.ToString() + " stop combo");
		bonusCounter.animation.Stop();
		bonusCounter.animation.Play("headshot_bonus_out");
		// A single headshot has a score of 0, so it earns nothing and shows no end banner.
		if (consecutiveCount > 1)
		{
			// Only a combo that ends while nothing is pending schedules the 2.5 s send. Combos
			// ending inside that window add to the same pending total and go out together.
			if (scoreTobeAdded == 0)
			{
				bonusEnd.SetActive(true);
				bonusEndEffect.SetActive(true);
				Invoke("UpdateScore", 2.5f);
			}
			scoreTobeAdded += score;
		}			
		consecutiveCount = 0;			
		score = 0;
	}
	
	void OnLevelFinish()
	{
		bonusCounter.SetActive(false);
		bonusEnd.SetActive(false);
		bonusEndEffect.SetActive(false);
		
		// Pending score and the current combo's score are sent at once. A delayed UpdateScore that
		// fires later finds zero.
		scoreTobeAdded += score;
		UpdateScore();
		
		consecutiveCount = 0;
		score = 0;
	}
	
	void OnBreakCombo(bool _controlByAI)
	{
		// Breaks caused by AI-controlled players leave the combo running.
		if (!_controlByAI)
		{
			StopCombo(_controlByAI);
		}
	}
	
	void OnPrepareBattle(int _dummy, Vector3 _dummy2)
	{
		if (consecutiveCount > 0) timeOfLastScore = Time.time;
	}
	
	void OnSpawn(int _dummy1, int _dummy2, PlayerData _dummy3, int _dummy4)
	{
		if (consecutiveCount > 0) timeOfLastScore = Time.time;
	}
}
