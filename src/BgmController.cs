using UnityEngine;

/// <summary>
/// Sound effects of the scene, played when the SFX option is on, and its music, muted when the BGM
/// option is off. It sits on the object tagged GameController.
/// </summary>
public class BgmController : MonoBehaviour {
	// the scene's music, tagged Bgm as the one kept from the scene before is
	public Bgm music;
	public float fadeTime = 1f;

	void OnEnable() {
		OptionController.onBGMChanged += OnBGMChanged;
	}

	void OnDisable() {
		OptionController.onBGMChanged -= OnBGMChanged;
	}

	// The scene's music fades in; the kept one fades out and is destroyed.
	void Start() {
		foreach (GameObject _bgm in GameObject.FindGameObjectsWithTag("Bgm")) {
			Bgm _b = _bgm.GetComponent<Bgm>();
			_b.FadeNow(fadeTime, _b == music ? Fade.In : Fade.Out, _b != music);
		}
		OnBGMChanged();
	}

	void OnBGMChanged() {
		foreach (GameObject _bgm in GameObject.FindGameObjectsWithTag("Bgm")) {
			_bgm.audio.mute = PlayerPrefs.GetInt("BGM", 1) != 1;
		}
	}

	// Through this object's AudioSource, added if missing.
	public void PlaySfx(AudioClip _clip) {
		if (PlayerPrefs.GetInt("SFX", 1) != 1) return;
		if (audio == null) gameObject.AddComponent<AudioSource>();
		audio.PlayOneShot(_clip);
	}

	// On a source of its own at this object, so it plays out whatever else plays.
	public void PlayStandalone(AudioClip _clip) {
		if (PlayerPrefs.GetInt("SFX", 1) != 1) return;
		AudioSource.PlayClipAtPoint(_clip, transform.position);
	}
}
