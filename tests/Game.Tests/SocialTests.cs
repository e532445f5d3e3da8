/*
 * Builds the title scene by hand and drives its friend list, requests, friend code, Facebook
 * requests, inbox, repairs, leaderboard and PlayHaven reward against a GameServer where "me" is
 * registered. Wire fills a component's empty public UI fields with child objects through
 * reflection. Panels registers the friend screen prefabs under the path they are instantiated
 * from. Title builds the scene inactive, activates it and waits until MessageController has the
 * inbox reply. The tests then find the shown UI by scene path (cam, list, requests), click buttons
 * through SendMessage and wait for server or UI state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// Friends, inbox, leaderboard and ad reward of the title scene, logged in to the server stand-in
// (free port) as "me". Menus, panels and rows are built as the scene and its prefabs hold them.
public class SocialTests : EngineTest, IDisposable {
	/// <summary>
	/// Instantiated friend prefabs appear under the camera with "(Clone)" added to their names, so
	/// these paths find the screens once they are open.
	/// </summary>
	const string cam = "UI Root (2D)/Camera/", list = cam + "Panel Friend List(Clone)/Anchor_Center/", requests = cam + "Panel Friend Request(Clone)/Anchor_Center/";
	readonly GameServer server = new GameServer(0);
	readonly GameServer.User me;
	GameObject gc;
	TitleSceneManager ui;
	MessageController mc;
	UICount requestBadge;
	UIFriendCode code;
	UIFriendDetail detail;

	public SocialTests() {
		server.Start();
		Game.Instance.MainUrl = server.url;
		SavedData.Instance.name = "me";
		// Saved under the same name and the device identifier, so the login that Title triggers
		// matches this user.
		me = server.AddUser("me", SystemInfo.deviceUniqueIdentifier);
		// Rank.types is static and filled at login; it is cleared so that only this test's ranks
		// appear in it.
		Array.Clear(Rank.types);
	}

	void IDisposable.Dispose() {
		server.Dispose();
		Dispose();
	}

	// Gives each empty UI field of _c new child objects (_n for an array), as its prefab's designer wired it;
	// a text or number gets the UILabel that shows it beside it.
	static T Wire<T>(T _c, int _n = 1) where T : Component {
		// GetFields without flags sees public fields only.
		foreach (FieldInfo f in _c.GetType().GetFields()) {
			Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			// Skips fields that are already set and fields whose type is neither GameObject nor a
			// MonoBehaviour subclass, such as strings or numbers.
			if (f.GetValue(_c) != null || t != typeof(GameObject) && !t.IsSubclassOf(typeof(MonoBehaviour))) continue;
			Array a = Array.CreateInstance(t, f.FieldType.IsArray ? _n : 1);
			for (int i = 0; i < a.Length; i++) {
				GameObject g = Node(f.Name, _c.transform);
				if (t == typeof(UITextMulti) || t == typeof(UIAnimatedText)) g.AddComponent<UILabel>();
				a.SetValue(t == typeof(GameObject) ? g : (object)g.AddComponent(t), i);
			}
			// For example, Wire(page, 9) on a UILabel[] field called names gives nine children
			// named "names", each with a UILabel, stored as the array.
			f.SetValue(_c, f.FieldType.IsArray ? a : a.GetValue(0));
		}
		return _c;
	}
	/// <summary>
	/// Each button then sends _function when it is clicked.
	/// </summary>
	static void Send(string _function, UIButtonMessageProp[] _buttons) {
		foreach (UIButtonMessageProp b in _buttons) b.functionName = _function;
	}
	static string Label(string _path) {
		return GameObject.Find(_path).GetComponent<UILabel>().text;
	}
	static void Click(Component _button) {
		_button.SendMessage("OnClick");
	}

	// A friend list or request screen prefab: drag_panel (pages, side indicators) with three pages of slots.
	static void Panels(string _name, Type _page, string _pageName, int _slots, string _message) {
		// Registered under 10_Gui/Prefab/Friend/<name>, the opened screen appears as
		// "<name>(Clone)" under the camera, which the list and requests paths expect.
		GameObject root = EngineHost.CreatePrefab(_name);
		Transform anchor = Node("Anchor_Center", root.transform).transform;
		UIDraggablePaginate pages = Part<UIDraggablePaginate>("drag_panel", anchor);
		(pages.prevIndicator, pages.nextIndicator) = (Node("prev", anchor), Node("next", anchor));
		pages.gameObject.AddComponent<UIScrollView>();
		Transform grid = Part<UIGrid>("grid", pages.transform).transform;
		// Three pages named _pageName1 to _pageName3 under the grid, each wired with _slots
		// entries per array field.
		pages.objects = Enumerable.Range(1, 3).Select(p => Page(Node(_pageName + p, grid), _page, _slots)).ToArray();
		Node("label", Node(_message, anchor).transform).AddComponent<UILabel>().gameObject.AddComponent<UITextMulti>();
		EngineHost.RegisterPrefab("10_Gui/Prefab/Friend/" + _name, root);
	}
	static GameObject Page(GameObject _page, Type _type, int _slots) {
		// dynamic, because the page type is only known at run time and its button arrays are read
		// by name.
		dynamic p = Wire(_page.AddComponent(_type), _slots);
		Send("SetFriendDetail", p.iconButtons);
		// Only the request pages (3 slots) have accept and deny buttons to point at handlers.
		if (_slots == 3) {
			Send("AcceptFriendRequest", p.acceptButtons);
			Send("DenyFriendRequest", p.denyButtons);
		}
		return _page;
	}

	// The title scene (menus, top bar and badges, inbox rows, dialog, waiting overlay, friend code and detail
	// screens, the GameController object), run until the login and the inbox fetch are answered.
	void Title() {
		Panels("Panel Friend List", typeof(UIFriend), "friend_panel_", 9, "friend_message");
		Panels("Panel Friend Request", typeof(UIFriendRequest), "friend_request_panel_", 3, "friend_request_message");
		// built inactive, so that the UI gets its messages with its fields set, as a loaded scene does
		Transform camera = Node("Camera", new GameObject("UI Root (2D)").transform).transform;
		camera.gameObject.SetActive(false);
		gc = new GameObject("GameController") { tag = "GameController" };
		ui = gc.AddComponent<TitleSceneManager>();
		gc.AddComponent<FacebookController>();
		gc.AddComponent<Connector>();
		FriendManager fm = gc.AddComponent<FriendManager>();
		mc = gc.AddComponent<MessageController>();

		Transform main = (ui.mainMenu = Node("main_menu", camera)).transform;
		Wire(Part<UITopbar>("topbar", main));
		Wire(Part<UICoin>("coins", main));
		(requestBadge = Wire(Part<UICount>("request_badge", main))).key = "friend_request_count";
		(mc.messageCount = Wire(Part<UICount>("message_badge", main))).key = "message_count";
		(fm.requestCount, fm.friendPanels, fm.requestPanels) = (new[] { requestBadge }, new GameObject[1], new GameObject[3]);

		Transform inbox = (ui.messageMenu = Node("message_menu", camera)).transform;
		(mc.noMessage, mc.paginate) = (Node("no_message", inbox), Part<UIDraggablePaginate>("drag_panel", inbox));
		mc.uiGrid = Part<UIGrid>("grid", mc.paginate.transform);
		// Nine rows named in a repeating 01, 02, 03 cycle (i = 4 gives message_item_02_p), each
		// wired with four entries per array field.
		mc.messageButtons = Enumerable.Range(0, 9).Select(i => Wire(Part<UIMessageButton>("message_item_0" + (i % 3 + 1) + "_p", mc.uiGrid.transform), 4)).ToArray();

		(ui.dialog = Wire(Part<UIMessageBox>("dialog", camera))).gameObject.SetActive(false);
		(ui.wait = Node("wait", camera)).AddComponent<UILabel>();
		(ui.waitBackground, ui.waitText, ui.backUI) = (Node("background", ui.wait.transform), ui.wait.AddComponent<UITextMulti>(), Node("back", camera));
		(code = Wire(Part<UIFriendCode>("friend_code", camera))).tag = "FriendCodeController";
		code.gameObject.SetActive(false);
		(detail = Part<UIFriendDetail>("friend_detail", camera)).tag = "FriendDetail";
		// The icon is set before Wire runs, so Wire leaves that field alone and fills the rest.
		detail.icons = new[] { Part<UITexture>("icon", detail.transform).gameObject };
		Wire(detail);
		Part<UIButtonMessageProp>("back", detail.transform).tag = "FriendDetailBack";
		// Activation happens last, so every component starts with its fields already set.
		camera.gameObject.SetActive(true);
		Wait(() => mc.serverMessageReceived);
	}

	static T[] Shown<T>(string _anchor) where T : Component {
		return GameObject.Find(_anchor + "drag_panel/grid").GetComponentsInChildren<T>();
	}
	static GameObject Child(string _anchor, string _name) {
		return GameObject.Find(_anchor).transform.Find(_name).gameObject;
	}
	static string DetailBack() {
		return GameObject.FindWithTag("FriendDetailBack").GetComponent<UIButtonMessageProp>().functionName;
	}

	[Fact]
	public void FriendListFillsPanelsOfNineWithNamesLevelsAndDetailButtons() {
		// Twelve friends at nine per page fill two pages: 9 on the first and 3 on the second.
		for (int i = 1; i <= 12; i++)
			server.AddFriends(me, server.AddUser("friend" + i, "x"));
		// users[0] is "me", so users[12] is friend12. Its level of 4 is shown as "Lv 5".
		server.users[12].level = 4;
		Title();
		gc.SendMessage("FriendList");
		Wait(() => GameObject.Find(list) != null);
		UIFriend[] panels = Shown<UIFriend>(list);
		Assert.Equal(Enumerable.Range(1, 12).Select(i => "friend" + i), panels.SelectMany(p => p.names).Take(12).Select(l => l.text));
		// Slot 3 of the second page would be the 13th friend, so it stays hidden. The "no friends"
		// message is hidden while friends exist.
		Assert.False(panels[1].friendObjects[3].activeSelf || Child(list, "friend_message").activeSelf);
		// Three steps give the icons time to load their textures.
		EngineHost.Step(3);
		Assert.All(panels.SelectMany(p => p.icons).Take(12), t => Assert.NotNull(t.material.mainTexture));
		UIDraggablePaginate pages = GameObject.Find(list + "drag_panel").GetComponent<UIDraggablePaginate>();
		// Two pages are counted, and on the first page only the next indicator shows.
		Assert.True(pages.countOverride == 2 && pages.nextIndicator.activeSelf && !pages.prevIndicator.activeSelf);
		// Slot 2 of the second page is friend 9 + 3 = 12. From the friend list, its detail's back
		// button sends OnFriendDetailBack.
		Click(panels[1].iconButtons[2]);
		Assert.Equal(("friend12", "Lv 5", "OnFriendDetailBack"), (detail.friendName.text, detail.level.text, DetailBack()));
	}

	[Fact]
	public void AStoredPlayerAddedAgainIsCountedOnce() {
		// The counters are static and reset here, so the assert counts only these adds.
		Friend.friendCount = Friend.requestCount = 0;
		Friend.Add("1", "8", "ann", 0, 0, 0, 0, false, null, 0);
		Friend.Add("2", "9", "bob", 0, 0, 0, 0, false, null, 0);
		Friend.Add("1", "8", "ann", 3, 0, 0, 0, false, null, 0);
		Friend.Add("2", "9", "bob", 3, 0, 0, 0, true, null, 0);
		// Although each player was added twice, hash keeps one entry each, giving 2 entries, one
		// friend and one request.
		Assert.Equal((1, 1, 2), (Friend.friendCount, Friend.requestCount, Friend.hash.Count));
	}

	// The request screen with its details loaded.
	UIFriendRequest Requests() {
		gc.SendMessage("FriendRequest");
		// Also waits for every stored player's icon, so the rows are complete before they are
		// read.
		Wait(() => GameObject.Find(requests) != null && Friend.hash.Values.Cast<Friend>().All(f => f.facebookIcon != null));
		return Shown<UIFriendRequest>(requests)[0];
	}

	[Fact]
	public void RequestsAreAcceptedOrDeniedRebuildingTheListAndBadgeAndARefusalShowsTheDialog() {
		GameServer.User ann = server.AddUser("ann", "x");
		server.AddRequest(ann, me);
		GameServer.Request bob = server.AddRequest(server.AddUser("bob", "x"), me);
		Title();
		UIFriendRequest page = Requests();
		// The order of ann and bob is not fixed, so ann's slot is looked up and bob is expected in
		// the other one.
		int a = Array.FindIndex(page.names, l => l.text == "ann");
		Assert.Equal("bob", page.names[1 - a].text);
		Click(page.iconButtons[a]);
		Assert.Equal(("ann", "OnFriendRequest"), (detail.friendName.text, DetailBack()));
		Click(page.acceptButtons[a]);
		// While the accept is in flight, the message shows and the back button is hidden. Both
		// switch back once the reply is handled.
		Assert.True(Child(requests, "friend_request_message").activeSelf && !ui.backUI.activeSelf);
		Wait(() => Friend.Get(ann.id.ToString()).accepted && SavedData.Instance.friendId.Contains(ann.id));
		Assert.Contains(ann.id, me.friends);
		// The list is rebuilt: bob moves up to slot 0, slot 1 is hidden and the badge counts 1.
		Assert.Equal(("bob", false, "1"), (page.names[0].text, page.requestObjects[1].activeSelf, requestBadge.label.text));
		Assert.True(!Child(requests, "friend_request_message").activeSelf && ui.backUI.activeSelf);

		// bob's request is removed on the server only, so accepting it gets a refusal shown in the
		// dialog while the list stays open.
		server.requests.Remove(bob);
		Click(page.acceptButtons[0]);
		Wait(() => ui.dialog.gameObject.activeSelf);
		Assert.Equal(("Message", "No such friend request"), (ui.dialog.guiTitle.label.text, ui.dialog.guiTextMulti[0].label.text));
		Assert.True(Child(requests, "drag_panel").activeSelf && ui.backUI.activeSelf);
		// Denying still removes bob locally, leaving ann as the only Friend entry. The badge hides
		// and the empty message appears.
		Click(page.denyButtons[0]);
		Wait(() => Friend.hash.Count == 1);
		Assert.False(page.requestObjects[0].activeSelf || requestBadge.gameObject.activeSelf);
		Assert.Equal("No friend requests.", Label(requests + "friend_request_message/label"));
	}

	[Fact]
	public void FriendCodeFindsAPlayerAndSendsTheRequest() {
		GameServer.User carl = server.AddUser("carl", "x");
		// Level 6 is shown as "Lv 7".
		carl.level = 6;
		Title();
		code.gameObject.SetActive(true);
		Assert.Equal(me.friendCode, code.myCode.text);
		code.input.text = carl.friendCode;
		code.SendMessage("OnFind");
		// The wait overlay appears at once and hides when the search reply has been shown.
		Assert.True(ui.wait.activeSelf);
		Wait(() => code.found.activeSelf);
		Assert.Equal(("carl", "Lv 7", false), (code.foundName.text, code.foundLevel.text, ui.wait.activeSelf));
		code.SendMessage("OnAdd");
		Wait(() => code.requestSent.activeSelf);
		Assert.Contains(server.requests, r => r.from == me.id && r.to == carl.id);
	}

	[Fact]
	public void ALastFacebookLoginIsRenewedAtTheTitleAndTheInboxOpensWithItsHeartRequests() {
		// A saved Facebook login makes the title log in to Facebook again and open the inbox with
		// the app requests read from Prime31's lists.
		PlayerPrefs.SetInt("FacebookLogin", 1);
		Prime31.Facebook.friends = new List<object> { new Dictionary<string, object> { { "id", "8" }, { "name", "Bob" }, { "picture", new Dictionary<string, object>() } } };
		Dictionary<string, object> from = new Dictionary<string, object> { { "id", "8" } };
		Prime31.Facebook.appRequests = new List<object> { new Dictionary<string, object> { { "id", "r1" }, { "data", "2" }, { "from", from }, { "to", from } } };
		Title();
		Assert.True(ui.messageMenu.activeSelf);
		Assert.Equal(("OnSendLife", "Bob", "1"), (mc.messageButtons[0].buttonMessage[0].functionName, mc.messageButtons[0].names[0].text, mc.messageCount.label.text));
	}

	// The inbox opened from the main menu, once the messages are in.
	void Inbox(params int[] _types) {
		GameServer.User bob = server.AddUser("bob", "x");
		bob.level = 4;
		// One message from bob of each given type, for stage 2 with suit 3.
		foreach (int t in _types) server.AddMessage(me, bob, t, 2, 3);
		Title();
		gc.SendMessage("OnMessageMenu");
		// The overlay covers the inbox fetch and hides once the messages are shown.
		Assert.True(ui.wait.activeSelf);
		Wait(() => !ui.wait.activeSelf);
	}
	[Fact]
	public void InboxShowsFacebookRequestsThenEveryMessageKindThreeRowsAPage() {
		// as the Facebook query left them
		FacebookController.appRequests.AddRange(new[] { new AppRequest("8", "r1", "2", "ann", ""), new AppRequest("9", "r2", "3", "cat", "") });
		Inbox(0, 1, 2, 3, 4);
		// 2 Facebook requests + 5 server messages = 7.
		Assert.Equal("7", mc.messageCount.label.text);
		UIMessageButton[] rows = mc.messageButtons;
		Assert.Equal(Enumerable.Range(0, 9).Select(i => i < 7), rows.Select(r => r.gameObject.activeSelf));
		Assert.Equal(new[] { "OnSendLife ann", "OnReceiveLife cat", "OnDeleteMessage bob", "OnRevenge bob", "OnRepair bob", "OnPayRepair bob", "OnRepairFree bob" }, rows.Take(7).Select(r => r.buttonMessage[0].functionName + " " + r.names[0].text));
		// Facebook rows carry their index (0, 1) as the command parameter, and server rows carry
		// the message id.
		Assert.Equal(new[] { 0, 1 }.Concat(server.messages.Select(m => m.id)), rows.Take(7).Select(r => r.buttonMessage[0].commandParam));
		// The stored stage 2 is shown as stage 3 and level 4 as "Lv 5", one above the stored
		// values.
		Assert.Equal(("Lv 5", "was defeated by me in stage 3."), (rows[2].levels[0].text, rows[2].message[0].text));
		// 7 rows at three per page make 3 pages.
		Assert.Equal((3, false), (mc.paginate.countOverride, mc.noMessage.activeSelf));
	}

	[Fact]
	public void AReadKeptFromAnEarlierRunIsPostedAfterTheLoginAndTheBadgeFollowsTheReply() {
		GameServer.User bob = server.AddUser("bob", "x");
		GameServer.Mail read = server.AddMessage(me, bob, 0, 2, 0), left = server.AddMessage(me, bob, 1, 2, 0);
		// Stored as if an earlier run had left it, so the login posts it and the server deletes
		// it. The reply's count of 1 is what the badge then shows.
		SavedData.StoreMessageToDelete(read.id);
		int count = -1;
		Connector.onPostReadListOK += _count => count = _count;
		Title();
		Assert.Equal((1, left.id, "1"), (count, server.messages.Single().id, mc.messageCount.label.text));
		Assert.Empty(SavedData.messagesToDelete);
	}

	[Fact]
	public void PaidAndFreeRepairsTakeTheCoinsTheServerAnswersAndAPaymentRefusalShowsTheDialog() {
		SavedData.Instance.coins = 50;
		SavedData.Instance.suitBroken[3] = true;
		SavedData.Instance.suitBrokenByName[3] = "bob";
		Inbox((int)MsgType.RepairRequest, (int)MsgType.RepairFromFriend);
		UIMessageButton row = mc.messageButtons[0];
		// With 50 coins the payment is refused: the dialog shows and the row stays.
		Click(row.buttonMessage[0]);
		Wait(() => ui.dialog.gameObject.activeSelf);
		Assert.Equal(("Not enough coins", true), (ui.dialog.guiTextMulti[0].label.text, row.gameObject.activeSelf));
		SavedData.Instance.coins = 250;
		Click(row.buttonMessage[0]);
		// 250 - 150 = 100, the same repair cost as in the Connector test.
		Wait(() => SavedData.Instance.coins == 150);
		// The paid row is removed and the free repair moves up into row 0, leaving row 1 hidden.
		Assert.Equal(("OnRepairFree", false), (row.buttonMessage[0].functionName, mc.messageButtons[1].gameObject.activeSelf));
		SavedData.Instance.coins = 80;
		// The free repair leaves the 80 coins untouched and clears suit 3's broken flag and the
		// name of who broke it.
		Click(row.buttonMessage[0]);
		Assert.True(ui.wait.activeSelf);
		Wait(() => !SavedData.Instance.suitBroken[3]);
		Assert.Equal((80, ""), (SavedData.Instance.coins, SavedData.Instance.suitBrokenByName[3]));
		Assert.Empty(server.messages);
		Assert.True(!row.gameObject.activeSelf && mc.noMessage.activeSelf && !ui.wait.activeSelf);
	}

	[Fact]
	public void DeletingAMessageTellsTheServerAndLeavingSavesTheProcessedIds() {
		Inbox((int)MsgType.Win, (int)MsgType.Lose);
		int win = server.messages[0].id;
		bool read = false;
		Connector.onPostReadMessageOK += _ => read = true;
		// The badge and rows change at the click, before the server's reply. The Win row goes and
		// the Lose row, now showing OnRevenge, moves up.
		Click(mc.messageButtons[0].deleteMessage[0]);
		Assert.Equal(("1", "OnRevenge", false), (mc.messageCount.label.text, mc.messageButtons[0].buttonMessage[0].functionName, mc.messageButtons[1].gameObject.activeSelf));
		Wait(() => read);
		Assert.Equal((1, "1"), (server.messages.Count, mc.messageCount.label.text));
		// Processed ids are saved only when the inbox is left, not on each delete.
		Assert.False(PlayerPrefs.HasKey("ProcessedMessages"));
		gc.SendMessage("OnMessageBack");
		Assert.Contains(win.ToString(), PlayerPrefs.GetString("ProcessedMessages").Split(','));
		Assert.True(ui.mainMenu.activeSelf && !ui.messageMenu.activeSelf);
	}

	[Fact]
	public void LeaderboardRowsShowRankScoreLevelNameAndBadgeAndFollowTheTab() {
		// Two entries per tab, given as tab, name, level and score. Level 4 is shown as "Lv 5".
		server.AddRank(0, "ann", 4, 12000);
		server.AddRank(0, "bob", 1, 900);
		server.AddRank(1, "cat", 2, 150);
		server.AddRank(1, "dan", 0, 20);
		Title();
		GameObject item = EngineHost.CreatePrefab("ranking_item"), root = new GameObject("Ranking List UI");
		foreach (Type t in new[] { typeof(BoxCollider), typeof(UIDragCamera) }) item.AddComponent(t);
		// Each row prefab gets four entries per array field: labels, badge objects, texts and
		// textures.
		Wire(item.AddComponent<UIWidgets>(), 4);
		EngineHost.RegisterPrefab("10_Gui/Prefab/Ranking/ranking_item", item);
		root.SetActive(false);
		Part<UITable>("Offset", Node("Anchor", root.transform).transform).gameObject.AddComponent<ScrollOptimize>().uiCamera = Part<Camera>("camera", root.transform);
		Part<UIDraggableCamera>("View Camera", root.transform).gameObject.AddComponent<UIViewport>();
		RankingController rc = root.AddComponent<RankingController>();
		rc.rankingItemPath = "10_Gui/Prefab/Ranking/ranking_item";
		root.SetActive(true);
		EngineHost.Step();
		UIWidgets[] rows = rc.items.Cast<GameObject>().Select(g => g.GetComponent<UIWidgets>()).ToArray();
		// Joins each row's labels with commas, followed by its badge key when the row's first
		// object is active.
		Func<string> shown = () => string.Join(" ", rows.Select(r => string.Join(",", r.labels.Select(l => l.text)) + (r.objects[0].activeSelf ? " " + r.textMulti[0].key : "")));
		// Only the first row shows a badge, keyed Rank_Score on tab 0 and Rank_Kill on tab 1.
		// Scores are printed with one decimal.
		Assert.Equal("1,12000.0,Lv 5,ann Rank_Score 2,900.0,Lv 2,bob", shown());
		root.SendMessage("OnRankingChange", 1);
		Assert.Equal("1,150.0,Lv 3,cat Rank_Kill 2,20.0,Lv 1,dan", shown());
		// A player with no picture gets the default texture.
		Assert.Equal("profile_pic_default", rows[1].textures[0].material.mainTexture.name);
		// Hiding the list destroys its rows after the step, and Unity's equality then reports each
		// one as null.
		root.SetActive(false);
		EngineHost.Step();
		Assert.All(rows, r => Assert.True(r == null));
		// shown again: the tab builds new rows from the first rank
		root.SetActive(true);
		root.SendMessage("OnRankingChange", 1);
		rows = rc.items.Cast<GameObject>().Select(g => g.GetComponent<UIWidgets>()).ToArray();
		Assert.Equal("1,150.0,Lv 3,cat Rank_Kill 2,20.0,Lv 1,dan", shown());
	}

	[Fact]
	public void PlayHavenRewardGoesThroughTheServerToTheShownCoins() {
		GameObject manager = EngineHost.CreatePrefab("PlayHavenManager");
		manager.tag = "PlayHavenManager";
		// The same prefab object is both the instantiation source and the tagged manager, and each
		// PlayHavenController refers to it.
		foreach (Type t in new[] { typeof(PlayHaven.PlayHavenContentRequester), typeof(RewardReceiver), typeof(PlayHavenRewardReceiver) }) manager.AddComponent(t);
		SavedData.Instance.coins = 20;
		Title();
		for (int i = 0; i < 2; i++)
			new GameObject("PlayHaven").AddComponent<PlayHavenController>().playHavenManagerPrefab = manager.transform;
		EngineHost.Step();
		GameObject[] managers = GameObject.FindGameObjectsWithTag("PlayHavenManager");
		// Two controllers still leave a single manager.
		Assert.Single(managers);
		PlayHaven.PlayHavenContentRequester.nextReward = new PlayHaven.Reward { name = "coin", quantity = 30 };
		managers[0].SendMessage("RequestContent");
		Assert.True(ui.wait.activeSelf);
		// 20 + 30 = 50 on the client, and the server records the 30 for "me".
		Wait(() => SavedData.Instance.coins == 50);
		Assert.Equal(30, me.coins);
		// The shown coin labels update over time, so the host runs for 0.6 seconds before they are
		// read.
		EngineHost.Run(0.6f);
		Assert.Equal(("50", "50", false), (Label(cam + "main_menu/coins/coin"), Label(cam + "main_menu/topbar/coin"), ui.wait.activeSelf));
		// a reply never lands inside the call that sent it, so a refused one still hides "Connecting"
		Game.Instance.MainUrl = "";
		// With an empty MainUrl the reward post fails, and the test only needs the wait overlay to
		// hide again.
		PlayHaven.PlayHavenContentRequester.nextReward = new PlayHaven.Reward { name = "coin", quantity = 30 };
		managers[0].SendMessage("RequestContent");
		Wait(() => !ui.wait.activeSelf);
	}
}
