/*
 * Keeps the top bar's player name, crystal and coin displays in step with SavedData. Static events
 * from login, store, reward and scene controllers trigger refreshes. Values are set at once on
 * enable, start and login, and coin updates are animated. The bar also locks and unlocks its child
 * button around the unlock tutorial. It shows the name-change button only when the GameController
 * object has a TitleSceneManager.
 */
using UnityEngine;

public class UITopbar : MonoBehaviour {

	public UILabel userName;
	public UIAnimatedText crystal;
	public UIAnimatedText coin;
	public GameObject btnChangeName;


	void OnEnable() {
		Connector.onLoginOK += OnLoginOK;
		CostumeSceneController.onUpdateCoin += OnUpdateCoin;
		Connector.onUpdateCoinOK += OnUpdateCoin;
		Connector.onGetFreeRewardOK += OnUpdateFreeReward;
		MessageController.onUpdateCoin += OnUpdateCoin;
		TitleSceneManager.onUpdateCoin += OnUpdateCoin;
		CostumeSceneController.onUnlockTutorial += DisableBuyButton;
		CostumeSceneController.onUnlockTutorialFiniah += EnableBuyButton;
		StoreManager.onUpdateCoinOK += OnUpdateCoin;
		GameController.onUpdateCoin += OnUpdateCoin;
		UIDailyReward.onRewardClaimed += OnUpdateCoin;

		UpdateData();
	}

	/// <summary>
	/// Each handler added in OnEnable is removed here, so the static events stop calling a disabled
	/// bar.
	/// </summary>
	void OnDisable() {
		Connector.onLoginOK -= OnLoginOK;
		CostumeSceneController.onUpdateCoin -= OnUpdateCoin;
		Connector.onUpdateCoinOK -= OnUpdateCoin;
		Connector.onGetFreeRewardOK -= OnUpdateFreeReward;
		MessageController.onUpdateCoin -= OnUpdateCoin;
		TitleSceneManager.onUpdateCoin -= OnUpdateCoin;
		CostumeSceneController.onUnlockTutorial -= DisableBuyButton;
		CostumeSceneController.onUnlockTutorialFiniah -= EnableBuyButton;
		StoreManager.onUpdateCoinOK -= OnUpdateCoin;
		GameController.onUpdateCoin -= OnUpdateCoin;
		UIDailyReward.onRewardClaimed -= OnUpdateCoin;
	}

	void Start () {

		if(btnChangeName != null) {
			GameObject gameController = GameObject.FindWithTag("GameController");
			// Without a GameController-tagged object, the button keeps its current active state.
			if(gameController != null) {
				TitleSceneManager title = gameController.GetComponent<TitleSceneManager>();

				btnChangeName.SetActive(title != null);
			}
		}
		Debug.Log("Start");
		UpdateData();
	}

	public void UpdateData() {
		SavedData savedData = SavedData.Instance;

		userName.text = savedData.name;
		crystal.SetValue(savedData.iapCoins, "{0}", 0, Animated.False);
		coin.SetValue(savedData.coins, "{0}", 0, Animated.False);
	}
	
	void Update () {
	
	}

	void OnLoginOK(string _id, string _name, string _fbId, string _fbName) {
		Debug.Log("OnLoginOK");
		userName.text = _name;
		crystal.SetValue(SavedData.Instance.iapCoins, "{0}", 0, Animated.False);
		coin.SetValue(SavedData.Instance.coins, "{0}", 0, Animated.False);
	}

	void OnUpdateCoin() {
		// Passes 0.5 with Animated.True, unlike the instant sets in UpdateData.
		coin.SetValue(SavedData.Instance.coins, "{0}", 0.5f, Animated.True);
		crystal.SetValue(SavedData.Instance.iapCoins, "{0}", 0.5f, Animated.True);
	}

	void OnUpdateFreeReward(string _reward, int _quantity) {
		coin.SetValue(SavedData.Instance.coins, "{0}", 0.5f, Animated.True);
		// Unlike OnUpdateCoin, crystal gets 0 here while coins get 0.5.
		crystal.SetValue(SavedData.Instance.iapCoins, "{0}", 0, Animated.True);
	}

	void DisableBuyButton() {
		// Acts on the first UIButton found among the children, if there is one.
		UIButton button = GetComponentInChildren<UIButton>();
		if(button != null) {
			button.isEnabled = false;
		}
	}

	void EnableBuyButton() {
		UIButton button = GetComponentInChildren<UIButton>();
		if(button != null) {
			button.isEnabled = true;
		}
	}
}
