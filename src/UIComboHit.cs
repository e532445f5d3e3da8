/*
 * Tracks a combo count, its score multiplier tier and a countdown that ends the combo when no hit
 * arrives in time. Each hit calls Increase, which restarts the timer and raises the count. It also
 * updates quest progress and the best combo in SavedData, and picks a tier from
 * scoreMultiplyLimits to light the matching bar, effects and sounds. Update runs the countdown
 * only while the player is not running and can fire, with an alert near the end and
 * DisableEffectHelper at zero. With visible false the instance only counts and touches no UI.
 */
using UnityEngine;

/// <summary>
/// UI combo hit.
/// </summary>
public class UIComboHit : MonoBehaviour 
{
#region Field
	public UILabel labelCount;

	public UISprite filledCount;

	public GameObject filledFull;
	public GameObject effectFeverBreak;

	public GameObject[] counterWidgets;

	public GameObject effectFever;

	public Animation hitAnimation;

	/// <summary>
	/// Hits in the current combo; cleared by a stop event or after the timer runs out.
	/// </summary>
	public int count;

	/// <summary>
	/// Counts only kills, and nothing in this class resets it.
	/// </summary>
	public int killedCount;

	public int currentLabelSlot;

	public GameObject bigEffect;

	public GameObject superEffect;
	
	public GameObject[] scoreMultplies;
    public GameObject[] scoreMultplyEffects;

	public GameObject[] playerMultiyEffects;
	public AudioClip[] sfxMultplies;

	public PlayerController player;

    /// <summary>
    /// Seconds left before the combo ends; every Increase sets it back to comboTime.
    /// </summary>
    public float timeRemain = 0.0f;
    public bool playerRunning = false;

    private BgmController bgmController = null;

    public int comboBigCount = 10;
    public int comboSuperCount = 15;

    /// <summary>
    /// A count below limits[i] selects tier i. Reaching the last limit (40 by default) leaves no
    /// tier and counts as fever in IsFever.
    /// </summary>
    public int[] scoreMultiplyLimits = new int[] { 10, 20, 30, 40 };

    public string[] filledCountSprites = new string[] {
        "v5_battle_fever_go_bar",
        "v5_battle_fever_cool_bar",
        "v5_battle_fever_double_bar",
        "v5_battle_fever_triple_bar"
    };

    /// <summary>
    /// Derived as Mathf.Max(i, 1), so tiers 0 and 1 both give 1. For example, a count of 25 gives
    /// tier 2 and a multiplier of 2.
    /// </summary>
    public int scoreMultiply = 1;
    
    public float comboAlertTime = 1.0f;
    public float comboTime = 5.0f;

    /// <summary>
    /// When false, the player-run events are not subscribed, Update fires no effects, and Increase
    /// only adds to the count.
    /// </summary>
    public bool visible = true;
#endregion

#region Mono
    void OnEnable()
    {
        if (visible == true)
        {
            PlayerController.onSpawnerFinish += OnSpawnerFinish;
            PlayerController.onLevelFinish += DisableEffectHelper;
            PlayerController.onRunStart += OnRunStart;
            PlayerController.onRunFinish += OnRunFinish;
        }
        
        Npc.onHostageHit += OnStopCombo;
		PlayerController.onBreakCombo += OnStopCombo;
        PositionTrigger.onTriggerHitted += OnTriggerHitted;
    }

    void OnDisable()
    {
        if (visible == true)
        {
            PlayerController.onSpawnerFinish -= OnSpawnerFinish;
            PlayerController.onLevelFinish -= DisableEffectHelper;
            PlayerController.onRunStart -= OnRunStart;
            PlayerController.onRunFinish -= OnRunFinish;
        }
        
        Npc.onHostageHit -= OnStopCombo;
		PlayerController.onBreakCombo -= OnStopCombo;
        PositionTrigger.onTriggerHitted -= OnTriggerHitted;
    }

	void SetCounterActive (bool _status) 
	{
        foreach (GameObject wd in counterWidgets)
        {
            wd.SetActive(_status);
        }
	}
	
