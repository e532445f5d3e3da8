/*
 * Exercises the account screen (PlayerConnection) and the Connector's requests against a
 * GameServer that the constructor starts and makes Game.Instance.MainUrl point at. Each test seeds
 * users, friendships, requests, mail and scores on the server, then acts through SendMessage or
 * Connector calls. Replies arrive asynchronously, so the tests Wait until they show up in labels,
 * Chat, SavedData, Friend, Message or Rank. After that they check both the client's state and the
 * server's own records. Connector results come through static events, so each handler is added
 * before the call and most are removed after their wait.
 */
using System;
using System.Threading;
using UnityEngine;
using Xunit;

// PlayerConnection over SDNet and the Connector requests, against the server stand-in on a free port.
public class ServerTests : EngineTest, IDisposable {
	/// <summary>
	/// xUnit builds a new class instance for each test, so each test gets its own server, started
	/// in the constructor and shut down in Dispose.
	/// </summary>
	readonly GameServer server = new GameServer(0);
	/// <summary>
	/// Users created with this as their password are the ones the Connector tests log in, since
	/// ConnectorLogin sets only the name. The first test shows that the account screen does not
	/// send it when the password field is left empty.
	/// </summary>
	readonly string device = SystemInfo.deviceUniqueIdentifier;

	public ServerTests() {
		// Started before MainUrl is read from it, so every request made during the test reaches
		// this server.
		server.Start();
		Game.Instance.MainUrl = server.url;
		// Cleared because the friend tests wait for exact counts in these lists, which entries
		// left from another test would throw off.
		Chat.Instance.friends.Clear();
		Chat.Instance.requests.Clear();
	}

	/// <summary>
	/// Stops the server first, then runs the base class's Dispose for the engine's own teardown.
	/// </summary>
	void IDisposable.Dispose() {
		server.Dispose();
		Dispose();
	}


	/// <summary>
	/// The tests type into the login and register fields by setting this child label's text, so
	/// every field needs a UILabel child named Label.
	/// </summary>
	static UIInput Field(string _name, Transform _parent) {
		UIInput i = Part<UIInput>(_name, _parent);
		i.label = Part<UILabel>("Label", i.transform);
		return i;
	}

	// The account screen as its scene holds it, started and waiting for the version check.
	static PlayerConnection AccountScreen() {
		// Only the login panel is left active, as at the scene's start. OnNewUser and OnFriends
		// switch their panels on, as the register and friend tests check.
		PlayerConnection pc = new GameObject("Connection").AddComponent<PlayerConnection>();
		pc.loginMessage = Part<UILabel>("message", pc.transform);
		pc.panelLogin = Node("panel_login", pc.transform);
		pc.panelNewUser = Node("panel_new_user", pc.transform);
		pc.panelFriends = Node("panel_friends", pc.transform);
		pc.loginUserName = Field("user_name", pc.panelLogin.transform);
		pc.loginPassword = Field("password", pc.panelLogin.transform);
		pc.newUserName = Field("user_name", pc.panelNewUser.transform);
		pc.newPassword = Field("password", pc.panelNewUser.transform);
		pc.newUserMessage = Part<UILabel>("message", pc.panelNewUser.transform);
		pc.newFriend = Field("new_friend", pc.panelFriends.transform);
		pc.friendMessage = Part<UILabel>("message", pc.panelFriends.transform);
		pc.friendListGridTransform = Part<UIGrid>("friend_grid", pc.panelFriends.transform).transform;
		pc.friendRequestGridTransform = Part<UIGrid>("request_grid", pc.panelFriends.transform).transform;
		// The friend panel test counts one instance of these row prefabs per entry under each grid
		// after a step.
		pc.friendListItemPrefab = EngineHost.CreatePrefab("friend_item").transform;
		pc.friendReqestItemPrefab = EngineHost.CreatePrefab("request_item").transform;
		pc.panelNewUser.SetActive(false);
		pc.panelFriends.SetActive(false);
		return pc;
	}

