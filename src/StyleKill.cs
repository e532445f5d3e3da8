/// <summary>
/// Lists kill styles; Headshot is currently its only value.
/// </summary>
public enum StyleKill {
	Headshot,
}
