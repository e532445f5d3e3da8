using System;
using Boomlagoon.JSON;
using UnityEngine;

/// <summary>
/// The title scene's menus, waiting overlay and dialogs. It sits on the object tagged
/// GameController with UISelectStage, FacebookController, FriendManager, MessageController and
/// Connector, and logs in at start, to Facebook too when its last login there succeeded. The main menu
/// holds the stage select.
/// </summary>
public class TitleSceneManager : GameObjectPro {
	public static event Action onUpdateCoin = delegate {};
	public static event Action onLoadingStage = delegate {};

	public GameObject mainMenu;
	public GameObject costumeMenu;
	public GameObject messageMenu;
	public GameObject opponentMenu;
	public GameObject storeMenu;
	public GameObject refillHeartDialog;
	public GameObject refillCPDialog;
	public UIMessageBox dialog;
	// the waiting overlay, its dark background and its text
	public GameObject wait;
	public GameObject waitBackground;
	public UITextMulti waitText;
	public GameObject backUI;
	// spawned under "UI Root (2D)/Camera" while shown, where FriendManager finds their parts
	public string friendListPath = "10_Gui/Prefab/Friend/Panel Friend List";
	public string friendRequestPath = "10_Gui/Prefab/Friend/Panel Friend Request";
	public MenuType lastMenu = MenuType.Main;

	GameObject friendList;
	GameObject friendRequest;
	GameObject model;
	FacebookController fb;
	string dialogCallback;
	Message repairMessage;

	// Requests whose callers show no result on the menus end the wait here.
	void OnEnable() {
		Connector.onFriendRequestCountOK += HideWait;
		Connector.onFriendRequestCountFail += HideWait;
		Connector.onSearchFriendOK += HideWait;
		Connector.onGetFreeRewardOK += HideWait;
		Connector.onGetFreeRewardFail += OnFail;
		FacebookController.onLoginOK += OnFacebookLoginOK;
		FacebookController.onQueryFriendsFinished += OnQueryFriendsFinished;
		FacebookController.onQueryFriendsFailed += OnQueryFriendsFailed;
	}

	void OnDisable() {
		Connector.onFriendRequestCountOK -= HideWait;
		Connector.onFriendRequestCountFail -= HideWait;
		Connector.onSearchFriendOK -= HideWait;
		Connector.onGetFreeRewardOK -= HideWait;
		Connector.onGetFreeRewardFail -= OnFail;
		FacebookController.onLoginOK -= OnFacebookLoginOK;
		FacebookController.onQueryFriendsFinished -= OnQueryFriendsFinished;
		FacebookController.onQueryFriendsFailed -= OnQueryFriendsFailed;
	}

	void Start() {
		OnMain();
		if (!Game.Instance.loggedIn) {
			Connector.Instance().Login();
		}
		fb = GetComponent<FacebookController>();
		if (PlayerPrefs.GetInt("FacebookLogin", 0) == 1) {
			fb.FBLogin();
		}
	}

	// After a Facebook login its friends are queried, then the heart requests, which need them.
	void OnFacebookLoginOK(string _id, string _name, string _icon) {
		fb.QueryFriends();
	}

	void OnQueryFriendsFinished() {
		fb.QueryHeartRequest();
	}

	// MessageController stops waiting for the heart requests.
	void OnQueryFriendsFailed() {
		SendMessage("OnQueryHeartRequestFail");
	}

	public void SetMenu(MenuType _menu) {
		lastMenu = _menu;
		Show(_menu == MenuType.MessageMenu ? messageMenu : mainMenu);
	}

	// Coins may have changed in the menu left.
	public void OnMain() {
		SetMenu(MenuType.Main);
		onUpdateCoin();
	}

	public void OnCostume() {
		Show(costumeMenu);
	}

	public void OnSelectOpponent() {
		Show(opponentMenu);
	}

	void OnStoreDiamond() {
		Show(storeMenu);
	}

	// The friend panels are made again on each visit; FriendManager fills a new one.
	public void OnFriendList() {
		bool _new = friendList == null;
		if (_new) friendList = SpawnPanel(friendListPath);
		Show(friendList);
		if (_new) SendMessage("UpdateFriendUI", true);
	}

	public void OnFriendRequest() {
		bool _new = friendRequest == null;
		if (_new) friendRequest = SpawnPanel(friendRequestPath);
		Show(friendRequest);
		if (_new) SendMessage("UpdateFriendRequest");
	}