	// The player types the name and the password.
	static PlayerConnection LoggedIn(string _name) {
		PlayerConnection pc = AccountScreen();
		// The login is sent only once the version reply has arrived. 1.2.0 is the server's version
		// here: the first test raises it to 1.2.1 and gets the update message instead.
		Wait(() => pc.loginMessage.text == "Current version: 1.2.0");
		pc.loginUserName.label.text = _name;
		// Passwords follow the pw-<name> pattern, so LoggedIn works only for users seeded with
		// AddUser(name, "pw-" + name).
		pc.loginPassword.label.text = "pw-" + _name;
		pc.SendMessage("OnLogin");
		Wait(() => pc.loginMessage.text.StartsWith("Login success"));
		return pc;
	}

	[Fact]
	public void AccountScreenChecksTheVersionThenLogsInWithTheTypedPasswordOrShowsTheRefusalAndSavesTheNotifyOption() {
		// The 1 set on the server is the value expected in Game.Instance.opt_email_notify after
		// OnSave.
		server.AddUser("alice", "pw-alice").emailNotify = 1;
		server.AddUser("bobby", device);
		PlayerConnection pc = LoggedIn("alice");
		// A successful login stores the name in PlayerPrefs, and the failed login below must leave
		// it unchanged.
		Assert.Equal("alice", PlayerPrefs.GetString("user_name"));
		pc.SendMessage("OnSave");
		Assert.Equal(("Saving settings online ...", 1), (pc.loginMessage.text, Game.Instance.opt_email_notify));
		// only a name typed: the device's identifier is no password
		PlayerConnection other = AccountScreen();
		Wait(() => other.loginMessage.text == "Current version: 1.2.0");
		other.loginUserName.label.text = "bobby";
		other.SendMessage("OnLogin");
		Wait(() => other.loginMessage.text.StartsWith("Login failed"));
		Assert.Equal("Login failed: Wrong name or password", other.loginMessage.text);
		Assert.Equal("alice", PlayerPrefs.GetString("user_name"));

		// The version is raised only after the earlier screens were checked, so only the screen
		// created next gets the update message.
		server.version = "1.2.1";
		PlayerConnection old = AccountScreen();
		Wait(() => old.loginMessage.text.StartsWith("The game must be updated"));
	}

	[Fact]
	public void RegisteringChecksTheNameThenTheServerAnswers() {
		server.AddUser("taken", "x");
		PlayerConnection pc = AccountScreen();
		pc.SendMessage("OnNewUser");
		Assert.True(pc.panelNewUser.activeSelf);
		Assert.False(pc.panelLogin.activeSelf);
		pc.newUserName.label.text = "abcd";
		// "abcd" is refused without a server round trip: the message is asserted right after
		// SendMessage, with no Wait. The name "taken" needs the server's answer.
		pc.SendMessage("OnConfirmNewUser");
		Assert.StartsWith("ERROR: Please enter a public name", pc.loginMessage.text);
		pc.newUserName.label.text = "taken";
		pc.SendMessage("OnConfirmNewUser");
		Wait(() => pc.newUserMessage.text != "");
		Assert.Equal("\nERROR: The name is taken\n", pc.newUserMessage.text);
		pc.newUserName.label.text = "ab.cd";
		pc.newPassword.label.text = "pw-ab.cd";
		pc.SendMessage("OnConfirmNewUser");
		Wait(() => pc.newUserMessage.text.StartsWith("Register Complete"));
		// Checks that the server stored exactly the typed password for the new name.
		Assert.Equal("pw-ab.cd", server.users.Find(u => u.name == "ab.cd").pw);
	}

