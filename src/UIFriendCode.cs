using Boomlagoon.JSON;
using UnityEngine;

/// <summary>
/// The friend code screen: shows the player's own code; its find button looks up the typed code through
/// FriendManager, the found player is shown, and its add button sends the friend request.
/// </summary>
public class UIFriendCode : MonoBehaviour {

	public UILabel myCode;
	public UIInput input;
	public GameObject found;
	public UILabel foundName;
	public UILabel foundLevel;
	public GameObject requestSent;

	void OnEnable() {
		myCode.text = SavedData.Instance.friendCode;
		found.SetActive(false);
		requestSent.SetActive(false);
	}

	void OnFind() {
		GameObject gc = GameObject.FindWithTag("GameController");
		gc.SendMessage("FindUIFriendCode");
		gc.SendMessage("FindFriend", input.text);
	}

	void OnAdd() {
		GameObject.FindWithTag("GameController").SendMessage("AddFriend", input.text);
	}

	public void OnFriendFound(string _id, string _name, string _level, JSONObject _friend) {
		foundName.text = _name;
		// shown plus one, as the friend list shows it
		foundLevel.text = string.Format(Language.Get("Lv"), int.Parse(_level) + 1);
		found.SetActive(true);
		requestSent.SetActive(false);
	}

	public void OnFriendRequestAdded(string _id, string _name) {
		found.SetActive(false);
		requestSent.SetActive(true);
	}
}
