/*
 * Shows a coin count in a UIAnimatedText: either the saved coin total or, when isCoinGameThisGame
 * is set, the coins obtained in the current game. The value is set without animation on enable, in
 * Start and after login. Coin-change events from several other controllers animate it to the new
 * value over half a second. Handlers are added in OnEnable and removed in OnDisable in matching
 * pairs, so a disabled object gets no updates and catches up on its next enable.
 */
using UnityEngine;

/// <summary>
/// UI coin.
/// </summary>
public class UICoin : MonoBehaviour 
{
#region Field
    public UIAnimatedText coin;

    /// <summary>
    /// Selects which SavedData value every handler in this class shows.
    /// </summary>
    public bool isCoinGameThisGame;
#endregion

#region Mono
    void OnEnable()
    {
        Connector.onLoginOK += OnLoginOK;
        CostumeSceneController.onUpdateCoin += OnUpdateCoin;
        Connector.onUpdateCoinOK += OnUpdateCoin;
        Connector.onGetFreeRewardOK += OnUpdateFreeReward;
        MessageController.onUpdateCoin += OnUpdateCoin;
        TitleSceneManager.onUpdateCoin += OnUpdateCoin;
        StoreManager.onUpdateCoinOK += OnUpdateCoin;
        GameController.onUpdateCoin += OnUpdateCoin;
        UIDailyReward.onRewardClaimed += OnUpdateCoin;
        PlayerController.onCoinUpdated += OnUpdateCoin;
        
        // Refreshes right away, because coin events raised while this was disabled were not
        // received.
        UpdateData();
    }

    void OnDisable()
    {
        Connector.onLoginOK -= OnLoginOK;
        CostumeSceneController.onUpdateCoin -= OnUpdateCoin;
        Connector.onUpdateCoinOK -= OnUpdateCoin;
        Connector.onGetFreeRewardOK -= OnUpdateFreeReward;
        MessageController.onUpdateCoin -= OnUpdateCoin;
        TitleSceneManager.onUpdateCoin -= OnUpdateCoin;
        StoreManager.onUpdateCoinOK -= OnUpdateCoin;
        GameController.onUpdateCoin -= OnUpdateCoin;
        UIDailyReward.onRewardClaimed -= OnUpdateCoin;
        PlayerController.onCoinUpdated -= OnUpdateCoin;
    }

    void Start () 
    {
        UpdateData();
	}

    public void UpdateData()
    {
        SavedData data = SavedData.Instance;

        if (isCoinGameThisGame)
        {
            coin.SetValue(SavedData.coinsObtained, "{0}", 0, Animated.False);
        }
        else
        {
            coin.SetValue(data.coins, "{0}", 0, Animated.False);
        }
    }
	
	void Update () 
    {		
	}

    /// <summary>
    /// The login arguments are not used; the displayed value is simply set without animation.
    /// </summary>
    private void OnLoginOK(string _id, string _name, string _fbId, string _fbName)
    {
        if (isCoinGameThisGame)
        {
            coin.SetValue(SavedData.coinsObtained, "{0}", 0, Animated.False);
        }
        else
        {
            coin.SetValue(SavedData.Instance.coins, "{0}", 0, Animated.False);
        }
    }

    private void OnUpdateCoin()
    {
        if (isCoinGameThisGame)
        {
            coin.SetValue(SavedData.coinsObtained, "{0}", .5f, Animated.True);
        }
        else
        {
            coin.SetValue(SavedData.Instance.coins, "{0}", .5f, Animated.True);
        }
    }

    /// <summary>
    /// The reward type and quantity are ignored; the label animates to the current saved value, the
    /// same as OnUpdateCoin.
    /// </summary>
    private void OnUpdateFreeReward(string _reward, int _quantity)
    {
        if (isCoinGameThisGame)
        {
            coin.SetValue(SavedData.coinsObtained, "{0}", .5f, Animated.True);
        }
        else
        {
            coin.SetValue(SavedData.Instance.coins, "{0}", .5f, Animated.True);
        }
    }
#endregion
}
