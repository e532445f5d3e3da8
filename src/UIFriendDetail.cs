using UnityEngine;

/// <summary>
/// The friend detail panel: the name and level of a user's record; icons take the profile picture.
/// </summary>
public class UIFriendDetail : MonoBehaviour {

	public UILabel friendName;
	public UILabel level;
	public GameObject[] icons;

	public void UpdateFriend(string _userId) {
		SavedData data = SavedData.GetInstance(int.Parse(_userId));
		friendName.text = data.name;
		level.text = string.Format(Language.Get("Lv"), data.currentLevel + 1);
	}
}
