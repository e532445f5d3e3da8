/*
 * Drives the costume (suit) menu: it lists suits as buttons, shows a 3D preview of the selected
 * one, and lets the player unlock, upgrade and equip suits while writing the results into
 * SavedData. Selecting a button runs OnSelectCostume, which sets the display position and suit id,
 * rebuilds the preview through LoadCostmeModel and refreshes the panels through UpdateUIHelper.
 * Unlocks, upgrades and equips change SavedData, refresh the host menu through OnCostumeHelper,
 * then show a result dialog after a 0.5 s Invoke or coroutine delay. Results can also arrive
 * through Connector events subscribed in OnEnable. Two hosts are handled: with a TitleSceneManager
 * the work is routed through it, otherwise messages go to the GameController object and the
 * player's avatar is swapped.
 */
using UnityEngine;
using System;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;

public class CostumeSceneController : GameObjectPro {

		public bool autoAssign = false;

		public UIGrid costumeButtonRoot;
		/// <summary>
		/// Button sprites are used by slot: 1 holds the suit icon, 2 and 3 are toggled by selection
		/// and dragging, and 4 is shown while the suit is not owned.
		/// </summary>
		public UIMyButton[] costumeButtons;

		/// <summary>
		/// Slot 0 is the root the preview model is built under; slot 1 is where PositionModelOnMain
		/// parks the model when there is no GameController. Both are overwritten in Start.
		/// </summary>
		public Transform[] modelRoots;
		public GameObject currentModel;
		
		public UILabel cubeCount;
		public UITextMulti	currentName;
		public UITextMulti currentDesc;
	
		public UITextMulti currentNum;
		
		public GameObject unlock;
		public GameObject upgrade;
		public GameObject info;
	
		public GameObject unlockBubble;
		public GameObject bubbleForLockButton;
		public GameObject bubbleForEquipButton;
		
		public UIButtonMessageProp unlockIAPButton;
		public UILabel unlockDiamondNum;
		public GameObject buyBtn;
		public GameObject buyBtnDisable;
	
		public GameObject[] costumePiecesRoot;
		/// <summary>
		/// Parallel to costumePiecesRoot: entry i is the spawned pieces cube under root i, replaced
		/// each time CreateCostumePiecesCube(i) runs.
		/// </summary>
		private GameObject[] costumePiecesCube;
		bool dragging = false;
		public UIScrollView dragPanel;
		
		public UIButton backButton;
		public UISprite backButtonBg;
	
	//upgrade////////////
	public GameObject equipbutton;
	public GameObject equipped;
	/// <summary>
	/// These upgrade arrays share one index per stat: 0 health, 1 power, 2 ammo, 3 skill, matching
	/// the _type values of OnUpgradeCostume.
	/// </summary>
	public UILabel[] currentValues;
	public UILabel[] upgradeCoins;
	
	public GameObject[] upgradeObjects;
	public GameObject[] upgradeMax;
	public UITextMulti[] skillInfo;
	public UIButton[] upgradeButtons;
	
	/// <summary>
	/// Raised after coins or diamonds change so other UI can redraw totals; the two tutorial events
	/// mark the start and end of the unlock tutorial.
	/// </summary>
	public static event Action onUpdateCoin;
	public static event Action onUnlockTutorial;
	public static event Action onUnlockTutorialFiniah;

	public GameObject stageLock;
	public UITextMulti labelStageLock;
	
	public UIMessageBox pieceDetail;
    public UIMessageBox upgradeSuccess;
    public UIMessageBox unlockedDialog;
    public UIMessageBox equippedDialog;
    public UIMessageBox notEnoughPiecesDialog;
    public UIMessageBox noMoneyDialog;
    public UIMessageBox connecting;
	
	public UISprite[] attributeBar;
	public UITextMulti skillTitle;
	
	/// <summary>
	/// Suit id into the Constant and SavedData per-suit tables, while currentDisplayIndex is the
	/// button position; Constant.costumeDisplayOrder maps position to suit id.
	/// </summary>
	public int currentSuit = 0;
	public int currentDisplayIndex=0;
	GameController gc;
	
	bool costumeButtonCreated = false;
	
	GameObject notEnoughtPiecesCube;
	
	public AudioClip audioOnUpgrade;
	/// <summary>
	/// Stat applied by the last completed upgrade, read by the success popup; currentUpgradeType is
	/// the stat the player last tapped, read by the tutorial check in OnCostumeUpgradeOK.
	/// </summary>
	int upgradeType;
	/// <summary>
	/// While true, UpdateUIHelper shows the info panel in place of the upgrade panel.
	/// </summary>
	bool showingInfo = false;
	int currentUpgradeType;
	
	GameObject gameController;
    GameObject messageController;
	TitleSceneManager ui;
	FacebookController fb;
	/// <summary>
	/// Set once an equip completes; PositionModelOnMain then hands the preview model to the player
	/// instead of hiding it.
	/// </summary>
	bool updatedCostume = false;
	
	/// <summary>
	/// Set through UnlockTutorial before Start runs; Start consumes it once and clears it.
	/// </summary>
	bool unlockTutorial = false;
	bool unlockTutorialFor1stGear = false;
	
	
	/// <summary>
	/// Subscriptions are removed in OnDisable, so Connector callbacks only reach an enabled menu.
	/// On the first enable this runs before Start, so the refresh reads the inspector value of
	/// currentSuit.
	/// </summary>
	void OnEnable()
	{
		Connector.onUpgradeSuitOK += OnUpgradeSuitOK;
		Connector.onUpgradeOK += OnUpgradeOK;
		Connector.onUpgradeSuitFail += OnUpgradeSuitFail;
		Connector.onUnlockSuitOK += OnUnlockSuitOK;
		Connector.onUnlockSuitFail += OnUnlockSuitFail;
		Connector.onUpdateCostumeOK+=OnUpdateCostumeOK;
		Connector.onUpdateCostumeFail+=OnUpdateCostumeFail;
		
		UpdateUIHelper();
	}
	
	void OnDisable()
	{
		Connector.onUpgradeSuitOK -= OnUpgradeSuitOK;
		Connector.onUpgradeOK -= OnUpgradeOK;
		Connector.onUpgradeSuitFail -= OnUpgradeSuitFail;
		Connector.onUnlockSuitOK -= OnUnlockSuitOK;
		Connector.onUnlockSuitFail -= OnUnlockSuitFail;
		Connector.onUpdateCostumeOK -=OnUpdateCostumeOK;
		Connector.onUpdateCostumeFail -=OnUpdateCostumeFail;
	}
	
