// Stand-in for the PlayHaven Unity SDK: the reward it hands to OnPlayHavenRewardGiven, and the content requester; a plain stand-in.
using System.Collections.Generic;
using UnityEngine;

namespace PlayHaven {
	public class Reward {
		public string name;
		public int quantity;

		public override string ToString() {
			return string.Format("{0} x {1}", name, quantity);
		}
	}

	// Answers RequestPlayHavenContent: records it, and hands the reward a run or test set (if any) to the
	// object's OnPlayHavenRewardGiven receivers, as the SDK does when shown content unlocks a reward.
	public class PlayHavenContentRequester : MonoBehaviour {
		public static Reward nextReward;
		public static int requests;

		void RequestPlayHavenContent() {
			requests++;
			if (nextReward == null)
				return;
			Reward r = nextReward;
			nextReward = null;
			SendMessage("OnPlayHavenRewardGiven", r, SendMessageOptions.DontRequireReceiver);
		}
	}
}
