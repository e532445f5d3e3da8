using UnityEngine;
using System.Collections;

/// <summary>
/// On the object tagged "GameController" (with BgmController). Raises the level's load events a
/// frame after AutoConstructScene has built the stage in its Start, then starts the run; keeps the
/// current mission, the tutorials and the level's end and restart.
/// </summary>
public class GameController : MonoBehaviour {
	public static event System.Action onPreLoaded;
	public static event System.Action onLoaded;
	public static event System.Action onPostLoaded;
	public static event System.Action onRestart;
	public static event System.Action onAction;
	public static event System.Action onCupShown;
	public static event System.Action onResetMissionUI;
	public static event System.Action onUpdateCoin;
	public static event System.Action<int> onTutorial;
	public static event System.Action<bool> onBattleUI;

	public static GameController instance;
	public static PlayerData currentMission;

	public PlayerData missionType;
	public int missionCount = 1;
	public UIComboHit[] uiComboHits;
	public Transform[] players;
	public GameState state;
	public float timeToRun = 1f;
	int tutorial = -1;

	void Awake() {
		instance = this;
	}

	IEnumerator Start() {
		NewRun();
		yield return null;
		// spawners first take their table settings, then the stage is wired, then shown
		if (onPreLoaded != null) onPreLoaded();
		if (onLoaded != null) onLoaded();
		if (onPostLoaded != null) onPostLoaded();
		StartCoroutine(Go());
	}

	IEnumerator Go() {
		yield return new WaitForSeconds(timeToRun);
		if (onAction != null) onAction();
		foreach (PlayerController p in PlayerController.player) {
			if (p != null) p.Run();
		}
	}

	/// <summary>
	/// Shows tutorial _id unless it was finished before (PlayerPrefs "Tutorial" + id) or another
	/// one is showing; true when shown.
	/// </summary>
	public bool CheckTutorialHelper(int _id) {
		if (tutorial >= 0 || PlayerPrefs.GetInt("Tutorial" + _id, 0) != 0) return false;
		tutorial = _id;
		if (onTutorial != null) onTutorial(_id);
		return true;
	}

	public void OnTutorialFinish() {
		if (tutorial < 0) return;
		PlayerPrefs.SetInt("Tutorial" + tutorial, 1);
		tutorial = -1;
	}

	/// <summary>
	/// After the last spawner: the human wins the level with more than half the cups; the coins
	/// picked up are banked.
	/// </summary>
	public void LevelFinish() {
		int won = 0;
		foreach (int c in SavedData.cups) {
			if (c == 0) won++;
		}
		state = won * 2 > SavedData.cups.Count ? GameState.LevelWin : 0;
		PlayerController.LevelFinish(state == GameState.LevelWin);
		SavedData.Instance.coins += SavedData.coinsObtained;
		SavedData.Instance.Save();
		if (onUpdateCoin != null) onUpdateCoin();
		if (onCupShown != null) onCupShown();
		if (onBattleUI != null) onBattleUI(true);
	}

	public void Restart() {
		StopAllCoroutines();
		NewRun();
		if (onResetMissionUI != null) onResetMissionUI();
		if (onRestart != null) onRestart();
		StartCoroutine(Go());
	}

	void NewRun() {
		SavedData.cups.Clear();
		SavedData.coinsObtained = 0;
		state = 0;
	}
}
