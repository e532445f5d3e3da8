/// <summary>
/// The zero value is False, so an unset field reads as False.
/// </summary>
public enum Animated {
	False,
	True,
}
