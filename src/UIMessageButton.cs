/*
 * Fills one inbox row for one kind of message. Each Set method sets the localized text, the
 * background and icon sprites, and the function name and parameter for the main button and the
 * delete button. Only element 0 of each array is filled; icons[1] gets a smaller matching icon.
 * Stored messages pass their message id as the button parameter, while heart messages pass an
 * index into FacebookController.appRequests and use OnDeleteAppRequest for deletion.
 */
using UnityEngine;

public class UIMessageButton : MonoBehaviour {
    public GameObject[] buttonPanels;
    public UIButtonMessageProp[] buttonMessage;
    public UIButtonMessageProp[] deleteMessage;
    public UITexture[] friendImage;
    public UILabel[] levels;
    public UILabel[] names;
    public UILabel[] message;
	public UISprite[] bgs;
	public UISprite[] icons;
	public UISprite[] levelBgs;
	public UITextMulti buttonLabel;
	/// <summary>
	/// Indexed by message kind: 0 win, 1 lose, 2 repair, 3 ask repair. Heart messages use their own
	/// literal sprite name.
	/// </summary>
	private string[] bgSprites = new string[] { "v5_general_bg", "v5_general_bg", "v5_general_bg2", "v5_general_bg3" };

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void SetWin(int _level, int _stage, string _name, int _messageId)
	{
		int i = 0;		
		levels[i].gameObject.SetActive(true);
		// Level and stage are zero-based, so they are shown plus one.
		levels[i].text = string.Format(Language.Get("Level_testmesh"), _level + 1);
		names[i].text = _name;
		message[i].text = string.Format(Language.Get("was_defeated_by_me"), _stage + 1);
		// Both buttons of a win message point to OnDeleteMessage, so the OK button only dismisses
		// it.
		buttonMessage[i].functionName = "OnDeleteMessage";
		buttonMessage[i].commandParam = _messageId;	
		deleteMessage[i].functionName = "OnDeleteMessage";
		deleteMessage[i].commandParam = _messageId;
		
		bgs[i].spriteName = bgSprites[0];
		icons[i].spriteName = "v4_message_icon_win";
		icons[i].width = 78;
		icons[i].height = 57;
		
		// The second icon uses a separate, smaller sprite variant with its own size.
		icons[i + 1].spriteName = "v4_message_icon_win_chiTW";		
		icons[i + 1].width = 39;
		icons[i + 1].height = 28;
		
		levelBgs[i].spriteName = bgSprites[0];
		levelBgs[i].gameObject.SetActive(true);
		
		buttonLabel.SetKey("OK");
	}
	
	/// <summary>
	/// Unlike SetWin, this leaves levelBgs as they are, and the main button offers revenge instead
	/// of dismissal.
	/// </summary>
	public void SetLose(int _level, int _stage, string _name, int _messageId)
	{
		int i = 0;		
		levels[i].gameObject.SetActive(true);
		levels[i].text = string.Format(Language.Get("Level_testmesh"), _level + 1);
		names[i].text = _name;
		message[i].text = string.Format(Language.Get("defeated_me"), _stage + 1);
		
		bgs[i].spriteName = bgSprites[1];
		icons[i].spriteName = "v4_message_icon_lose";
		icons[i].width = 78;
		icons[i].height = 54;
		
		icons[i + 1].spriteName = "v4_message_icon_lose_chiTW";		
		icons[i + 1].width = 34;
		icons[i + 1].height = 26;
		
		buttonMessage[i].functionName = "OnRevenge";
		buttonMessage[i].commandParam = _messageId;
		deleteMessage[i].functionName = "OnDeleteMessage";
		deleteMessage[i].commandParam = _messageId;		
		
		buttonLabel.SetKey("Revenge");
	}
	
	public void SetRepair(int _stage, string _name, int _suit, int _messageId)
	{
		int i = 0;
		levels[i].gameObject.SetActive(false);
		names[i].text = _name;
		
		// Stage values of 100 and above use the event text, which leaves out the stage number.
		if (_stage < 100)
		{
			// The costume number shown comes from Constant.costumeDisplayOrder, not from the raw
			// suit index.
			message[i].text = string.Format(Language.Get("Broke_my_gear"), Constant.costumeDisplayOrder[_suit] + 1, _stage + 1);
		}
		else
		{
			message[i].text = string.Format(Language.Get("Broke_my_gear_event"), Constant.costumeDisplayOrder[_suit] + 1);
		}
		
		bgs[i].spriteName = bgSprites[2];
		// Suit 0 formats to "v2_general_costume_01a". Both icons use the same sprite at the same
		// 36×34 size.
		icons[i].spriteName = string.Format("v2_general_costume_{0:00}a", _suit + 1);
		icons[i].width = 36;
		icons[i].height = 34;
		
		icons[i + 1].spriteName = string.Format("v2_general_costume_{0:00}a", _suit + 1);		
		icons[i + 1].width = 36;
		icons[i + 1].height = 34;		
			
		buttonMessage[i].functionName = "OnRepair";
		buttonMessage[i].commandParam = _messageId;
		deleteMessage[i].functionName = "OnDeleteMessage";
		deleteMessage[i].commandParam = _messageId;
		
		buttonLabel.SetKey("Repair");
	}
	
