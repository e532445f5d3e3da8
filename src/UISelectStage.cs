/*
 * Drives the stage-select screen: it pages stage buttons by theme, marks them locked, unlocked and
 * starred from SavedData, picks a stage (or a random event stage when the theme is negative), and
 * shows the global and friend rankings that Connector sends back after GetRank. Starting a level
 * runs OnLoadOpponent, then OnLoadLevel, which pays AP or CP. If payment fails a refill dialog
 * opens, and the StoreManager success events resume the load with the kept currentOpponent.
 * LoadLevel then waits, shows the loading UI and an interstitial, and loads the battle scene. In
 * the editor, Update can fill the widget arrays from child objects by name and sort them by screen
 * position.
 */
using System;
using System.Collections;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// ExecuteInEditMode makes Update and Start run in the editor too, which is why the
/// LoadSceneController lookup in Start is guarded by Application.isPlaying.
/// </summary>
[ExecuteInEditMode]
public class UISelectStage : GameObjectPro {
	/// <summary>
	/// Raised in OnLoadLevel after AP is paid for a normal stage; it is not raised on the CP path.
	/// </summary>
	public static event Action onDeductHeart;
	/// <summary>
	/// Raised in OnRefillOK after AP is recharged and before the refilled AP is spent.
	/// </summary>
	public static event Action onRefillHeart;
	/// <summary>
	/// Editor-only trigger: setting it makes the next edit-mode Update rebuild the widget arrays
	/// and clear the flag again.
	/// </summary>
	public bool assignNow;
	public GameObject buttonRoot;
	public UIMyButton[] buttons;
	public GameObject globalRoot;
	public GameObject friendRoot;
	public UILabel[] labelGlobalNames;
	public UILabel[] labelFriendNames;
	public UILabel[] labelGlobalScores;
	public UILabel[] labelFriendScores;
	public UILabel[] labelGlobalRanks;
	public UILabel[] labelFriendRanks;
	public UITexture[] iconGlobal;
	public UITexture[] iconFriends;
	public UITextMulti globalTitle;
	public UITextMulti friendTitle;
	/// <summary>
	/// GameObjects of the icon textures, collected in Start because fetchRequestImage takes
	/// GameObjects as targets.
	/// </summary>
	private GameObject[] iconGlobalObjects;
	private GameObject[] iconFriendObjects;
	public bool[] stageEnabled;
	public string levelName;
	/// <summary>
	/// Absolute index of the stage on the first button of the shown page: the theme times
	/// buttons.Length.
	/// </summary>
	public int currentStageFrom;
	/// <summary>
	/// Kept from OnLoadLevel so that a refill success handler can assign the same opponent after
	/// the refill dialog.
	/// </summary>
	public int currentOpponent;
	public int stageSelected;
	public UIScrollView dragPanel;
	public int waitDragTime = 10;
	public Cutscene cutsceneBeforeLoad;
	public UISelectOpponent uiSelectOpponent;
	public Transform[] cutsceneModelRoots;
	public LoadSceneController loadSceneController;
	public AudioClip jumpSfx, diveSfx;
	public AudioClip unlockSfx;
	public GameObject[] themeButtonsEnable;
	public GameObject[] themeButtonsDisable;
	public UIButton[] theemButtons;
	public UIButtonMessageProp selectOpponentBackButton;
	public UIButton selectStageBackButton;
	public UISprite selectStageBackButtonSprite;
	public GameObject startButton;
	public GameObject startButtonDisable;
	public GameObject startLevelButton;
	public UITextMulti title;
	public GameObject stageButtonRoot;
	/// <summary>
	/// True in the challenge flow, where a random event stage is used, CP is spent instead of AP
	/// and the level name uses the E01 pattern.
	/// </summary>
	public bool eventFlow = false;
	private AudioSource audioSource;
	private TitleSceneManager ui;
	private FacebookController fb;
	/// <summary>
	/// Button effect switched on by PlayUnlockEffects and off one second later by DisableEffect.
	/// </summary>
	private GameObject effectToBeDisabled;