	/// <summary>
	/// Start must finish the button setup before scrolling, because SetCostumeButton computes
	/// currentDisplayIndex from currentSuit.
	/// </summary>
	void Start()
	{
		gameController = GameObject.FindWithTag("GameController");
        // Both lookups use the GameController tag, so messageController and gameController reach
        // the same object.
        messageController = GameObject.FindWithTag("GameController");
        // The saved equipped suit is raised to at least 1, so a saved 0 preselects suit 1.
        currentSuit = Mathf.Max(SavedData.Instance.currentSuit, 1);
		ui = gameController.GetComponent<TitleSceneManager>();
		fb = gameController.GetComponent<FacebookController>();
		gc = gameController.GetComponent<GameController>();
		
		modelRoots = new Transform[2];
		GameObject root = GameObject.Find("TitleSceneBG/costume_model_root");
		if (root == null)
		{
			root = GameObject.FindWithTag("CostumeModelRoot");
		}
		Debug.Log(root);
		if (root != null)
		{
			modelRoots[0] = root.transform;
		}
		
		root = GameObject.Find("TitleSceneBG/player_position");
		if (root == null)
		{
			root = GameObject.Find("BattleReward/Player1");
		}
		if (root != null)
		{
			modelRoots[1] = root.transform;
		}
		
		costumePiecesCube = new GameObject[costumePiecesRoot.Length];
		
		SetCostumeButton();

		// Five buttons fit per 1024-unit page; display index 7 gives page 1, so the panel springs
		// to x = -1024 at y = 72.
		int page = currentDisplayIndex / 5;
		int offset = page * 1024;
		SpringPanel.Begin(dragPanel.gameObject, new Vector3(-offset, 72, 0), 1000);
		
		// A command deferred in PlayerPrefs is sent as a message once, then cleared so it does not
		// repeat on the next visit.
		string command = PlayerPrefs.GetString("PendingCostumeCommand", string.Empty);
		Debug.Log("Pending: "+command);
		if (command != string.Empty)
		{
            messageController.SendMessage(command);
			PlayerPrefs.SetString("PendingCostumeCommand", string.Empty);
		}
		
		// Unlock tutorial: locks the back button and every button but display index 1, preselects
		// it, and tells listeners the tutorial began. It ends in OnUnlockSuitOK or
		// OnUpdateCostumeOKDelay.
		if (unlockTutorial)
		{
			backButton.isEnabled = false;
			backButtonBg.spriteName = "v5_general_btn_01d";
			string sDiamond = string.Format("{0} x {1}", Language.Get("diamond"), 5);
			unlockTutorial = false;
			unlockBubble.SetActive(true);
			
			OnSelectCostume(1);
			SetCostumeButtonInActiveExcept(1);
			
			if (onUnlockTutorial != null)
				onUnlockTutorial();
		}
		else
		{
			unlockBubble.SetActive(false);
		}
		
		//1stGear unlock tutorial
		if (PlayerPrefs.GetInt("unlock1stGearTutorial",0)==1)
		{
			PlayerPrefs.SetInt("unlock1stGearTutorial",0);
			unlockTutorialFor1stGear = true;
			backButton.isEnabled = false;
			backButtonBg.spriteName = "v5_general_btn_01d";
			
			OnSelectCostume(0);
			SetCostumeButtonInActiveExcept(0);
			bubbleForLockButton.SetActive(true);
			bubbleForEquipButton.SetActive(true);
		
		}
		else
		{
			bubbleForLockButton.SetActive(false);
			bubbleForEquipButton.SetActive(false);
		}
		
			// if pw level is 0 and can upgrade, tell power upgrade tutorial
			if (currentSuit == 8)
			{
				if (SavedData.Instance.suitPwLevels[currentSuit] == 0)
				if (SavedData.Instance.coins >= Constant.pwUpgradeCoins[currentSuit][Mathf.Min(Constant.pwUpgradeCoins[0].Length-1, SavedData.Instance.suitPwLevels[currentSuit])])
                if (gc != null)
			    {
					gc.CheckTutorialHelper(14);
				}
			}
	}
	
	/// <summary>
	/// Fills costumeButtons from children of the grid whose names match the five listed names.
	/// </summary>
	void AutoAssign() 
	{
		AssignMyButtonHelper(costumeButtonRoot.gameObject, ref costumeButtons, 
			new string[]{"costume_icon_button_1", "costume_icon_button_2","costume_icon_button_3","costume_icon_button_4","costume_icon_button_5"},
			costumeButtons.Length);
	}
	
	/// <summary>
	/// Each child whose name matches an entry in _names is written to _to at _start, then at
	/// _start+_increment and so on. The filled slots are then ordered left to right by SortHelper.
	/// </summary>
	void AssignMyButtonHelper(GameObject _root, ref UIMyButton[] _to, string[] _names, int _count, int _start=0, int _increment = 1)
	{
		UIMyButton[] myButtons = _root.GetComponentsInChildren<UIMyButton>();
		int	index = _start;
		foreach (UIMyButton m in myButtons)
		{
			foreach (string s in _names)
			{
				if (m.name == s)
				{
					_to[index] = m;
					index+=_increment;
					if (index >= _count)
						break;
				}
			}
		}
		
		SortHelper(ref _to, _start, _increment);
	}
	
	/// <summary>
	/// Exchange sort over the slots _start, _start+_increment and so on, in ascending world x, so
	/// the array order follows on-screen order whatever the hierarchy order. Every slot visited
	/// must be non-null.
	/// </summary>
	void SortHelper(ref UIMyButton[] _to, int _start=0, int _increment = 1)
	{
		for (int i=_start; i<_to.Length; i+=_increment)
		{
			for (int j=i+_increment; j<_to.Length; j+=_increment)
			{
				if (_to[i].transform.position.x > _to[j].transform.position.x)
				{
					UIMyButton swap = _to[i];
					_to[i] = _to[j];
					_to[j] = swap;
				}
			}
		}
	}
	
