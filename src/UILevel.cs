using UnityEngine;

/// <summary>
/// The player's level and the experience bar toward the next level, from an experience total;
/// a level takes Constant.expPerLevel experience. SetExp animates from one total to another over
/// duration.
/// </summary>
public class UILevel : MonoBehaviour {

	public UILabel label;
	public UISprite bar;
	public float duration = 1f;

	int from, to;
	float timeRemain;

	public void SetExp(int _fromExp, int _toExp, bool _animate) {
		from = _fromExp;
		to = _toExp;
		timeRemain = _animate ? duration : 0f;
		Show(_animate ? from : to);
	}

	void Update() {
		if (timeRemain <= 0f)
			return;
		timeRemain -= Time.deltaTime;
		Show(timeRemain <= 0f ? to : Mathf.RoundToInt(Mathf.Lerp(from, to, 1f - timeRemain / duration)));
	}

	// Levels count from 0 and show one higher, as elsewhere.
	void Show(int _exp) {
		label.text = string.Format(Language.Get("Lv"), Constant.LevelFromExp(_exp) + 1);
		bar.fillAmount = (float)(_exp % Constant.expPerLevel) / Constant.expPerLevel;
	}
}
