/*
 * Drives FacebookController through the static Facebook and FacebookAndroid classes. The tests set
 * their fields as the replies to give and read their permissions and dialogs lists as the calls
 * made. Login, friend and request queries, and deletes all finish inside the call. Picture fetches
 * take frames and are queued. Each test builds a new controller on a GameController object after
 * SignedOut clears the static state on both sides.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

// FacebookController on the GameController object, driven through the Prime31 stand-in.
// The Facebook state is static: each test starts signed out and leaves it so for other tests.
public class FacebookTests : EngineTest, IDisposable {
	const string silhouette = "https://fbcdn-profile-a.akamaihd.net/static-ak/rsrc.php/v2/y9/r/IB7NOFmPw2a.gif";
	/// <summary>
	/// A new controller for each test, on an object named GameController.
	/// </summary>
	readonly FacebookController fb;

	/// <summary>
	/// Sets the signed-in user, id 7, and two friends, 8 and 9, each with a picture URL; one frame
	/// lets the controller start.
	/// </summary>
	public FacebookTests() {
		SignedOut();
		Facebook.me = new Dictionary<string, object> { { "id", "7" }, { "name", "Ann" }, { "picture", Pic("file:///pic/7") } };
		Facebook.friends = new List<object> { Friend("8", "Bob"), Friend("9", "Cat") };
		fb = new GameObject("GameController").AddComponent<FacebookController>();
		EngineHost.Step(1);
	}
	/// <summary>
	/// Because the class lists IDisposable again, this explicit method is the one xUnit calls. It
	/// runs the base cleanup first, then clears the static Facebook state for the next test.
	/// </summary>
	void IDisposable.Dispose() {
		base.Dispose();
		SignedOut();
	}
	/// <summary>
	/// Resets both the reply fields and the controller's static caches; logins succeed unless a
	/// test sets loginSucceeds to false.
	/// </summary>
	static void SignedOut() {
		FacebookAndroid.loginSucceeds = true;
		FacebookAndroid.signedIn = false;
		FacebookAndroid.dialogs.Clear();
		FacebookAndroid.permissions.Clear();
		Facebook.appRequests = new List<object>();
		FacebookController.loginDone = FacebookController.loggingIn = false;
		FacebookController.appRequests.Clear();
		FacebookController.fbFriends.Clear();
		FacebookController.iconMaterials.Clear();
		FacebookController.iconTextures.Clear();
	}

	/// <summary>
	/// The picture shape the controller reads: picture → data → url.
	/// </summary>
	static Dictionary<string, object> Pic(string _url) {
		return new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", _url } } } };
	}
	static Dictionary<string, object> Friend(string _id, string _name) {
		return new Dictionary<string, object> { { "id", _id }, { "name", _name }, { "picture", Pic("file:///pic/" + _id) } };
	}
	/// <summary>
	/// An app request: id, its type in "data", sender under from.id, and recipient 7, the signed-in
	/// user.
	/// </summary>
	static Dictionary<string, object> Request(string _id, string _from, string _type) {
		return new Dictionary<string, object> { { "id", _id }, { "data", _type }, { "from", new Dictionary<string, object> { { "id", _from } } }, { "to", new Dictionary<string, object> { { "id", "7" } } } };
	}
	// A PNG file of the given size (only its header is read) and its file:// URL.
	string Png(string _name, int _width, int _height) {
		byte[] b = new byte[33];
		new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(b, 0);
		// Width and height go in as two bytes each, high byte first. For example, 32 gives b[18] =
		// 0 and b[19] = 32. Values above 65535 lose their high bits; the remaining bytes stay
		// zero.
		b[18] = (byte)(_width >> 8); b[19] = (byte)_width;
		b[22] = (byte)(_height >> 8); b[23] = (byte)_height;
		string path = Path.Combine(Application.persistentDataPath, _name + ".png");
		File.WriteAllBytes(path, b);
		return new Uri(path).AbsoluteUri;
	}
	/// <summary>
	/// The material already shows `_old`, so a test can tell whether a fetch replaced it.
	/// </summary>
	static GameObject Icon(Texture _old) {
		GameObject go = new GameObject("icon");
		go.AddComponent<UITexture>().material = new Material(Shader.Find("Unlit/Transparent Colored")) { mainTexture = _old };
		return go;
	}

	[Fact]
	public void HeartButtonLogsInThenStoresMyInfoAndShowsTheDialogs() {
		List<string> ok = new List<string>();
		FacebookController.onLoginOK += (id, name, icon) => ok.Add(id + " " + name + " " + icon);
		fb.gameObject.SendMessage("OnSendHeartRequest");
		// Logging in asked only for user_friends and opened no dialog. onLoginOK got id, name and
		// picture URL, and the login is remembered in PlayerPrefs.
		Assert.Equal(new[] { "user_friends" }, FacebookAndroid.permissions);
		Assert.Empty(FacebookAndroid.dialogs);
		Assert.Equal(new[] { "7 Ann file:///pic/7" }, ok);
		Assert.True(FacebookController.loginDone);
		Assert.Equal(1, PlayerPrefs.GetInt("FacebookLogin"));

		// Now logged in, the same message opens a dialog instead of logging in again. The request
		// dialog and SendLife follow, with data values "2", "1" and "3" in that order.
		fb.gameObject.SendMessage("OnSendHeartRequest");
		fb.gameObject.SendMessage("OnFacebookRequestDialog");
		fb.SendLife("8");
		Assert.All(FacebookAndroid.dialogs, d => Assert.Equal("apprequests", d.dialog));
		Assert.Equal(new[] { "2", "1", "3" }, FacebookAndroid.dialogs.Select(d => d.parameters["data"]));
		Assert.Equal(Language.Get("FB_APP_REQUEST_HEART_MESSAGE"), FacebookAndroid.dialogs[0].parameters["message"]);
		Assert.Equal(Language.Get("FB_Request_title"), FacebookAndroid.dialogs[1].parameters["title"]);
		Assert.Equal("8", FacebookAndroid.dialogs[2].parameters["to"]);

		// Logging out clears the controller's flag and signs the session out.
		fb.FBLogout();
		Assert.False(FacebookController.loginDone);
		Assert.False(FacebookAndroid.signedIn);
	}

	[Fact]
	public void FailedLoginRaisesLoginFailAndLeavesTheFlagUnset() {
		int failed = 0;
		FacebookController.onLoginFail += () => failed++;
		FacebookAndroid.loginSucceeds = false;
		fb.FBLogin();
		Assert.Equal(1, failed);
		Assert.False(FacebookController.loginDone || FacebookController.loggingIn);
		Assert.False(PlayerPrefs.HasKey("FacebookLogin"));
	}

	[Fact]
	public void FriendsQueryFillsFbFriendsOrFailsWhenTheReplyIsNoDictionary() {
		int done = 0, failed = 0;
		FacebookController.onQueryFriendsFinished += () => done++;
		FacebookController.onQueryFriendsFailed += () => failed++;
		fb.QueryFriends();
		// Before login the query fails; after login it succeeds and fills fbFriends keyed by id.
		Assert.Equal((0, 1), (done, failed));
		fb.FBLogin();
		fb.QueryFriends();
		Assert.Equal((1, 1), (done, failed));
		FBFriend bob = (FBFriend)FacebookController.fbFriends["8"];
		Assert.Equal(("Bob", "file:///pic/8"), (bob.name, bob.pic));
		Assert.Equal(2, FacebookController.fbFriends.Count);
	}

	[Fact]
	public void HeartRequestsKeepOneOfEachTypePerFriendAndDeleteTheRest() {
		// Trace: r1 (8, type 2), r2 (8, 3) and r3 (9, 3) are kept. r4 comes from 5, who is not a
		// friend; r5 has type 1; r6 repeats 8's type 2. The three dropped requests are deleted
		// from the reply list. Names come from fbFriends, so QueryFriends has to run first.
		Facebook.appRequests = new List<object> { Request("r1", "8", "2"), Request("r2", "8", "3"), Request("r3", "9", "3"), Request("r4", "5", "2"), Request("r5", "9", "1"), Request("r6", "8", "2") };
		int done = 0;
		FacebookController.onQueryHeartRequestFinished += () => done++;
		fb.FBLogin();
		fb.QueryFriends();
		fb.QueryHeartRequest();
		Assert.Equal(1, done);
		Assert.Equal(new[] { "8 r1 2 Bob", "8 r2 3 Bob", "9 r3 3 Cat" }, FacebookController.appRequests.Select(r => r.senderId + " " + r.requestId + " " + r.type + " " + r.name));
		Assert.True(FacebookController.heartRequests.ContainsKey("8") && FacebookController.heartReturns.ContainsKey("9"));
		Assert.Equal(new[] { "r1", "r2", "r3" }, Facebook.appRequests.Select(r => ((Dictionary<string, object>)r)["id"]));
		// DeleteRequest removes the request from the reply list, leaving two.
		fb.DeleteRequest("r1");
		Assert.Equal(2, Facebook.appRequests.Count);
	}

	[Fact]
	public void PicturesGoOntoTheirTexturesAndQueuedCallsFollow() {
		// Starts the fetches as logged in without going through the login flow.
		fb.PretendLoginOk();
		Texture old = new Texture2D(4, 4);
		GameObject[] icons = { Icon(old), Icon(old), Icon(old), Icon(old) };
		GameObject queued = Icon(old);
		string png = Png("a", 32, 16), missing = new Uri(Path.Combine(dataPath, "none.png")).AbsoluteUri;
		// The second call is queued behind the first. The icons stay hidden while fetching and are
		// shown once their picture is set. The readable PNG sets a 32×16 texture. The missing file
		// leaves the old texture. The empty URL and the silhouette constant get the default
		// picture. Once done, the material is cached under its URL in iconMaterials, and
		// iconTextures is empty again.
		fb.fetchRequestImage(new[] { png, missing, "", silhouette }, icons, true);
		fb.fetchRequestImage(new[] { Png("b", 50, 50) }, new[] { queued });
		Assert.False(icons[0].activeSelf);
		EngineHost.Step(5);
		Texture[] shown = icons.Select(i => i.GetComponent<UITexture>().material.mainTexture).ToArray();
		Assert.Equal((32, 16), (shown[0].width, shown[0].height));
		Assert.Same(old, shown[1]);
		Assert.Equal("profile_pic_default", shown[2].name);
		Assert.Equal("profile_pic_default", shown[3].name);
		Assert.All(icons, i => Assert.True(i.activeSelf));
		Assert.Same(icons[0].GetComponent<UITexture>().material, FacebookController.iconMaterials[png]);
		Assert.Equal(50, queued.GetComponent<UITexture>().material.mainTexture.width);
		Assert.Empty(FacebookController.iconTextures);
	}

	[Fact]
	public void MaterialTableGetsEveryPictureAndTheDefault() {
		Hashtable table = new Hashtable();
		int done = 0;
		FacebookController.onFetchImageToMaterialFinished += () => done++;
		string png = Png("a", 32, 16), missing = new Uri(Path.Combine(dataPath, "none.png")).AbsoluteUri;
		// The table gets one material for each readable or missing URL and one under "default".
		// The empty URL adds no key, so the count is 3. All of them use the given shader.
		fb.fetchImageToMaterial(new[] { png, missing, "" }, table, "Unlit/Texture");
		fb.fetchImageToMaterial(new[] { png }, new Hashtable(), "Unlit/Texture");
		EngineHost.Step(4);
		// Two fetches were started, but after four frames only one finish event has been raised.
		Assert.Equal(1, done);
		Assert.Equal(32, ((Material)table[png]).mainTexture.width);
		Assert.Equal("profile_pic_default", ((Material)table[missing]).mainTexture.name);
		Assert.Equal("profile_pic_default", ((Material)table["default"]).mainTexture.name);
		Assert.Equal("Unlit/Texture", ((Material)table["default"]).shader.name);
		Assert.Equal(3, table.Count);
	}
}
