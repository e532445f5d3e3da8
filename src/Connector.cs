// The game server client. Each request posts form fields to Game.Instance.MainUrl + path through
// SDNet, applies the reply to the game's state and raises the matching OK or Fail event. A reply is
// one JSON object, "error" (text) on failure; ids, levels and counts are JSON numbers.
//
//   path                   request                  fields                   reply fields read
//   login/ (SDNet.Login)   Login                    name, pw (device id)     id, name, fb_id, fb_name (strings), friend_code,
//                                                                            rank0..rank3 (optional, the leaderboards by type, as in rank/)
//   count_friend_request/  GetFriendRequestCount    -                        count
//   list_friend/           GetFriendList            -                        friends[] {id, name, level, friend_code, icon}
//   list_friend_request/   GetFriendRequest         -                        requests[] {fid (string), id, name, level}
//   friend_detail/         GetFriendDetail          ids (comma-joined)       friends[] {id, level, icon}
//   accept_friend/         PostAcceptFriendRequest  fid                      -
//   deny_friend/           PostDenyFriendRequest    fid                      -
//   search_friend/         SearchFriend             code                     id, name, level (the whole reply goes to the event)
//   add_friend/            AddFriendRequest         code                     id, name
//   list_message/          GetMessages              -                        messages[] {id, type, from_uid, from_name, from_icon, from_level, stage, broken_suit}
//   read_message/          PostReadMessage          id                       -
//   pay_repair/            PayRepair                id (message), coins      coins
//   repair_suit_free/      RepairSuitFree           suit, id (message),      coins, not_broken (0 or 1)
//                                                   coins
//   rank/                  GetRank                  stage                    global_rank, friend_rank, globals[] and friends[] {name, level, value, icon}, best first, the asker left out
//   revenge/               GetRevengeStageResult    stage, opponent, id      name, level, icon, score (the opponent's)
//   free_reward/           GetFreeReward            reward, quantity         -
//   stage_result/          PostStageResult          stage, score, opponent   - (the opponent, when a player, gets a Win or Lose message)
//                                                   (id or -1), win (1 or 0)
//   read_list/             PostReadList             ids (comma-joined)       count (the messages left)
using System;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;
using UnityEngine;

public class Connector : MonoBehaviour {
	public static event Action<string, string, string, string> onLoginOK = delegate {};
	public static event Action<string, int> onGetFreeRewardOK = delegate {};
	public static event Action<string> onGetFreeRewardFail = delegate {};
	public static event Action onGetStageOK = delegate {};
	public static event Action onGetStageFail = delegate {};
	public static event Action<int, int> onGetRankOK = delegate {};

	// raised by no request (CostumeSceneController applies the costume changes itself)
	public static event Action<string, string, string> onFacebookUserFound = delegate {};
	public static event Action onUpdateCoinOK = delegate {};
	public static event Action<int> onPostReadListOK = delegate {};
	public static event Action<int, int, int> onUpgradeSuitOK = delegate {};
	public static event Action<int, int, int, int> onUpgradeOK = delegate {};
	public static event Action<string> onUpgradeSuitFail = delegate {};
	public static event Action<int, int, int, int> onUnlockSuitOK = delegate {};
	public static event Action<string> onUnlockSuitFail = delegate {};
	public static event Action onUpdateCostumeOK = delegate {};
	public static event Action<string> onUpdateCostumeFail = delegate {};

	public static event Action onFriendRequestCountOK = delegate {};
	public static event Action onFriendRequestCountFail = delegate {};
	public static event Action onFriendListOK = delegate {};
	public static event Action<string> onFriendListFail = delegate {};
	public static event Action onFriendRequestOK = delegate {};
	public static event Action<string> onFriendRequestFail = delegate {};
	public static event Action onFriendsDetailOK = delegate {};
	public static event Action<string> onFriendsDetailFail = delegate {};
	public static event Action onFriendConfirmOK = delegate {};
	public static event Action<string> onFriendConfirmFail = delegate {};
	public static event Action onFriendDenyOK = delegate {};
	public static event Action<string> onFriendDenyFail = delegate {};
	public static event Action<string, string, string, JSONObject> onSearchFriendOK = delegate {};
	public static event Action<string> onSearchFriendFail = delegate {};
	public static event Action<string, string> onFriendRequestAddOK = delegate {};
	public static event Action<string> onFriendRequestAddFail = delegate {};

