/// <summary>
/// Kind of an inbox message; Message.type holds this value as the server sends it.
/// </summary>
public enum MsgType {
	Win,
	Lose,
	Repair,
	RepairRequest,
	RepairFromFriend,
}
