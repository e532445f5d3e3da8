/*
 * Fills in the end-of-level result screen from SavedData: an experience bar, collected coins, a
 * star bonus and an add-friend button. Init sets a still starting state in Start. Callers then
 * choose LevelFinish or LevelFail, and call ShowCoin, ShowBonus and ShowFriendButton separately.
 * Each step gets the pre-level experience the same way, by subtracting the stage's experience
 * reward from the current total.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBattleResult : GameObjectPro
{
	public GameObject[] lootUIs;
	
	public UILevel[] level; //0 :Result, 1 :End stage window
	public UIAnimatedText[] coin;
	public UIAnimatedText crystal;
	
	public GameObject[] stars;
	
	public GameController gameController;
	
	public AudioClip audioOnStar;

    public UIButtonMessageProp addFriendBtn;
    public GameObject addFriendDisable;

    public int intCrystal;
    public int intCoin;
	
	private int initialExp;
	
	private float animatedTime = 0.9f;
	
	void Start () 
    {
        // Both friend objects stay hidden until ShowFriendButton picks one.
        addFriendBtn.gameObject.SetActive(false);
        addFriendDisable.SetActive(false);
        Init();
	}
	
	void Update () 
    {
	}
	
	// Time ran out or the player gave up: shown as a lost level.
	public void GameOver()
	{
		LevelFail();
	}

    // A lost level: no stars and no bonus; the experience earned still shows.
    public void LevelFail()
    {
        SetArrayActive(stars, false);
        ShowExp();
    }
	
	public void LevelFinish()
	{
		StartCoroutine(LevelFinishAsync());
	}

    public void Init()
    {
        // The pre-level experience is clamped at zero, e.g. 120 - 50 = 70 but 30 - 50 = 0. Both
        // ends are equal, so the bar starts without moving.
        initialExp = Mathf.Max(0,SavedData.Instance.currentExp - Constant.stageExp[SavedData.Instance.currentStage]);
        level[0].SetExp(initialExp, initialExp, false);

        // coin[0] shows coins collected during play and coin[1] the star bonus; both reset to 0
        // without animation.
        coin[0].SetValue(0, "{0}", 0f, Animated.False);
        coin[1].SetValue(0, "{0}", 0f, Animated.False);
    }

    public void ShowExp()
    {
        initialExp = Mathf.Max(0, SavedData.Instance.currentExp - Constant.stageExp[SavedData.Instance.currentStage]);
        level[0].SetExp(initialExp, SavedData.Instance.currentExp, true);
    }

    public void ShowCoin()
    {
        Debug.Log("Show Coin, Coin: " + SavedData.Instance.coins);
        coin[0].SetValue(SavedData.coinsObtained, "{0}", animatedTime, Animated.True);
    }

    public void ShowBonus()
    {
        for (int i = 0; i < stars.Length; i++)
        {
            // Star i is shown only when i is below the stars earned, e.g. 2 earned shows stars 0
            // and 1.
            stars[i].SetActive(i < SavedData.starObtainedThisGame);
        }

        if (SavedData.starObtainedThisGame > 0)
        {
            // The bonus is credited to the saved coin total here as well as displayed, once per
            // call. For example, 3 stars at 20 coins each adds 60.
            SavedData.Instance.coins += Constant.stageCupCoins[SavedData.Instance.currentStage] * SavedData.starObtainedThisGame;

            coin[1].SetValue(Constant.stageCupCoins[SavedData.Instance.currentStage] * SavedData.starObtainedThisGame, 
                "{0}", 
                animatedTime, 
                Animated.True);
        }
        else
        {
            coin[1].SetValue(0, "{0}", animatedTime, Animated.False);
        }

        Debug.Log("Show Bonus, Coin: " + SavedData.Instance.coins);
    }
	
	private IEnumerator LevelFinishAsync()
	{	
		Debug.Log(SavedData.Instance.currentExp);
		
		float animatedTime = 1.0f;
		initialExp = Mathf.Max(0, SavedData.Instance.currentExp - Constant.stageExp[SavedData.Instance.currentStage]);
		
		// Snaps the bar to the starting value first, then animates both the result bar and the
		// end-stage bar up to the current total.
		level[0].SetExp(initialExp, initialExp, false);	
		
		level[0].SetExp(initialExp, SavedData.Instance.currentExp, true);
		level[1].SetExp(initialExp, SavedData.Instance.currentExp, true);
		
		yield return new WaitForSeconds(animatedTime);
		
		// The score is cleared only after the one-second wait.
		SavedData.Instance.score = 0;
	}

	void SetArrayActive (GameObject[] _array, bool _status) 
	{
		for (int i = 0; i < _array.Length; i++) 
		{
			_array[i].SetActive(_status);
		}
	}

    public void ShowFriendButton()
    {        
        // The add button shows only for status NONE; any other status shows the disabled object
        // instead.
        if (SavedData.Opponent.friendStatus == ModelFriend.FriendStatus.NONE)
        {
            addFriendBtn.gameObject.SetActive(true);
            addFriendDisable.SetActive(false);
        }
        else
        {
            addFriendBtn.gameObject.SetActive(false);
            addFriendDisable.SetActive(true);
        }
    }
}
