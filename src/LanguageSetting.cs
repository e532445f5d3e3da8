/*
 * Keeps the chosen language in PlayerPrefs under "Language" as an int. At start it restores the
 * saved value, or saves the default when none exists, then applies it. SwitchLanguage applies,
 * saves and raises languageSwitched for listeners.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LanguageSetting : MonoBehaviour {

	public LanguageCode currentLanguage = LanguageCode.EN;

	public static event System.Action languageSwitched;

	public bool updateNow;

	private void Start () 
	{
		if(PlayerPrefs.HasKey("Language"))
		{
			// The stored int is cast straight back to LanguageCode.
			currentLanguage = (LanguageCode)PlayerPrefs.GetInt("Language");
		}
		else
		{
			PlayerPrefs.SetInt("Language",(int)currentLanguage);
		}
		
		Language.SwitchLanguage(currentLanguage);

	}
	

	public void SwitchLanguage (LanguageCode _code)
	{
		currentLanguage = _code;

		Language.SwitchLanguage(currentLanguage);

		PlayerPrefs.SetInt("Language",(int)currentLanguage);

		// The event is null when nothing has subscribed.
		if(languageSwitched != null)
			languageSwitched();
	}

	public void SwitchToEN()
	{
		SwitchLanguage(LanguageCode.EN);
	}

	public void SwitchToTW()
	{
		SwitchLanguage(LanguageCode.TW);
	}
	
	public void SwitchToHK()
	{
		SwitchLanguage(LanguageCode.TW);
	}

}
