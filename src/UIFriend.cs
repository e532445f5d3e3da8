using UnityEngine;

/// <summary>
/// One page of the friend list: the slots FriendManager fills.
/// </summary>
public class UIFriend : MonoBehaviour {

	public UILabel[] names;
	public UILabel[] levels;
	public UIButtonMessageProp[] iconButtons;
	public GameObject[] friendObjects;
	public UITexture[] icons;
}
