/*
 * Drives the login, registration and friends screens of a Unity scene, talking to game servers
 * through SDNet. Start asks SDNet to contact the master server; its reply callback starts the
 * version check, and only an OK version reply moves the state to login_window. Every player action
 * sets state to waiting and sends a request whose reply callback updates labels, state and the
 * shared friends and requests lists on Chat.Instance. After any list change the reply handler
 * calls Chat.Instance.UpdateNamesCache, then DisplayFriends or DisplayFriendRequests destroys the
 * old rows and builds one row per list entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Boomlagoon.JSON;

public class PlayerConnection : MonoBehaviour {
		/// <summary>
		/// Marks the step of the flow: waiting while a request is out, login_window or reg_window
		/// after a reply, inlobby after a successful login.
		/// </summary>
		private enum State {
			none,
			waiting,
			login_window,
			reg_window,
			recoverpw_window,
			inlobby
		}

		// start end connection objects
		public UILabel 				loginMessage;
		public UIInput loginUserName		= null;
		public UIInput loginPassword		= null;
		public UIInput newUserName			= null;
		public UIInput newPassword			= null;
		public UILabel newUserMessage		= null;
		public UIInput newFriend			= null;
		public UILabel friendMessage		= null;

		public GameObject panelLogin;
		public GameObject panelNewUser;
		public GameObject panelFriends;
		public GameObject panelFriendRequest;
		public GameObject panelFriendList;
		public Transform friendListGridTransform;
		public Transform friendRequestGridTransform;

		public Transform friendReqestItemPrefab = null;
		public Transform friendListItemPrefab = null;
		/// <summary>
		/// Rows currently under the friend grid, kept so the next rebuild can destroy them; without
		/// this list old rows would pile up beside the new ones.
		/// </summary>
		List<Transform> friendItems = new List<Transform>();
		List<Transform> friendReqItems = new List<Transform>();

		public UILabel friends	= null;
		public UILabel friendRequests = null;

		/// <summary>
		/// Public, and recomputed from Chat.Instance.friends by both DisplayFriends and
		/// OnNetFriendList.
		/// </summary>
		public bool has_friends = false;
	
		private State state				= State.none;
		private bool emailNotify;
		/// <summary>
		/// Ids remembered from sending a confirm, deny or remove request until its reply, because
		/// the reply handlers remove by these ids and not by anything in the reply.
		/// </summary>
		private int selectedFriend = 0;
		private int selectedFriendRequest = 0;

		// Use this for initialization
		private void Start () {
				// Stays on screen until OnNetMasterServerReply replaces it.
				loginMessage.text = "Please wait, contacting game servers";
				StartCoroutine(
						SDNet.Instance.ContactMasterServer(OnNetMasterServerReply)
						);

				// Login and registration send the password the player types.
				loginUserName.label.text = PlayerPrefs.GetString("user_name", "demo_user");
		}

		// Update is called once per frame
		void Update () {
		}

		/// <summary>
		/// OnNetLogin writes the name to PlayerPrefs only on success, so Start prefills the last
		/// name that logged in, or "demo_user" if none did.
		/// </summary>
		void OnLogin() {
				state = State.waiting;
				loginMessage.text = "Processing login...";

				StartCoroutine(SDNet.Instance.Login(
						OnNetLogin
						, loginUserName.label.text, loginPassword.label.text
						)
				);
		}

		/// <summary>
		/// Each panel handler sets all three panels, so exactly one of login, new user and friends
		/// is active afterwards.
		/// </summary>
		void OnNewUser() {
				panelLogin.SetActive(false);
				panelNewUser.SetActive(true);
				panelFriends.SetActive(false);
		}

		/// <summary>
		/// PriorityRequest is called directly, not passed to StartCoroutine as Login and Register
		/// are.
		/// </summary>
		void OnSave() {
				state = State.waiting;
				loginMessage.text = "Saving settings online ...";

				// The player's e-mail notify option is sent as it is. OnUserUpdated ignores the reply.
				SDNet.Instance.PriorityRequest(
						Game.Instance.MainUrl + "update_user/",
				OnUserUpdated,
				new Dictionary<string, string>()
				{
						{"opt_email_notify", Game.Instance.opt_email_notify.ToString()},
				}
				);
		}
	
		void OnNewUserBack() {
				panelLogin.SetActive(true);
				panelNewUser.SetActive(false);
				panelFriends.SetActive(false);
		}

		/// <summary>
		/// Failed checks write to loginMessage and send nothing, while server errors from the
		/// registration reply go to newUserMessage.
		/// </summary>
		void OnConfirmNewUser() {

			// IsNullOrEmpty runs first so a null text never reaches the Length reads below.
			if (string.IsNullOrEmpty(newUserName.label.text)) {
				loginMessage.text = "ERROR: Please enter a public name of between 5 and 15 characters. Only letters and numbers allowed.\n";
				return;
			} else {
				// A name passes with 5 to 15 characters that are letters, digits, underscore, '.'
				// or '-': "abc" fails on length, "john doe" fails on the space.
				if (newUserName.label.text.Length < 5 || newUserName.label.text.Length > 15
					||!Regex.IsMatch(newUserName.label.text, "^[\\w.-]+$", RegexOptions.IgnoreCase)
				) {
					loginMessage.text = "ERROR: Please enter a public name of between 5 and 15 characters. Only letters and numbers allowed.\n";
					return;
				}
			}

				state = State.waiting;
				loginMessage.text = "Processing registration ...";

				// Only the password and name are filled; the first and last three string arguments
				// go as empty strings.
				StartCoroutine(
						SDNet.Instance.Register(OnNetRegisterReply
								, ""
				, newPassword.label.text
				, newUserName.label.text
				, ""
				, ""
				, ""
				)
				);
		}

		/// <summary>
		/// Only lays the grid out again; the row itself goes away when the caller rebuilds with
		/// DisplayFriends.
		/// </summary>
		void RemoveFriendFromDisplay(int _id) {
		friendListGridTransform.GetComponentInChildren<UIGrid>().Reposition();
	}

	void RemoveFriendRequestFromDisplay(int _id) {
		friendRequestGridTransform.GetComponentInChildren<UIGrid>().Reposition();
	}

	/// <summary>
	/// Rebuilds from scratch: every old row is destroyed, then one row per entry of
	/// Chat.Instance.friends is created in list order.
	/// </summary>
	void DisplayFriends() {
	        for (int i = 0; i < friendItems.Count; ++i) {
	                Destroy(friendItems[i].gameObject);
	        }
			friendItems.Clear();
			
			has_friends = Chat.Instance.friends.Count > 0 ? true : false;
			
			for (int i = 0; i < Chat.Instance.friends.Count; ++i) {
                Transform t = null;
                // The bundle path loads the prefab by name and Instantiate returns a GameObject,
                // so its transform is taken; the other path clones the Transform prefab directly.
                if (Constant.useAssetBundle)
                {
                        var assetBundle = AssetBundleTracker.Instance.Get("Resources");
                        var data = assetBundle.Load(friendListItemPrefab.name, typeof(GameObject)) as GameObject;
                        t = ((GameObject)GameObject.Instantiate(data, Vector3.zero, Quaternion.identity)).transform;
                }
                else
                {
                        t = (Transform)GameObject.Instantiate(friendListItemPrefab, Vector3.zero, Quaternion.identity);
                }
				// Setting parent keeps the world scale, so localScale is reset to one to keep the
				// prefab's own size inside the grid.
				t.parent = friendListGridTransform;
				t.localScale = Vector3.one;
				friendItems.Add(t);
		}
   friendListGridTransform.GetComponentInChildren<UIGrid>().Reposition();

	}

	/// <summary>
	/// Same rebuild as DisplayFriends for Chat.Instance.requests, always instantiating the prefab
	/// directly.
	/// </summary>
	void DisplayFriendRequests() {
			for (int i = 0; i < friendReqItems.Count; ++i) {
					Destroy(friendReqItems[i].gameObject);
			}
			friendReqItems.Clear();

			for (int i = 0; i < Chat.Instance.requests.Count; ++i) {
					Transform t = (Transform)GameObject.Instantiate(friendReqestItemPrefab, Vector3.zero, Quaternion.identity);
					t.parent = friendRequestGridTransform;
					t.localScale = Vector3.one;
					friendReqItems.Add(t);
			}
			friendRequestGridTransform.GetComponentInChildren<UIGrid>().Reposition();
	}

	/// <summary>
	/// The id is stored because OnFriendConfirmed drops the request by selectedFriendRequest; a
	/// second confirm or deny before the reply overwrites it.
	/// </summary>
	void OnConfirmFriendRequest(int _fid) {
			state = State.waiting;
			selectedFriendRequest = _fid;

			SDNet.Instance.NormalRequest(
					Game.Instance.MainUrl + "confirmf/",
					OnFriendConfirmed,
					new Dictionary<string, string>()
					{
							{"fid", string.Format("{0}", _fid)}
					}
			);
	}
	
	void OnDenyFriendRequest(int _fid) {
			state = State.waiting;
			selectedFriendRequest = _fid;
			SDNet.Instance.NormalRequest(
					Game.Instance.MainUrl + "delfreq/",
					OnNetFriendReqDeleted,
					new Dictionary<string, string>()
					{
							{"fid", string.Format("{0}", _fid)}
					}

			);
	}

	/// <summary>
	/// The id goes under key "u", the same key addf/ uses for the typed friend name.
	/// </summary>
	void OnRemoveFriend(int _id) {
			state = State.waiting;
			selectedFriend = _id;
			SDNet.Instance.NormalRequest(
					Game.Instance.MainUrl + "delf/",
					OnNetFriendDeleted,
					new Dictionary<string, string>()
					{
							{"u", string.Format("{0}", _id)}
					}
			);
	}


	/// <summary>
	/// The two requests are independent and their replies may come in either order; each reply
	/// rebuilds only its own list.
	/// </summary>
	void OnFriends() {
			panelLogin.SetActive(false);
			panelNewUser.SetActive(false);
			panelFriends.SetActive(true);

			SDNet.Instance.NormalRequest(
					Game.Instance.MainUrl + "listfreq/",
					OnNetFriendReqList,
					null
			);

			SDNet.Instance.NormalRequest(
					Game.Instance.MainUrl + "listf/",
					OnNetFriendList,
					null
			);

	}

	void OnFriendsBack() {
			panelLogin.SetActive(true);
			panelNewUser.SetActive(false);
			panelFriends.SetActive(false);
	}

	/// <summary>
	/// Sends newFriend.text, not label.text as the login fields do.
	/// </summary>
	void OnAddFriendRequest() {
			friendMessage.text = "Please wait. Looking for your new friend.";
			state = State.waiting;
			SDNet.Instance.NormalRequest(
					Game.Instance.MainUrl + "addf/",
					OnFriendRequestAdded,
					new Dictionary<string,string>()
			{
					{"u", newFriend.text},
			}
			);
	}

	/// <summary>
	/// Changes the first entry with the same id; does nothing if no entry matches.
	/// </summary>
	void UpdateFriend(Chat.ChatPlayer _friend) {
			for (int i = 0; i < Chat.Instance.friends.Count; ++i) {
					if (Chat.Instance.friends[i].id == _friend.id) {
							Chat.Instance.friends[i].name = _friend.name;
							Chat.Instance.friends[i].status = _friend.status;
							break;
					}
			}
	}

	/// <summary>
	/// The break stops after the first match, so the loop never reads indexes shifted by RemoveAt.
	/// </summary>
	void RemoveFriend(int _id) {
			for (int i = 0; i < Chat.Instance.friends.Count; ++i) {
					if (Chat.Instance.friends[i].id == _id) {
							Debug.Log("yes remove friend");
							Chat.Instance.friends.RemoveAt(i);
							break;
					}
			}
	}

	void RemoveFriendReq(int _id) {
			for (int i = 0; i < Chat.Instance.requests.Count; ++i) {
					if (Chat.Instance.requests[i].id == _id) {
							Chat.Instance.requests.RemoveAt(i);
							break;
					}
			}
	}

		/// <summary> --------------------------------------------------------- RESULT FUNCTIONS ----------------- </summary>
		
	void OnNetMasterServerReply(SDNet.ReturnCode code, JSONObject res) {
			if (code == SDNet.ReturnCode.OK) {
					state = State.waiting;
					loginMessage.text = "Checking game version";
					StartCoroutine(
							SDNet.Instance.VersionCheck(OnNetVersionReply)
					);
			} else {
					state = State.none;
					// The server's "error" field is shown as it is.
					loginMessage.text = "Contact Server failed: " + res.GetString("error") + "\n";
			}
	}

	void OnNetVersionReply(SDNet.ReturnCode code, JSONObject res) {
			if (code == SDNet.ReturnCode.OK) {
					string serverVer = res.GetString("ver");
					// An exact string compare: "1.2.1" and "1.2" both fail, and state stays
					// waiting because this branch sets none.
					if (serverVer != "1.2.0") {
							loginMessage.text = "The game must be updated.\nCurrent version: 1.2.0, expected version: " + serverVer + "\n";
							return;
					} else {
							state = State.login_window;
							loginMessage.text = "Current version: 1.2.0";
							return;
					}
			} else {
					state = State.none;
					loginMessage.text = "Version Check failed: " + res.GetString("error") + "\n";
			}
	}

	
	void OnNetLogin(SDNet.ReturnCode code, JSONObject res) {
			// On failure state returns to login_window; on success the name is saved for the next
			// Start.
			if (code != SDNet.ReturnCode.OK) {
					loginMessage.text = "Login failed: " + res.GetString("error");
					state = State.login_window;
			} else {
					state = State.inlobby;
					loginMessage.text = "Login success: " + res.GetString("error");
					// True only when opt_email_notify is exactly 1; 0 or 2 give false.
					emailNotify = (Game.Instance.opt_email_notify == 1 ? true : false);

					PlayerPrefs.SetString("user_name", loginUserName.label.text);
			}
	}

	
	/// <summary>
	/// The friend code from a successful reply is only logged.
	/// </summary>
	void OnNetRegisterReply(SDNet.ReturnCode code, JSONObject res) {
			if (code != SDNet.ReturnCode.OK) {
					newUserMessage.text = "\nERROR: " + res.GetString("error") + "\n";
					state = State.reg_window;
			} else {
					newUserMessage.text = "Register Complete. You may now login.\n";
					Debug.Log(string.Format("friend code: {0}", res.GetString("friend_code")));
					state = State.login_window;
			}
	}

	/// <summary>
	/// A failed reply leaves Chat.Instance.friends unchanged, while a failed OnNetFriendReqList
	/// clears the requests.
	/// </summary>
	void OnNetFriendList(SDNet.ReturnCode code, JSONObject res) {
			if (code == SDNet.ReturnCode.OK) {
					Chat.Instance.friends.Clear();
					JSONArray ja = res.GetArray("friends");
					for (int i = 0; i < ja.Length; ++i) {
							JSONObject jo = ja[i].Obj;

							// fid arrives as a string and int.Parse throws on anything but an
							// integer; status arrives as a number and the cast drops any fraction.
							int fid = int.Parse(jo.GetString("fid"));
							int status = (int)jo.GetNumber("status");
							string name = jo.GetString("name");
							Chat.Instance.friends.Add(
									new Chat.ChatPlayer(fid, status, name));
					}

					has_friends = false;
					if (Chat.Instance.friends.Count > 0) {
							// Sorted by name with string.CompareTo, so the rows follow that order.
							Chat.Instance.friends.Sort(delegate(Chat.ChatPlayer f1, Chat.ChatPlayer f2) {
									return f1.name.CompareTo(f2.name);
							}
							);
							has_friends = true;
					}

					Chat.Instance.UpdateNamesCache();

					Debug.Log(Chat.Instance.friends.Count);
					DisplayFriends();
			}
	}
	
	/// <summary>
	/// The sent request is added to the friends list, not to requests, with status 4, then the
	/// friend rows are rebuilt; RemoveFriendRequestFromDisplay only repositions the request grid.
	/// </summary>
	void OnFriendRequestAdded(SDNet.ReturnCode code, JSONObject res) {
			state = State.none;
			if (code == SDNet.ReturnCode.OK) {
					int id = int.Parse(res.GetString("recipient_id"));
					string name = res.GetString("name");

					RemoveFriendRequestFromDisplay(id);
					Chat.Instance.friends.Add(new Chat.ChatPlayer(id, 4 /* REQUEST SENT */, name));
					Chat.Instance.UpdateNamesCache();
					DisplayFriends();

					friendMessage.text = "Friend request sent";
			} else {
					friendMessage.text = res.GetString("error");
			}
	}

	/// <summary>
	/// The request removed is the stored selectedFriendRequest, while the new friend's id and name
	/// come from the reply's fid and name.
	/// </summary>
	void OnFriendConfirmed(SDNet.ReturnCode code, JSONObject res) {
			state = State.none;
			if (code == SDNet.ReturnCode.OK) {
					int fid = int.Parse(res.GetString("fid"));
					string name = res.GetString("name");

					RemoveFriendRequestFromDisplay(selectedFriendRequest);
					RemoveFriendReq(selectedFriendRequest);
					// The new friend is added with status 0 and the request leaves the request list.
					Chat.Instance.friends.Add(new Chat.ChatPlayer(fid, 0, name));
					Chat.Instance.UpdateNamesCache();
					DisplayFriends();
					DisplayFriendRequests();

					friendMessage.text = "Friend Confirmed";
			} else {
					friendMessage.text = "Cannot confirm friend request.";
			}
	}

	
	/// <summary>
	/// On failure the request stays in the list and selectedFriendRequest keeps its id.
	/// </summary>
	void OnNetFriendReqDeleted(SDNet.ReturnCode code, JSONObject res) {
			state = State.none;
			if (code == SDNet.ReturnCode.OK) {
					RemoveFriendRequestFromDisplay(selectedFriendRequest);
					RemoveFriendReq(selectedFriendRequest);
					Chat.Instance.UpdateNamesCache();
					DisplayFriendRequests();
					selectedFriendRequest = 0;
			}
	}
	
	void OnNetFriendDeleted(SDNet.ReturnCode code, JSONObject res) {
			state = State.none;
			if (code == SDNet.ReturnCode.OK) {
					RemoveFriendFromDisplay(selectedFriend);
					RemoveFriend(selectedFriend);
					Chat.Instance.UpdateNamesCache();
					DisplayFriends();
					selectedFriend = 0;
			}
	}

	/// <summary>
	/// Requests come under the same "friends" key the friend list reply uses.
	/// </summary>
	void OnNetFriendReqList(SDNet.ReturnCode code, JSONObject res) {
			if (code == SDNet.ReturnCode.OK) {
					Chat.Instance.requests.Clear();
					JSONArray ja = res.GetArray("friends");
					for (int i = 0; i < ja.Length; ++i) {
							JSONObject jo = ja[i].Obj;

							int fid = int.Parse(jo.GetString("fid"));
							int status = (int)jo.GetNumber("status");
							string name = jo.GetString("name");
							Chat.Instance.requests.Add(
									new Chat.ChatPlayer(fid, status, name));
					}

					// has_friends follows the friend list only, whichever list answers last.
					if (Chat.Instance.requests.Count > 0) {
							Chat.Instance.requests.Sort(delegate(Chat.ChatPlayer f1, Chat.ChatPlayer f2) {
									return f1.name.CompareTo(f2.name);
							}
							);
					}

					Chat.Instance.UpdateNamesCache();
					DisplayFriendRequests();
			} else {
					Chat.Instance.requests.Clear();
			}
	}


	void OnUserUpdated(SDNet.ReturnCode code, JSONObject res) {
			
	}
}
