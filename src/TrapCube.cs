/*
 * Tracks whether the tagged player has moved past this cube without first hurting it, with
 * optional face animations: the first name on reset, the second on a pass and the third on a hit.
 */
using UnityEngine;

public class TrapCube : MonoBehaviour {

    public string playerTag = "Player1";
    public Transform player;
    public bool hittedPlayer;
    public bool playerPassed;
    public bool animate = false;
    public string[] animationNames = new string[] { "Idle", "Sad", "Smile" };

    private void OnEnable () {
        GameController.onLoaded += Assign;
        GameController.onRestart += Restart;
    }

    private void OnDisable () {
        GameController.onLoaded -= Assign;
        GameController.onRestart -= Restart;
    }

    void Start () {
        RestartAsync();
    }

    void Update () {
        if (player == null) return;
        // Only the first crossing counts; once passed or hit, nothing changes until RestartAsync
        // clears both flags.
        if (!playerPassed && !hittedPlayer) {
            // A pass means the player's x is smaller than the cube's.
            if (player.position.x < transform.position.x) {
                playerPassed = true;
                if (animate) animation.Play(animationNames[1]);
            }
        }
    }

    void Assign () {
        GameObject _player = GameObject.FindWithTag (playerTag);
        if (_player != null) {
            player = _player.transform;
        }
    }

    public void Restart () {
        // The reset is called by name two seconds later, so renaming RestartAsync breaks it.
        Invoke("RestartAsync", 2f);
    }

    void RestartAsync () {
        if (animate) animation.Play(animationNames[0]);
        hittedPlayer = false;
        playerPassed = false;
    }

    void OnHurt () {
        // This flag blocks the pass check in Update until the next reset.
        hittedPlayer = true;
        if (animate) animation.Play(animationNames[2]);
    }
}
