// Stands in for the localization package's Language: the current language's string table, read from Resources/Languages/<code>.
using System.Collections.Generic;
using UnityEngine;

public static class Language {
	static Dictionary<string, string> table;

	/// <summary>Loads the table of the code (lines "key<TAB>text"); a missing table leaves every key untranslated.</summary>
	public static void SwitchLanguage(LanguageCode _code) {
		table = new Dictionary<string, string>();
		TextAsset asset = (TextAsset)Resources.Load("Languages/" + _code, typeof(TextAsset));
		if (asset == null)
			return;
		foreach (string line in asset.text.Split('\n')) {
			int tab = line.IndexOf('\t');
			if (tab > 0)
				table[line.Substring(0, tab)] = line.Substring(tab + 1).TrimEnd('\r');
		}
	}

	/// <summary>The text of the key in the current language (EN until switched), or the key itself.</summary>
	public static string Get(string _key) {
		if (table == null)
			SwitchLanguage(LanguageCode.EN);
		string text;
		return table.TryGetValue(_key, out text) ? text : _key;
	}
}