	[Fact]
	public void FriendPanelListsFriendsAndRequestsByNameAndConfirmsDeniesAndRemovesTheirRows() {
		GameServer.User me = server.AddUser("alice", "pw-alice");
		// Gives alice two friends, one request she sent (to bobby) and two she received (from mia
		// and nina).
		GameServer.User zed = server.AddUser("zed", "x"), carl = server.AddUser("carl", "x"), mia = server.AddUser("mia", "x"), nina = server.AddUser("nina", "x");
		server.AddFriends(me, zed);
		server.AddFriends(me, carl);
		server.AddRequest(me, server.AddUser("bobby", "x"));
		server.AddRequest(mia, me);
		server.AddRequest(nina, me);
		PlayerConnection pc = LoggedIn("alice");
		pc.SendMessage("OnFriends");
		Assert.True(pc.panelFriends.activeSelf);
		Wait(() => Chat.Instance.friends.Count == 3 && Chat.Instance.requests.Count == 2);
		// Friends and requests alice sent share the friend list, sorted by name (carl before zed
		// although zed was added first). Received requests stay in the order they were added.
		Assert.Equal(new[] { "bobby", "carl", "zed" }, Chat.Instance.friends.ConvertAll(f => f.name).ToArray());
		// bobby, a request alice sent, has status 4. A confirmed friend has 0, as the later
		// asserts show.
		Assert.Equal(4, Chat.Instance.friends[0].status);
		Assert.Equal(new[] { mia.id, nina.id }, Chat.Instance.requests.ConvertAll(f => f.id).ToArray());
		// Grid rows are built on the next step rather than when the reply arrives, so children are
		// counted only after EngineHost.Step.
		EngineHost.Step();
		Assert.Equal(3, pc.friendListGridTransform.childCount);
		Assert.Equal(2, pc.friendRequestGridTransform.childCount);

		// Confirming mia moves her from requests to friends on the client and the server: the
		// friend grid goes from 3 to 4 rows and the request grid from 2 to 1.
		pc.SendMessage("OnConfirmFriendRequest", mia.id);
		Wait(() => pc.friendMessage.text == "Friend Confirmed");
		Assert.Contains(Chat.Instance.friends, f => f.id == mia.id && f.status == 0);
		Assert.Contains(mia.id, me.friends);
		EngineHost.Step();
		Assert.Equal(4, pc.friendListGridTransform.childCount);
		Assert.Equal(new[] { nina.id }, Chat.Instance.requests.ConvertAll(f => f.id).ToArray());
		Assert.Equal(1, pc.friendRequestGridTransform.childCount);

		pc.SendMessage("OnDenyFriendRequest", nina.id);
		Wait(() => Chat.Instance.requests.Count == 0);
		EngineHost.Step();
		Assert.Equal(0, pc.friendRequestGridTransform.childCount);

		pc.SendMessage("OnRemoveFriend", zed.id);
		Wait(() => !Chat.Instance.friends.Exists(f => f.id == zed.id));
		Assert.DoesNotContain(zed.id, me.friends);
		EngineHost.Step();
		Assert.Equal(3, pc.friendListGridTransform.childCount);
	}

	[Fact]
	public void FriendRequestIsSentByNameOrTheServerErrorShown() {
		GameServer.User me = server.AddUser("alice", "pw-alice");
		GameServer.User carl = server.AddUser("carl", "x");
		server.AddFriends(me, server.AddUser("zed", "x"));
		PlayerConnection pc = LoggedIn("alice");
		pc.SendMessage("OnFriends");
		Wait(() => Chat.Instance.friends.Count == 1);
		// The friend name is set on the UIInput's own text here, not on its label as in the login
		// fields.
		pc.newFriend.text = "carl";
		pc.SendMessage("OnAddFriendRequest");
		Wait(() => pc.friendMessage.text == "Friend request sent");
		// carl joins the friend list as a sent request (status 4), and the server holds the
		// request from alice to him.
		Assert.Contains(Chat.Instance.friends, f => f.id == carl.id && f.status == 4);
		Assert.Contains(server.requests, r => r.from == me.id && r.to == carl.id);
		pc.newFriend.text = "nobody";
		pc.SendMessage("OnAddFriendRequest");
		Wait(() => pc.friendMessage.text == "No such player");
	}