	void Start () 
	{
        if (visible == true)
        {
            SetCounterActive(false);

            GameObject gameController = GameObject.FindWithTag("GameController");
            if (gameController != null)
            {
                bgmController = gameController.GetComponent<BgmController>();
            }
        }
	}
	
	void Update () 
	{
        // The countdown pauses while the player runs or cannot fire.
        if (playerRunning == true || PlayerController.CanFire() == false)
        {
            return;
        }
        
        float oldTimeRemain = timeRemain;  
        timeRemain = Mathf.Max(timeRemain - Time.deltaTime, 0.0f);

        // Each branch fires only on the frame the timer crosses its mark. The alert fires when it
        // passes comboAlertTime, e.g. from 1.02 to 0.98 with the default 1.0, and the effects turn
        // off on the frame it reaches zero.
        if (oldTimeRemain > comboAlertTime && timeRemain <= comboAlertTime)
        {
            if (visible == true)
            {
                hitAnimation.PlayQueued("hits_alert");
            }
        }
	    else if (oldTimeRemain > 0 && timeRemain <= 0.0f)
	    {
            if (visible == true)
            {
                DisableEffectHelper();
            }
	    }
	    else if (timeRemain <= 0.0f)
	    {
	        count = 0;
	    }
	}

    private void DisableEffectHelper()
    {
        Debug.Log("DisableEffectHelper");

        // Restarts cleanly into the fever-out animation. The break effect shows only if the first
        // counter widget was active, that is, if a combo was on screen.
        animation.Stop();
        animation.PlayQueued("fevertime_1_out");
		if(counterWidgets.Length > 0 && counterWidgets [0].activeSelf == true)
			effectFeverBreak.SetActive (true);
		
		for(int i = 0; i < scoreMultplies.Length; i++)
		{
			if(scoreMultplies [i].activeSelf == true)
			{
				scoreMultplies [i].SetActive (false);
                scoreMultplyEffects[i].SetActive(false);
			}
		}
        for (int i = 0; i < playerMultiyEffects.Length; i++)
        {            
            playerMultiyEffects[i].SetActive(false);
        }
        
		bigEffect.SetActive (false);
		
		superEffect.SetActive (false);
		
		filledCount.fillAmount = 0;

        // Turning the effects off also drops the multiplier back to 1.
        scoreMultiply = 1;
    }
    