	/// <summary>
	/// The old button's sprites 2 and 3 are hidden before currentDisplayIndex changes, or its
	/// marker would stay lit. After SetCostumeDragging, the new button ends with sprite 3 shown and
	/// sprite 2 hidden whatever the drag state.
	/// </summary>
	void OnSelectCostume(int _index)
	{
		Debug.Log(string.Format("OnSelectCostume: {0}, current:{1}", _index, currentDisplayIndex));
		costumeButtons[currentDisplayIndex].sprites[2].gameObject.SetActive(false);
		costumeButtons[currentDisplayIndex].sprites[3].gameObject.SetActive(false);
		currentSuit = Constant.costumeDisplayOrder[_index];
		currentDisplayIndex = _index;
		SetCostumeDragging(dragging);

		costumeButtons[currentDisplayIndex].sprites[2].gameObject.SetActive(false);
		costumeButtons[currentDisplayIndex].sprites[3].gameObject.SetActive(true);
		
		// The skill upgrade button is enabled only when the suit's first skill cost is positive.
		upgradeButtons[3].isEnabled = (Constant.skillUpgradeCoins[currentSuit][0] > 0);
		// Bars are fractions of fixed reference suits: health against suit 3, power and ammo
		// against suit 17. A suit with 300 HP against 600 for suit 3 fills half the bar.
		attributeBar[0].fillAmount = (float)Constant.suitHp[currentSuit][0]/(float)Constant.suitHp[3][0];
		attributeBar[1].fillAmount = (float)Constant.suitBulletHit[currentSuit][0]/(float)Constant.suitBulletHit[17][0];
		attributeBar[2].fillAmount = (float)Constant.suitAmmo[currentSuit][0]/(float)Constant.suitAmmo[17][0];
		skillTitle.SetKey(string.Format("Suit Skill {0:00}", currentSuit + 1));
		// The model must be rebuilt before the branches below, because they recolour the
		// currentModel that this call replaces.
		LoadCostmeModel();
		
		// Suits behind an unreached stage get black materials and no buy button. A lock value of
		// -1 shows the quest label, otherwise the required stage number is shown.
		if (SavedData.Instance.stageUnlocked < Constant.suitStageLock[currentSuit])
		{
			Debug.Log("1");
			buyBtn.SetActive(false);
			buyBtnDisable.SetActive(false);
			stageLock.SetActive(true);
			if (Constant.suitStageLock[currentSuit] == -1)
			{
				labelStageLock.SetValue(Language.Get("unlock by quest"));
			}
			else
			{
				labelStageLock.SetValue(string.Format(Language.Get("stage lock"), 
					Constant.suitStageLock[currentSuit]));
			}
			
			AvatarAnimation animator = currentModel.GetComponent<AvatarAnimation>();
			
			SkinnedMeshRenderer currentRender 	= currentModel.GetComponentInChildren<SkinnedMeshRenderer>();
			Materials 	currentMaterials 	= currentModel.GetComponentInChildren<Materials>();
			currentRender.material = currentMaterials.materialBlack[0];
			if (animator.gun.gunRenderer != null)
			{
				animator.gun.gunRenderer.material = currentMaterials.materialBlack[0];
			}
			if (animator.gun2 != null)
			{
				animator.gun2.gunRenderer.material = currentMaterials.materialBlack[0];
			}
		}
		else
		{
			stageLock.SetActive(false);
			AvatarAnimation animator = currentModel.GetComponent<AvatarAnimation>();
			
			SkinnedMeshRenderer currentRender 	= currentModel.GetComponentInChildren<SkinnedMeshRenderer>();
			Materials 	currentMaterials 	= currentModel.GetComponentInChildren<Materials>();
			// Owned suits (suits value above 0) are shown plain with the disabled buy button.
			if (SavedData.Instance.suits[currentSuit] > 0)
			{
				currentRender.material = currentMaterials.materialPlain[0];
				if (animator.gun.gunRenderer != null)
				{
					animator.gun.gunRenderer.material = currentMaterials.materialPlain[0];
				}
				if (animator.gun2 != null)
				{
					animator.gun2.gunRenderer.material = currentMaterials.materialPlain[0];
				}
				buyBtn.SetActive(false);
				buyBtnDisable.SetActive(true);
			}
			else if (Constant.suitStageLock[currentSuit] == -1)
			{
				stageLock.SetActive(true);
				labelStageLock.SetValue(Language.Get("unlock by quest"));
				currentRender.material = currentMaterials.materialBlack[0];
				if (animator.gun.gunRenderer != null)
				{
					animator.gun.gunRenderer.material = currentMaterials.materialBlack[0];
				}
				if (animator.gun2 != null)
				{
					animator.gun2.gunRenderer.material = currentMaterials.materialBlack[0];
				}
				buyBtn.SetActive(false);
				buyBtnDisable.SetActive(false);
			}
			else
			{
				currentRender.material = currentMaterials.materialPlain[0];
				if (animator.gun.gunRenderer != null)
				{
					animator.gun.gunRenderer.material = currentMaterials.materialPlain[0];
				}
				if (animator.gun2 != null)
				{
					animator.gun2.gunRenderer.material = currentMaterials.materialPlain[0];
				}
				buyBtn.SetActive(true);
				buyBtnDisable.SetActive(false);
			}
				
			// The buy button passes the display index back to UnlockByDiamond.
			unlockIAPButton.commandParam = _index;
			// The diamond price falls with the share of pieces held: 5 of 10 pieces at a full
			// price of 40 gives (1 - 0.5) * 40 = 20. FloorToInt rounds fractions down.
			int cost = Mathf.FloorToInt(
				(1.0f-(float)SavedData.Instance.suitPieces[currentSuit]/Constant.suitPieces[currentSuit])
				*Constant.suitIapCoins[currentSuit]);
			unlockDiamondNum.text = cost.ToString();
		}
	}
	
	/// <summary>
	/// Re-enables every suit button after a tutorial has locked them.
	/// </summary>
	void SetCostumeButtonActive()
	{
		for (int i=0; i<costumeButtons.Length; i++)
		{
			UIMyButton button = costumeButtons[i];
			UIButton buttonCmp = button.GetComponent<UIButton>();
			buttonCmp.isEnabled = true;
		}
	}
	
	void SetCostumeButtonInActiveExcept(int _except)
	{
		for (int i=0; i<costumeButtons.Length; i++)
		{
			if (i!=_except)
			{
				UIMyButton button = costumeButtons[i];
		        UIButton buttonCmp = button.GetComponent<UIButton>();
		        buttonCmp.isEnabled = false;
			}
		}
	}
	
	/// <summary>
	/// Runs only once per component. The first loop covers only the first
	/// Constant.costumeCountByServer buttons; buttons past that count are hidden.
	/// </summary>
	void SetCostumeButton()
	{
		if (costumeButtonCreated)
			return;
		
		Debug.Log("SetCostumeButton");
		
		costumeButtonCreated = true;
		
		// Like Start, a saved suit of 0 is treated as 1 when marking the equipped button.
		int equippedSuit = Mathf.Max(SavedData.Instance.currentSuit, 1);
		for (int i=0; i<Constant.costumeCountByServer; i++)
		{
			int suit = Constant.costumeDisplayOrder[i];
			// If currentSuit is not in the display order, currentDisplayIndex keeps its previous
			// value and that button is selected.
			if (currentSuit==suit)
			{
				currentDisplayIndex = i;
			}
			
			UIMyButton uiMyButton = costumeButtons[i];
			UIButtonMessageProp buttonMessage = uiMyButton.GetComponent<UIButtonMessageProp>();
			// Clicks on a button pass its display index, not its suit id, to the selection
			// handler.
			buttonMessage.commandParam = i;
			if (uiMyButton!=null)
			{
				Debug.Log(suit);
				uiMyButton.sprites[1].spriteName = Constant.costumeIconSprite[suit];
				uiMyButton.sprites[2].gameObject.SetActive(false);
				if (equippedSuit == suit)
				{
					uiMyButton.sprites[3].gameObject.SetActive(true);
				}
				else
				{
					uiMyButton.sprites[3].gameObject.SetActive(false);
				}
				// A suits value of 0 means not owned and shows the lock overlay; unlocking writes
				// level + 1, so owned suits are always above 0.
				if (SavedData.Instance.suits[suit]==0)
				{
					uiMyButton.sprites[4].gameObject.SetActive(true);
				}
				else
				{
					uiMyButton.sprites[4].gameObject.SetActive(false);
				}
			}
		}

		for (int i=Constant.costumeCountByServer; i<costumeButtons.Length; i++)
		{
			costumeButtons[i].gameObject.SetActive(false);
		}
		
		OnSelectCostume(currentDisplayIndex);
	}
	
