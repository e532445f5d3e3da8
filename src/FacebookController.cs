/*
 * Wraps the Prime31 Facebook plugin for Android: it logs in with read permissions, fetches the
 * player's id, name and picture URL, loads friends and incoming app requests into static tables,
 * and downloads profile pictures into materials for UITexture widgets. Plugin events are
 * subscribed in OnEnable; the session and reauthorization handlers call RequestMyInfo, whose reply
 * sets loginDone and raises onLoginOK. Picture fetches for widgets run one at a time: while one
 * runs, new jobs wait in iconTextures, and FixedUpdate starts the next once the previous has
 * finished and login is done. QueryHeartRequest needs fbFriends filled by QueryFriends first,
 * because requests from senders missing there are deleted. A small Finger data class follows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// Most state is static, so every instance shares the lists, tables and login flags; only the
/// permission and picture-fetch flags are per instance.
/// </summary>
public class FacebookController : MonoBehaviour
{
	#region fields
    /// <summary>
    /// Rebuilt by QueryHeartRequestReply, holding at most one type "2" and one type "3" request per
    /// sender.
    /// </summary>
    public static List<AppRequest> appRequests = new List<AppRequest>();
    /// <summary>
    /// Maps a friend id string to an FBFriend, rebuilt on each successful QueryFriendsReply.
    /// </summary>
    public static Hashtable fbFriends = new Hashtable();
    /// <summary>
    /// Used as a set of sender ids (value is always 1) so only the first type "2" request per
    /// sender is kept.
    /// </summary>
    public static Hashtable heartRequests = new Hashtable();
    /// <summary>
    /// Same as heartRequests, but for type "3" requests.
    /// </summary>
    public static Hashtable heartReturns = new Hashtable();
	/// <summary>
	/// Keyed by picture URL; fetchImage applies an entry here instead of downloading again, and
	/// writes here only when storeTexture is true.
	/// </summary>
	public static Hashtable iconMaterials = new Hashtable();
	/// <summary>
	/// Keyed by picture URL like iconMaterials; fetchImage writes here when storeTexture is false
	/// and never reads it back.
	/// </summary>
	public static Hashtable iconMaterialsTemp = new Hashtable();
	
	public static bool initDone = false;
	
	public static string facebookName = string.Empty;
	public static string facebookId = string.Empty;
	public static string facebookIcon = string.Empty;
	/// <summary>
	/// Set by a successful profile reply or PretendLoginOk and cleared by FBLogout; gates the
	/// request dialogs and the FixedUpdate queue.
	/// </summary>
	public static bool loginDone = false;
	/// <summary>
	/// Stays true from FBLogin until a session or failure callback, so repeated FBLogin calls
	/// meanwhile do nothing.
	/// </summary>
	public static bool loggingIn = false;
    private static bool requestingPermission = false;
    private static bool requestingPermissionCompleted = false;
	public bool hasPublishPermission;
	public bool hasPublishActions;
	/// <summary>
	/// True while the "me" graph request is outstanding, so a second success callback does not
	/// start another one.
	/// </summary>
	public bool myInfoProceeding = false;
	/// <summary>
	/// Starts false and is set true only when fetchImage ends, so queued jobs wait until at least
	/// one fetch has completed.
	/// </summary>
	public bool fetchingImageFinished = false;
	private bool fetchingImageToMaterial = false;
	private bool fetchingImage = false;
	/// <summary>
	/// FIFO queue of pending fetchImage jobs: fetchRequestImage appends, FixedUpdate removes index
	/// 0.
	/// </summary>
	public static List<IconTexturePair> iconTextures = new List<IconTexturePair>();
	#endregion

    //=================================================
	#region event
	public static event System.Action<string, string, string> onLoginOK;
	public static event System.Action onLoginFail;
    public static event System.Action onQueryFriendsFinished;
    public static event System.Action onQueryFriendsFailed;
    public static event System.Action onQueryHeartRequestFinished;
    public static event System.Action onQueryHeartRequestFailed;
	
	public static event System.Action onFetchImageToMaterialFinished;
	public static event System.Action onFetchImageFinished;
	#endregion
	
	#region Messages
	/// <summary>
	/// Each handler added here is removed in OnDisable, so the static plugin events do not keep
	/// calling a disabled object.
	/// </summary>
	void OnEnable()
	{
		FacebookManager.sessionOpenedEvent += OnFacebookLoginSucceeded;
		FacebookManager.loginFailedEvent += OnFacebookLoginFailed;
		FacebookManager.dialogCompletedWithUrlEvent += OnFacebookDialogCompletedWithUrl;
		FacebookManager.dialogFailedEvent += OnFacebookDialogDidntComplete;
        FacebookManager.reauthorizationSucceededEvent += OnReauthorizationSucceeded;
        FacebookManager.reauthorizationFailedEvent += OnReauthorizationFailed;
	}

	void OnDisable()
	{
		FacebookManager.sessionOpenedEvent -= OnFacebookLoginSucceeded;
		FacebookManager.loginFailedEvent -= OnFacebookLoginFailed;
		FacebookManager.dialogCompletedWithUrlEvent -= OnFacebookDialogCompletedWithUrl;
		FacebookManager.dialogFailedEvent -= OnFacebookDialogDidntComplete;
        FacebookManager.reauthorizationSucceededEvent -= OnReauthorizationSucceeded;
        FacebookManager.reauthorizationFailedEvent -= OnReauthorizationFailed;
	}
	
	void Start(){
       
	}
	
	void FixedUpdate()
	{
		// All three conditions must hold; jobs queued before login completes stay queued.
		if(loginDone && fetchingImageFinished && iconTextures.Count > 0)
		{
			lock(iconTextures)
			{
				// Cleared before the coroutine starts so the next FixedUpdate cannot start a
				// second job before this one runs.
				fetchingImageFinished = false;
				
				string[] iconPaths = iconTextures[0].iconPaths;
				GameObject[] textures = iconTextures[0].textureObjects;
				bool storeTexture = iconTextures[0].storeTexture;
				string shader = iconTextures[0].shader;
				// The head is removed before starting, so the same job is never run twice.
				iconTextures.RemoveAt(0);
				StartCoroutine(fetchImage(iconPaths,textures,storeTexture,shader));
				
			}
			
		}
	}
	#endregion

	#region public method
	public void FBLogin()
	{
        initDone = true;
        
		if(!loggingIn)
		{
			Debug.Log ("FacebookAndroid.init()");
			loggingIn = true;
			FacebookAndroid.init(true);

			// Only "user_friends" is requested here; the answer comes back through
			// sessionOpenedEvent or loginFailedEvent.
			string[] permissions = {"user_friends"};
			Debug.Log("loginWithReadPermissions");
			FacebookAndroid.loginWithReadPermissions( permissions );
		}
	}

	void OnFacebookLoginOKAsync()
	{
		loginDone = true;
		PretendLoginOk();
	}

	public void FBLogout()
	{
		// Only loginDone is reset; facebookId, facebookName and facebookIcon keep their last
		// values.
		FacebookAndroid.logout();
        loginDone = false;
	}

	#region notification
	void OnFacebookDialogCompletedWithUrl( string url )
	{
		Debug.Log( "facebookDialogCompletedWithUrl: " + url );						
	}

	void OnFacebookDialogDidntComplete( P31Error _error )
	{
		Debug.Log( "OnFacebookDialogDidntComplete: " + _error.message );
	}

    void OnFacebookLoginSucceeded()
    {
        Debug.Log("OnFacebookLoginSucceeded");
		loggingIn = false;
        requestingPermission = false;
        requestingPermissionCompleted = true;
        // Login completes only after the profile reply, not when the session opens.
        if (!myInfoProceeding && !loginDone)
        {
            RequestMyInfo();
        }
    }

    void RequestPerMission()
    {
        Debug.Log("RequestPerMission");
        requestingPermission = true;
        string[] permissions = { "user_games_activity"};
        // The outcome arrives through the reauthorization events handled below.
        FacebookAndroid.reauthorizeWithPublishPermissions(permissions, FacebookSessionDefaultAudience.ONLY_ME);
    }
	
	void OnFacebookLoginFailed( P31Error error )
	{
        loggingIn = false;
		Debug.Log( "OnFacebookLoginFailed: " + error.message );
		if(onLoginFail != null)
			onLoginFail();
	}
	
	void OnReauthorizationSucceeded()
	{
		Debug.Log( "OnReauthorizationSucceeded" );		
		loggingIn = false;
		requestingPermission = false;
        requestingPermissionCompleted = true;
        if (!myInfoProceeding && !loginDone)
        {
            RequestMyInfo();
        }
	}
	
	void OnReauthorizationFailed( P31Error error )
	{
        requestingPermission = false;
		Debug.Log( "OnReauthorizationFailed: " + error.message );
        // Even after a refused publish permission the profile is still fetched, so login completes
        // with read permissions only.
        if (!myInfoProceeding && !loginDone)
        {
            RequestMyInfo();
        }
	}
	
	void RequestMyInfo()
	{
        myInfoProceeding = true;
        Debug.Log("Before RequestMyInfo");
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("fields", "id,name,picture");
        // The callback gets an error string or the parsed response, which is read as nested
        // dictionaries below.
        Facebook.instance.graphRequest("me", HTTPVerb.GET, parameters, (error, obj) =>
		{	
            Debug.Log("after RequestMyInfo");
            myInfoProceeding = false;
			
            // On error or a null result onLoginFail is raised and loginDone stays false.
            if (error != null)
			{	
				Debug.Log( "RequestMy info Error: " + error );	
				if(onLoginFail != null)
					onLoginFail();	
                return;
			}
            if (obj == null)
            {
                Debug.Log("obj == null");
                if(onLoginFail != null)
					onLoginFail();
                return;
            }
			// Keys missing from the reply leave the earlier static values untouched; with no
			// "picture" key facebookIcon keeps its previous value, empty at first.
			Dictionary<string, object> obj_dict = obj as Dictionary<string, object>;
			if(obj_dict.ContainsKey("id"))
				facebookId = obj_dict["id"].ToString();
			if(obj_dict.ContainsKey("name"))
				facebookName = obj_dict["name"].ToString ();
			if(obj_dict.ContainsKey("picture"))
			{
				//picture =>data=>url
				Dictionary<string, object> picture_dict = obj_dict["picture"] as Dictionary<string, object>;
				
				if(picture_dict.ContainsKey("data"))
				{
					Dictionary<string, object> data_dict = picture_dict["data"] as Dictionary<string, object>;
					
					if(data_dict.ContainsKey("url"))
						facebookIcon = data_dict["url"].ToString();
						
					Debug.Log(facebookIcon);
				}
			}
			loginDone = true;
            // Stores 1 under "FacebookLogin" in PlayerPrefs; this class does not read it back.
            PlayerPrefs.SetInt("FacebookLogin", 1);
			if(onLoginOK != null)
				onLoginOK(facebookId,facebookName,facebookIcon);


        });
	}
	#endregion			
	/// <summary>
	/// Marks login as done and raises onLoginOK with a fixed id, a fixed name and an empty picture
	/// URL, without any network call.
	/// </summary>
	public void PretendLoginOk()
	{
		loginDone = true;
		PlayerPrefs.SetInt("FacebookLogin", 1);
		if(onLoginOK != null)
			onLoginOK("1000000000000001","Sample Player",string.Empty);
	}

	#endregion

    //=================================================
	#region friends
    public void QueryFriends()
    {
		Debug.Log ("QueryFriends");
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // The picture.type(small) field makes each friend's picture come back as picture, data,
        // url; "installed" is requested but not read in the reply.
        parameters.Add("fields", "installed,name,picture.type(small)");
        Facebook.instance.graphRequest("me/friends", HTTPVerb.GET, parameters, QueryFriendsReply);
    }

    void QueryFriendsReply(string error, object result)
    {
        Debug.Log("QueryFriendsReply");
        Debug.Log(error);
        Utils.logObject(result);

        // Any non-dictionary result counts as failure; the error string is only logged.
        Dictionary<string, object> dict = result as Dictionary<string, object>;

        if (dict != null)
        {
            // Each entry is cast directly, so the reply is expected to carry data and, per friend,
            // id, name and picture keys.
            List<object> data = (List<object>)dict["data"];

            // Cleared only after a dictionary reply, so a failed query keeps the previous friend
            // table.
            fbFriends.Clear();
            for (int i = 0; i < data.Count; ++i)
            {
                string id = (string)(((Dictionary<string, object>)data[i])["id"]);
                string name = (string)(((Dictionary<string, object>)data[i])["name"]);
				string pic = string.Empty;
				
				Dictionary<string, object> picture_dict = ((Dictionary<string, object>)data[i])["picture"] as Dictionary<string, object>;
				if(picture_dict.ContainsKey("data"))
				{
					Dictionary<string, object> data_dict = picture_dict["data"] as Dictionary<string, object>;
					if(data_dict.ContainsKey("url"))
						pic = data_dict["url"].ToString();
				}				
                // Indexer assignment, so a repeated id overwrites its entry instead of throwing.
                fbFriends[id] = new FBFriend(id, name, pic);
            }
			Debug.Log(string.Format("QueryFriendsReply: friend Count: {0}", fbFriends.Count));
            if(onQueryFriendsFinished != null)
                onQueryFriendsFinished();

        }
        else
        {
            if (onQueryFriendsFailed != null)
                onQueryFriendsFailed();
        }
    }
	#endregion

    //=================================================
	#region app request

	void OnFacebookRequestDialog()
	{
		if( loginDone )
		{
			Debug.Log( "OnFacebookRequestDialog" );			
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("title", Language.Get("FB_Request_title"));
            dict.Add("message", Language.Get("FB_Request_message"));
            // The data value tags the request type; QueryHeartRequestReply keeps only "2" and "3",
            // so type "1" requests are deleted when read.
            dict.Add("data", "1");
            FacebookAndroid.showDialog("apprequests", dict);
		}
		else
		{
			FBLogin();
		}
	}

	/// <summary>
	/// Starts a fetch at once if none is running; otherwise the job is queued and FixedUpdate
	/// starts it later.
	/// </summary>
	public void fetchRequestImage(string[] _facebookIcons,GameObject[] _textures,bool _storeTexture = false,string _shader = "Unlit/Texture")
	{
		if(!fetchingImage)
		{
			StartCoroutine(fetchImage(_facebookIcons,_textures,_storeTexture,_shader));
			
		}
		else
		{
			lock(iconTextures)
			{
				iconTextures.Add(new IconTexturePair(_facebookIcons,_textures,_storeTexture,_shader));
			}
		}
	}
	
	public void fetchImageToMaterial(string[] _facebookIcons,Hashtable _materials,string _shader = "Unlit/Texture")
	{
		// While a material fetch runs, further calls are dropped rather than queued.
		if(!fetchingImageToMaterial)
		{
			StartCoroutine(fetchImageToMaterialAsync(_facebookIcons,_materials,_shader));	
		}
	}
	IEnumerator fetchImageToMaterialAsync(string[] _facebookIcons,Hashtable _materials,string _shader = "Unlit/Texture")
	{
		fetchingImageToMaterial = true;
		
		
		for(int index=0;index<_facebookIcons.Length;index++)
		{
			// Null, empty and one fixed URL are skipped and get no material entry.
			if(_facebookIcons[index] != null && _facebookIcons[index]!= null && _facebookIcons[index] != string.Empty && _facebookIcons[index] != "https://fbcdn-profile-a.akamaihd.net/static-ak/rsrc.php/v2/y9/r/IB7NOFmPw2a.gif")
			{
				Debug.Log(_facebookIcons[index]);
				WWW www = new WWW(_facebookIcons[index]);
				yield return www;
						
				if(www.error == null && _facebookIcons[index] != null && _facebookIcons[index] != "https://fbcdn-profile-a.akamaihd.net/static-ak/rsrc.php/v2/y9/r/IB7NOFmPw2a.gif" )
				{
					// An existing material for the URL is reused, so anything already holding it
					// sees the new texture.
					Material _m = (Material)_materials[_facebookIcons[index]];	

					if(_m == null)
					{
						_m = new Material(Shader.Find(_shader));
					}
					_m.mainTexture = www.texture;
					_materials[_facebookIcons[index]] = _m;				
				}
				else
				{
					Debug.Log("Error attempting to load profile image: " + www.error);
					Material _m = (Material)_materials[_facebookIcons[index]];	
					if(_m == null)
					{
						_m = new Material(Shader.Find(_shader));
					}
					
					_m.mainTexture = GameObjectPro.LoadTexture ("10_Gui/Texture/FriendImage/profile_pic_default");
					_materials[_facebookIcons[index]] = _m;					
				}
			}
		}

		// The "default" entry is always written after the loop, even for an empty URL array.
		Material _md = new Material(Shader.Find(_shader));
        _md.mainTexture = GameObjectPro.LoadTexture("10_Gui/Texture/FriendImage/profile_pic_default");
		_materials["default"] = _md;

		if(onFetchImageToMaterialFinished != null)
			onFetchImageToMaterialFinished();
		
		// Waits one fixed step after raising the event before clearing the flag, so calls to
		// fetchImageToMaterial made by event handlers are dropped.
		yield return new WaitForFixedUpdate();
		
		fetchingImageToMaterial = false;

	}
		IEnumerator fetchImage(string[] _facebookIcons,GameObject[] _textures,bool _storeTexture,string _shader = "Unlit/Texture")
	{
		fetchingImageFinished = false;
		fetchingImage = true;

		// Runs over the shorter of the two arrays; with 5 URLs and 3 objects only indices 0 to 2
		// are handled.
		for(int index=0;index<_facebookIcons.Length && index < _textures.Length;index++)
		{
			// A material already cached in iconMaterials is applied with no download and the
			// object stays active.
			if(_textures[index] != null && _facebookIcons[index] != null && _facebookIcons[index] != string.Empty && iconMaterials[_facebookIcons[index]] != null)
			{
				_textures[index].GetComponent<UITexture>().material = (Material)iconMaterials[_facebookIcons[index]];	
			}
			else
			{
				// The object is hidden during the download and shown again at the end of this
				// iteration.
				if(_textures[index] != null)
					_textures[index].SetActive(false);				
				
				if(_facebookIcons[index] != null && _facebookIcons[index]!= null && _facebookIcons[index] != string.Empty && _facebookIcons[index] != "https://fbcdn-profile-a.akamaihd.net/static-ak/rsrc.php/v2/y9/r/IB7NOFmPw2a.gif")
				{
					Debug.Log(_facebookIcons[index]);
					WWW www = new WWW(_facebookIcons[index]);
					yield return www;
				
					
					// On error the new material keeps the widget's current texture, and it is
					// still cached under the URL.
					if(www.error != null || _facebookIcons[index] == "https://fbcdn-profile-a.akamaihd.net/static-ak/rsrc.php/v2/y9/r/IB7NOFmPw2a.gif" )
					{
						Debug.Log("Error attempting to load profile image: " + www.error);
						if(_textures[index] != null)
						{
							Material _m = new Material(Shader.Find(_shader));
							_m.mainTexture = _textures[index].GetComponent<UITexture>().material.mainTexture;
							_textures[index].GetComponent<UITexture>().material = _m;	
							_textures[index].GetComponent<UITexture>().MarkAsChanged();	
							if(_storeTexture)
							{
								// Once cached here, later calls with the same URL hit the branch
								// above and skip the download.
								iconMaterials[_facebookIcons[index]] = _m;	
							}
							else
							{
								iconMaterialsTemp[_facebookIcons[index]] = _m;
							}
						}
					}
					else
					{
						
						if(_textures[index] != null)
						{
							Material _m = new Material(Shader.Find(_shader));
							_m.mainTexture = www.texture;	
							_textures[index].GetComponent<UITexture>().material = _m;	
							_textures[index].GetComponent<UITexture>().MarkAsChanged();	
							if(_storeTexture)
							{
								iconMaterials[_facebookIcons[index]] = _m;	
							}
							else
							{
								iconMaterialsTemp[_facebookIcons[index]] = _m;	
							}
							
						}
						// Waits one fixed step after each successful download.
						yield return new WaitForFixedUpdate();
						
					}
				}
				else
				{
					// For null, empty or the fixed URL the default texture is applied and nothing
					// is cached.
					if(_textures[index] != null)
					{
						Material _m = new Material(Shader.Find(_shader));
						_m.mainTexture = GameObjectPro.LoadTexture ("10_Gui/Texture/FriendImage/profile_pic_default");
						_textures[index].GetComponent<UITexture>().material = _m;	
						_textures[index].GetComponent<UITexture>().MarkAsChanged();	
					}
				}
				if(_textures[index] != null)
					_textures[index].SetActive(true);	
			}
		}
		
		// Clearing fetchingImage lets the next fetchRequestImage start at once; setting
		// fetchingImageFinished lets FixedUpdate start the next queued job.
		fetchingImage = false;
		fetchingImageFinished = true;
	}
	
	void OnSendHeartRequest()
	{
        if (loginDone)
        {
            Debug.Log("OnFacebookRequestDialog");
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("title", Language.Get("FB_APP_REQUEST_HEART"));
            dict.Add("message", Language.Get("FB_APP_REQUEST_HEART_MESSAGE"));
            // Type "2" marks a heart request, counted in heartRequests when read back.
            dict.Add("data", "2");
            FacebookAndroid.showDialog("apprequests", dict);
        }
        else
        {
            FBLogin();
        }
	}

    public void QueryHeartRequest()
    {
        Debug.Log("QueryHeartRequest");
        // Reads the user's pending app requests; no parameters are sent.
        Facebook.instance.graphRequest("me/apprequests", HTTPVerb.GET, null, QueryHeartRequestReply);
    }

    void QueryHeartRequestReply(string error, object result)
    {
        Debug.Log("QueryHeartRequestReply");
        Debug.Log(error);
        Utils.logObject(result);

        Dictionary<string, object> dict = result as Dictionary<string, object>;

        if (dict != null)
        {
            // All three collections are cleared only after a dictionary reply; on failure they
            // keep their old contents.
            appRequests.Clear();
            heartRequests.Clear();
            heartReturns.Clear();
            List<object> data = (List<object>)dict["data"];

            for (int i = 0; i < data.Count; ++i)
            {
                Debug.Log("1");
                Dictionary<string, object> to = ((Dictionary<string, object>)data[i])["to"] as Dictionary<string, object>;
                Debug.Log("2");
                Dictionary<string, object> from = ((Dictionary<string, object>)data[i])["from"] as Dictionary<string, object>;
                Debug.Log("3");
                string senderId = (string)from["id"];
                Debug.Log("4");
                string id = (string)(((Dictionary<string, object>)data[i])["id"]);
                Debug.Log("5");
                string type = (string)(((Dictionary<string, object>)data[i])["data"]);
                // The sender must be in fbFriends, so QueryFriends must have completed; an unknown
                // sender's request is deleted.
                FBFriend friend = (FBFriend)fbFriends[senderId];

				// && binds tighter than ||, so a request is kept if it is the first "2" or the
				// first "3" from a known friend. Example: sender A sends "2", "2", "3": the first
				// "2" and the "3" are kept, the second "2" is deleted.
				if(friend != null && (type == "2" && !heartRequests.ContainsKey(senderId) || type == "3" && !heartReturns.ContainsKey(senderId)))
                {
                    if (type == "2")
                        heartRequests[senderId] = 1;
                    else
                        heartReturns[senderId] = 1;
                    AppRequest appRequest = new AppRequest(senderId, id, type, friend.name, friend.pic);
                    appRequests.Add(appRequest);
                }
                else
                {
                    // Deletes on the server everything not kept, including duplicates and types
                    // other than "2" and "3".
                    DeleteRequest(id);
                }
            }
			Debug.Log(string.Format("AppRequest count {0}", appRequests.Count));
            if (onQueryHeartRequestFinished != null)
                onQueryHeartRequestFinished();

        }
        else
        {
            if (onQueryHeartRequestFailed != null)
                onQueryHeartRequestFailed();
        }
    }

    /// <summary>
    /// Opens a request dialog addressed to one user id with type "3", which the receiver's
    /// QueryHeartRequestReply counts in heartReturns.
    /// </summary>
    public void SendLife(string _uid)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add("title", "Demon Blitz! - Some AP to you");
        dict.Add("message", "I have sent you some action points (AP). Just open Demon Blitz! to accept it.");
        dict.Add("to", _uid);
        dict.Add("data", "3");
        FacebookAndroid.showDialog("apprequests", dict);
    }

    public void DeleteRequest(string _requestId)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // Sends DELETE on the request id; success is only logged and failures are ignored.
        Facebook.instance.graphRequest(_requestId, HTTPVerb.DELETE, parameters, (error, obj) =>
        {
            if (error != null)
            {
                return;
            }
            if (obj == null)
            {
                return;
            }
            Debug.Log("AppRequest Removed: " + _requestId);
        });

		
	}

	#endregion


}

#region class define
/// <summary>
/// Holds a touch, the colliders tied to it and a moved flag; no behaviour is defined here.
/// </summary>
public class Finger 
{
	public Touch touch;
	public ArrayList colliders=new ArrayList();
	public bool moved;
}
#endregion
