using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// On the object tagged "GameController" (with BgmController). Raises the level's load events a
/// frame after AutoConstructScene has built the stage in its Start, then starts the run; keeps the
/// current mission, the tutorials, the continue offered on time up or death, the level's end with
/// its result window and the costume screen opened from it, and the restart.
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
	public UIResult uiResult;
	public UITimer timer;
	public UITutorial uiTutorial;
	// offered on time up or the human's death; its buttons send OnContinue or GameOver
	public GameObject continueDialog;
	// shown timeToResult after the level's end; the costume screen opens from it
	public UIBattleResult battleResult;
	public float timeToResult = 2f;
	public GameObject costumeMenu;
	int tutorial = -1;
	bool timeUp;

	void Awake() {
		instance = this;
	}

	void OnEnable() {
		UITimer.onTimeUp += OnTimeUp;
		PlayerController.onDead += OnDead;
	}

	void OnDisable() {
		UITimer.onTimeUp -= OnTimeUp;
		PlayerController.onDead -= OnDead;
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
		foreach (PlayerController p in PlayerController.player) {
			if (p != null) p.Run();
		}
	}

	// A spawner's npcs are out: they may fire and anchor their hp bars.
	public void StartAction() {
		if (onAction != null) onAction();
	}

	/// <summary>
	/// Shows tutorial _id (its page of uiTutorial) unless it was shown before (PlayerPrefs
	/// "Tutorial" + id, set now, so what it teaches is enabled) or another one is showing; true
	/// when shown.
	/// </summary>
	public bool CheckTutorialHelper(int _id) {
		if (tutorial >= 0 || PlayerPrefs.GetInt("Tutorial" + _id, 0) != 0) return false;
		tutorial = _id;
		PlayerPrefs.SetInt("Tutorial" + _id, 1);
		if (uiTutorial != null) uiTutorial.OnPage(_id);
		if (onTutorial != null) onTutorial(_id);
		return true;
	}

	public void OnTutorialFinish() {
		if (tutorial < 0) return;
		tutorial = -1;
		if (uiTutorial != null) uiTutorial.OnPage(-1);
	}

	void OnTimeUp() {
		timeUp = true;
		if (continueDialog != null) continueDialog.SetActive(true);
		else GameOver();
	}

	void OnDead(bool _controlByAI) {
		if (_controlByAI) return;
		if (continueDialog != null) continueDialog.SetActive(true);
		else GameOver();
	}

	// The continue button: the continue time after a time up, the human revived after a death.
	void OnContinue() {
		continueDialog.SetActive(false);
		if (timeUp) timer.ContinueTimer();
		timeUp = false;
		PlayerController p = PlayerController.player[0];
		if (p != null && p.currentLife <= 0) p.Revive();
	}

	/// <summary>
	/// After the last spawner: the human wins the level with more than half the cups.
	/// </summary>
	public void LevelFinish() {
		int won = 0;
		foreach (int c in SavedData.cups) {
			if (c == 0) won++;
		}
		EndLevel(won * 2 > SavedData.cups.Count ? GameState.LevelWin : 0, false);
	}

	// The continue dialog's give-up button, or a time up with no dialog: the level is lost.
	public void GameOver() {
		timeUp = false;
		if (continueDialog != null) continueDialog.SetActive(false);
		EndLevel(0, true);
	}

	// The coins picked up are banked and the stage's experience earned; a won stage keeps its best
	// score and unlocks the next one. The result goes to the server. Then the board and the result
	// window show them.
	void EndLevel(GameState _state, bool _over) {
		state = _state;
		PlayerController.LevelFinish(state == GameState.LevelWin);
		SavedData me = SavedData.Instance;
		if (state == GameState.LevelWin) {
			me.stageScores[me.currentStage] = Mathf.Max(me.stageScores[me.currentStage], me.score);
			if (me.currentStage == me.stageUnlocked && me.stageUnlocked + 1 < me.stageScores.Length) {
				me.stageUnlocked++;
				SavedData.isStageUnlocked = true;
			}
		}
		SavedData.Instance.coins += SavedData.coinsObtained;
		SavedData.Instance.currentExp += Constant.stageExp[SavedData.Instance.currentStage];
		SavedData.Instance.currentLevel = Constant.LevelFromExp(SavedData.Instance.currentExp);
		SavedData.Instance.Save();
		Connector.Instance().PostStageResult(new Dictionary<string, string>() {
			{ "stage", me.currentStage.ToString() }, { "score", me.score.ToString() }, { "opponent", SavedData.tankIndex.ToString() }, { "win", state == GameState.LevelWin ? "1" : "0" }
		});
		UpdateCoins();
		if (onCupShown != null) onCupShown();
		if (onBattleUI != null) onBattleUI(true);
		StartCoroutine(ShowResult(_over));
	}

	IEnumerator ShowResult(bool _over) {
		if (uiResult != null) {
			uiResult.UpdateBoard();
			if (state == GameState.LevelWin) uiResult.PlayWinningEffect();
		}
		yield return new WaitForSeconds(timeToResult);
		if (battleResult == null) yield break;
		battleResult.gameObject.SetActive(true);
		// its Start shows the totals before this level
		yield return null;
		battleResult.ShowCoin();
		battleResult.ShowFriendButton();
		if (_over) {
			battleResult.GameOver();
		} else if (state != GameState.LevelWin) {
			battleResult.LevelFail();
		} else {
			battleResult.LevelFinish();
			battleResult.ShowBonus();
			SavedData.Instance.Save();
			UpdateCoins();
		}
	}

	void UpdateCoins() {
		if (uiResult != null) uiResult.UpdateCoins();
		if (onUpdateCoin != null) onUpdateCoin();
	}

	// The costume screen in game: it replaces the result window until its back button.
	void OnCostumeMenu() {
		if (battleResult != null) battleResult.gameObject.SetActive(false);
		costumeMenu.SetActive(true);
	}

	void OnCostumeBack() {
		costumeMenu.SetActive(false);
		if (battleResult != null) battleResult.gameObject.SetActive(true);
	}

	// The diamond store is in the title: the costume screen there opens it.
	void OnStoreDiamond() {
		PlayerPrefs.SetString("PendingCostumeCommand", "OnStoreDiamond");
	}

	void UnloadResources() {
		Resources.UnloadUnusedAssets();
	}

	public void Restart() {
		StopAllCoroutines();
		NewRun();
		foreach (GameObject g in new GameObject[] { continueDialog, costumeMenu, battleResult != null ? battleResult.gameObject : null }) {
			if (g != null) g.SetActive(false);
		}
		if (timer != null) {
			timer.pause = false;
			timer.StartTimer();
		}
		if (onResetMissionUI != null) onResetMissionUI();
		if (onRestart != null) onRestart();
		if (onBattleUI != null) onBattleUI(false);
		StartCoroutine(Go());
	}

	void NewRun() {
		SavedData.cups.Clear();
		SavedData.coinsObtained = 0;
		state = 0;
		timeUp = false;
	}
}
