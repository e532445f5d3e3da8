using UnityEngine;

/// <summary>
/// The opponent list before a battle: friends first, then sample players, each slot's button sending
/// OnLoadLevel(opponent id) to the GameController (UISelectStage). A revenge battle lists only its opponent.
/// </summary>
public class UISelectOpponent : MonoBehaviour {

	public GameObject[] slots;
	public UILabel[] names;
	public UILabel[] levels;
	public UIButtonMessageProp[] buttons;

	void OnEnable() {
		SavedData me = SavedData.Instance;
		int[] ids = me.isRevengeStage ? new int[] { me.currentRevengeOpponent } : me.friendId;
		for (int i = 0; i < slots.Length; i++) {
			slots[i].SetActive(i < ids.Length || !me.isRevengeStage);
			if (i < ids.Length) {
				SavedData data = SavedData.GetInstance(ids[i]);
				Show(i, ids[i], data.name, data.currentLevel);
			}
			else if (!me.isRevengeStage) {
				// a negative id stands for the sample player at that index (SavedData.AssignOpponent)
				int sample = Random.Range(1, UserBase.names.Length);
				Show(i, -sample, UserBase.names[sample], me.currentLevel);
			}
		}
	}

	void Show(int _slot, int _id, string _name, int _level) {
		names[_slot].text = _name;
		levels[_slot].text = string.Format(Language.Get("Lv"), _level + 1);
		buttons[_slot].functionName = "OnLoadLevel";
		buttons[_slot].commandParam = _id;
	}
}