    public void Increase(bool _killed, int _count)
    {     
		// Every hit restarts the timer, even on instances with visible false.
		timeRemain = comboTime;

        if (_killed == true)
        {
            killedCount++;
        }

        if (visible == false)
        {
            count += _count;
            return;
        }
        
        SetCounterActive(true);
        
		// The first hit of a new combo plays the intro animations and the first sound.
		if(count == 0)
		{
            animation.Stop();
            animation.Play("fevertime_1_in");
			hitAnimation.Play("hits_increase");
			count += _count;
			effectFeverBreak.SetActive (false);
            bgmController.PlaySfx(sfxMultplies[0]);
		}
		else if(count > 0)
		{
			count += _count;
			// The super check comes first, so a count divisible by both uses only the super
			// effect, e.g. 30 with the defaults 10 and 15.
			if(count % comboSuperCount == 0)
			{
				superEffect.SetActive (true);
			}
			else if(count % comboBigCount == 0)
			{
				bigEffect.SetActive (true);
			}
			if (hitAnimation.IsPlaying("hits_increase") == false)
			{
                hitAnimation.Stop();
			}			
            hitAnimation.Play("hits_increase");

            // 콤보 퀘스트 잔행상황 업데이트
            int index = SavedData.Instance.comboQuest1;
            if (index < Constant.comboQuest1Min.Length && count == Constant.comboQuest1Min[index])
            {
                SavedData.Instance.comboQuest1Count[Constant.comboQuest1Type[index]]++;
            }
            
            index = SavedData.Instance.comboQuest2;
            if (index < Constant.comboQuest2Min.Length && count == Constant.comboQuest2Min[index])
            {
                SavedData.Instance.comboQuest2Count[Constant.comboQuest2Type[index]]++;
            }

            // A sound plays only when the count lands exactly on one of these values; an Increase
            // with _count above 1 can step over them.
            switch (count)
            {
            case 1:
                bgmController.PlaySfx(sfxMultplies[0]);
                break;

            case 10:
                bgmController.PlaySfx(sfxMultplies[1]);
                break;

            case 20:
                bgmController.PlaySfx(sfxMultplies[2]);
                break;

            case 30:
                bgmController.PlaySfx(sfxMultplies[3]);
                break;

            case 40:
                bgmController.PlaySfx(sfxMultplies[4]);
                break;
            }
		}
		
		labelCount.text = string.Format("{0}", count);

        bool found = false;

        // Picks the first limit above the count, turns that tier's objects on and every other
        // tier's off. For example, with the defaults a count of 25 picks i = 2: multiplier 2, the
        // third bar sprite, fill (25-20)/(30-20) = 0.5, and player effect 0.
        for (int i=0; i < scoreMultiplyLimits.Length ;++i)
        {
            if (found == false && count < scoreMultiplyLimits[i])
            {
                scoreMultiply = Mathf.Max(i, 1);
                found = true;
                scoreMultplies[i].SetActive(true);
                scoreMultplyEffects[i].SetActive(true);
                if (i >= 2)
                {

                    playerMultiyEffects[i - 2].SetActive(true);
                }
                filledCount.spriteName = filledCountSprites[Mathf.Min(i, filledCountSprites.Length-1)];
                int min = (i == 0) ? 0 : scoreMultiplyLimits[i - 1];
                // The last tier's bar shows full, e.g. a count of 35 with the defaults.
                if (i == scoreMultiplyLimits.Length-1)
                {
                    filledCount.fillAmount = 1.0f;
                }
                else
                {
                    filledCount.fillAmount = (count-(float)min) / (scoreMultiplyLimits[i] - min);
                }

                effectFever.SetActive(false);
            }
            else
            {
                 scoreMultplies[i].SetActive(false);
                 scoreMultplyEffects[i].SetActive(false);
                 if (i >= 2)
                 {
   
                    playerMultiyEffects[i - 2].SetActive(false);
                 }
            }
        }

        // Once count reaches the last limit, no tier matches: all tier objects are off, the fever
        // effect shows and the fill uses the first bar, so it goes above 1.
        if (found == false)
        {
            effectFever.SetActive(true);
            filledCount.spriteName = filledCountSprites[0];
            filledCount.fillAmount = count / (float)scoreMultiplyLimits[0];
        }

        // The best combo is kept as a float in SavedData and only ever rises.
        SavedData.Instance.comboMax = Mathf.Max((float)count, SavedData.Instance.comboMax);
    }

    void OnSpawnerFinish(int _dummy)
    {
        // Keeps a live combo going by restarting its timer; the int argument is not used.
        if (count > 0)
        {
            timeRemain = comboTime;
        }
    }
    
    private void OnStopCombo(bool _controlByAI)
    {
        Debug.Log("OnStopCombo: " + _controlByAI);
        // Resets only the matching instance: visible instances on stops with _controlByAI false,
        // and instances with visible false on stops with true.
        if (_controlByAI != visible) 
        {
            count = 0;
            timeRemain = 0.0f;

            if (visible == true)
            {
                DisableEffectHelper();
            }
        }
    }
    
    public Color GetLabelColor()
    {
        return new Color(1.0f, 1.0f, 1.0f, 1.0f);
    }

    void OnTriggerHitted()
    {
        if (player != null)
        {
            // A trigger hit breaks the player's combo only when neither the shield nor a remaining
            // blink protects the player.
            if (player.shielded == false && player.blinkObject.blinkRemain <= 0.0f)
            {
                OnStopCombo(false);
            }
        }
    }

    public bool IsFever()
    {
        // True from the last limit upward, the same point at which Increase finds no tier.
        return count >= scoreMultiplyLimits[scoreMultiplyLimits.Length - 1];
    }

    void OnRunStart()
    {
        // Setting this pauses the combo countdown in Update until OnRunFinish clears it.
        playerRunning = true;            
    }

    void OnRunFinish(int _totalObjectSpawned)
    {
        playerRunning = false;
    }
#endregion
}
