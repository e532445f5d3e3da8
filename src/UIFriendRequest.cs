using UnityEngine;

/// <summary>
/// One page of friend requests: the slots FriendManager fills.
/// </summary>
public class UIFriendRequest : MonoBehaviour {

	public UILabel[] names;
	public UILabel[] levels;
	public UIButtonMessageProp[] iconButtons;
	public UIButtonMessageProp[] acceptButtons;
	public UIButtonMessageProp[] denyButtons;
	public GameObject[] requestObjects;
	public UITexture[] icons;
}