	/// <summary>
	/// Sprite 2 and sprite 3 of the current button are kept opposite: one is shown while dragging,
	/// the other when not.
	/// </summary>
	void SetCostumeDragging(bool _isDragging)
	{
		costumeButtons[currentDisplayIndex].sprites[2].gameObject.SetActive(_isDragging);
		costumeButtons[currentDisplayIndex].sprites[3].gameObject.SetActive(!_isDragging);
	}
	
	/// <summary>
	/// Destroys any previous preview, then builds the suit model under modelRoots[0] with its
	/// per-suit scale, adds the main gun as its child, and links both to the AvatarAnimation. A
	/// second gun is added only when gunAssetsHand2 has a non-empty entry, so animator.gun2 can
	/// stay null.
	/// </summary>
	public GameObject LoadCostmeModel(int _currentSuit)
	{
		if (currentModel!=null)
		{
			Destroy(currentModel);
		}
		
		currentModel = InstantiateObject( 
			Constant.suitAssets[_currentSuit], 
			modelRoots[0], Vector3.zero, Vector3.zero, Constant.suitScales[_currentSuit]);
		
		GameObject gun = InstantiateObject( 
				Constant.gunAssets[_currentSuit], 
				currentModel.transform, Vector3.zero, Vector3.zero, Vector3.one);
		
		
		Gun gunCmp = gun.GetComponent<Gun>();
		AvatarAnimation animator = currentModel.GetComponent<AvatarAnimation>();
		// Animation events on the avatar are sent back to this controller's object.
		animator.controller = this.gameObject;
		animator.gun = gunCmp;
		
		if (Constant.gunAssetsHand2[_currentSuit] != string.Empty)
		{
				GameObject _gun2;
				_gun2 = InstantiateObject( 
					Constant.gunAssetsHand2[_currentSuit], 
					currentModel.transform, 
					Vector3.zero, 
					Vector3.zero, 
					Vector3.one);
				Gun gun2Cmp = _gun2.GetComponent<Gun>();
				animator.gun2 = gun2Cmp;
		}
		
		return currentModel;
	}
	
	/// <summary>
	/// With a TitleSceneManager the model is built there and moved under the preview root.
	/// Otherwise the player's own avatar is hidden and this class builds the model.
	/// </summary>
	public void LoadCostmeModel()
	{
		if (ui != null)
		{
			currentModel = ui.LoadCostmeModel(currentSuit);
			
			if (currentModel != null)
			{
				currentModel.transform.parent = modelRoots[0];
				currentModel.transform.localPosition = Vector3.zero;
				currentModel.transform.localRotation = Quaternion.identity;
			}
		}
		else
		{
			Transform player = gc.players[0];
			PlayerController pc = player.GetComponent<PlayerController>();
			pc.avatar.SetActive(false);
			LoadCostmeModel(currentSuit);
		}
		
		// The preview is turned to 200 degrees yaw, and the same angle is sent as Reset to the
		// root's components so a rotation handler there starts from it.
		modelRoots[0].localRotation = Quaternion.Euler(0,200,0);
		modelRoots[0].SendMessage("Reset", new Vector3(0, 200,0));

		currentName.SetKey(string.Format("Costume{0:00}", currentSuit+1));
		// The "No." text is a format string filled with the 1-based display position.
		currentNum.SetValue(string.Format(Language.Get("No."), currentDisplayIndex+1));
		
		skillInfo[0].SetKey(string.Format("Suit Skill Desc {0:00}", currentSuit+1));
		skillInfo[1].SetKey(string.Format("Suit Skill Desc {0:00}", currentSuit+1));
		
		// The pieces root is only switched on here, never off, so it stays visible after a suit
		// without pieces is selected.
		if (Constant.suitPieces[currentSuit] > 0)
		{
			costumePiecesRoot[2].SetActive(true);
		}
		
		cubeCount.text = string.Format("{0}", SavedData.Instance.suitPieces[currentSuit]);
		Debug.Log(SavedData.Instance.suits[currentSuit]);
		
		costumePiecesRoot[0].SetActive(true);
		// Owned suits show the upgrade or info panels; unowned ones show only the unlock panel.
		if(SavedData.Instance.suits[currentSuit] > 0)
		{
			UpdateUIHelper();
		}
		else
		{
			unlock.SetActive(true);
			
			equipbutton.SetActive(false);
			equipped.SetActive(false);
			upgrade.SetActive(false);
			
			info.SetActive(false);
		}
		
		// The host is asked to unload resources once the old model has been replaced.
		gameController.SendMessage("UnloadResources");
	}
	
	/// <summary>
	/// Replaces the pieces cube under root i with the current suit's reward prefab and moves all of
	/// its renderers to layer 9, so cameras that cull by layer can draw it apart.
	/// </summary>
	void CreateCostumePiecesCube(int i)
	{
		if (costumePiecesCube[i]!=null)
			Destroy(costumePiecesCube[i]);
		
		costumePiecesCube[i] = InstantiateObject( 
				Constant.costume_rewards[currentSuit], 
				costumePiecesRoot[i].transform, new Vector3(0,0,0), Vector3.zero, new Vector3(1,1,1));
		
		Renderer[] rendererChildren = costumePiecesCube[i].GetComponentsInChildren<Renderer>();
		for (int j=0; j<rendererChildren.Length; j++)
		{
			rendererChildren[j].gameObject.layer = 9;
		}
	}
	
