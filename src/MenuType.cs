/// <summary>
/// Two menu kinds, with Main as 0 and MessageMenu as 1.
/// </summary>
public enum MenuType {
	Main,
	MessageMenu,
}
