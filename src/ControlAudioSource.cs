/*
 * Mutes the object's AudioSource whenever the SFX preference is not 1. It rechecks on enable, on
 * start and on each onSFXChanged event.
 */
using UnityEngine;

public class ControlAudioSource : MonoBehaviour {
	void OnEnable() {
		OptionController.onSFXChanged += OnSfxChanged; 
		OnSfxChanged();
	}
	
	void OnDisable() {
		OptionController.onSFXChanged -= OnSfxChanged; 
	}
	
	void Start() {
		OnSfxChanged();
	}
	
	private void OnSfxChanged() {
		if (gameObject.audio != null) {
			gameObject.audio.mute = !(PlayerPrefs.GetInt("SFX", 1) == 1);
		}
	}
}