	public static event Action<int> onMessageCountOK = delegate {};
	public static event Action onGetMessageOK = delegate {};
	public static event Action onGetMessageFail = delegate {};
	public static event Action<int> onPostReadMessageOK = delegate {};
	public static event Action<int, int> onPayRepairOK = delegate {};
	public static event Action<string> onPayRepairFail = delegate {};
	public static event Action<int, int, int, bool> onRepairSuitFreeOK = delegate {};
	public static event Action<string, int> onRepairSuitFreeFail = delegate {};

	static Connector instance;
	PendingDataController pending;

	void Awake() {
		instance = this;
		pending = gameObject.AddComponent<PendingDataController>();
	}

	// The scene's Connector, or a new one when the scene has none.
	public static Connector Instance() {
		if (instance == null) {
			instance = new GameObject("Connector").AddComponent<Connector>();
		}
		return instance;
	}

	/// <summary>
	/// The device id is the password; the server answers an unknown device with a new player.
	/// Then a level's result and the message reads not confirmed before are posted, and the inbox
	/// is fetched, which MessageController opens if it is not empty.
	/// </summary>
	public void Login() {
		SDNet.Instance.StartCoroutine(SDNet.Instance.Login((_code, _res) => {
			if (_code != SDNet.ReturnCode.OK) {
				Debug.Log("Login failed: " + _res.GetString("error"));
				return;
			}
			Game.Instance.loggedIn = true;
			SavedData.Instance.name = _res.GetString("name");
			SavedData.Instance.friendCode = _res.GetString("friend_code");
			SavedData.Instance.Save();
			for (int i=0; i<Rank.typeCount; i++) {
				if (_res.GetArray("rank" + i) != null) Rank.types[i] = Ranks(_res, "rank" + i);
			}
			onLoginOK(_res.GetString("id"), SavedData.Instance.name, _res.GetString("fb_id"), _res.GetString("fb_name"));
			Dictionary<string, string> _result = pending.GetPendingResult();
			if (_result != null) PostStageResult(_result);
			if (SavedData.messagesToDelete.Count > 0) PostReadList(); else GetMessages();
		}, SavedData.Instance.name, SystemInfo.deviceUniqueIdentifier));
	}

	public void GetFriendRequestCount() {
		Send("count_friend_request/", null, _res => {
			PlayerPrefs.SetInt("friend_request_count", Int(_res, "count"));
			onFriendRequestCountOK();
		}, _error => onFriendRequestCountFail());
	}

	// Friends become the player's friendId list and friend records.
	public void GetFriendList() {
		Send("list_friend/", null, _res => {
			List<JSONObject> _friends = Objects(_res, "friends");
			int[] _ids = new int[_friends.Count];
			for (int i=0; i<_ids.Length; i++) {
				_ids[i] = Int(_friends[i], "id");
				SavedData _d = SavedData.GetInstance(_ids[i]);
				_d.name = _friends[i].GetString("name");
				_d.currentLevel = Int(_friends[i], "level");
				_d.friendCode = _friends[i].GetString("friend_code");
				_d.facebookIcon = _friends[i].GetString("icon");
				_d.friendStatus = ModelFriend.FriendStatus.FRIEND;
				_d.SaveToDisk();
			}
			SavedData.Instance.friendId = _ids;
			SavedData.Instance.Save();
			Friend.friendCount = _ids.Length;
			PlayerPrefs.SetInt("friend_count", _ids.Length);
			onFriendListOK();
		}, _error => onFriendListFail(_error));
	}

	// Pending requests replace the pending entries of Friend.hash.
	public void GetFriendRequest() {
		Send("list_friend_request/", null, _res => {
			ArrayList _pending = new ArrayList();
			foreach (DictionaryEntry _e in Friend.hash) {
				if (!((Friend)_e.Value).accepted) _pending.Add(_e.Key);
			}
			foreach (object _key in _pending) Friend.hash.Remove(_key);
			Friend.requestCount = 0;
			List<JSONObject> _requests = Objects(_res, "requests");
			foreach (JSONObject _r in _requests) {
				Friend.Add(_r.GetString("fid"), Int(_r, "id").ToString(), _r.GetString("name"), Int(_r, "level"), 0, 0, 0, false, null, 0);
				// the sender's record, which the friend detail screen shows
				SavedData _d = SavedData.GetInstance(Int(_r, "id"));
				_d.name = _r.GetString("name");
				_d.currentLevel = Int(_r, "level");
			}
			PlayerPrefs.SetInt("friend_request_count", _requests.Count);
			onFriendRequestOK();
		}, _error => onFriendRequestFail(_error));
	}

