/*
 * Loads the music and sound-effect switches from PlayerPrefs, shows them on two toggles, and on
 * each toggle change stores the new 1 or 0 and raises a static event.
 */
using UnityEngine;

public class OptionController : MonoBehaviour {
	public UIToggle toggleBgm;
	public UIToggle toggleSfx;
	public int bgm;
	public int sfx;
	
	public static event System.Action	onBGMChanged;
	public static event System.Action	onSFXChanged;

	// Use this for initialization
	void Start () {
		// A missing key reads as 1, so both switches start on.
		bgm = PlayerPrefs.GetInt("BGM", 1);
		sfx = PlayerPrefs.GetInt("SFX", 1);
		
		toggleBgm.value = (bgm==1);
		toggleSfx.value = (sfx==1);
		
		EventDelegate.Add(toggleBgm.onChange, OnToggleBgm);
		EventDelegate.Add(toggleSfx.onChange, OnToogleSfx);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnToggleBgm()
	{
		bgm = toggleBgm.value ? 1 : 0;
		
		PlayerPrefs.SetInt("BGM", bgm);
		
		// A static event stays null until something subscribes.
		if(onBGMChanged!=null){
			onBGMChanged();
		}
	}
	
	void OnToogleSfx()
	{
		sfx = toggleSfx.value ? 1 : 0;
		
		PlayerPrefs.SetInt("SFX", sfx);
		
		if(onSFXChanged!=null){
			onSFXChanged();
		}
	}
}
