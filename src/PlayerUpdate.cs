using UnityEngine;

/// <summary>
/// A pickup (coin, mission item): "UpdatePlayer" with a player's tag gives that player its data.
/// </summary>
public class PlayerUpdate : MonoBehaviour {
	public PlayerData type = PlayerData.Coin;
	public int data = 1;

	void UpdatePlayer(string _playerTag) {
		GameObject p = GameObject.FindWithTag(_playerTag);
		if (p != null) {
			p.GetComponent<PlayerController>().UpdateData(type, data);
		}
	}
}
