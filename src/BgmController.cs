using UnityEngine;

/// <summary>
/// Sound effects of the scene, played when the SFX option is on. It sits on the object tagged
/// GameController.
/// </summary>
public class BgmController : MonoBehaviour {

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