	void OnFriendDetailBack() {
		OnFriendList();
	}

	GameObject SpawnPanel(string _path) {
		return InstantiateObject(_path, GameObject.Find("UI Root (2D)/Camera").transform, Vector3.zero, Vector3.zero, Vector3.one);
	}

	// Shows one menu and hides the others, the refill dialogs and the waiting overlay.
	void Show(GameObject _menu) {
		foreach (GameObject _m in new GameObject[] { mainMenu, costumeMenu, messageMenu, opponentMenu, storeMenu, refillHeartDialog, refillCPDialog, wait, friendList, friendRequest }) {
			if (_m != null) _m.SetActive(_m == _menu);
		}
		if (friendList != null && friendList != _menu) {
			Destroy(friendList);
			friendList = null;
		}
		if (friendRequest != null && friendRequest != _menu) {
			Destroy(friendRequest);
			friendRequest = null;
		}
	}

	public void OnConnecting() {
		ConnectingHelper("Connecting");
	}

	public void ConnectingHelper(string _key) {
		OnWait();
		waitText.SetKey(_key);
	}

	public void OnWait() {
		Wait(true);
	}

	public void OnWaitNoBG() {
		Wait(false);
	}

	void Wait(bool _background) {
		wait.SetActive(true);
		waitBackground.SetActive(_background);
		waitText.SetValue(string.Empty);
	}

	void HideWait() {
		wait.SetActive(false);
	}

	void HideWait(string _reward, int _quantity) {
		HideWait();
	}

	void HideWait(string _id, string _name, string _level, JSONObject _friend) {
		HideWait();
	}

	void OnFail(string _error) {
		Dialog(Language.Get("Message"), _error, "OnOK");
	}

	// OK closes the dialog, then sends _callback to this object.
	public void Dialog(string _title, string _text, string _callback) {
		HideWait();
		dialogCallback = _callback;
		dialog.gameObject.SetActive(true);
		dialog.guiTitle.SetValue(_title);
		dialog.guiTextMulti[0].SetValue(_text);
		dialog.buttons[0].target = gameObject;
		dialog.buttons[0].functionName = "OnDialogOK";
	}

	void OnDialogOK() {
		dialog.gameObject.SetActive(false);
		SendMessage(dialogCallback);
	}

	void OnOK() {
		SetMenu(lastMenu);
	}

	public void RefillHeartDialog() {
		refillHeartDialog.SetActive(true);
	}

	public void RefillCPDialog() {
		refillCPDialog.SetActive(true);
	}

	public void SetBackUIActive(bool _active) {
		backUI.SetActive(_active);
	}

	public void OnLoadingStage() {
		onLoadingStage();
	}

	// A friend broke the player's suit: OK pays the repair; MessageController takes the reply.
	public void OnRepairDialogFromMessage(Message _m) {
		repairMessage = _m;
		Dialog(Language.Get("Repair"), string.Format(Language.Get("Broke_my_gear"), Constant.costumeDisplayOrder[_m.brokenSuit] + 1, _m.stage + 1), "OnRepairPay");
	}

	void OnRepairPay() {
		ConnectingHelper("Connecting");
		Connector.Instance().PayRepair(repairMessage);
	}

	/// <summary>
	/// The costume preview with its guns; the one built before is destroyed.
	/// </summary>
	public GameObject LoadCostmeModel(int _suit) {
		if (model != null) Destroy(model);
		model = InstantiateObject(Constant.suitAssets[_suit], null, Vector3.zero, Vector3.zero, Constant.suitScales[_suit]);
		AvatarAnimation _avatar = model.GetComponent<AvatarAnimation>();
		_avatar.controller = gameObject;
		_avatar.gun = InstantiateObject(Constant.gunAssets[_suit], model.transform, Vector3.zero, Vector3.zero, Vector3.one).GetComponent<Gun>();
		if (Constant.gunAssetsHand2[_suit] != string.Empty) {
			_avatar.gun2 = InstantiateObject(Constant.gunAssetsHand2[_suit], model.transform, Vector3.zero, Vector3.zero, Vector3.one).GetComponent<Gun>();
		}
		return model;
	}

	// Each costume shown leaves assets behind.
	void UnloadResources() {
		Resources.UnloadUnusedAssets();
	}
}