	// Connector's login of _me: the player's record and the session, then the inbox.
	void ConnectorLogin(GameServer.User _me) {
		SavedData.Instance.name = _me.name;
		string id = null;
		// Records the id from the login event. The handler is removed right after the wait, so a
		// later login does not write into this closure.
		Action<string, string, string, string> ok = (_id, _name, _fbId, _fbName) => id = _id;
		Connector.onLoginOK += ok;
		Connector.Instance().Login();
		Wait(() => id != null);
		Connector.onLoginOK -= ok;
		// The id arrives as a string. The same login also sets Game.Instance.loggedIn and copies
		// the server's friend code into SavedData.
		Assert.Equal(_me.id.ToString(), id);
		Assert.True(Game.Instance.loggedIn);
		Assert.Equal(_me.friendCode, SavedData.Instance.friendCode);
	}

	[Fact]
	public void ConnectorFillsFriendsAndRequestsAndAnswersThem() {
		GameServer.User me = server.AddUser("alice", device);
		GameServer.User zed = server.AddUser("zed", "x"), mia = server.AddUser("mia", "x"), carl = server.AddUser("carl", "x");
		zed.level = 4;
		server.AddFriends(me, zed);
		GameServer.Request request = server.AddRequest(mia, me);
		ConnectorLogin(me);
		// Emptied so that the wait for a length of 1 can only be met by the friend-list reply.
		SavedData.Instance.friendId = new int[0];
		Connector.Instance().GetFriendList();
		Wait(() => SavedData.Instance.friendId.Length == 1);
		// SavedData.GetInstance(id) holds the per-player record that the friend list fills with
		// name, level and friend status.
		Assert.Equal("zed", SavedData.GetInstance(zed.id).name);
		Assert.Equal(4, SavedData.GetInstance(zed.id).currentLevel);
		Assert.Equal(ModelFriend.FriendStatus.FRIEND, SavedData.GetInstance(zed.id).friendStatus);

		Connector.Instance().GetFriendRequest();
		// Received requests are stored in Friend under the sender's id as a string, while fId
		// holds the request's own id.
		Wait(() => Friend.Get(mia.id.ToString()) != null);
		Assert.Equal(request.id.ToString(), Friend.Get(mia.id.ToString()).fId);
		Assert.Equal(1, PlayerPrefs.GetInt("friend_request_count"));
		// The level is changed after the request arrived, so seeing 7 proves that GetFriendDetail
		// fetched the record again.
		mia.level = 7;
		Connector.Instance().GetFriendDetail(0, false, 1);
		Wait(() => Friend.Get(mia.id.ToString()).level == 7);
		// Accepting adds mia to alice's friends on the server and brings the request count in
		// PlayerPrefs from 1 down to 0.
		Connector.Instance().PostAcceptFriendRequest(request.id.ToString());
		Wait(() => Friend.Get(mia.id.ToString()).accepted);
		Assert.Contains(mia.id, me.friends);
		Assert.Equal(0, PlayerPrefs.GetInt("friend_request_count"));

		string added = null, error = null;
		Action<string, string> addOK = (_id, _name) => added = _id + " " + _name;
		Action<string> searchFail = _error => error = _error;
		Connector.onFriendRequestAddOK += addOK;
		Connector.onSearchFriendFail += searchFail;
		// Both requests are in flight at once, so the wait needs both the add and the
		// search-failure event.
		Connector.Instance().AddFriendRequest(carl.friendCode);
		Connector.Instance().SearchFriend("no-code");
		Wait(() => added != null && error != null);
		Connector.onFriendRequestAddOK -= addOK;
		Connector.onSearchFriendFail -= searchFail;
		Assert.Equal(carl.id + " carl", added);
		Assert.Equal(ModelFriend.FriendStatus.REQUEST_SENT, SavedData.GetInstance(carl.id).friendStatus);
		Assert.Contains(server.requests, r => r.from == me.id && r.to == carl.id);
		Assert.Equal("No player has this friend code", error);
	}