	/// <summary>
	/// Redraws the owned-suit panels from SavedData: equip state, then one row per stat. At
	/// Constant.suitLevelMax or above the row shows its max marker and only the current value;
	/// below it, the row also shows the next upgrade cost taken from the same level index.
	/// </summary>
	void UpdateUIHelper()
	{
		unlock.SetActive(false);
		
		upgrade.SetActive(!showingInfo);
		info.SetActive(showingInfo);
		
		// The equip button is both hidden and disabled for the suit already equipped.
		if (currentSuit == SavedData.Instance.currentSuit)
		{
			equipped.SetActive(true);
			
			equipbutton.SetActive(false);
			equipbutton.GetComponent<UIButton>().isEnabled = false;
		}
		else
		{
			equipped.SetActive(false);
			
			equipbutton.SetActive(true);
			equipbutton.GetComponent<UIButton>().isEnabled = true;
		}
		
		int level = SavedData.Instance.suitHpLevels[currentSuit];
		int index = 0;
		if (level >= Constant.suitLevelMax)
		{
			upgradeObjects[index].SetActive(false);
			upgradeMax[index].SetActive(true);
			currentValues[index].text = string.Format("{0}", Constant.suitHp[currentSuit][level]);
		}
		else
		{
			upgradeObjects[index].SetActive(true);
			upgradeMax[index].SetActive(false);
			currentValues[index].text = string.Format("{0}", Constant.suitHp[currentSuit][level]);
			upgradeCoins[index].text = string.Format("{0}", Constant.hpUpgradeCoins[currentSuit][level]);
		}
		
		level = SavedData.Instance.suitPwLevels[currentSuit];
		index = 1;
		if (level >= Constant.suitLevelMax)
		{
			upgradeObjects[index].SetActive(false);
			upgradeMax[index].SetActive(true);
			currentValues[index].text = string.Format("{0}", Constant.suitBulletHit[currentSuit][level]);
		}
		else
		{
			upgradeObjects[index].SetActive(true);
			upgradeMax[index].SetActive(false);
			currentValues[index].text = string.Format("{0}", Constant.suitBulletHit[currentSuit][level]);
			upgradeCoins[index].text = string.Format("{0}", Constant.pwUpgradeCoins[currentSuit][level]);
		}
		
		level = SavedData.Instance.suitAmmoLevels[currentSuit];
		index = 2;
		if (level >= Constant.suitLevelMax)
		{
			upgradeObjects[index].SetActive(false);
			upgradeMax[index].SetActive(true);
			currentValues[index].text = string.Format("{0}", Constant.suitAmmo[currentSuit][level]);
		}
		else
		{
			upgradeObjects[index].SetActive(true);
			upgradeMax[index].SetActive(false);
			currentValues[index].text = string.Format("{0}", Constant.suitAmmo[currentSuit][level]);
			upgradeCoins[index].text = string.Format("{0}", Constant.ammoUpgradeCoins[currentSuit][level]);
		}
		
		level = SavedData.Instance.suitSkillLevels[currentSuit];
		index = 3;
		if (level >= Constant.suitLevelMax)
		{
			upgradeObjects[index].SetActive(false);
			upgradeMax[index].SetActive(true);
			currentValues[index].text = string.Format("LV {0}", level + 1);
		}
		else
		{
			upgradeObjects[index].SetActive(true);
			upgradeMax[index].SetActive(false);
			// A skill cost of 0 at this level means the suit has no skill upgrade, so both labels
			// read "N/A".
			if (Constant.skillUpgradeCoins[currentSuit][level] > 0)
			{
				upgradeCoins[index].text = string.Format("{0}", Constant.skillUpgradeCoins[currentSuit][level]);
				currentValues[index].text = string.Format("LV {0}", level + 1);
			}
			else
			{
				currentValues[index].text = Language.Get("N/A");
				upgradeCoins[index].text = Language.Get("N/A");
			}
		}
	}
	
	/// <summary>
	/// Fills the pieces dialog with the suit title and its drop stages. Stages are stored 0-based
	/// and shown 1-based in NGUI green: stages {2, 5} give "[00FF00]3[-], [00FF00]6[-]".
	/// </summary>
	public void OnPieceDetail()
	{
		Debug.Log("OnPieceDetail");
		pieceDetail.gameObject.SetActive(true);
		
		string number = string.Format(Language.Get("No."), currentDisplayIndex + 1);
		string name = Language.Get(string.Format("Costume{0:00}", currentSuit+1));
		pieceDetail.guiTextMulti[0].SetValue(number+" "+name);
		pieceDetail.guiTextMulti[1].SetValue(Language.Get("Pieces_drop_in"));
		
		bool first = true;
		string stages = string.Empty;
		foreach(int stage in Constant.suitStages[currentSuit])
		{
			if (first)
			{
				first = false;
				stages += string.Format("[00FF00]{0}[-]", stage+1);
			}
			else
			{
				stages += ", "+string.Format("[00FF00]{0}[-]", stage+1);
			}
		}
		pieceDetail.guiTextMulti[2].SetValue(stages);
	}
	
