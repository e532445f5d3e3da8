/*
 * Drives the message menu by listening to Connector server events and FacebookController request
 * events. It merges server messages (Message.messages) and app requests
 * (FacebookController.appRequests) into a fixed set of message buttons, and handles the button
 * actions that delete, pay for or accept items. Server and Facebook results arrive separately, so
 * the received flags hold back AssignMessages until both are in, unless the menu asked for the
 * fetch. Each handled item is removed locally, counted down in the "message_count" PlayerPrefs
 * value, recorded through SavedData, and then the buttons are rebuilt. In the editor, the
 * assignNow toggle fills and sorts the button array.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Makes Update run in the editor as well; Update returns at once while playing, so the assignNow
/// tool is editor-only.
/// </summary>
[ExecuteInEditMode]
public class MessageController : MonoBehaviour {
	
	public GameObject 	buttonRoot;
	public bool			assignNow = false;
	public UICount		messageCount;
	[HideInInspector]
	public int			serverMessageCount = 0;
	public UIMessageButton[]	messageButtons;
	public GameObject 	noMessage;
	public UIDraggablePaginate  paginate;
	public UIGrid				uiGrid;
	
	/// <summary>
	/// Maps messageId to Message and is filled only in AssignMessages, so OnRepair, OnRevenge,
	/// OnPayRepair and OnRepairFree can only resolve ids that were shown by the last rebuild.
	/// </summary>
	private Hashtable	messagesHash;
	public static event System.Action onUpdateCoin;
	
	[HideInInspector]
	public bool			fbMessageReceived = false;
	[HideInInspector]
	public bool			serverMessageReceived = false;
	
	private GameObject[]		icons;

    private TitleSceneManager ui;
	private UISelectStage   uiStage;
	private FacebookController              fb;
	/// <summary>
	/// Set by OnMessageMenu and cleared nowhere in this class; once true, every server reply
	/// rebuilds at once and AssignMessages no longer skips an empty list.
	/// </summary>
	private bool getMessageFromMenu = false;
	private Message             repairMessage;
	/// <summary>
	/// Holds the message whose paid repair is in flight; both the OK and the fail handler clear it.
	/// </summary>
	private Message				messageProcessing = null;

	private void OnEnable()
	{
		Connector.onMessageCountOK += OnMessageCountOK;
		Connector.onGetMessageOK += OnGetMessagesOK;
		// The failure event goes to the same handler, so a failed fetch still shows whatever
		// Message.messages already holds.
		Connector.onGetMessageFail += OnGetMessagesOK;
		Connector.onPostReadMessageOK += OnPostReadMessageOK;
		Connector.onPostReadListOK += OnMessageCountOK;
		Connector.onPayRepairOK += OnPayRepairOK;
		Connector.onPayRepairFail += OnPayRepairFail;
		Connector.onRepairSuitFreeOK += OnRepairSuitFreeOK;
		Connector.onRepairSuitFreeFail += OnRepairSuitFreeFail;
		FacebookController.onQueryHeartRequestFinished += OnQueryHeartRequestOK;        
		FacebookController.onQueryHeartRequestFailed += OnQueryHeartRequestFail;        
	}
	
	/// <summary>
	/// Mirrors every subscription in OnEnable so that a disabled controller gets no callbacks.
	/// </summary>
	private void OnDisable()
	{
		Connector.onMessageCountOK -= OnMessageCountOK;
		Connector.onGetMessageOK -= OnGetMessagesOK;
		Connector.onGetMessageFail -= OnGetMessagesOK;
		Connector.onPostReadMessageOK -= OnPostReadMessageOK;
		Connector.onPostReadListOK -= OnMessageCountOK;
		Connector.onPayRepairOK -= OnPayRepairOK;
		Connector.onPayRepairFail -= OnPayRepairFail;
		Connector.onRepairSuitFreeOK -= OnRepairSuitFreeOK;
		Connector.onRepairSuitFreeFail -= OnRepairSuitFreeFail;
		FacebookController.onQueryHeartRequestFinished -= OnQueryHeartRequestOK;        
		FacebookController.onQueryHeartRequestFailed -= OnQueryHeartRequestFail;        

	}
	
	private void Start()
    {
        ui = GetComponent<TitleSceneManager>();
		uiStage = GetComponent<UISelectStage>();
		fb = GetComponent<FacebookController>();       
		messagesHash = new Hashtable();
		
		serverMessageCount = 0;
		// Seeds the stored count with only the app requests, because no server count has arrived
		// yet.
		OnMessageCountOK(0);
	}

	private void Update()
	{
		if (Application.isPlaying)
			return;
		if (assignNow)
		{
			assignNow = false; 
    		// Passes messageButtons.Length as the limit, so the array must already be sized in the
    		// inspector before the toggle is set.
    		AssignMessagePropHelper(buttonRoot, ref messageButtons, new string[]{"message_item_01_p", "message_item_02_p", "message_item_03_p"}, messageButtons.Length, 0, 1);
		}
	}
    /// <summary>
    /// Walks the UIMessageButton children and stores each one whose name is in _names at _start,
    /// _start+_increment and so on, stopping once the index reaches _count. For example, start 0,
    /// increment 1 and count 3 fill slots 0, 1 and 2 with the first three matches. Slots left
    /// unmatched keep their old values.
    /// </summary>
    private void AssignMessagePropHelper(GameObject _root, ref UIMessageButton[] _to, string[] _names, int _count, int _start = 0, int _increment = 1)
	{
		UIMessageButton[] elements = _root.GetComponentsInChildren<UIMessageButton>();
		int count = _start;
    	foreach (UIMessageButton element in elements)
		{
			foreach (string p in _names)
			{
				if (element.name == p)
				{
					_to[count] = element;
					count += _increment;
					if (count >= _count)
						break;
				}
			}
			if (count >= _count)
				break;
		}
		SortHelper(ref _to, _start, _increment);
	}
	
	/// <summary>
	/// Orders the slots left to right by world x, and on equal x puts the higher y first. Every
	/// slot visited must be non-null, because its transform is read.
	/// </summary>
	private void SortHelper(ref UIMessageButton[] _to, int _start = 0, int _increment = 1)
	{
		// this just bubble sort, I know I know, performance kills!
		for(int j = _start; j < _to.Length; j += _increment)
		{
			for(int i = j + _increment; i < _to.Length; i += _increment)
			{
				if(_to[j].transform.position.x > _to[i].transform.position.x ||
					(_to[j].transform.position.x == _to[i].transform.position.x && _to[j].transform.position.y < _to[i].transform.position.y))
				{
					UIMessageButton temp = _to[j];
					_to[j] = _to[i];
					_to[i] = temp;
				}
			}
		}
	}
	
	private void OnMessageCountOK(int _count)
	{
		serverMessageCount = _count;
        // The stored total counts both sources; DecreaseMessageCount later lowers this stored
        // value one item at a time.
        PlayerPrefs.SetInt("message_count", serverMessageCount + FacebookController.appRequests.Count);
		Debug.Log("OnMessageCountOK");
		messageCount.UpdateLabel();
	}
	
	private void OnMessageMenu()
	{
        getMessageFromMenu = true;
		ui.ConnectingHelper("Connecting");
        Connector.Instance().GetMessages();		
	}
	
	private void OnGetMessagesOK()
	{
        serverMessageReceived = true;
        // && binds tighter than ||, so this reads: from the menu, or (Facebook not in use, or its
        // requests already in) and server messages in.
        if(getMessageFromMenu ||
            ((!FacebookController.loginDone && !FacebookController.loggingIn) || fbMessageReceived) && serverMessageReceived)
        {
			AssignMessages();
        }
	}
	
	private void AssignMessages()
	{
        // Only an automatic fetch with nothing to show returns early; JustLogin is cleared on both
        // paths.
        if(!getMessageFromMenu && Message.messages.Count + FacebookController.appRequests.Count <= 0)
		{
            PlayerPrefs.SetInt("JustLogin", 0);
			return;
		}
		
		PlayerPrefs.SetInt("JustLogin", 0);
		ui.SetMenu(MenuType.MessageMenu);
        
		// Sized to the items that fit on the buttons, so any extra items are dropped.
		icons = new GameObject[Mathf.Min(messageButtons.Length, Message.messages.Count + FacebookController.appRequests.Count)];
        string[] iconLinks = new string[icons.Length];
		int countMsg = 0;
		int countReq = 0;
		Debug.Log(string.Format("AssignMessages msg: {0}, appRequest: {1}", Message.messages.Count, FacebookController.appRequests.Count));
		// App requests take the first slots using their own index, then server messages follow in
		// order, and any slots left over are hidden. For example, with 2 requests, 3 messages and
		// 6 buttons, slots 0–1 hold requests, slots 2–4 hold messages 0–2, and slot 5 is hidden.
		for(int i = 0; i < messageButtons.Length; i++)
		{
            if (i < FacebookController.appRequests.Count)
            {
				AppRequest msg = FacebookController.appRequests[i];
				if (msg.type == "2")
				{
					// heart! someone send you heart
					countReq++;
	                iconLinks[i] = msg.pic;
	                messageButtons[i].gameObject.SetActive(true);
	                // The slot index doubles as the appRequests index, which holds because
	                // requests occupy the leading slots.
	                messageButtons[i].SetHeartReqest(i);
					icons[i] = messageButtons[i].friendImage[0].gameObject; 
				}
				else if (msg.type == "3")
				{
					// return heart! your hearted is returned by someone
					countReq++;
					iconLinks[i] = msg.pic;
					messageButtons[i].gameObject.SetActive(true);
					messageButtons[i].SetHeartReturn(i);
					icons[i] = messageButtons[i].friendImage[0].gameObject;
				}
            }
            else if (i < countReq + Message.messages.Count)
            {
                Message msg = Message.messages[countMsg];
				countMsg++;
				
				messagesHash[msg.messageId] = msg;
                iconLinks[i] = msg.fromIcon;
                switch ((MsgType)msg.type)
                {
                    case MsgType.Win:
                        messageButtons[i].gameObject.SetActive(true);
                        messageButtons[i].SetWin(msg.fromLevel, msg.stage, msg.fromName, msg.messageId);
						icons[i] = messageButtons[i].friendImage[0].gameObject;
                        break;
                    case MsgType.Lose:
                        messageButtons[i].gameObject.SetActive(true);
                        messageButtons[i].SetLose(msg.fromLevel, msg.stage, msg.fromName, msg.messageId);
						icons[i] = messageButtons[i].friendImage[1].gameObject;
                        break;
                    case MsgType.Repair:
                        messageButtons[i].gameObject.SetActive(true);
                        messageButtons[i].SetRepair(msg.stage, msg.fromName, msg.brokenSuit, msg.messageId);
						icons[i] = messageButtons[i].friendImage[2].gameObject;
                        break;
                    case MsgType.RepairRequest:
                        messageButtons[i].gameObject.SetActive(true);
                        // The price is looked up in Constant.costumeRepairCosts by the broken
                        // suit's id.
                        messageButtons[i].SetAskRepair(Constant.costumeRepairCosts[msg.brokenSuit], msg.fromName, msg.brokenSuit, msg.messageId);
						icons[i] = messageButtons[i].friendImage[3].gameObject;
                        break;
                    case MsgType.RepairFromFriend:
                        messageButtons[i].gameObject.SetActive(true);
                        messageButtons[i].SetRepairFree(msg.stage, msg.fromName, msg.messageId);
						icons[i] = messageButtons[i].friendImage[2].gameObject;
                        break;
                    default:
                        messageButtons[i].gameObject.SetActive(false);
						icons[i] = messageButtons[i].friendImage[0].gameObject; // set dummy
                        break;
                }
            }
            else
            {
                messageButtons[i].gameObject.SetActive(false);
            }
		}
		
		noMessage.SetActive(countMsg + countReq == 0);

		// Pages hold three buttons: 7 items give ceil(7/3) = 3 pages, and an empty list still
		// reports one page.
		paginate.countOverride = Mathf.Max(1, Mathf.CeilToInt((countMsg + countReq) / 3f));
        paginate.ForceUpdate();
        uiGrid.Reposition();
        // iconLinks and icons are filled by slot index, so each link lines up with the image it
        // loads into.
        fb.fetchRequestImage(iconLinks, icons, false, "Unlit/Texture");
	}
	
	/// <summary>
	/// Removes the message and rebuilds without waiting for the server; the id stays in SavedData's
	/// to-delete store until OnPostReadMessageOK clears it.
	/// </summary>
	private void OnDeleteMessage(int _messageId)
	{
		Connector.Instance().PostReadMessage(_messageId);
		Message.Remove(_messageId);
		serverMessageCount = Mathf.Max(0, serverMessageCount - 1);
		DecreaseMessageCount();
		AssignMessages();
		SavedData.StoreMessageToDelete(_messageId);
		SavedData.AddProcessedMessage(_messageId.ToString());
	}
	
	void OnPostReadMessageOK(int _messageId)
	{
		messageCount.UpdateLabel();
		SavedData.RemoveMessageToDelete(_messageId);
		SavedData.AddProcessedMessage(_messageId.ToString());
	}
	
    private void OnRepair(int _messageId)
    {
        repairMessage = (Message)messagesHash[_messageId];
        ui.OnRepairDialogFromMessage(repairMessage);
    }

	private void OnRevenge(int _messageId)
	{
		Message msg = (Message)messagesHash[_messageId];
		// Hands over the stage and the sender's uid along with the message id.
		uiStage.OnLoadRevenge(msg.stage, msg.fromUid, _messageId);
	}

	private void OnPayRepair(int _messageId)
	{
		Message msg = (Message)messagesHash[_messageId];
		messageProcessing = msg;
		ui.ConnectingHelper("Connecting");
		Connector.Instance().PayRepair(msg);
	}
	

	private void OnPayRepairOK(int _messageId, int _coin)
	{
		// The server's coin total replaces the local one rather than being added to it.
		SavedData.Instance.coins = _coin;
		if(onUpdateCoin != null)
		{
			onUpdateCoin();
		}
		Message.Remove(_messageId);
		SavedData.AddProcessedMessage(_messageId.ToString());
		serverMessageCount = Mathf.Max(0, serverMessageCount - 1);
		DecreaseMessageCount();
		AssignMessages();
		messageProcessing = null;
	}
	
	/// <summary>
	/// The message is still in Message.messages here, so the rebuild shows it again under the error
	/// dialog.
	/// </summary>
	private void OnPayRepairFail(string _error)
	{
		messageProcessing = null;
		AssignMessages();
		ui.Dialog(Language.Get("Message"), _error, "OnOK");
	}

	private void OnRepairFree(int _messageId)
	{
		Debug.Log("OnRepairFree:" + _messageId);
		Message msg = (Message)messagesHash[_messageId];
		Connector.Instance().RepairSuitFree(msg.brokenSuit, msg.messageId);
		ui.OnWait();
	}
	
	/// <summary>
	/// Clears the suit's broken flag and the three records of who broke it, then retires message
	/// _mid as a handled item.
	/// </summary>
	private void OnRepairSuitFreeOK(int _suitId, int _coin, int _mid, bool _notBroken)
	{
		SavedData.Instance.coins = _coin;
		SavedData.Instance.suitBroken[_suitId] = false;
		SavedData.Instance.suitBrokenByIcon[_suitId] = string.Empty;
		SavedData.Instance.suitBrokenByName[_suitId] = string.Empty;
		SavedData.Instance.suitBrokenById[_suitId] = string.Empty;
		serverMessageCount = Mathf.Max(0, serverMessageCount - 1);
		DecreaseMessageCount();
		Message.Remove(_mid);
		SavedData.AddProcessedMessage(_mid.ToString());
		if(onUpdateCoin != null)
		{
			onUpdateCoin();
		}
		AssignMessages();
	}
	
	/// <summary>
	/// Retires the message just like the success path, but leaves the stored count and the buttons
	/// untouched.
	/// </summary>
	private void OnRepairSuitFreeFail(string _errorCode, int _mid)
	{
		Message.Remove(_mid);
		SavedData.AddProcessedMessage(_mid.ToString());
		ui.Dialog(Language.Get("Message"), _errorCode, "OnOK");
	}
	
    private void OnQueryHeartRequestOK()
    {
        fbMessageReceived = true;
        // Recomputes the total so that newly fetched requests are counted.
        PlayerPrefs.SetInt("message_count", serverMessageCount + FacebookController.appRequests.Count);
        messageCount.UpdateLabel();
        // fbMessageReceived was just set, so this test always passes; only the server flag decides
        // whether to rebuild.
        if((!FacebookController.loginDone && !FacebookController.loggingIn) || fbMessageReceived)
        {
            if(serverMessageReceived)
            {
				AssignMessages();
            }
        }
    }

    private void OnQueryHeartRequestFail()
    {
        fbMessageReceived = true;
        if((!FacebookController.loginDone && !FacebookController.loggingIn) || fbMessageReceived)
        {
            if(serverMessageReceived)
            {
				AssignMessages();
            }
        }
    }
	
	/// <summary>
	/// RemoveAt shifts every later request down by one, so the rebuild is needed to line the slot
	/// indices up with appRequests again.
	/// </summary>
	private void OnDeleteAppRequest(int _index)
	{
        AppRequest msg = FacebookController.appRequests[_index];
        fb.DeleteRequest(msg.requestId);
		FacebookController.appRequests.RemoveAt(_index);
		DecreaseMessageCount();
		AssignMessages();
	}
	
	private void OnSendLife(int _index)
	{
		AppRequest msg = FacebookController.appRequests[_index];
		fb.SendLife(msg.senderId);
		fb.DeleteRequest(msg.requestId);
		FacebookController.appRequests.RemoveAt(_index);
		DecreaseMessageCount();
		AssignMessages();
	}

	private void OnReceiveLife(int _index)
	{
		AppRequest msg = FacebookController.appRequests[_index];
		SavedData.AddAP();      // change life to ap
		fb.DeleteRequest(msg.requestId);
		FacebookController.appRequests.RemoveAt(_index);
		DecreaseMessageCount();
		AssignMessages();
	}
	
	private void DecreaseMessageCount()
	{
		// Clamped at zero, so a stored 0 stays 0 instead of going negative.
		int newCount = Mathf.Max(0, PlayerPrefs.GetInt("message_count", 0) - 1);
		PlayerPrefs.SetInt("message_count", newCount);
		messageCount.UpdateLabel();
	}
	
	private void OnMessageBack()
	{
		// Saves the processed-message record before returning to the main menu.
		SavedData.SaveProcessedMessages();
	    ui.OnMain();
	}
	
	public void UpdateMessageCount()
	{
		messageCount.UpdateLabel();
	}
}