	[Fact]
	public void ConnectorFetchesTheInboxWithTheLoginThenPaysRepairsWithThePlayersCoins() {
		GameServer.User me = server.AddUser("alice", device), zed = server.AddUser("zed", "x");
		// Starts with 150 coins. The first payment's reply reports 50 left, so this repair costs
		// 100, and the second payment with 50 coins is refused.
		SavedData.Instance.coins = 150;
		// The last two arguments come back as the message's stage and broken suit, as the assert
		// on the first message shows.
		GameServer.Mail first = server.AddMessage(me, zed, (int)MsgType.RepairRequest, 3, 2);
		GameServer.Mail second = server.AddMessage(me, zed, (int)MsgType.Lose, 4, 0);
		ConnectorLogin(me);
		// The inbox arrives as part of the login, with no separate fetch call.
		Wait(() => Message.messages.Count == 2);
		Message m = Message.messages[0];
		Assert.Equal(new object[] { first.id, (int)MsgType.RepairRequest, zed.id, "zed", 3, 2 }, new object[] { m.messageId, m.type, m.fromUid, m.fromName, m.stage, m.brokenSuit });

		string paid = null, error = null;
		int read = 0;
		Action<int, int> payOK = (_id, _coins) => paid = _id + " " + _coins;
		Action<string> payFail = _error => error = _error;
		Action<int> readOK = _id => read = _id;
		Connector.onPayRepairOK += payOK;
		Connector.onPayRepairFail += payFail;
		Connector.onPostReadMessageOK += readOK;
		Connector.Instance().PayRepair(m);
		Wait(() => paid != null);
		SavedData.Instance.coins = 50; // as the inbox applies the answer
		Connector.Instance().PayRepair(Message.messages[1]);
		Wait(() => error != null);
		Connector.Instance().PostReadMessage(second.id);
		Wait(() => read != 0);
		Connector.onPayRepairOK -= payOK;
		Connector.onPayRepairFail -= payFail;
		Connector.onPostReadMessageOK -= readOK;
		Assert.Equal(first.id + " 50", paid);
		Assert.Equal("Not enough coins", error);
		Assert.Equal(second.id, read);
		// The paid repair and the read message have both left the server's list.
		Assert.Empty(server.messages);
	}

	[Fact]
	public void ConnectorGetsLeaderboardsStageRanksAndTheRevengeOpponent() {
		GameServer.User me = server.AddUser("alice", device), zed = server.AddUser("zed", "x"), carl = server.AddUser("carl", "x");
		server.AddFriends(me, zed);
		server.AddRank(0, "top", 9, 900);
		server.AddScore(me, 2, 300);
		server.AddScore(zed, 2, 500);
		server.AddScore(carl, 2, 800);
		ConnectorLogin(me);
		// Rank tables arrive with the login, filled per type from the server's AddRank entries.
		Assert.Equal("top 900", Rank.types[0][0].name + " " + Rank.types[0][0].value);

		string ranks = null;
		Action<int, int> rankOK = (_global, _friend) => ranks = _global + " " + _friend;
		Connector.onGetRankOK += rankOK;
		Connector.Instance().GetRank(2);
		Wait(() => ranks != null);
		Connector.onGetRankOK -= rankOK;
		// Global rank 3: alice's 300 is below carl's 800 and zed's 500. Friend rank 2: only zed is
		// above her, since carl is not her friend.
		Assert.Equal("3 2", ranks);
		// The stage lists hold the other players in score order, without alice herself.
		Assert.Equal(new[] { "carl", "zed" }, Rank.globals[2].ConvertAll(r => r.name).ToArray());
		Assert.Equal(new[] { "zed" }, Rank.friends[2].ConvertAll(r => r.name).ToArray());

		// GetRevengeStageResult reads the stage and the opponent from these SavedData fields and
		// stores the opponent's name and stage score in his record.
		SavedData.Instance.currentStage = 2;
		SavedData.Instance.currentRevengeOpponent = carl.id;
		bool got = false;
		Action stageOK = () => got = true;
		Connector.onGetStageOK += stageOK;
		Connector.Instance().GetRevengeStageResult();
		Wait(() => got);
		Connector.onGetStageOK -= stageOK;
		Assert.Equal("carl", SavedData.GetInstance(carl.id).name);
		Assert.Equal(800, SavedData.GetInstance(carl.id).stageScores[2]);
	}