	public void OnPieceDetailOK()
	{
		pieceDetail.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Applies a stat upgrade locally. Costs are read from row currentSuit at the current level,
	/// with the column capped at the last index of hpUpgradeCoins[0]: a level of 5 with 5 columns
	/// reads column 4. Without enough coins it opens the no-money dialog instead.
	/// </summary>
	public void OnUpgradeCostume(int _type)
	{
		Debug.Log("OnUpgradeCostume");
		
		int cost = 0;
		int level = 0;
		int pieces = 0;
		currentUpgradeType = _type;
		switch (_type)
		{
		case 0:
			cost = Constant.hpUpgradeCoins[currentSuit][
				Mathf.Min(Constant.hpUpgradeCoins[0].Length-1, SavedData.Instance.suitHpLevels[currentSuit])];
			level = SavedData.Instance.suitHpLevels[currentSuit];
			pieces = Constant.hpUpgradeCubes[currentSuit][
				Mathf.Min(Constant.hpUpgradeCoins[0].Length-1, SavedData.Instance.suitHpLevels[currentSuit])];
				
			break;
		case 1:
			cost = Constant.pwUpgradeCoins[currentSuit][
				Mathf.Min(Constant.hpUpgradeCoins[0].Length-1, SavedData.Instance.suitPwLevels[currentSuit])];
			level = SavedData.Instance.suitPwLevels[currentSuit];
			pieces = Constant.pwUpgradeCubes[currentSuit][
				Mathf.Min(Constant.hpUpgradeCoins[0].Length-1, SavedData.Instance.suitPwLevels[currentSuit])];
			break;
		case 2:
			cost = Constant.ammoUpgradeCoins[currentSuit][
				Mathf.Min(Constant.hpUpgradeCoins[0].Length-1, SavedData.Instance.suitAmmoLevels[currentSuit])];
			level = SavedData.Instance.suitAmmoLevels[currentSuit];
			pieces = Constant.ammoUpgradeCubes[currentSuit][
				Mathf.Min(Constant.hpUpgradeCoins[0].Length-1, SavedData.Instance.suitAmmoLevels[currentSuit])];
			break;
		case 3:
			cost = Constant.skillUpgradeCoins[currentSuit][
				Mathf.Min(Constant.hpUpgradeCoins[0].Length-1, SavedData.Instance.suitSkillLevels[currentSuit])];
			level = SavedData.Instance.suitSkillLevels[currentSuit];
			pieces = Constant.skillUpgradeCubes[currentSuit][
				Mathf.Min(Constant.hpUpgradeCoins[0].Length-1, SavedData.Instance.suitSkillLevels[currentSuit])];
			break;
		}
		if (SavedData.Instance.coins >= cost)
		{
			// Level 5 is the maximum, so a tap at max (before the refresh hides its button) does
			// nothing.
			if (level < Constant.suitLevelMax)
			{
				// The new level is one above the stored level; coins and pieces are passed with
				// the cost already taken.
				OnUpgradeOK(_type, level+1, 
						SavedData.Instance.coins - cost, 
						SavedData.Instance.suitPieces[currentSuit]- pieces);
			}
		}
		else
		{
			Debug.Log(pieces);
			Debug.Log(cost);
			noMoneyDialog.gameObject.SetActive(true);
			noMoneyDialog.guiTextMulti[0].SetValue(Language.Get("Not_enough_coin"));
			noMoneyDialog.guiTextMulti[1].SetKey("OK");
			// The dialog's button is wired here so its press reaches OnNoMoneyOK on this object.
			noMoneyDialog.buttons[0].functionName = "OnNoMoneyOK";
			noMoneyDialog.buttons[0].target = this.gameObject;
		}
	}
	
	/// <summary>
	/// Also a Connector.onUpgradeOK handler. It writes the new level and the coin total, counts the
	/// matching quest, saves, and shows the success popup 0.5 s later. upgradeType is stored first
	/// because the popup reads it.
	/// </summary>
	void OnUpgradeOK(int _type, int _level, int _coin, int _suitPiece)
	{
		int suitId = currentSuit;
		SavedData.Instance.coins = _coin;
		upgradeType = _type;
		switch (_type)
		{
		case 0:
			SavedData.Instance.suitHpLevels[suitId] = _level;
			SavedData.Instance.hpQuestCount++;
			break;
		case 1:
			SavedData.Instance.suitPwLevels[suitId] = _level;
			SavedData.Instance.powerQuestCount++;
			break;
		case 2:
			SavedData.Instance.suitAmmoLevels[suitId] = _level;
			SavedData.Instance.ammoQuestCount++;
			break;
		case 3:
			SavedData.Instance.suitSkillLevels[suitId] = _level;
			SavedData.Instance.skillQuestCount++;
			break;
		}
		
		// Display index 0 counts as maxed at 15 over three stats, skill excluded; the other suits
		// need 20 over four. Levels 5, 5 and 5 reach 15.
		if (currentDisplayIndex == 0)
		{
			if (SavedData.Instance.suitHpLevels[suitId]+SavedData.Instance.suitPwLevels[suitId]
					+SavedData.Instance.suitAmmoLevels[suitId] >= 15)
			{
				SavedData.Instance.gearMaxQuestCount++;
			}
		}
		else
		{
			if (SavedData.Instance.suitHpLevels[suitId]+SavedData.Instance.suitPwLevels[suitId]
					+SavedData.Instance.suitAmmoLevels[suitId]+SavedData.Instance.suitSkillLevels[suitId] >= 20)
			{
				SavedData.Instance.gearMaxQuestCount++;
			}
		}
		
		// Quest progress is checked before saving, so any completion is stored in the same Save
		// call.
		SavedData.Instance.CheckQuestCompleted();
		
		OnCostumeHelper();
		SavedData.Instance.Save();
		
		if (onUpdateCoin != null)
			onUpdateCoin();
		
		Invoke("CostumeUpgradeSucess", 0.5f);
	}
	
	/// <summary>
	/// Server result for a suit upgrade: suits stores level + 1, which keeps owned values above 0.
	/// </summary>
	void OnUpgradeSuitOK(int _suitId, int _level, int _coin)
	{
		SavedData.Instance.coins = _coin;
		SavedData.Instance.suits[_suitId] = _level+1;
		OnCostumeHelper();
		
		if (onUpdateCoin != null)
			onUpdateCoin();
		
		Invoke("CostumeUpgradeSucess", 0.5f);
	}
	
	/// <summary>
	/// Shares the no-money dialog for errors; the error code is used as a language key, and the
	/// dialog opens after the menu refresh.
	/// </summary>
	void OnUpgradeSuitFail(string _errorCode)
	{
		StopConnectingHelper();
		OnCostumeHelper();
		
		noMoneyDialog.guiTextMulti[0].SetValue(Language.Get(_errorCode));
		Invoke("NoMoneyDialogOn", 0.5f);
	}
	
	/// <summary>
	/// Invoked by name; renaming this method would stop the delayed dialog from opening.
	/// </summary>
	void NoMoneyDialogOn()
	{
		noMoneyDialog.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Invoked by name after an upgrade. It refreshes the panels, then fills the popup for the stat
	/// in upgradeType. Levels are stored from 0, so a stored 2 is shown as level 3.
	/// </summary>
	public void CostumeUpgradeSucess()
	{
		Debug.Log("CostumeUpgradeSucess");
		UpdateUIHelper();
		
		int level = 0;
		string number = string.Format(Language.Get("No."), currentDisplayIndex+1);
		string name = Language.Get(string.Format("Costume{0:00}", currentSuit+1));
		
		upgradeSuccess.gameObject.SetActive(true);
		upgradeSuccess.guiTitle.SetValue("[00ff00]"+Language.Get("CONGRATULATIONS")+"[-]");
		upgradeSuccess.guiLabels[0].text = number;
		upgradeSuccess.guiTextMulti[0].SetKey(string.Format("Costume{0:00}", currentSuit+1));
		
		string attribute = string.Empty;
		switch(upgradeType)
		{
		case 0:
			level = SavedData.Instance.suitHpLevels[currentSuit];
			attribute = Language.Get("gear_health");
			break;
		case 1:
			level = SavedData.Instance.suitPwLevels[currentSuit];
			attribute = Language.Get("gear_power");
			break;
		case 2:
			level = SavedData.Instance.suitAmmoLevels[currentSuit];
			attribute = Language.Get("gear_ammo");
			break;
		case 3:
			level = SavedData.Instance.suitSkillLevels[currentSuit];
			attribute = Language.Get("gear_skill");
			break;
		}
		upgradeSuccess.guiTextMulti[1].SetValue(attribute+" "+Language.Get("upgraded_to"));
		upgradeSuccess.guiLabels[3].text = string.Format(Language.Get("Level_"), level+1);
		// The icon sprite is looked up by costumeActive at currentSuit + 1, one entry past the
		// suit id.
		upgradeSuccess.sprites[0].spriteName =  string.Format("v2_general_costume_{0:00}a",Constant.costumeActive[currentSuit+1]);
		
		// SFX is on unless the "SFX" preference is set to something other than 1.
		bool _playSfx = PlayerPrefs.GetInt("SFX", 1) == 1; 
		if (_playSfx)
			AudioSource.PlayClipAtPoint(audioOnUpgrade, Vector3.zero);

		if (onUpdateCoin != null)
			onUpdateCoin();
	}
	
	/// <summary>
	/// Closes the popup. Suit 8 just raised to power level 1 schedules tutorial step 15 half a
	/// second later.
	/// </summary>
	public void OnCostumeUpgradeOK()
	{
		upgradeSuccess.SendMessage("AnimateAndInactive");
		if (currentUpgradeType == 1 && currentSuit == 8)
		{
			if (SavedData.Instance.suitPwLevels[currentSuit] == 1)
			if (gc != null)
			{
				Invoke("CheckTutorialHelper15", 0.5f);
			}
		}
	}
	
	void CheckTutorialHelper15()
	{
		gc.CheckTutorialHelper(15);
	}
	
	/// <summary>
	/// Equipping runs the same path as a Connector equip success.
	/// </summary>
	void OnEquip()
	{
		OnUpdateCostumeOK();
	}
	
	/// <summary>
	/// Without a TitleSceneManager the host menu is reopened before the equipped dialog animates
	/// out.
	/// </summary>
	void OnEquippedOK()
	{
		if (ui == null)
		{
			gameController.SendMessage("OnCostumeMenu");
		}
		equippedDialog.SendMessage("AnimateAndInactive");
	}
	
	/// <summary>
	/// Shows a waiting state: the title manager's overlay when present, otherwise the local
	/// connecting dialog.
	/// </summary>
	void ConnectingHelper()
	{
		if (ui != null)
		{
			ui.OnWaitNoBG();
		}
		else
		{
			connecting.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Only the local connecting dialog is closed here; the title manager's overlay is not
	/// dismissed by this method.
	/// </summary>
	void StopConnectingHelper()
	{
		if (ui == null)
		{
			connecting.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Unlocks with pieces when the player holds enough, keeping the surplus: 12 held against 10
	/// needed leaves 2. Otherwise it shows how many are missing: 7 against 10 shows 3.
	/// </summary>
	public void OnUnlock()
	{
		Debug.Log("OnUnlock");
		
		if (Constant.suitPieces[currentSuit] <= SavedData.Instance.suitPieces[currentSuit])
		{
			OnUnlockSuitOK(currentSuit, 0, SavedData.Instance.iapCoins, SavedData.Instance.suitPieces[currentSuit] - Constant.suitPieces[currentSuit]);
		}
		else
		{
			string name = Language.Get(string.Format("Costume{0:00}", currentSuit+1));
			string number = string.Format(Language.Get("No."), currentDisplayIndex+1);
			int more = Constant.suitPieces[currentSuit] - SavedData.Instance.suitPieces[currentSuit];
			notEnoughPiecesDialog.gameObject.SetActive(true);
			notEnoughPiecesDialog.guiTextMulti[0].SetValue(string.Format(Language.Get("You_need_n"), more) + " "+Language.Get("pieces_more_to_unlock"));
		}
	}
	
	/// <summary>
	/// Shared by piece, diamond and Connector unlocks. It writes the diamonds, pieces and level +
	/// 1, counts the gear quest, and saves. It then recolours the preview plain and clears the lock
	/// overlay on the currently shown button.
	/// </summary>
	void OnUnlockSuitOK(int _suitId, int _level, int _iapCoin, int _costumePieces)
	{
		StopConnectingHelper();
		SavedData.Instance.iapCoins = _iapCoin;
		SavedData.Instance.suitPieces[_suitId] = _costumePieces;
		SavedData.Instance.suits[_suitId] = _level + 1;

		SavedData.Instance.gearQuestCount++;
		
		SavedData.Instance.CheckQuestCompleted();
		
		currentSuit = _suitId;
		
		// The coroutine refreshes the menu at once and shows the unlocked dialog after 0.5 s.
		StartCoroutine(EquippedDialogActive());
		
		costumeButtons[currentDisplayIndex].sprites[4].gameObject.SetActive(false);
		
		SavedData.Instance.Save();
		
		AvatarAnimation animator = currentModel.GetComponent<AvatarAnimation>();
		
		SkinnedMeshRenderer currentRender 	= currentModel.GetComponentInChildren<SkinnedMeshRenderer>();
		Materials 	currentMaterials 	= currentModel.GetComponentInChildren<Materials>();
		currentRender.material = currentMaterials.materialPlain[0];
		if (animator.gun.gunRenderer != null)
		{
			animator.gun.gunRenderer.material = currentMaterials.materialPlain[0];
		}
		if (animator.gun2 != null)
		{
			animator.gun2.gunRenderer.material = currentMaterials.materialPlain[0];
		}
		
		// Ends the unlock tutorial when it had locked the back button. The first-gear tutorial is
		// left active here because it ends on equip in OnUpdateCostumeOKDelay.
		if ((backButton.isEnabled==false) && (!unlockTutorialFor1stGear))
		{
			backButton.isEnabled = true;
			backButtonBg.spriteName = "v5_result_bgbtn3";
			SetCostumeButtonActive();
			
			unlockBubble.SetActive(false);
			
			if (onUnlockTutorialFiniah != null)
				onUnlockTutorialFiniah();
		}
	}
	
	/// <summary>
	/// The panel refresh waits until after the 0.5 s delay, so it runs after the host menu has been
	/// rebuilt.
	/// </summary>
	IEnumerator EquippedDialogActive()
	{
		OnCostumeHelper();
		yield return new WaitForSeconds(0.5f);
		UpdateUIHelper();
		string _no = string.Format(Language.Get("No."), currentDisplayIndex+1);
		string _name = Language.Get(string.Format("Costume{0:00}", currentSuit+1));
		
		unlockedDialog.guiTextMulti[0].SetValue(Language.Get("You_unlocked"));
		unlockedDialog.guiLabels[1].text = _no;
		unlockedDialog.guiTextMulti[1].SetValue(_name);
		unlockedDialog.gameObject.SetActive(true);
		
		Debug.Log(string.Format("currentSuit:{0}, costume:{1}", currentSuit, Constant.costumeActive[currentSuit+1]));
		unlockedDialog.sprites[0].spriteName =  string.Format("v2_general_costume_{0:00}a",Constant.costumeActive[currentSuit+1]);
		
		bool _playSfx = PlayerPrefs.GetInt("SFX", 1) == 1; 
		if (_playSfx)
			AudioSource.PlayClipAtPoint(audioOnUpgrade, Vector3.zero);
		
		if (onUpdateCoin != null)
				onUpdateCoin();
	}
	
	void OnUnlockDialogClose()
	{
		unlockedDialog.SendMessage("AnimateAndInactive");
	}
	
	void OnUnlockSuitFail(string _errorCode)
	{
		StopConnectingHelper();
		OnCostumeHelper();
		noMoneyDialog.guiTextMulti[0].SetValue(Language.Get(_errorCode));
		Invoke("NoMoneyDialogOn", 0.5f);
	}
	
	void OnNoPiecesOk()
	{
		notEnoughPiecesDialog.SendMessage("AnimateAndInactive");
	}
	
	void OnNoMoneyOK()
	{
		noMoneyDialog.SendMessage("AnimateAndInactive");
	}
	
	/// <summary>
	/// Closes the dialog at once and asks the host object to assign messages.
	/// </summary>
	void OnNoMoneyOKToMessage()
	{
		noMoneyDialog.gameObject.SetActive(false);
		messageController.SendMessage("AssignMessages");
	}
	
	/// <summary>
	/// The model is placed for the main screen before the host leaves the menu, so the player keeps
	/// the chosen avatar.
	/// </summary>
	public void OnCostumeBack()
	{
		PositionModelOnMain();
		if (ui != null)
		{
			ui.OnMain();

		}
		else
		{
			gameController.SendMessage("OnCostumeBack");
		}
	}
	
	/// <summary>
	/// Re-enters the costume menu on whichever host is active; called after every change to
	/// SavedData.
	/// </summary>
	void OnCostumeHelper()
	{
		if (ui != null)
		{
			ui.OnCostume();
		}
		else
		{
			gameController.SendMessage("OnCostumeMenu");
		}
	}
	
	
	
	/// <summary>
	/// The equip result is applied 0.5 s after the menu refresh.
	/// </summary>
	void OnUpdateCostumeOK()
	{
		OnCostumeHelper();
		Invoke("OnUpdateCostumeOKDelay", 0.5f);
	}
	
	/// <summary>
	/// Commits the equip: saves currentSuit as equipped, sets updatedCostume for
	/// PositionModelOnMain, and shows the equipped dialog. If a tutorial had locked the back
	/// button, it re-enables every button and hides the tutorial bubbles.
	/// </summary>
	void OnUpdateCostumeOKDelay()
	{
		updatedCostume = true;
		SavedData.Instance.currentSuit = currentSuit;
		string number = string.Format(Language.Get("No."), currentDisplayIndex+1);
		
		SavedData.Instance.Save();
		
		
		equippedDialog.gameObject.SetActive(true);
		equippedDialog.guiTitle.SetKey("Message");
		equippedDialog.guiTextMulti[0].SetKey("You_are_equipped");
		equippedDialog.guiLabels[1].text = number;
		equippedDialog.guiTextMulti[1].SetKey(string.Format("Costume{0:00}", currentSuit+1));
		
		UpdateUIHelper();
		
		if (backButton.isEnabled==false)
		{
			backButton.isEnabled = true;
			backButtonBg.spriteName = "v5_result_bgbtn3";
			SetCostumeButtonActive();
			
			unlockBubble.SetActive(false);
			bubbleForEquipButton.SetActive(false);
			
			if (onUnlockTutorialFiniah != null)
				onUnlockTutorialFiniah();
		}
	}
	
	/// <summary>
	/// Unlike the other failure handlers, the text is shown as given, not looked up as a language
	/// key.
	/// </summary>
	void OnUpdateCostumeFail(string _error)
	{
		StopConnectingHelper();
		OnCostumeHelper();
		noMoneyDialog.guiTextMulti[0].SetValue(_error);
		Invoke("NoMoneyDialogOn", 0.5f);
	}
	
	/// <summary>
	/// Sends the broken suit and message id to the Connector and shows the waiting state until a
	/// result handler runs.
	/// </summary>
	public void RepairFree(Message _m)
	{
		Connector.Instance().RepairSuitFree(_m.brokenSuit, _m.messageId);
		ConnectingHelper();
	}
	
	/// <summary>
	/// When a GameController exists, an equipped preview becomes the player's avatar. Without an
	/// equip, the preview is hidden and the old avatar is shown again. The player then plays Win on
	/// LevelWin and Lose otherwise. Without a GameController the model moves to modelRoots[1]. In
	/// every case it ends at the parent's origin with unit scale.
	/// </summary>
	public void PositionModelOnMain()
	{
		if (currentModel != null)
		{
			if (gc != null)
			{
				if (updatedCostume)
				{
					currentModel.transform.parent = gc.players[0];
				}
				else
				{
					currentModel.SetActive(false);
				}
				PlayerController pc = gc.players[0].GetComponent<PlayerController>();
				if (pc != null)
				{
					if (updatedCostume)
					{
						pc.avatar = currentModel;
						pc.animator = currentModel.GetComponent<Animator>();
					}
					else
					{
						pc.avatar.SetActive(true);
					}
					
					if (gc.state == GameState.LevelWin)
					{
						pc.Win();
					}
					else
					{
						pc.Lose();
					}
						
						
				}
			}
			else
			{
				currentModel.transform.parent = modelRoots[1];
			}
			
			currentModel.transform.localPosition = Vector3.zero;
			currentModel.transform.localRotation = Quaternion.identity;
			currentModel.transform.localScale = Vector3.one;
		}
	}
	
	/// <summary>
	/// _index is a display position; the price uses the same formula as OnSelectCostume. An
	/// affordable unlock takes the diamonds and sets pieces to 0; otherwise the diamond store
	/// opens.
	/// </summary>
	void UnlockByDiamond(int _index)
	{
		int suitId = Constant.costumeDisplayOrder[_index];
		int cost = Mathf.FloorToInt(
				(1.0f-(float)SavedData.Instance.suitPieces[suitId]/Constant.suitPieces[suitId])
				*Constant.suitIapCoins[suitId]);
				
		if (cost <= SavedData.Instance.iapCoins)
		{
			OnUnlockSuitOK(currentSuit, 0, 
				SavedData.Instance.iapCoins-cost, 0);
		}
		else
		{
			//Not enough Diamond
			StoreHelper();
		}
	}
	
	void StoreHelper()
	{
		if (ui != null)
		{
			ui.gameObject.SendMessage("OnStoreDiamond");
		}
		else
		{
			gameController.SendMessage("OnStoreDiamond");
		}
	}
	
	/// <summary>
	/// Must run before Start, which is the only place this flag is read.
	/// </summary>
	public void UnlockTutorial()
	{
		unlockTutorial = true;
	}
	
	/// <summary>
	/// Also set by Start from the unlock1stGearTutorial preference; it keeps OnUnlockSuitOK from
	/// ending the menu lock.
	/// </summary>
	public void UnlockTutorialFor1stGear()
	{
		unlockTutorialFor1stGear = true;
	}
	
	/// <summary>
	/// Shows the info panel in place of the upgrade or unlock panels and records it in showingInfo
	/// for later refreshes. Any running GameController tutorial is ended.
	/// </summary>
	void OnCostumeInfo()
	{
		showingInfo = true;
		info.SetActive(true);
		
		if (SavedData.Instance.suits[currentSuit] > 0)
		{
			upgrade.SetActive(false);
		}
		else
		{
			unlock.SetActive(false);
			equipbutton.SetActive(false);
			equipped.SetActive(false);
			upgrade.SetActive(false);
		}
		
		if (gc != null)
		{
			gc.OnTutorialFinish();
		}
	}
	
	/// <summary>
	/// Restores the panels the info view replaced, using ownership to choose upgrade or unlock.
	/// </summary>
	void OnCostumeInfoReturn()
	{
		showingInfo = false;
		info.SetActive(false);
		if (SavedData.Instance.suits[currentSuit] > 0)
		{
			upgrade.SetActive(true);
		}
		else
		{
			unlock.SetActive(true);
			equipbutton.SetActive(false);
			equipped.SetActive(false);
			upgrade.SetActive(false);
		}
	}
}
