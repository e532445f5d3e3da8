/*
 * Draws the mission progress bar and target icon. MultiSpawner.onPreSpawn sets the target and
 * clears progress. Each PlayerController.onItemObtained count is queued and applied one second
 * later. GameController.onResetMissionUI clears progress but keeps the target.
 */
using UnityEngine;
using System.Collections;

public class UIMissionCount : MonoBehaviour {
	public UISprite fillCount;
	public UISprite icon;
	public int missionObtained;
	public int missionCount;
	public PlayerData missionType;
	
	/// <summary>
	/// A first-in, first-out queue of obtained counts. Each UpdateCount adds one entry and
	/// schedules one UpdateCountAsync, which consumes one.
	/// </summary>
	private ArrayList countToUpdate = new ArrayList();
	
	/// <summary>
	/// Subscriptions live from Awake to OnDestroy, so events still arrive while the object is
	/// disabled.
	/// </summary>
	void Awake()
	{
		PlayerController.onItemObtained += UpdateCount;
		MultiSpawner.onPreSpawn += Reset;
		GameController.onResetMissionUI += ResetProgress;
	}
	
	void OnDestroy()
	{
		PlayerController.onItemObtained -= UpdateCount;				
		MultiSpawner.onPreSpawn -= Reset;
		GameController.onResetMissionUI -= ResetProgress;
	}
	
	// Use this for initialization
	void Start () {
		// The initial mission comes from the object tagged GameController, if there is one.
		GameObject goGameController = GameObject.FindWithTag("GameController");
		if (goGameController != null)
		{
			GameController script = goGameController.GetComponent<GameController>();
			Reset(0, script.missionType, script.missionCount);			
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void UpdateCount(int _playerIndex, int _missionObtained, int _missionCount)
	{
		missionCount = _missionCount;
		countToUpdate.Add(_missionObtained);
		Invoke("UpdateCountAsync", 1.0f);				
	}
	
	void UpdateCountAsync()
	{
		if (countToUpdate.Count > 0)
		{
			missionObtained = (int)countToUpdate[0];
			countToUpdate.RemoveAt(0);
			// For example, 3 obtained of 10 gives a fill of 0.3.
			fillCount.fillAmount = (float)missionObtained / missionCount;
		}		
	}
	
	void Reset(int _playerId, PlayerData _missionType, int _missionCount)
	{
		Debug.Log("UIMissionCount Reset " + _missionType.ToString());
		// Mission types up to RedSpider have their own icon; every later type uses the
		// Decapitation icon.
		if ((int)_missionType <= (int)PlayerData.RedSpider)
		{
			icon.spriteName = Constant.enemyIcons[(int)_missionType];
		}
		else
		{
			icon.spriteName = Constant.enemyIcons[(int)PlayerData.Decapitation];
		}
		missionCount = _missionCount;
		missionObtained = 0;
		missionType = _missionType;
		fillCount.fillAmount = 0;
		countToUpdate.Clear();
		// Pending delayed updates are cancelled so counts from before the reset cannot refill the
		// bar.
		CancelInvoke("UpdateCountAsync");
	}
	
	void ResetProgress()
	{
		missionObtained = 0;
		fillCount.fillAmount = 0;
		countToUpdate.Clear();
		CancelInvoke("UpdateCountAsync");
	}
}