	void OnEnable()
	{
		// Each subscription here has a matching removal in OnDisable. Removing with a new delegate
		// works because delegates for the same method and target compare equal. Both refill
		// failure events share OnRefillFail.
		Connector.onGetStageOK 		+= new Action( OnOpponentDataReceived );
		Connector.onGetStageFail 	+= new Action( OnOpponentDataFailed );
		Connector.onLoginOK			+= new Action<string, string, string, string>(OnLoginOK);
		Connector.onGetRankOK 		+= new Action<int,int>( OnGetRankOK );
		Connector.onFacebookUserFound += new Action<string, string, string>(OnFacebookUserFound);
		
		StoreManager.onRefillOK 	+= new Action( OnRefillOK );
		StoreManager.onRefillFail 	+= new Action<string>( OnRefillFail );
		StoreManager.onRefillCPOK 	+= new Action( OnRefillCPOK );
		StoreManager.onRefillCPFail += new Action<string>( OnRefillFail );
	}
	
	void OnDisable()
	{
		Connector.onGetStageOK 		-= new Action( OnOpponentDataReceived );
		Connector.onGetStageFail 	-= new Action( OnOpponentDataFailed );
		Connector.onLoginOK			-= new Action<string, string, string, string>(OnLoginOK);
		Connector.onGetRankOK 		-= new Action<int, int>( OnGetRankOK );
		Connector.onFacebookUserFound -= new Action<string, string, string>(OnFacebookUserFound);
		
		StoreManager.onRefillOK 	-= new Action( OnRefillOK );
		StoreManager.onRefillFail 	-= new Action<string>( OnRefillFail );
		StoreManager.onRefillCPOK 	-= new Action( OnRefillCPOK );
		StoreManager.onRefillCPFail -= new Action<string>( OnRefillFail );
	}
	