	[Fact]
	public void ConnectorAddsAFreeRewardOnceTheServerTookIt() {
		GameServer.User me = server.AddUser("alice", device);
		ConnectorLogin(me);
		SavedData.Instance.coins = 10;
		string reward = null, error = null;
		Action<string, int> ok = (_reward, _quantity) => reward = _reward + " " + _quantity;
		Action<string> fail = _error => error = _error;
		Connector.onGetFreeRewardOK += ok;
		Connector.onGetFreeRewardFail += fail;
		// Both requests are sent before waiting. Only the coin reward exists on the server, and it
		// is added to the 10 coins (10 + 50 = 60) while the server records 50 for alice.
		Connector.Instance().GetFreeReward("coin", 50);
		Connector.Instance().GetFreeReward("gem", 1);
		Wait(() => reward != null && error != null);
		Connector.onGetFreeRewardOK -= ok;
		Connector.onGetFreeRewardFail -= fail;
		Assert.Equal("coin 50", reward);
		Assert.Equal(60, SavedData.Instance.coins);
		Assert.Equal(50, me.coins);
		Assert.Equal("No such reward", error);
	}

	// The battle's GameController ends the level on _stage with _score, won (its one cup the player's), against _opponent.
	static void EndLevel(int _stage, int _score, int _opponent) {
		GameController game = new GameObject("GameController").AddComponent<GameController>();
		// The step runs the new controller's first frame before the result fields are filled in.
		EngineHost.Step();
		(SavedData.Instance.currentStage, SavedData.Instance.score, SavedData.Instance.friendId) = (_stage, _score, new[] { _opponent });
		// The opponent id is also listed in friendId, which the result's post appears to use to
		// address the opponent's mail.
		SavedData.AssignOpponent(_opponent);
		SavedData.cups.Add(0);
		game.LevelFinish();
	}

	[Fact]
	public void AStageWonAgainstAFriendReachesTheStageRankingAndTheFriendsInbox() {
		GameServer.User me = server.AddUser("alice", device), zed = server.AddUser("zed", "x");
		server.AddFriends(me, zed);
		// zed's 900 is below alice's 1200, so she ranks first both globally and among friends ("1
		// 1").
		server.AddScore(zed, 3, 900);
		ConnectorLogin(me);
		EndLevel(3, 1200, zed.id);
		Wait(() => server.messages.Count == 1);
		GameServer.Mail m = server.messages[0];
		// The beaten friend gets a Lose message from alice for stage 3.
		Assert.Equal((zed.id, me.id, (int)MsgType.Lose, 3), (m.to, m.from, m.type, m.stage));
		string ranks = null;
		Connector.onGetRankOK += (_global, _friend) => ranks = _global + " " + _friend;
		Connector.Instance().GetRank(3);
		Wait(() => ranks != null);
		Assert.Equal("1 1", ranks);
		// the result's reply may land after the ranking's
		Wait(() => DataSerializer.Deserialize("stage_result") == null);
	}

	[Fact]
	public void AResultTheServerRefusedIsKeptAndPostedAfterTheNextLogin() {
		GameServer.User me = server.AddUser("alice", device);
		// No login has happened yet, so the post cannot go through and the result stays stored
		// under stage_result. Opponent -1 names no player.
		EndLevel(2, 500, -1);
		Assert.NotNull(DataSerializer.Deserialize("stage_result"));
		ConnectorLogin(me);
		Wait(() => DataSerializer.Deserialize("stage_result") == null);
		Assert.Equal(500, server.scores[2][me.id]);
		// The stage score of 500 reached the server, but with no opponent no mail was sent.
		Assert.Empty(server.messages);
	}
}
