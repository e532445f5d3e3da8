/*
 * Fires spears at the tagged player while started, spawning the prefab here every timePerShot
 * seconds and giving each spear the player as target and this device as origin. Loading finds the
 * player; restart or a status message of 0 stops firing, and any positive status starts it.
 */
using UnityEngine;

public class TrapSpearDevice : MonoBehaviour {

    public string playerTag = "Player1";
	public Transform spearPrefab;
    public bool started;

    public int trapType = -1;

    public float timePerShot = 0.5f;
    float timeRemainToShot;
    Transform playerTransform;

    private void OnEnable() {
        GameController.onLoaded += Assign;
        GameController.onRestart += Restart;
    }

    private void OnDisable() {
        GameController.onLoaded -= Assign;
        GameController.onRestart -= Restart;
    }

    void Assign() {
        GameObject _player = GameObject.FindWithTag(playerTag);
        if (_player != null) {
            playerTransform = _player.transform;
        }
    }

    void Restart() {
        SetTrapStatus(0);
    }

    void Start() {

    }

    void Update () {
        if (started) {
            timeRemainToShot -= Time.deltaTime;
            // The timer is zeroed on each status change, so the first spear fires on the next
            // frame; with 0.5 the rest follow every half second.
            if (timeRemainToShot <= 0) {
				  Transform spear = (Transform)Instantiate(spearPrefab, this.transform.position, Quaternion.identity); 
				  TrapSpear trapSpear = spear.GetComponent<TrapSpear>();
				  // Stays null if no player was found on load.
				  trapSpear.target = playerTransform;
                  trapSpear.from = this.transform;
                  timeRemainToShot = timePerShot;
            }
        }
    }

    void OnPlayAnimation(int _status) {
        SetTrapStatus(_status);
    }

    void SetTrapStatus (int _status) {
        started = (_status > 0) ? true : false;
        timeRemainToShot = 0.0f;
    }
}
