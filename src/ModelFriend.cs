/// <summary>
/// Friendship as the game server reports it.
/// </summary>
public class ModelFriend {
	public enum FriendStatus {
		NONE,
		REQUEST_SENT,
		FRIEND,
	}
}