	/// <summary>
	/// Level and picture of the Friend.hash entries _start to _start+_count-1 (in the order
	/// FriendManager shows them) among the friends (_accepted) or the pending requests.
	/// </summary>
	public void GetFriendDetail(int _start, bool _accepted, int _count) {
		List<string> _ids = new List<string>();
		int n = 0;
		foreach (DictionaryEntry _e in Friend.hash) {
			if (((Friend)_e.Value).accepted != _accepted) continue;
			if (n >= _start && n < _start + _count) _ids.Add((string)_e.Key);
			n++;
		}
		Send("friend_detail/", Fields("ids", string.Join(",", _ids.ToArray())), _res => {
			foreach (JSONObject _f in Objects(_res, "friends")) {
				Friend _friend = Friend.Get(Int(_f, "id").ToString());
				if (_friend == null) continue;
				_friend.level = Int(_f, "level");
				_friend.facebookIcon = _f.GetString("icon");
				SavedData.GetInstance(Int(_f, "id")).facebookIcon = _friend.facebookIcon;
			}
			onFriendsDetailOK();
		}, _error => onFriendsDetailFail(_error));
	}

	public void PostAcceptFriendRequest(string _fid) {
		Send("accept_friend/", Fields("fid", _fid), _res => {
			Friend.Accept(UserId(_fid));
			CountDown("friend_request_count");
			onFriendConfirmOK();
		}, _error => onFriendConfirmFail(_error));
	}

	public void PostDenyFriendRequest(string _fid) {
		Send("deny_friend/", Fields("fid", _fid), _res => {
			Friend.Deny(UserId(_fid));
			CountDown("friend_request_count");
			onFriendDenyOK();
		}, _error => onFriendDenyFail(_error));
	}

	public void SearchFriend(string _code) {
		Send("search_friend/", Fields("code", _code), _res => {
			onSearchFriendOK(Int(_res, "id").ToString(), _res.GetString("name"), Int(_res, "level").ToString(), _res);
		}, _error => onSearchFriendFail(_error));
	}

	public void AddFriendRequest(string _code) {
		Send("add_friend/", Fields("code", _code), _res => {
			SavedData.GetInstance(Int(_res, "id")).friendStatus = ModelFriend.FriendStatus.REQUEST_SENT;
			onFriendRequestAddOK(Int(_res, "id").ToString(), _res.GetString("name"));
		}, _error => onFriendRequestAddFail(_error));
	}

	// Also reports the message count.
	public void GetMessages() {
		Send("list_message/", null, _res => {
			Message.messages.Clear();
			foreach (JSONObject _m in Objects(_res, "messages")) {
				Message _msg = new Message();
				_msg.messageId = Int(_m, "id");
				_msg.type = Int(_m, "type");
				_msg.fromUid = Int(_m, "from_uid");
				_msg.fromName = _m.GetString("from_name");
				_msg.fromIcon = _m.GetString("from_icon");
				_msg.fromLevel = Int(_m, "from_level");
				_msg.stage = Int(_m, "stage");
				_msg.brokenSuit = Int(_m, "broken_suit");
				Message.messages.Add(_msg);
			}
			onMessageCountOK(Message.messages.Count);
			onGetMessageOK();
		}, _error => onGetMessageFail());
	}

	// The reads kept in SavedData, in one request; then the inbox is fetched.
	void PostReadList() {
		string[] _ids = SavedData.messagesToDelete.ToArray();
		Send("read_list/", Fields("ids", string.Join(",", _ids)), _res => {
			foreach (string _id in _ids) SavedData.RemoveMessageToDelete(int.Parse(_id));
			SavedData.SaveProcessedMessages();
			onPostReadListOK(Int(_res, "count"));
			GetMessages();
		}, _error => GetMessages());
	}

	public void PostReadMessage(int _messageId) {
		Send("read_message/", Fields("id", _messageId), _res => onPostReadMessageOK(_messageId), Debug.Log);
	}

	public void PayRepair(Message _m) {
		Send("pay_repair/", Fields("id", _m.messageId, "coins", SavedData.Instance.coins), _res => onPayRepairOK(_m.messageId, Int(_res, "coins")), _error => onPayRepairFail(_error));
	}