	// Use this for initialization
	void Start() {
		// Draws the buttons with currentStageFrom at its current value; OnStageMenu below sets the
		// page for the current stage and draws them again.
		LoadButtons();
		
		ui = GetComponent<TitleSceneManager>();
		fb = GetComponent<FacebookController>();
		if (Application.isPlaying) {
			loadSceneController = LoadSceneController.GetInstance();
		}
		
		// The theme is the current stage divided by stagesPerTheme, so the screen opens on the
		// page that holds the last played stage.
		OnStageMenu( SavedData.Instance.currentStage / Constant.stagesPerTheme );
		UpdateThemeButton();
		
		audioSource = GetComponent<AudioSource>();
		// Built once here; OnGetRankOK passes these objects to fetchRequestImage as the targets
		// for the icons named in its URL list.
		iconGlobalObjects = new GameObject[iconGlobal.Length];
		for( int i=0 ; i<iconGlobal.Length ; i++ ) {
			iconGlobalObjects[i] = iconGlobal[i].gameObject;
		}

		iconFriendObjects = new GameObject[iconFriends.Length];
		for( int i=0 ; i<iconFriends.Length ; i++ ) {
			iconFriendObjects[i] = iconFriends[i].gameObject;
		}

		// Caches the interstitial that LoadLevel shows just before loading the battle scene.
		ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.HomeScreen);
	}
	
	/// <summary>
	/// The arguments are ignored; the page and theme buttons are redrawn from SavedData as it
	/// stands after login.
	/// </summary>
	void OnLoginOK( string _dummy, string _dummy1, string _dummy2, string _dummy3 ) {
		
		OnStageMenu( SavedData.Instance.currentStage / Constant.stagesPerTheme );
		UpdateThemeButton();
	}
	
	/// <summary>
	/// Same redraw as OnLoginOK; the arguments are ignored.
	/// </summary>
	void OnFacebookUserFound( string _dummy, string _dummy1, string _dummy2 ) {
		OnStageMenu( SavedData.Instance.currentStage / Constant.stagesPerTheme );
		UpdateThemeButton();
	}
	
	/// <summary>
	/// Enables only the first theme, then enables theme (i+1)/stagesPerTheme, clamped to 0..3, for
	/// each of the first 60 stages with a score above 0. Example with stagesPerTheme 5: a score on
	/// stage index 4 gives (4+1)/5 = 1, so clearing the last stage of the first theme opens the
	/// second. The three arrays must be at least as long as themeButtonsEnable and hold at least
	/// four entries.
	/// </summary>
	void UpdateThemeButton() {
		
		for( int i=0 ; i<themeButtonsEnable.Length ; i++ ) {
			themeButtonsEnable[i].SetActive( i == 0 );
			themeButtonsDisable[i].SetActive( i != 0 );
			theemButtons[i].isEnabled = ( i == 0 );
		}
		
		
		for( int i=0 ; i<SavedData.Instance.stageScores.Length ; i++ ) {
			if( i >= 60 ) continue;
			if( SavedData.Instance.stageScores[i] > 0 ) {
				int button = Mathf.Clamp( (i+1) / Constant.stagesPerTheme, 0, 3 );
				themeButtonsEnable[button].SetActive( true );
				themeButtonsDisable[button].SetActive( false );
				theemButtons[button].isEnabled = true;
			}
			
		}
	}
	
	/// <summary>
	/// Shows one button's state for stage currentStageFrom+_bIndex. An unlocked stage that has an
	/// entry in stageStarScores lights effects[1] and star sprite k when the saved score reaches
	/// threshold k-1; thresholds 100, 200, 300 with a score of 250 light two stars. effects[2] is
	/// shown only when locked. labels[0] shows the one-based stage number in two digits (index 8
	/// gives "09"). The AP label is filled in both branches, so stageAps must cover every index
	/// shown.
	/// </summary>
	private void EnableButton( int _bIndex, bool _status ) {
		
		if( _status && (currentStageFrom+_bIndex) < Constant.stageStarScores.Length ) {
			buttons[_bIndex].effects[1].gameObject.SetActive( true );
			buttons[_bIndex].effects[2].gameObject.SetActive( !_status );
			buttons[_bIndex].sprites[1].gameObject.SetActive(
				SavedData.Instance.stageScores[ currentStageFrom+_bIndex ] >= Constant.stageStarScores[ currentStageFrom+_bIndex ][0]
			);
		
			buttons[_bIndex].sprites[2].gameObject.SetActive(
				SavedData.Instance.stageScores[ currentStageFrom+_bIndex ] >= Constant.stageStarScores[ currentStageFrom+_bIndex ][1]
			);
	
			buttons[_bIndex].sprites[3].gameObject.SetActive(
				SavedData.Instance.stageScores[ currentStageFrom+_bIndex ] >= Constant.stageStarScores[ currentStageFrom+_bIndex ][2]
			);
			
			buttons[_bIndex].labels[0].gameObject.SetActive( _status );
			buttons[_bIndex].labels[0].text = string.Format( "{0:00}", currentStageFrom+_bIndex+1);
			buttons[_bIndex].labels[1].text = string.Format( "{0} AP", Constant.stageAps[ currentStageFrom+_bIndex ] );
		} else {
			buttons[_bIndex].effects[1].gameObject.SetActive( false );
			buttons[_bIndex].effects[2].gameObject.SetActive( !_status );
			buttons[_bIndex].sprites[1].gameObject.SetActive( false );
			buttons[_bIndex].sprites[2].gameObject.SetActive( false );
			buttons[_bIndex].sprites[3].gameObject.SetActive( false );
			buttons[_bIndex].labels[0].gameObject.SetActive( _status );
			buttons[_bIndex].labels[1].text = string.Format( "{0} AP", Constant.stageAps[ currentStageFrom+_bIndex ] );
		}
	}
	
	/// <summary>
	/// Coroutine started once the stage has been paid for.
	/// </summary>
	private IEnumerator LoadLevel() {
		Debug.Log("LoadLevel");
		// Hides the start control for the rest of the load.
		startLevelButton.SetActive( false );
		
		SavedData __tank = SavedData.GetInstance( SavedData.tankIndex );
		Debug.Log(SavedData.tankIndex);
		Debug.Log(__tank.friendCode);
		// Stamps the assist time on the saved tank only when that tank carries a friend code.
		if( __tank.friendCode != string.Empty ) {
			__tank.lastAssistTime = DateTime.Now;
			__tank.SaveToDisk();
		}
		
		// The loading UI appears after 1 s, and the interstitial and scene load follow 0.3 s
		// later.
		yield return new WaitForSeconds(1f);
		UILoadingStage();
		yield return new WaitForSeconds(0.3f);
		ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.HomeScreen);
		loadSceneController.LoadScene("BattleBG");
	}
	
	void OnApplicationQuit() {
	}
	
	/// <summary>
	/// A stage counts as unlocked when stageUnlocked is at least its index, so with stageUnlocked 7
	/// stages 0..7 are playable. Each button's commandParam gets the absolute stage index.
	/// </summary>
	void LoadButtons() {
		for( int i=0 ; i<buttons.Length ; i++ ) {
			EnableButton( i, SavedData.Instance.stageUnlocked >= (currentStageFrom+i) );
			buttons[i].GetComponent<UIButtonMessageProp>().commandParam = (currentStageFrom+i);
		}
	}
	
	/// <summary>
	/// A theme of 0 or more shows that page; a negative theme enters the challenge flow. The theme
	/// is also stored as the commandParam of selectOpponentBackButton.
	/// </summary>
	void OnStageMenu( int _theme ) {
		
		selectOpponentBackButton.commandParam = _theme;
		if( _theme >= 0 ) {
			eventFlow = false;
			
			stageButtonRoot.SetActive( true );
			
			title.SetKey( "SelectStage" );
			
			currentStageFrom = _theme * buttons.Length;
			
			LoadButtons();
			
			Debug.Log( "current stage" + SavedData.Instance.currentStage );
			// Keeps the current stage if it lies on this page and otherwise selects the page's
			// first stage. Example with 5 buttons and stagesPerTheme 5: theme 2 covers 10..14, so
			// current stage 12 stays selected, while current stage 3 selects 10.
			int __stage = SavedData.Instance.currentStage >= currentStageFrom && SavedData.Instance.currentStage < currentStageFrom + Constant.stagesPerTheme ? SavedData.Instance.currentStage : currentStageFrom;
			OnSelectStage( __stage );
			
			UIPanel __panel = dragPanel.GetComponent<UIPanel>();
			// Scrolls one third of the clip width for each step of the stage's offset within its
			// theme: a clip width of 900 and an offset of 2 give x = -600.
			float __pos = -__panel.clipRange.z * (__stage % Constant.stagesPerTheme) / 3.0f;
			StartCoroutine( MoveDragPanel( __pos ) );
			
			// The unlock flag is cleared so the effect plays once per unlock; it starts after a 1
			// s delay.
			if( SavedData.isStageUnlocked ) {
				SavedData.isStageUnlocked = false;
				Invoke( "PlayUnlockEffects", 1f );
			}
		} else {
			
			eventFlow = true;
			// Picks a random entry of eventStages; Random.Range with ints excludes its upper
			// bound.
			int __index = Mathf.Clamp( UnityEngine.Random.Range(0, SavedData.eventStages.Count), 0, SavedData.eventStages.Count - 1 );
			Debug.Log(__index);
			stageSelected = SavedData.eventStages[__index];
			OnSelectStage( stageSelected );
			Debug.Log(stageSelected);
			title.SetKey( "Challenge" );
			
			stageButtonRoot.SetActive(false);
		}
	}
	
	/// <summary>
	/// Plays the unlock sound only when the SFX preference is 1 (the default), then lights
	/// effects[0] on the button at the current stage's slot within the page and schedules
	/// DisableEffect for 1 s later.
	/// </summary>
	private void PlayUnlockEffects() {
		var __sfxOn = PlayerPrefs.GetInt( "SFX", 1 ) == 1;
		if( __sfxOn ) {
			AudioSource.PlayClipAtPoint( unlockSfx, Vector3.zero );
		}
		buttons[SavedData.Instance.currentStage % Constant.stagesPerTheme].effects[0].SetActive( true );
		effectToBeDisabled = buttons[SavedData.Instance.currentStage % Constant.stagesPerTheme].effects[0];
		Invoke( "DisableEffect", 1f );	
	}
	
	private void DisableEffect() {
		if( effectToBeDisabled != null ) effectToBeDisabled.SetActive( false );
	}
	
	/// <summary>
	/// Stages from 60 up are not gated by stageUnlocked. Below 60 the start button shows only up to
	/// stageUnlocked and the disabled one shows otherwise, so exactly one of the two is visible.
	/// </summary>
	private void OnSelectStage( int _stage ) {
		startButton.SetActive( ( _stage >= 60 ) || !( _stage > SavedData.Instance.stageUnlocked ) );
		startButtonDisable.SetActive( _stage < 60 && ( _stage > SavedData.Instance.stageUnlocked ) );
		stageSelected = _stage;
		// The highlight goes to the slot of the stage's position within its theme.
		int __stage = stageSelected % Constant.stagesPerTheme;
		for( int i=0 ; i<buttons.Length ; i++ ) {
			buttons[i].sprites[0].gameObject.SetActive( i == __stage );
		}
		
		// Rows are blanked first, so a stage without rank data shows empty names and "-" scores.
		// Each of these arrays needs at least ten entries.
		for( int i=0 ; i<10 ; i++ ) {
			labelGlobalNames[i].text = string.Empty;
			labelGlobalScores[i].text = "-";
			
			labelFriendNames[i].text = string.Empty;
			labelFriendScores[i].text = "-";
		}
		
		// Ranks are requested only for a reachable stage or in the challenge flow, and only when
		// logged in; the reply comes through OnGetRankOK.
		if( SavedData.Instance.stageUnlocked >= _stage || eventFlow ) {
			if( Game.Instance.loggedIn ) {
				Connector.Instance().GetRank( _stage );
			}
		} else {
		}
	}
	
	/// <summary>
	/// Short delay before the spring starts; the target keeps y at 97 and z at 0.
	/// </summary>
	IEnumerator MoveDragPanel( float _x ) {
		yield return new WaitForSeconds(0.1f);
		SpringPanel.Begin( dragPanel.gameObject, new Vector3( _x, 97, 0 ), 100 );
	}
	
	/// <summary>
	/// Fixes the chosen stage in SavedData and sets up its level name and reward pool before
	/// opening opponent selection.
	/// </summary>
	void OnLoadOpponent() {
		Debug.Log(PlayerPrefs.GetInt("Tutorial1", 0));
		Debug.Log("OnLoadOpponent");
		SavedData.Instance.currentStage = stageSelected;
		SavedData.Instance.isRevengeStage = false;
		
		if (!eventFlow) {
			// One-based, two-digit name: stage index 4 gives "B01_05".
			levelName = string.Format( "B01_{0:00}", stageSelected+1 );
		} else {
			// Event indices are offset by 99: stage 100 gives "E01_01".
			levelName = string.Format( "E01_{0:00}", stageSelected-99 );
		}
		
		// Copies the stage's possible rewards into ObscuredInt values, then draws one random
		// reward for the stage.
		SavedData.currentStageRewardList = new ObscuredInt[ Constant.possibleStageRewards[stageSelected].Length ];
		for( int i=0 ; i<Constant.possibleStageRewards[stageSelected].Length ; i++ )
			SavedData.currentStageRewardList[i] = Constant.possibleStageRewards[stageSelected][i];
		SavedData.currentStageReward = Constant.RandomStageReward( stageSelected );
		
		ui.OnSelectOpponent();
	}
	
	/// <summary>
	/// Writes the revenge state to SavedData, shows the wait screen and then calls the server; the
	/// reply arrives through onGetStageOK or onGetStageFail.
	/// </summary>
	public void OnLoadRevenge( int _stage, int _opponentId, int _messageId ) {
		stageSelected = _stage;
		SavedData.Instance.currentStage = stageSelected;
		SavedData.Instance.currentRevengeOpponent = _opponentId;
		SavedData.Instance.currentMessageId = _messageId;
		SavedData.Instance.isRevengeStage = true;
		
		levelName = string.Format( "B01_{0:00}",
			stageSelected + 1
		);
		
		ui.OnWait();
		Connector.Instance().GetRevengeStageResult();
	}
	
	void OnOpponentDataReceived() {
		ui.OnSelectOpponent();
	}
	
	/// <summary>
	/// On failure the menu returns to the message menu for revenge stages and to the main menu
	/// otherwise, then a network error dialog appears whose button calls OnOK.
	/// </summary>
	void OnOpponentDataFailed() {
		if( SavedData.Instance.isRevengeStage ) {
			ui.lastMenu = MenuType.MessageMenu;
		} else {	
			ui.lastMenu = MenuType.Main;
		}
		ui.Dialog( Language.Get("Error"), Language.Get("network_fail"), "OnOK");
	}
	
	/// <summary>
	/// Pays CP in the challenge flow and AP otherwise. If payment fails, the matching refill dialog
	/// opens and nothing else runs, but currentOpponent is already kept for OnRefillOK or
	/// OnRefillCPOK.
	/// </summary>
	void OnLoadLevel( int _opponent ) {
		currentOpponent = _opponent;
		if( eventFlow ) {
			Debug.Log("Consume CP");
			if( !SavedData.ConsumeCP() ) {
				ui.RefillCPDialog();
				return;
			}
		} else {
			if( !SavedData.ConsumeAP(SavedData.Instance.currentStage, false) )  {
				ui.RefillHeartDialog();
				return;
			}
			Debug.Log(_opponent);
			if( onDeductHeart != null ) {
				onDeductHeart();
			}

		}
		
		// The opponent is assigned only after payment succeeds.
		SavedData.AssignOpponent( _opponent );
		StartCoroutine( LoadLevel() );
	}
	
	/// <summary>
	/// With at least rechargeCost iapCoins the refill is bought with credit, otherwise through a
	/// store purchase. Both go by SendMessage to the object tagged StoreController, and nothing
	/// happens if no such object is found.
	/// </summary>
	void OnChargeCP() {
		if( SavedData.Instance.iapCoins >= Constant.rechargeCost ) {
			GameObject __store = GameObject.FindWithTag( "StoreController" );
			if( __store != null ) __store.SendMessage( "PurchaseProductByCredit", 26 );
			return;
		}
		GameObject __store1 = GameObject.FindWithTag( "StoreController" );
		if( __store1 != null ) __store1.SendMessage( "PurchaseProduct", 15 );
	}
	
	/// <summary>
	/// Same choice as OnChargeCP, with different product numbers.
	/// </summary>
	void OnChargeAP() {
		if( SavedData.Instance.iapCoins >= Constant.rechargeCost  ) {
			GameObject __store = GameObject.FindWithTag( "StoreController" );
			if( __store != null ) __store.SendMessage( "PurchaseProductByCredit", 21 );
			return;
		}
		
		GameObject __store1 = GameObject.FindWithTag( "StoreController" );
		if( __store1 != null ) __store1.SendMessage( "PurchaseProduct", 10 );
	}
	
	/// <summary>
	/// Resumes OnLoadLevel after a CP purchase: recharge, assign the kept opponent, spend CP, then
	/// load.
	/// </summary>
	void OnRefillCPOK() {
		SavedData.RechargeCP();
		SavedData.AssignOpponent( currentOpponent );
		SavedData.ConsumeCP();
		UILoadingStage();
		StartCoroutine( LoadLevel() );
	}
	
	/// <summary>
	/// Same resume for AP; onRefillHeart is raised between the recharge and the spending.
	/// </summary>
	void OnRefillOK() {
		Debug.Log("UISelectStage::OnRefillOK");
		SavedData.RechargeAP();
		SavedData.AssignOpponent( currentOpponent );
		if (onRefillHeart != null) {
			onRefillHeart();
		}
		SavedData.ConsumeAP(SavedData.Instance.currentStage, true);
		UILoadingStage();
		StartCoroutine( LoadLevel() );
	}
	
	void UILoadingStage() {
		Debug.Log("UILoadingStage");
		ui.OnLoadingStage();
	}
	
	void LoadLevelAsync() {
		StartCoroutine( LoadLevel() );
	}
	
	/// <summary>
	/// Handles both refill failure events. With enough coins the dialog offers no retry and
	/// continues with OnSelectOpponent; otherwise it offers RetryRefill.
	/// </summary>
	void OnRefillFail( string _error ) {
		if( SavedData.Instance.iapCoins >= Constant.rechargeCost ) {
			ui.Dialog("Error", string.Format(Language.Get("Update_coin_fail_no_retry"), _error),"OnSelectOpponent" );
		} else {
			ui.Dialog("Error", string.Format(Language.Get("Update_coin_fail"), _error),"RetryRefill" );
		}
	}
	
	void RetryRefill() {
		GameObject __store = GameObject.FindWithTag( "StoreController" );
		if( __store != null ) __store.SendMessage( "RetryUpdateCoin" );
	}
	
	/// <summary>
	/// Does nothing in play mode.
	/// </summary>
	void Update() {
		if( Application.isPlaying ) return;
		if( assignNow ) {
			assignNow = false;
			
			// The target arrays are written in place, so each must already hold enough slots,
			// including ten for each set of rank rows.
			AssignMessagePropHelper(buttonRoot, ref buttons, new string[] { "stage_button_1", "stage_button_2", "stage_button_3", "stage_button_4", "stage_button_5" }, buttons.Length);
			
			AssignLabelHelper(globalRoot, ref labelGlobalNames, new string[] { "player_name"  }, 10);
			AssignLabelHelper(globalRoot, ref labelGlobalScores, new string[] { "score"  }, 10);
			AssignLabelHelper(globalRoot, ref labelGlobalRanks, new string[] { "ranking"  }, 10);
			AssignTextureHelper(globalRoot, ref iconGlobal, new string[] { "player_pic"  }, 10);
			
			AssignLabelHelper(friendRoot, ref labelFriendNames, new string[] { "player_name"  }, 10);
			AssignLabelHelper(friendRoot, ref labelFriendScores, new string[] { "score"  }, 10);
			AssignLabelHelper(friendRoot, ref labelFriendRanks, new string[] { "ranking"  }, 10);
			AssignTextureHelper(friendRoot, ref iconFriends, new string[] { "player_pic"  }, 10);
			
			
		}
	}
	
	/// <summary>
	/// Writes each child UITexture whose name is in _names into slots _start, _start+_increment and
	/// onward, in the order GetComponentsInChildren returns them, then sorts those slots by
	/// position.
	/// </summary>
	void AssignTextureHelper(GameObject _root, ref UITexture[] _to, string[] _names, int _count, int _start = 0, int _increment = 1 ) {
		UITexture[] __textures = _root.GetComponentsInChildren<UITexture>();
		int __count = _start;
		foreach( UITexture __ref in __textures ) {
			foreach( string __name in _names ) {
				if( __ref.name == __name ) {
					_to[__count] = __ref;
					__count += _increment;
					if( __count >= _count ) break;
				}
			}
		}
		SortHelper(ref _to, _start, _increment);
	}
	
	/// <summary>
	/// Same filling for UILabel children.
	/// </summary>
	void AssignLabelHelper(GameObject _root, ref UILabel[] _to, string[] _names, int _count, int _start = 0, int _increment = 1 ) {
		UILabel[] __labels = _root.GetComponentsInChildren<UILabel>();
		int __count = _start;
		foreach( UILabel __ref in __labels ) {
			foreach( string __name in _names ) {
				if( __ref.name == __name ) {
					_to[__count] = __ref;
					__count += _increment;
					if( __count >= _count ) break;
				}
			}
		}
		SortHelper(ref _to, _start, _increment);
	}
	
	/// <summary>
	/// Same filling for UIMyButton children.
	/// </summary>
	void AssignMessagePropHelper(GameObject _root, ref UIMyButton[] _to, string[] _names, int _count, int _start = 0, int _increment = 1 ) {
		UIMyButton[] __buttons = _root.GetComponentsInChildren<UIMyButton>();
		int __count = _start;
		foreach( UIMyButton __ref in __buttons ) {
			foreach( string __name in _names ) {
				if( __ref.name == __name ) {
					_to[__count] = __ref;
					__count += _increment;
					if( __count >= _count ) break;
				}
			}
		}
		SortHelper(ref _to, _start, _increment);
	}
	
	/// <summary>
	/// Exchange sort over slots _start, _start+_increment and onward: left to right by world x, and
	/// for equal x the higher y comes first. Example: x values 3, 1, 2 end as 1, 2, 3. Every
	/// visited slot must be non-null.
	/// </summary>
	void SortHelper(ref UIMyButton[] _to, int _start = 0, int _increment = 1 ) {
		for( int i=_start ; i<_to.Length ; i+=_increment ) {
			for( int j=i+_increment ; j<_to.Length ; j+=_increment ) {
				if( _to[i].transform.position.x > _to[j].transform.position.x || ( _to[i].transform.position.x == _to[j].transform.position.x && _to[i].transform.position.y < _to[j].transform.position.y )) {
					UIMyButton __temp = _to[i];
					_to[i] = _to[j];
					_to[j] = __temp;
				}
			}
		}
	}
	
	/// <summary>
	/// Same ordering for labels.
	/// </summary>
	void SortHelper(ref UILabel[] _to, int _start = 0, int _increment = 1 ) {
		for( int i=_start ; i<_to.Length ; i+=_increment ) {
			for( int j=i+_increment ; j<_to.Length ; j+=_increment ) {
				if( _to[i].transform.position.x > _to[j].transform.position.x || ( _to[i].transform.position.x == _to[j].transform.position.x && _to[i].transform.position.y < _to[j].transform.position.y )) {
					UILabel __temp = _to[i];
					_to[i] = _to[j];
					_to[j] = __temp;
				}
			}
		}
	}
	
	/// <summary>
	/// Same ordering for textures.
	/// </summary>
	void SortHelper(ref UITexture[] _to, int _start = 0, int _increment = 1 ) {
		for( int i=_start ; i<_to.Length ; i+=_increment ) {
			for( int j=i+_increment ; j<_to.Length ; j+=_increment ) {
				if( _to[i].transform.position.x > _to[j].transform.position.x || ( _to[i].transform.position.x == _to[j].transform.position.x && _to[i].transform.position.y < _to[j].transform.position.y )) {
					UITexture __temp = _to[i];
					_to[i] = _to[j];
					_to[j] = __temp;
				}
			}
		}
	}
	
	void OnNpcMenu( int _dummy ) {
		
	}
	
	/// <summary>
	/// Turns the back button off and gives its sprite a different name.
	/// </summary>
	public void DisableBackButton() {
		selectStageBackButton.isEnabled = false;
		selectStageBackButtonSprite.spriteName = "v5_general_btn_01d";
	}
	
	/// <summary>
	/// Returns only the English suffix. A tens digit of 1 always gives "th", so 11, 12 and 13 end
	/// in "th", while 21, 22 and 23 give "st", "nd" and "rd", and 112 gives "th".
	/// </summary>
	string Ordinal( int num )
	{
 
		int ones = num % 10;
		int tens = Mathf.FloorToInt(num / 10) % 10;
 
		string suffix = string.Empty;
 
		if( tens == 1 ) {
			suffix = "th";
		} else {
			switch( ones )
			{
			case 1 :
				suffix = "st";
				break;
			case 2 :
				suffix = "nd";
				break;
			case 3 :
				suffix = "rd";
				break;
			default:
				suffix = "th";
				break;
			}
		}
		return suffix;
			
	}
	
	/// <summary>
	/// Each title shows the rank in NGUI colour markup only when that rank is above 0.
	/// </summary>
	void OnGetRankOK( int _globalRank, int _friendRank ) {
		if( _globalRank > 0 ) {
			globalTitle.SetValue( string.Format( "{0} [00ff00]{1}{2}[-]", Language.Get("Global"), _globalRank, Ordinal(_globalRank) ) );
		} else {
			globalTitle.SetValue( Language.Get( "Global" ) );
		}
		
		if( _friendRank > 0 ) {
			friendTitle.SetValue( string.Format( "{0}[00ff00]{1}{2}[-]", Language.Get("Friend Rank"), _friendRank, Ordinal(_friendRank) ) );
		} else {
			friendTitle.SetValue( Language.Get("Friend Rank") );
		}
		// Builds up to ten rows from the stage's global list. The player's own row, in cyan, is
		// inserted once at the first entry whose score the player's saved score reaches, and it
		// does not use up a list entry. Example: a list of 900, 700, 500 with an own score of 800
		// gives 900, player, 700, 500. The loop stops when the list runs out, so a score below
		// every entry shows no player row.
		if( Rank.globals[ stageSelected ] != null ) {
			int __rank = 0;
			bool __hasRecord = false;
			string[] __urls = new string[10];
			for( int i=0 ; i<10 ; i++ ) {
				if( __rank >= Rank.globals[stageSelected].Count ) break;
				if( !__hasRecord && SavedData.Instance.stageScores[ stageSelected ] >= Rank.globals[ stageSelected ][ __rank ].value ) {
					labelGlobalNames[ i ].text = string.Format( "[00ffff]{0}[-]", SavedData.Instance.name );
					labelGlobalScores[ i ].text = string.Format( "[00ffff]{0:g}[-]", SavedData.Instance.stageScores[ stageSelected ] );
					__urls[i] = SavedData.Instance.facebookIcon;
					__hasRecord = true;
				} else {
					labelGlobalNames[ i ].text = string.Format( "[ffffff]{0}[-]", Rank.globals[ stageSelected ][ __rank ].name );
					labelGlobalScores[ i ].text = string.Format( "[ffffff]{0:g}[-]", (int)Rank.globals[ stageSelected ][ __rank ].value );
					__urls[i] = Rank.globals[stageSelected][ __rank ].icon;
					__rank++;
					if( __rank >= 10 ) break;
				}
			}
			
			// URLs are collected per row so each picture lands on that row's icon.
			fb.fetchRequestImage( __urls, iconGlobalObjects, true, "Unlit/Texture" );
		}
		
		// Same merge for the friend list.
		if( Rank.friends[ stageSelected ] != null ) {
			int __rank = 0;
			bool __hasRecord = false;
			string[] __urls = new string[10];
			for( int i=0 ; i<10 ; i++ ) {
				if( __rank >= Rank.friends[stageSelected].Count ) break;
				if( !__hasRecord && SavedData.Instance.stageScores[ stageSelected ] >= Rank.friends[ stageSelected ][ __rank ].value ) {
					labelFriendNames[ i ].text = string.Format( "[00ffff]{0}[-]", SavedData.Instance.name );
					labelFriendScores[ i ].text = string.Format( "[00ffff]{0:g}[-]", SavedData.Instance.stageScores[ stageSelected ] );
					__urls[i] = SavedData.Instance.facebookIcon;
					__hasRecord = true;
				} else {
					labelFriendNames[ i ].text = string.Format( "[ffffff]{0}[-]", Rank.friends[ stageSelected ][ __rank ].name );
					labelFriendScores[ i ].text = string.Format( "[ffffff]{0:g}[-]", (int)Rank.friends[ stageSelected ][ __rank ].value );
					__urls[i] = Rank.friends[ stageSelected ][ __rank ].icon;
					__rank++;
					if( __rank >= 10 ) break;
				}
			}
			
			fb.fetchRequestImage( __urls, iconFriendObjects, true, "Unlit/Texture" );
		}
	}
}
