/// <summary>
/// The way a treasure box moves from its point, one per entry in MultiSpawner.treasureDirection.
/// </summary>
public enum MoveDirection {
	left,
	right,
	forward,
}
