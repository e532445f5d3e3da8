/*
 * Drives the friend list and friend request screens. It listens to Connector result events, asks
 * the server for counts, lists and details, and fills paged UI panels from cached data
 * (Friend.hash, SavedData, and the PlayerPrefs counts "friend_count" and "friend_request_count").
 * Most server replies end in OnFriendsDetailOK or OnFriendsDetailFail, where isFriendRequestFlow
 * decides which list is refreshed. friendStartAt and requestStartAt mark the start of the window
 * of entries currently loaded, and the panel arrays grow through AddPanelHelper when paging goes
 * past the panels that exist. Start must run first, because fb and ui are used by almost every
 * other method.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Aperture;

public class FriendManager : GameObjectPro
{
	/// <summary>
	/// Screen the manager believes is showing; OnFriendListOK only opens the friend list while this
	/// is FriendList.
	/// </summary>
	public enum State
	{
		None,
		FriendList,
		RequestList,
	}
	
	/// <summary>
	/// Count labels refreshed together by UpdateRequestCount after a count reply, a confirm or a
	/// deny.
	/// </summary>
	public UICount[] requestCount;					/**< request count */
	
	public UIFriendDetail friendDetail;				/**< friend detail ui object */
	public UIButtonMessageProp friendDetailBackButton;		/**< friend detail back button */
	public UIFriendCode uiFriendCode;				/**< friend code ui object */
	
	/// <summary>
	/// One entry per page of nine friends by default, each carrying a UIFriend with parallel slot
	/// arrays; UpdateFriendUI rebinds it to three scene objects, and AddPanelHelper appends to it.
	/// </summary>
	public GameObject[] friendPanels;				/**< friend panel list */
	public UIDraggablePaginate friendPaginate;			/**< friend paginate panel */
	/// <summary>
	/// Filled by UpdateFriendUI from the UIScrollView on the same object as friendPaginate.
	/// </summary>
	[HideInInspector]
	public UIScrollView friendDraggablePanel;			/**< friend drag panel*/
	public UIGrid friendGrid;					/**< friend grid */
	public GameObject friendMessagePanel;				/**< friend message */
	public GameObject[] requestPanels;				/**< friend request panel list */
	public UIDraggablePaginate requestPaginate;			/**< friend request paginate */
	[HideInInspector]
	public UIScrollView requestDraggablePanel;			/**< friend request drag panel */
	public UIGrid requestGrid;					/**< friend request grid */
	public GameObject requestMessagePanel;				/**< friend request message */
	
	/// <summary>
	/// FriendList sets this to FriendList and FriendRequest sets it to RequestList.
	/// </summary>
	public State currentState = State.None;
	/// <summary>
	/// Index of the first friend in the loaded window; the panel it lands on is friendStartAt /
	/// friendPerPage, for example 27 / 9 = panel 3.
	/// </summary>
	private int friendStartAt = 0;					/**< friend start index */
	private int requestStartAt = 0;					/**< friend request start index */
	/// <summary>
	/// Set to true by FriendRequest and to false by FriendList; it picks the branch in
	/// OnFriendsDetailOK and OnFriendsDetailFail and the back button's target in SetFriendDetail.
	/// </summary>
	private bool isFriendRequestFlow = false;			/**< friend request flow */
	
	private FacebookController fb;					/**< facebook controller */
	private TitleSceneManager ui;					/**< title scene manager */
	
	/// <summary>
	/// Cached from the first request panel in UpdateFriendRequest.
	/// </summary>
	private UIFriendRequest friendRequest0;				/**< friend request panel 0 */
	
	/// <summary>
	/// Resource paths passed to InstantiateObject when AddPanelHelper creates an extra page.
	/// </summary>
	public string friendPanelPath = "10_Gui/Prefab/Friend/friend_panel_p";										/**< friend panel path */
	public string requestPanelPath = "10_Gui/Prefab/Friend/friend_request_panel_p";									/**< friend request panel path */
	
	/// <summary>
	/// requestPerPage * pagesPerLoad (3 * 3 = 9 by default) is both the size of one load window and
	/// the step taken by OnFriendRequestNext; friendPerPage * pagesPerLoad (27) plays the same role
	/// for friends.
	/// </summary>
	public int requestPerPage = 3;			/**< number of requests per paginating page */
	public int friendPerPage = 9;			/**< number of friends per paginating page */
	public int pagesPerLoad = 3;			/**< number of pages to load at once */
	
	/// <summary>
	/// Holds the searched code between FindFriend and the delayed SearchFriendHelper call.
	/// </summary>
	private string strFriendCode=string.Empty;
	
	#region event handlers
	/// <summary>
	/// Connector exposes these events on the type itself, so every handler added here must be
	/// removed in OnDisable; otherwise a disabled manager would still receive replies.
	/// </summary>
	void OnEnable()
	{
		// friend request count
		Connector.onFriendRequestCountOK		+= OnFriendRequestCountOK;
		Connector.onFriendRequestCountFail		+= OnFriendRequestCountFail;
		
		// friend list
		Connector.onFriendListOK				+= OnFriendListOK;
		Connector.onFriendListFail				+= OnFriendListFail;
		
		// friend request
		Connector.onFriendRequestOK				+= OnFriendRequestOK;
		Connector.onFriendRequestFail			+= OnFriendRequestFail;
		Connector.onFriendsDetailOK				+= OnFriendsDetailOK;
		Connector.onFriendsDetailFail			+= OnFriendsDetailFail;
		
		// confirm friend request
		Connector.onFriendConfirmOK 			+= OnFriendConFirmOK;
		Connector.onFriendConfirmFail			+= OnFriendConFirmFail;
		
		// deny friend request
		Connector.onFriendDenyOK 				+= OnFriendDenyOK;
		Connector.onFriendDenyFail				+= OnFriendDenyFail;
		
		// find friend
		Connector.onSearchFriendFail			+= OnFindFriendFail;
		
		// friend request
		Connector.onSearchFriendOK				+= OnFriendFound;
		Connector.onFriendRequestAddFail		+= OnAddFriendFail;
		Connector.onFriendRequestAddOK			+= OnFriendRequestAdded;
	}
	
	/// <summary>
	/// Mirrors OnEnable one for one.
	/// </summary>
	void OnDisable()
	{
		// friend request count
		Connector.onFriendRequestCountOK		-= OnFriendRequestCountOK;
		Connector.onFriendRequestCountFail		-= OnFriendRequestCountFail;
		
		// friend list
		Connector.onFriendListOK				-= OnFriendListOK;
		Connector.onFriendListFail				-= OnFriendListFail;
		
		// friend request
		Connector.onFriendRequestOK				-= OnFriendRequestOK;
		Connector.onFriendRequestFail			-= OnFriendRequestFail;
		Connector.onFriendsDetailOK				-= OnFriendsDetailOK;
		Connector.onFriendsDetailFail			-= OnFriendsDetailFail;
		
		// confirm friend request
		Connector.onFriendConfirmOK 			-= OnFriendConFirmOK;
		Connector.onFriendConfirmFail			-= OnFriendConFirmFail;
		
		// deny friend request
		Connector.onFriendDenyOK 				-= OnFriendDenyOK;
		Connector.onFriendDenyFail				-= OnFriendDenyFail;
		
		// find friend
		Connector.onSearchFriendFail			-= OnFindFriendFail;
		
		// friend request
		Connector.onSearchFriendOK				-= OnFriendFound;
		Connector.onFriendRequestAddFail		-= OnAddFriendFail;
		Connector.onFriendRequestAddOK			-= OnFriendRequestAdded;
	}
	#endregion
	
	// Use this for initialization
	void Start ()
	{
		// Both components are taken from this same GameObject.
		fb = GetComponent<FacebookController>();
		ui = GetComponent<TitleSceneManager>();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	/**
	 * @brief update all friend request count ui(s)
	 */
	private void UpdateRequestCount()
	{
		// Each label reads its own value in UpdateLabel; this loop only triggers the refresh.
		for(int i=0; i<requestCount.Length; i++)
		{
			requestCount[i].UpdateLabel();
		}
	}
	
	/**
	 * @brief add and initialize a panel
	 * @param	_ori		original gameobject array
	 * @param	_prefabPath	prefab path to instantiate
	 * @param	_parent		new game objects' parent
	 * @param	_grid		new game object's grid
	 * @param	_paginate	paginate
	 * @param	_panelWidth	panel width
	 */
	private void AddPanelHelper(ref GameObject[] _ori, string _prefabPath, Transform _parent, UIGrid _grid, UIDraggablePaginate _paginate, int _panelWidth = 1024)
	{
		// Grows the array by one, copying the old entries; because _ori is passed by ref, the
		// caller's field ends up pointing at the new array. At least one panel must already exist,
		// because position is taken from the previous last panel.
		GameObject[] _new = new GameObject[_ori.Length+1];
		System.Array.Copy(_ori, _new, _ori.Length);
		_ori = _new;
		
		// The new page is placed _panelWidth to the right of the previous last panel, at the first
		// panel's y and z; for example, a last panel at x 2048 puts the new one at 3072.
		_ori[_ori.Length-1] = InstantiateObject(_prefabPath, _parent, new Vector3(_ori[_ori.Length-2].transform.position.x + _panelWidth, _ori[0].transform.position.y, _ori[0].transform.position.z) , Vector3.zero, Vector3.one);
		_grid.Reposition();
		
		// The paginate keeps its own list of page objects, so it is grown the same way and the new
		// panel is appended to it.
		_new = new GameObject[_paginate.objects.Length+1];
		System.Array.Copy(_paginate.objects, _new, _paginate.objects.Length);
		_paginate.objects = _new;
		
		_paginate.objects[_paginate.objects.Length-1] = _ori[_ori.Length-1];
	}
	
	/// <summary>
	/// Refills the request pages from page 0 with every pending (not accepted) entry of
	/// Friend.hash, in the dictionary's enumeration order, until the panels run out. It then sets
	/// the page count and starts the icon downloads.
	/// </summary>
	private void UpdateFriendRequestListFromScratch()
	{
		// counters
		
		int ui_index = 0;
		int page_index = 0;
		int counter = 0;
		
		// grab total count
		
		int totalCount = PlayerPrefs.GetInt("friend_request_count");
		
		#region fetching facebook icon
		
		// Sized by the stored count, not by the hash; if fewer entries are pending, the trailing
		// slots stay null, and the guard at the copy keeps extra pending entries from overflowing.
		string[] request_profile_urls = new string[totalCount];
		GameObject[] request_profile_targets = new GameObject[totalCount];
		
		// get the first ui
		
		UIFriendRequest current_ui = requestPanels[page_index].GetComponent<UIFriendRequest>();
		
		foreach(DictionaryEntry entry in Friend.hash)
		{
			Friend _friend = (Friend) entry.Value;
			
			// Accepted entries are skipped, but they still pass through the page rollover check
			// below.
			if(_friend.accepted==false)
			{
				string id = (string) entry.Key;
				
				current_ui.names[ui_index].text = _friend.name;
				// The localized "Lv" string is used as a format string with the level as {0}.
				current_ui.levels[ui_index].text = string.Format(Language.Get("Lv"), _friend.level);
				
				// button ahndling
				
				current_ui.iconButtons[ui_index].commandParamString = id;
				current_ui.acceptButtons[ui_index].commandParamString = _friend.fId;
				current_ui.denyButtons[ui_index].commandParamString = _friend.fId;
				
				current_ui.requestObjects[ui_index].SetActive(true);
				
				// facebook profile icon texture
				
				if(current_ui.icons[ui_index].material==null)
				{
					// A material is created only once per icon and then reused on later refreshes.
					current_ui.icons[ui_index].material = new Material(Shader.Find("Unlit/Texture"));
				}
				
				Debug.Log("Added "+_friend.facebookIcon);
				
				if(counter < request_profile_urls.Length && counter < request_profile_targets.Length)
				{
					request_profile_urls[counter] = _friend.facebookIcon;
					request_profile_targets[counter] = current_ui.icons[ui_index].gameObject;
				}
				
				counter++;
				
				ui_index++;				
			}
			
			// When the current panel's slots are full, filling moves to the next panel; if there
			// is none, the loop stops and the remaining requests are not shown.
			if(ui_index>=current_ui.iconButtons.Length)
			{
				page_index++;
				
				if(page_index>=requestPanels.Length) break;
				
				current_ui = requestPanels[page_index].GetComponent<UIFriendRequest>();
				ui_index = 0;
			}
		}
		
		// deactive the rest
		
		for(int index=ui_index; index<current_ui.requestObjects.Length;index++)
		{
			current_ui.requestObjects[index].SetActive(false);				
		}	
		
		// update paginate
		
		requestPaginate.countOverride = Mathf.Max(Mathf.CeilToInt((float)totalCount / (float)requestPerPage),1);
		requestPaginate.ForceUpdate();
		
		fb.fetchRequestImage(request_profile_urls, request_profile_targets, false, "Unlit/Texture");
		#endregion
	}
	
	/**
	 * @brief update friend request list
	 */
	private void UpdateFriendRequestList()
	{
		// Fills only the current window: pending entries are numbered by sid, entries before
		// requestStartAt are skipped, and at most requestPerPage * pagesPerLoad entries are
		// written. For example, with requestStartAt 9 and 3 per page, pending entries 0 to 8 are
		// skipped and filling starts on panel 3.
		int index = 0;
		int sid = 0;
		int counter = 0;
		string[] profile_urls = new string[requestPerPage * pagesPerLoad];
		GameObject[] profile_targets = new GameObject[requestPerPage * pagesPerLoad];
		
		// This panel must already exist; OnFriendRequestNext adds panels before moving
		// requestStartAt into a new page.
		int pageIndex = requestStartAt/requestPerPage;
		
		UIFriendRequest current_ui = requestPanels[pageIndex].GetComponent<UIFriendRequest>();
		
		foreach(DictionaryEntry entry in Friend.hash)
		{
			Friend _friend = (Friend) entry.Value;
			
			if(_friend.accepted==false)
			{
				if(sid >= requestStartAt)
				{
					string id = (string) entry.Key;	
					
					current_ui.names[index].text = _friend.name;
					current_ui.levels[index].text = string.Format(Language.Get("Lv"), _friend.level);
					
					// button handling
					
					current_ui.iconButtons[index].commandParamString = id;
					current_ui.acceptButtons[index].commandParamString = _friend.fId;
					current_ui.denyButtons[index].commandParamString = _friend.fId;
					
					current_ui.requestObjects[index].SetActive(true);
					
					// facebook profile icon texture
					
					if(current_ui.icons[index].material==null)
					{
						current_ui.icons[index].material = new Material(Shader.Find("Unlit/Texture"));
					}
					
					Debug.Log(string.Format("{0} {1} {2}",sid,_friend.name,_friend.facebookIcon));
					
					if(counter < profile_urls.Length && counter < profile_targets.Length)
					{
						profile_urls[counter] = _friend.facebookIcon;
						profile_targets[counter] = current_ui.icons[index].gameObject;
					}
					index++;
					counter++;
				}
				
				sid++;
			}
			
			// The load window is full, so no further entries are placed even if panels remain.
			if(counter>=profile_targets.Length)
				break;			
			
			if(index>=current_ui.iconButtons.Length)
			{
				pageIndex++;
				
				if(pageIndex>=requestPanels.Length) break;
				
				current_ui = requestPanels[pageIndex].GetComponent<UIFriendRequest>();
				index = 0;
			}
		}					
		
		// Hides leftover slots on the last panel reached; if the window ended exactly on a full
		// panel, index equals the slot count and nothing is hidden.
		for(int i=index; i<current_ui.requestObjects.Length; i++)
		{
			Debug.Log(i);
			current_ui.requestObjects[i].SetActive(false);
		}
		
		fb.fetchRequestImage(profile_urls, profile_targets, false, "Unlit/Texture");
	}
	
	/**
	 * @brief update friend list
	 */
	private void UpdateFriendList()
	{
		// Same windowed fill as UpdateFriendList's request counterpart, but the source is
		// SavedData.Instance.friendId in array order, so sid always equals i here. Each id is
		// resolved through SavedData.GetInstance.
		int sid = 0;
		int index = 0;
		int counter = 0;
		string[] profile_urls = new string[friendPerPage * pagesPerLoad];
		GameObject[] profile_targets = new GameObject[friendPerPage * pagesPerLoad];
		
		int pageIndex = friendStartAt / friendPerPage;
		
		#region assuming siid are sequential
		
		UIFriend current_ui = friendPanels[pageIndex].GetComponent<UIFriend>();	
		
		for(int i=0;i<SavedData.Instance.friendId.Length;i++)
		{
			SavedData data = SavedData.GetInstance(SavedData.Instance.friendId[i]);
			
			#region fetching facebook icon
			if(sid >= friendStartAt)
			{
				string _id = SavedData.Instance.friendId[i].ToString();
				
				current_ui.names[index].text = data.name;
				// currentLevel is shown plus one, so a stored 0 is displayed as level 1.
				current_ui.levels[index].text = string.Format(Language.Get("Lv"), data.currentLevel+1);
				
				// button handling
				
				current_ui.iconButtons[index].commandParamString = _id;
				
				current_ui.friendObjects[index].SetActive(true);
				
				// facebook profile icon texture
				
				if(current_ui.icons[index].material==null)
				{
					current_ui.icons[index].material = new Material(Shader.Find("Unlit/Texture"));
				}
				
				// No bounds guard is needed here, because the break below stops the loop as soon
				// as counter reaches the array length.
				profile_urls[counter] = data.facebookIcon;
				profile_targets[counter] = current_ui.icons[index].gameObject;
				
				index++;
				counter++;
			}
			#endregion
			
			sid++;
			
			if(counter>=profile_targets.Length)
				break;			
			
			// Rolls over to the next friend panel when the current one's slots are used up, or
			// stops if no panel is left.
			if(index>=current_ui.iconButtons.Length)
			{
				pageIndex++;
				
				if(pageIndex>=friendPanels.Length) break;
				
				current_ui = friendPanels[pageIndex].GetComponent<UIFriend>();
				index = 0;
			}
		}	
		
		for(int j=index; j<current_ui.friendObjects.Length; j++)
		{
			current_ui.friendObjects[j].SetActive(false);
		}
		#endregion
		
		// Targets are matched to URLs by position; slots not filled stay null.
		fb.fetchRequestImage(profile_urls, profile_targets, false, "Unlit/Texture");
	}
	
	/**
	 * @brief set friend detail panel
	 * @param _userId	friend's user id
	 */
	private void SetFriendDetail(string _userId)
	{
		// The detail panel and its back button are looked up by tag only while the fields are
		// still null, so inspector assignments take priority.
		if(friendDetail==null)
		{
			GameObject _detailOptions = GameObject.FindWithTag("FriendDetail");
			if(_detailOptions!=null)
			{
				friendDetail = _detailOptions.GetComponent<UIFriendDetail>();
			}
		}
		
		if(friendDetailBackButton==null)
		{
			GameObject _detailBackButton = GameObject.FindWithTag("FriendDetailBack");
			
			if(_detailBackButton!=null)
			{
				friendDetailBackButton = _detailBackButton.GetComponent<UIButtonMessageProp>();
			}
		}
		
		// The back button's message name sends the user back to the screen the detail was opened
		// from.
		if(isFriendRequestFlow)
		{
			friendDetailBackButton.functionName = "OnFriendRequest";
		}
		else
		{
			friendDetailBackButton.functionName = "OnFriendDetailBack";
		}
			
			
		friendDetail.UpdateFriend(_userId);
		
		// _userId must be a numeric string, because int.Parse throws on anything else.
		SavedData friend = SavedData.GetInstance(int.Parse(_userId));
		
		// facebook picture
		
		string[] urls = new string[1];
		urls[0] = friend.facebookIcon;
		
		Debug.Log(friend.facebookIcon);
		
		// A single URL is fetched, with the detail panel's own icon objects as targets.
		fb.fetchRequestImage(urls, friendDetail.icons, false, "Unlit/Texture");			
	}
	
	/**
	 * @brief find out friend request count
	 */
	private void CountFriendRequest()
	{
		// The reply arrives through OnFriendRequestCountOK or OnFriendRequestCountFail.
		ui.OnConnecting();
		Connector.Instance().GetFriendRequestCount();
	}
	
	/**
	 * @brief count friend request ok
	 */
	private void OnFriendRequestCountOK()
	{
		UpdateRequestCount();
	}
	
	private void OnFriendRequestCountFail()
	{
		
	}
	
	/**
	 * @brief Friend List
	 */
	private void FriendList()
	{
		// When logged in, the list is fetched first and the screen opens in OnFriendListOK; when
		// offline, the screen opens directly on cached data.
		isFriendRequestFlow = false;
		
		currentState = State.FriendList;
		
		if(Game.Instance.loggedIn)
		{
			ui.OnConnecting();
			Connector.Instance().GetFriendList();
		}
		else
		{
			ui.OnFriendList();
		}
		
	}	
	
	private void OnFriendListOK()
	{
		// A friend list reply that arrives after the state has moved to RequestList, such as the
		// one triggered by AcceptFriendRequest, refreshes data without switching screens.
		if(currentState==State.FriendList)
		{
			ui.OnFriendList();
		}
	}

	/**
	 * @brief update friend ui from scratch
	 * @param _retrieveFriendDetail	retrieve friend detail
	 */
	private void UpdateFriendUI(bool _retrieveFriendDetail)
	{
		// Runs its setup only while the first panel slot is empty; after the panels are bound,
		// later calls return at once. The setup resets the window to the start and binds scene
		// objects by their full paths in the instantiated "Panel Friend List(Clone)".
		if(friendPanels[0]!=null) return;
		
		friendStartAt = 0;
		
		// Replaces any panels added by AddPanelHelper with the three fixed ones, named
		// friend_panel_1 to friend_panel_3; a panel that is not found stays null.
		friendPanels = new GameObject[3];
		
		GameObject _obj;
		
		for(int i=0;i<friendPanels.Length;i++)
		{
			_obj = GameObject.Find(string.Format("UI Root (2D)/Camera/Panel Friend List(Clone)/Anchor_Center/drag_panel/grid/friend_panel_{0}",i+1));
			if(_obj!=null)
			{
				friendPanels[i] = _obj;
			}
		}
		
		_obj = GameObject.Find("UI Root (2D)/Camera/Panel Friend List(Clone)/Anchor_Center/drag_panel"); 
		
		if(_obj!=null)
		{
			friendPaginate = _obj.GetComponent<UIDraggablePaginate>();
		}
		
		_obj = GameObject.Find("UI Root (2D)/Camera/Panel Friend List(Clone)/Anchor_Center/drag_panel/grid"); 
		
		if(_obj!=null)
		{
			friendGrid = _obj.GetComponent<UIGrid>();
		}
		
		_obj = GameObject.Find("UI Root (2D)/Camera/Panel Friend List(Clone)/Anchor_Center/friend_message"); 
		
		if(_obj!=null)
		{
			friendMessagePanel = _obj;
		}	
		
		friendDraggablePanel = friendPaginate.GetComponent<UIScrollView>();
		
		// total current friends
		
		int totalCount = PlayerPrefs.GetInt("friend_count");
		
		Debug.Log("OnFriendListOK: "+totalCount.ToString());
		
		// update paginate object count
		
		friendPaginate.countOverride = Mathf.Max( Mathf.CeilToInt( (float) totalCount / (float)friendPerPage),1);
		friendPaginate.UpdateSideIndicators();
		
		// update no friend message
		
		friendMessagePanel.SetActive(true);
		
		// The message panel shows "No_Friend" when the count is zero, and otherwise shows
		// "Connecting" until OnFriendsDetailOK hides it.
		if(totalCount <= 0)
		{
			// no friend
			SetMessageHelper(friendMessagePanel, "No_Friend");
		}
		else
		{
			// connecting for friend detail
			SetMessageHelper(friendMessagePanel, "Connecting");
		}
		
		// retrieve friend data from cache	
		
		if(totalCount>0)
		{			
			// Either value leads to the same cached refresh through OnFriendsDetailOK.
			if(_retrieveFriendDetail)
			{
				OnFriendsDetailOK();
			}
			else
			{
				OnFriendsDetailOK();
			}
		}	
	}
	
	/**
	 * @brief optional click for next paginate
	 */
	private void OnFriendListNext()
	{		
		// Advances a whole load window, but only when another entry exists past it. Example: 30
		// friends, start 0, 27 < 30, so start becomes 27 and pageIndex becomes 3; with three
		// panels, the loop runs once (num 3 to 2, cumu 27 to 36, and 36 < 30 fails), adding one
		// panel for friends 27 to 29.
		int totalCount = PlayerPrefs.GetInt("friend_count");
		
		if(friendStartAt + (friendPerPage * pagesPerLoad) < totalCount)
		{
			friendStartAt += friendPerPage * pagesPerLoad;
			
			int pageIndex = friendStartAt / friendPerPage;
			
			if(friendPanels.Length <= pageIndex)
			{
				int num = pagesPerLoad;
				int cumu = friendStartAt;
				
				do{
					num--;
					cumu += friendPerPage;
					
					AddPanelHelper(ref friendPanels, friendPanelPath, friendPanels[0].transform.parent, friendGrid, friendPaginate);
				
				}while(num>0 && cumu<totalCount);
				
				// The connecting message and the disabled back button are reversed by
				// OnFriendsDetailOK, which is called right after.
				friendMessagePanel.SetActive(true);
				SetMessageHelper(friendMessagePanel, "Connecting");
				
				// disable ui back
				
				ui.SetBackUIActive(false);				
			}
			
			OnFriendsDetailOK();
		}
	}
	
	/**
	 * @brief optional click for prev paginate
	 */
	private void OnFriendListPrev()
	{
		// Steps back one page, not a whole load, and then refills from the new start; for example,
		// start 27 becomes 18, on panel 2.
		if(friendStartAt>=friendPerPage)
		{
			friendStartAt -= friendPerPage;
			UpdateFriendList();
		}
	}
	
	/**
	 * @brief friend list failed
	 * @param _error	friend list error message
	 */
	private void OnFriendListFail(string _error)
	{
		Debug.Log("OnFriendListFail");
		// "OnOK" is the message name the dialog uses when dismissed.
		ui.Dialog(Language.Get("Message"), _error, "OnOK"); 
	}
	
	#region friend request
	/**
	 * @brief friend request
	 */
	private void FriendRequest()
	{
		// Mirrors FriendList, but the offline path goes through OnFriendRequestOK.
		currentState = State.RequestList;
		
		isFriendRequestFlow = true;
		
		if(Game.Instance.loggedIn)
		{
			ui.OnConnecting();
			Connector.Instance().GetFriendRequest();
		}
		else
		{
			OnFriendRequestOK();
		}
	}
	
	private void OnFriendRequestOK()
	{
		ui.OnFriendRequest();
	}
	
	/**
	 * @brief update friend request ui from scratch
	 */
	private void UpdateFriendRequest()
	{
		// Binds the request panels by path only while the first slot is empty, filling the
		// existing array length rather than recreating it, and leaves requestStartAt unchanged.
		// Cached requests are shown at once, and the server is then asked for details of the
		// current window.
		if(requestPanels[0]!=null) return;
		
		GameObject _obj;
		
		for(int i=0;i<requestPanels.Length;i++)
		{
			_obj = GameObject.Find(string.Format("UI Root (2D)/Camera/Panel Friend Request(Clone)/Anchor_Center/drag_panel/grid/friend_request_panel_{0}",i+1));
			if(_obj!=null)
			{
				requestPanels[i] = _obj;
			}
		}
		
		_obj = GameObject.Find("UI Root (2D)/Camera/Panel Friend Request(Clone)/Anchor_Center/drag_panel"); 
		
		if(_obj!=null)
		{
			requestPaginate = _obj.GetComponent<UIDraggablePaginate>();
		}
		
		_obj = GameObject.Find("UI Root (2D)/Camera/Panel Friend Request(Clone)/Anchor_Center/drag_panel/grid"); 
		
		if(_obj!=null)
		{
			requestGrid = _obj.GetComponent<UIGrid>();
		}
		
		_obj = GameObject.Find("UI Root (2D)/Camera/Panel Friend Request(Clone)/Anchor_Center/friend_request_message"); 
		if(_obj!=null)
		{
			requestMessagePanel = _obj;
		}	
		
		// cache the first panel
		
		friendRequest0 = requestPanels[0].GetComponent<UIFriendRequest>();
		
		requestDraggablePanel = requestPaginate.GetComponent<UIScrollView>();
		
		// total friend requests
		
		int totalCount = PlayerPrefs.GetInt("friend_request_count");
		
		// update paginate object count
		
		requestPaginate.countOverride = Mathf.Max( Mathf.CeilToInt( (float) totalCount / (float)requestPerPage),1);	
		requestPaginate.UpdateSideIndicators();
		
		// update no friend message
		requestMessagePanel.SetActive(totalCount<=0);
		
		if(totalCount<=0)
		{
			SetMessageHelper(requestMessagePanel, "No_Friend_Request");
			
			requestPaginate.ForceUpdate();
			requestGrid.gameObject.SetActive(false);
		}
		else
		{
			// retrieve friend request from cache
			
			UpdateFriendRequestListFromScratch();
			
			// retrieve friend requests from server in the background
			
			int num = Mathf.Min(totalCount - requestStartAt, requestPerPage * pagesPerLoad);
			
			requestGrid.gameObject.SetActive(true);
			
			if(Game.Instance.loggedIn)
			{
				// The reply lands in OnFriendsDetailOK or OnFriendsDetailFail, which refresh this
				// list because isFriendRequestFlow is set.
				Connector.Instance().GetFriendDetail(requestStartAt, false, num);
			}
			else
			{
				OnFriendsDetailOK();
			}
		}
	}
	
	/**
	 * @brief attach to paginate to go to next page
	 * @param	_dummy	pagination index that is useless for this project
	 */
	private void OnFriendRequestNext(int _dummy)
	{		
		// Works like OnFriendListNext, and also asks the server for the new window's details when
		// logged in. Example: 10 requests, 3 per page, 3 pages per load: start goes from 0 to 9,
		// pageIndex is 3, and _num = min(10 - 9, 9) = 1.
		int totalCount = PlayerPrefs.GetInt("friend_request_count");
		
		if(requestStartAt + (requestPerPage * pagesPerLoad) < totalCount)
		{
			requestStartAt += requestPerPage * pagesPerLoad;
			
			int pageIndex = requestStartAt / requestPerPage;
			
			if(requestPanels.Length <= pageIndex) 
			{
				int num = pagesPerLoad;
				int cumu = requestStartAt;
				
				do{
					num--;
					cumu += requestPerPage;
					
					AddPanelHelper(ref requestPanels, requestPanelPath, requestPanels[0].transform.parent, requestGrid, requestPaginate);
				
				}while(num>0 && cumu<totalCount);
				
				requestMessagePanel.SetActive(true);
				SetMessageHelper(requestMessagePanel, "Connecting");
				
				// disable ui back
				
				ui.SetBackUIActive(false);
			}
			
			int _num = Mathf.Min(totalCount - requestStartAt, requestPerPage * pagesPerLoad);
			
			Debug.Log(_num);
			if(Game.Instance.loggedIn)
			{
				Connector.Instance().GetFriendDetail(requestStartAt, false, _num);
			}
			else
			{
				OnFriendsDetailOK();
			}
		}
	}
	
	/// <summary>
	/// Sets the text key on the first UITextMulti found on the object or its children; without one,
	/// nothing changes.
	/// </summary>
	private void SetMessageHelper(GameObject _object, string _messageKey)
	{
		// message center
		
		UITextMulti message = _object.GetComponentInChildren<UITextMulti>();
		
		if(message!=null)
		{
			message.SetKey(_messageKey);
		}
	}
	
	/**
	 * @brief friend request failed
	 * @param	_error	friend request error message
	 */
	private void OnFriendRequestFail(string _error)
	{
		Debug.Log("Failed to Get Friend Request");
		ui.Dialog(Language.Get("Message"), _error, "OnOK"); 
	}
	
	/**
	 * @brief called when friend detail ok
	 */
	private void OnFriendsDetailOK()
	{	
		// enable ui back
			
		ui.SetBackUIActive(true);
		
		if(isFriendRequestFlow)
		{
			requestMessagePanel.SetActive(false);
			
			UpdateFriendRequestList();	
			
			ui.OnFriendRequest();
		}
		else
		{
			friendMessagePanel.SetActive(false);
			
			UpdateFriendList();	
			
			ui.OnFriendList();
		}
	}
	
	/**
	 * @brief called when friend detail fail
	 */
	private void OnFriendsDetailFail(string _error)
	{
		// Still refills the list from whatever is cached before showing the error dialog.
		ui.SetBackUIActive(true);
		
		if(isFriendRequestFlow)
		{
			UpdateFriendRequestList();		
			
			Debug.Log("Failed to Get Friend Detail");
			ui.Dialog(Language.Get("Message"), _error, "OnOK"); 
			
		}
		else
		{
			UpdateFriendList();		
			
			ui.Dialog(Language.Get("Message"), _error, "OnOK"); 
		}
	}
	
	/// <summary>
	/// true shows the "Connecting" message and hides paging and the back button; false reverses
	/// this and hides the message, so callers set the empty-list message again afterwards if it is
	/// needed.
	/// </summary>
	private void SetUIWhenConnecting(bool _status)
	{
		requestMessagePanel.SetActive(_status);
		SetMessageHelper(requestMessagePanel, "Connecting");
		
		requestPaginate.gameObject.SetActive(!_status);
	
		ui.SetBackUIActive(!_status);
	}
	
	#region events
	
	/**
	 * @brief accept friend request
	 * @param	_fid	friend's request id
	 */
	private void AcceptFriendRequest(string _fid)
	{
		// The id is recorded in SavedData as processed before the server call; the friend list is
		// requested as well, so the new friend appears once it is accepted.
		SetUIWhenConnecting(true);
		
		SavedData.AddProcessedFriendRequest(_fid);
		Connector.Instance().PostAcceptFriendRequest(_fid);
		
		Connector.Instance().GetFriendList();
	}
	
	/// <summary>
	/// Rebuilds the request pages from cache, refreshes the count labels and unlocks the UI. The
	/// no-request message is restored, because SetUIWhenConnecting(false) hid it. It then raises
	/// Friend.friendCount and fetches the friend list again.
	/// </summary>
	private void OnFriendConFirmOK()
	{
		// refresh cache friend request and friend request count data
		
		UpdateFriendRequestListFromScratch();	
		UpdateRequestCount();
		
		// update ui
		
		SetUIWhenConnecting(false);
		
		// update no friend message
		
		if(PlayerPrefs.GetInt("friend_request_count")<=0)
		{
			requestMessagePanel.SetActive(true);
			SetMessageHelper(requestMessagePanel, "No_Friend_Request");
		}
		
		// update friend count
		
		Friend.friendCount++;		
		
		ui.OnFriendRequest();
		
		Connector.Instance().GetFriendList();
	}
	
	private void OnFriendConFirmFail(string _error)
	{
		Debug.Log("Failed to Confirm Friend");
		SetUIWhenConnecting(false);
		ui.Dialog(Language.Get("Message"), _error, "OnOK"); 
	}
	
	/**
	 * @brief deny friend request
	 * @param	_fid	friend's request id
	 */
	private void DenyFriendRequest(string _fid)
	{
		// Same as accepting, but without refreshing the friend list; the result arrives in
		// OnFriendDenyOK or OnFriendDenyFail.
		SetUIWhenConnecting(true);
		
		SavedData.AddProcessedFriendRequest(_fid);
		Connector.Instance().PostDenyFriendRequest(_fid);
	}
	
	private void OnFriendDenyOK()
	{
		// refresh cache friend request and friend request count data
		
		UpdateFriendRequestListFromScratch();
		
		// update ui
		
		SetUIWhenConnecting(false);
		
		// update no friend message
		
		if(PlayerPrefs.GetInt("friend_request_count")<=0)
		{		
			requestMessagePanel.SetActive(true);
			SetMessageHelper(requestMessagePanel, "No_Friend_Request");
		}
		
		UpdateRequestCount();
		
		ui.OnFriendRequest();	
	}
	
	private void OnFriendDenyFail(string _error)
	{
		Debug.Log("Failed to Deny Friend");
		SetUIWhenConnecting(false);
		ui.Dialog(Language.Get("Message"), _error, "OnOK"); 
	}
	#endregion
	#endregion

	#region friend code
	/**
	 * @brief find friend
	 * @param	_friendCode	friend code
	 */
	private void FindFriend(string _friendCode)
	{
		// An empty code is ignored; otherwise the search is sent 0.5 seconds later through Invoke,
		// which finds SearchFriendHelper by its method name, so renaming that method breaks the
		// call.
		if(_friendCode==string.Empty) return;
		
		ui.OnConnecting();
		strFriendCode = _friendCode;
		Invoke("SearchFriendHelper",0.5f);
	}
	
	private void SearchFriendHelper()
	{
		// Its result comes back through OnFriendFound or OnFindFriendFail.
		Connector.Instance().SearchFriend(strFriendCode);
	}

	private void OnFindFriendFail(string _error)
	{
		ui.Dialog(Language.Get("Message"), _error, "OnOK");
	}
	
	/**
	 * @brief add friend
	 * @param	_friendCode	friend code
	 */
	private void AddFriend(string _friendCode)
	{
		// Its result comes back through OnFriendRequestAdded or OnAddFriendFail.
		Connector.Instance().AddFriendRequest(_friendCode);
	}
	
	private void OnAddFriendOK(string _id, string _name)
	{
	}
	
	private void OnAddFriendFail(string _error)
	{
		ui.Dialog(Language.Get("Message"), _error, "OnOK");
	}
	
	private void OnFriendFound(string _id, string _name, string _level, Boomlagoon.JSON.JSONObject _friend)
	{
		// uiFriendCode must already be set, either in the inspector or by FindUIFriendCode.
		uiFriendCode.OnFriendFound(_id, _name, _level, _friend);
	}
	
	/**
	 * @brief find ui friend code
	 */
	private void FindUIFriendCode()
	{
		// Looked up by tag only while the field is null.
		if(uiFriendCode==null)
		{
			GameObject _friendCodeObject = GameObject.FindWithTag("FriendCodeController");
			if(_friendCodeObject!=null)
			{
				uiFriendCode = _friendCodeObject.GetComponent<UIFriendCode>();
			}
		}
	}
	
	private void OnFriendRequestAdded(string _id, string _name)
	{
		// Forwards the added request to the friend code UI, which also needs uiFriendCode to be
		// set.
		uiFriendCode.OnFriendRequestAdded(_id, _name);
	}
	#endregion
}
