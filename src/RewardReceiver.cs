/*
 * Handles PlayHaven reward callbacks by passing the reward's name and quantity to
 * Connector.GetFreeReward and then calling TitleSceneManager.OnConnecting.
 */
using UnityEngine;
using Prime31;

public class RewardReceiver : MonoBehaviour
{
    Connector net;
    TitleSceneManager ui;

    public string[] rewards = {"diamond", "coin"};

	// Use this for initialization
	void Start () {
        AssignGameController();
    }

    private void AssignGameController()
    {
        GameObject go = GameObject.FindWithTag("GameController");
        if (go != null)
        {
            net = go.GetComponent<Connector>();
            ui = go.GetComponent<TitleSceneManager>();
        }
    }

    private void OnPlayHavenRewardGiven(PlayHaven.Reward reward)
    {
        // The GameController references are fetched again before use, so the handler does not
        // depend on Start having found them.
        AssignGameController();
        Debug.Log(string.Format("Reward given = {0}", reward));

        net.GetFreeReward(reward.name, reward.quantity);
        ui.OnConnecting();
    }
}
