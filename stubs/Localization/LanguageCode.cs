// Stands in for the localization package's LanguageCode: the codes the game switches to (EN keeps 25, the saved preference).
public enum LanguageCode {
	EN = 25,
	TW
}
