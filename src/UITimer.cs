/*
 * Runs a countdown from duration plus optional extra time, drawn as a fill sprite and a
 * minutes:seconds label. It pauses while the human player is dead or after the level finishes, and
 * resumes on revive. It grows when time add-ons or continues arrive, and it raises onTimeUp on
 * reaching zero.
 */
using UnityEngine;
using System;

public class UITimer : MonoBehaviour {

	public UISprite sprite;
	public float duration;
	public bool pause;
	public UILabel label;
	public AudioClip sfxCountDown;

	public string[] spriteNormal = new string[] {"v3_battle_top_timer_green", "v3_battle_top_timer_red" };

	//control field
	float timeRemain = -1;
	int lastSec;
	public static event Action onTimeUp;


	void OnEnable() {
		PlayerController.onDead += OnPlayerDead;
		PlayerController.onRevive += OnPlayerRevive;
		PlayerController.onLevelFinish += OnLevelFinish;
		TimeAddOn.onTimeAddOn += AddOn;
	}

	void OnDisable() {
		PlayerController.onDead -= OnPlayerDead;
		PlayerController.onRevive -= OnPlayerRevive;
		PlayerController.onLevelFinish -= OnLevelFinish;
		TimeAddOn.onTimeAddOn -= AddOn;
	}

	void Start () {
		timeRemain = duration + (SavedData.Instance.extraTime ? Constant.extraTime : 0);

		if(label != null) {
			// The label adds one before truncating, so 75.4 seconds left shows 01:16.
			label.text = string.Format ("{0:00}:{1:00}", ((int)(timeRemain + 1) / 60) , ((int)(timeRemain + 1) % 60) );
		}
	}

	void Update () {

		if(pause) {
			return;
		}

		// Once at zero the timer stops here, so onTimeUp fires only on the frame that reaches
		// zero.
		if(timeRemain <= 0)
		{
			return;
		}

		timeRemain = Mathf.Max(timeRemain - Time.deltaTime, 0);
		sprite.fillAmount = timeRemain / duration;
		int sec = ((int)(timeRemain + 1) % 60);

		// sfx
		if(sfxCountDown != null && timeRemain <= 10 && lastSec != sec) {
			AudioSource.PlayClipAtPoint(sfxCountDown, Vector3.zero);
		}
		lastSec = sec;

		if(timeRemain <= 0 && onTimeUp != null) {

			onTimeUp();
		}
		else if ( timeRemain <= 10 ) {
			sprite.spriteName = spriteNormal[1];
		}

		if(label != null) {
			label.text = string.Format ("{0:00}:{1:00}", ((int)(timeRemain + 1) / 60) , ((int)(timeRemain + 1) % 60) );
		}
	}

	
	public void StartTimer() {
		Debug.Log(SavedData.Instance.extraTime);
		timeRemain = duration + (SavedData.Instance.extraTime ? Constant.extraTime : 0);
		Debug.Log(timeRemain);
		sprite.spriteName = spriteNormal[0];

		if(label != null) {
			label.text = string.Format ("{0:00}:{1:00}", ((int)(timeRemain + 1) / 60) , ((int)(timeRemain + 1) % 60) );
		}
	}

	public void ContinueTimer() {
		timeRemain += Constant.continueTime;
		Debug.Log(timeRemain);
		sprite.spriteName = spriteNormal[0];

		if(label != null) {
			// After time has run out, timeRemain equals continueTime exactly and is shown without
			// the extra second.
			if(timeRemain > Constant.continueTime) {
				label.text = string.Format ("{0:00}:{1:00}", ((int)(timeRemain + 1) / 60) , ((int)(timeRemain + 1) % 60) );
			}
			else {
				label.text = string.Format ("{0:00}:{1:00}", ((int)(timeRemain) / 60) , ((int)(timeRemain) % 60) );
			}
		}
	}

	public void OnPlayerDead(bool _controlByAI) {
		// Deaths of AI-controlled players don't stop the clock.
		if(!_controlByAI) {
			pause = true;
		}
	}

	public void OnPlayerRevive() {
		pause = false;
	}

	public void AddOn(float _addOn) {
		timeRemain += _addOn;

		if(label != null) {
			label.text = string.Format ("{0:00}:{1:00}", ((int)(timeRemain + 1) / 60) , ((int)(timeRemain + 1) % 60) );
		}
	}

	void OnLevelFinish() {
		pause = true;
		// Finishing with at least fastGunnerTime left, counting the shown extra second, advances
		// that quest counter.
		if(timeRemain + 1 >= Constant.fastGunnerTime){
			SavedData.Instance.fastGunnerQuestCount++;
		}
	}
}
