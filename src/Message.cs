using System.Collections.Generic;

/// <summary>
/// One inbox message from the game server (Connector.GetMessages fills messages).
/// </summary>
public class Message {
	public static List<Message> messages = new List<Message>();

	public int messageId;
	// a MsgType value
	public int type;
	public int fromUid;
	public string fromName;
	public string fromIcon;
	public int fromLevel;
	// 100 and above are event stages
	public int stage;
	public int brokenSuit;

	public static void Remove(int _messageId) {
		messages.RemoveAll(m => m.messageId == _messageId);
	}
}