	public void RepairSuitFree(int _suitId, int _messageId) {
		Send("repair_suit_free/", Fields("suit", _suitId, "id", _messageId, "coins", SavedData.Instance.coins), _res => {
			onRepairSuitFreeOK(_suitId, Int(_res, "coins"), _messageId, Int(_res, "not_broken") == 1);
		}, _error => onRepairSuitFreeFail(_error, _messageId));
	}

	public void GetRank(int _stage) {
		Send("rank/", Fields("stage", _stage), _res => {
			Rank.globals[_stage] = Ranks(_res, "globals");
			Rank.friends[_stage] = Ranks(_res, "friends");
			onGetRankOK(Int(_res, "global_rank"), Int(_res, "friend_rank"));
		}, Debug.Log);
	}

	// The opponent of the revenge set in SavedData: its record and its score on the stage.
	public void GetRevengeStageResult() {
		SavedData _d = SavedData.Instance;
		int _stage = _d.currentStage;
		int _opponent = _d.currentRevengeOpponent;
		Send("revenge/", Fields("stage", _stage, "opponent", _opponent, "id", _d.currentMessageId), _res => {
			SavedData _o = SavedData.GetInstance(_opponent);
			_o.name = _res.GetString("name");
			_o.currentLevel = Int(_res, "level");
			_o.facebookIcon = _res.GetString("icon");
			_o.stageScores[_stage] = Int(_res, "score");
			onGetStageOK();
		}, _error => onGetStageFail());
	}

	// An ad reward ("coin" or "diamond"), added here once the server took it.
	public void GetFreeReward(string _reward, int _quantity) {
		Send("free_reward/", Fields("reward", _reward, "quantity", _quantity), _res => {
			if (_reward == "coin") SavedData.Instance.coins += _quantity;
			if (_reward == "diamond") SavedData.Instance.iapCoins += _quantity;
			SavedData.Instance.Save();
			onGetFreeRewardOK(_reward, _quantity);
		}, _error => onGetFreeRewardFail(_error));
	}

	// A level's result, kept by PendingDataController until the server confirms it.
	public void PostStageResult(Dictionary<string, string> _result) {
		pending.SavePendingResult(_result);
		Send("stage_result/", _result, _res => pending.RemovePendingResult(), Debug.Log);
	}

	static void Send(string _path, Dictionary<string, string> _fields, Action<JSONObject> _ok, Action<string> _fail) {
		SDNet.Instance.NormalRequest(Game.Instance.MainUrl + _path, (_code, _res) => {
			if (_code == SDNet.ReturnCode.OK) _ok(_res); else _fail(_res.GetString("error"));
		}, _fields);
	}

	// name, value, name, value...
	static Dictionary<string, string> Fields(params object[] _pairs) {
		Dictionary<string, string> _fields = new Dictionary<string, string>();
		for (int i=0; i<_pairs.Length; i+=2) _fields[(string)_pairs[i]] = _pairs[i + 1].ToString();
		return _fields;
	}

	static int Int(JSONObject _o, string _key) {
		double _v = _o.GetNumber(_key);
		return double.IsNaN(_v) ? 0 : (int)_v;
	}

	static List<JSONObject> Objects(JSONObject _o, string _key) {
		List<JSONObject> _list = new List<JSONObject>();
		JSONArray _a = _o.GetArray(_key);
		for (int i=0; _a != null && i<_a.Length; i++) _list.Add(_a[i].Obj);
		return _list;
	}

	static List<Rank> Ranks(JSONObject _o, string _key) {
		List<Rank> _ranks = new List<Rank>();
		foreach (JSONObject _r in Objects(_o, _key)) {
			Rank _rank = new Rank();
			_rank.name = _r.GetString("name");
			_rank.level = Int(_r, "level");
			_rank.value = (float)_r.GetNumber("value");
			_rank.icon = _r.GetString("icon");
			_ranks.Add(_rank);
		}
		return _ranks;
	}

	// Friend.hash is keyed by user id; requests are answered by fId.
	static string UserId(string _fid) {
		foreach (Friend _f in Friend.hash.Values) {
			if (_f.fId == _fid) return _f.userId;
		}
		return string.Empty;
	}

	static void CountDown(string _key) {
		PlayerPrefs.SetInt(_key, Mathf.Max(0, PlayerPrefs.GetInt(_key) - 1));
	}
}