	public void SetAskRepair(int _money, string _name, int _suit, int _messageId)
	{
		int i = 0;
		levels[i].gameObject.SetActive(false);
		names[i].text = _name;
		message[i].text = Language.Get("Charge_me");
		
		bgs[i].spriteName = bgSprites[3];
		icons[i].spriteName = string.Format("v2_general_costume_{0:00}a", _suit + 1);
		icons[i].width = 36;
		icons[i].height = 34;
		
		icons[i + 1].spriteName = string.Format("v2_general_costume_{0:00}a", _suit + 1);		
		icons[i + 1].width = 36;
		icons[i + 1].height = 34;		
		
		buttonMessage[i].functionName = "OnPayRepair";
		buttonMessage[i].commandParam = _messageId;
		deleteMessage[i].functionName = "OnDeleteMessage";
		deleteMessage[i].commandParam = _messageId;
		
		buttonLabel.SetKey("Help Repair");
	}
	
	/// <summary>
	/// The icons show the player's own current suit, and the background sprite is not changed here.
	/// </summary>
	public void SetRepairFree(int _stage, string _name, int _messageId)
	{
		int i = 0;
		levels[i].gameObject.SetActive(false);
		names[i].text = _name;
		message[i].text = Language.Get("Paid to repair");
		
		icons[i].spriteName = string.Format("v2_general_costume_{0:00}a", SavedData.Instance.currentSuit + 1);
		icons[i].width = 36;
		icons[i].height = 34;
		
		icons[i + 1].spriteName = string.Format("v2_general_costume_{0:00}a", SavedData.Instance.currentSuit + 1);		
		icons[i + 1].width = 36;
		icons[i + 1].height = 34;		
		
		buttonMessage[i].functionName = "OnRepairFree";
		buttonMessage[i].commandParam = _messageId;
		deleteMessage[i].functionName = "OnDeleteMessage";
		deleteMessage[i].commandParam = _messageId;
		
		buttonLabel.SetKey("Repair Free");
	}
	
	public void SetHeartReqest(int _index)
	{
		// _index must be valid for FacebookController.appRequests. The same index is what both
		// buttons send back.
		AppRequest request = FacebookController.appRequests[_index];
		int i = 0;
		levels[i].gameObject.SetActive(false);
		// The level label is hidden and also emptied.
		levels[i].text = string.Empty;
		
		names[i].text = request.name;
		message[i].text = Language.Get("X asks you to send a life");
		buttonMessage[i].functionName = "OnSendLife";
		buttonMessage[i].commandParam = _index;
		deleteMessage[i].functionName = "OnDeleteAppRequest";
		deleteMessage[i].commandParam = _index;
		
		bgs[i].spriteName = "v5_general_bg5";
		
		icons[i].spriteName = "v5_message_heart1";		
		icons[i].width = 84;
		icons[i].height = 84;
			
		icons[i + 1].spriteName = "v5_message_heart1";		
		icons[i + 1].width = 42;
		icons[i + 1].height = 42;		
		
		levelBgs[i].gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Identical layout to SetHeartReqest; only the text and the main button's function differ.
	/// </summary>
	public void SetHeartReturn(int _index)
	{
		AppRequest request = FacebookController.appRequests[_index];
		int i = 0;
		levels[i].gameObject.SetActive(false);
		levels[i].text = string.Empty;
		
		names[i].text = request.name;
		message[i].text = Language.Get("X sent you a life");
		buttonMessage[i].functionName = "OnReceiveLife";
		buttonMessage[i].commandParam = _index;
		deleteMessage[i].functionName = "OnDeleteAppRequest";
		deleteMessage[i].commandParam = _index;
		
		bgs[i].spriteName = "v5_general_bg5";
		
		icons[i].spriteName = "v5_message_heart1";		
		icons[i].width = 84;
		icons[i].height = 84;
			
		icons[i + 1].spriteName = "v5_message_heart1";		
		icons[i + 1].width = 42;
		icons[i + 1].height = 42;
		
		levelBgs[i].gameObject.SetActive(false);
	}	
}
