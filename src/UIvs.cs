/*
 * Fills the versus screen at start, with slot 0 for the local player and slot 1 for the opponent.
 * Stored levels start at zero, so they are shown plus one in the localized format.
 */
using UnityEngine;

public class UIvs : MonoBehaviour {

	public UILabel[] playerNames;
	public UITexture[] vsIcons;
	public UITexture[] opponentIcons;
	

	public UILabel[] levels;

	void Start () {
		playerNames[0].text = SavedData.Instance.name;
		levels[0].text = string.Format(Language.Get("Lv"), SavedData.Instance.currentLevel + 1);
		playerNames[1].text = SavedData.Opponent.name;
		levels[1].text = string.Format(Language.Get("Lv"), SavedData.Opponent.currentLevel + 1);
	}
	
	void Update () {
	
	}
}
