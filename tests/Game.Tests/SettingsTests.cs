/*
 * Checks that LanguageSetting saves and restores its language through PlayerPrefs and changes what
 * Language.Get returns. Also checks that OptionController's toggles save BGM and SFX, mute the
 * matching AudioSources and raise onSFXChanged. A relaunch is simulated with EngineHost.Reset,
 * then setting Application.persistentDataPath back to the test's dataPath, so the new run reads
 * what the previous one saved.
 */
using UnityEngine;
using Xunit;

public class SettingsTests : EngineTest {
	[Fact]
	public void LanguageIsRestoredAtStartAndSwitchingChangesTheTexts() {
		LanguageSetting setting = new GameObject("Language").AddComponent<LanguageSetting>();
		EngineHost.Step();
		// With nothing saved, the first start stores 25.
		Assert.Equal(25, PlayerPrefs.GetInt("Language"));
		string english = Language.Get("Lv");
		setting.SwitchToTW();
		Assert.Equal((int)LanguageCode.TW, PlayerPrefs.GetInt("Language"));
		Assert.NotEqual(english, Language.Get("Lv"));
		// An unknown key comes back unchanged.
		Assert.Equal("no such key", Language.Get("no such key"));

		EngineHost.Reset();
		Application.persistentDataPath = dataPath;
		LanguageSetting restored = new GameObject("Language").AddComponent<LanguageSetting>();
		EngineHost.Step();
		Assert.Equal(LanguageCode.TW, restored.currentLanguage);
	}

	[Fact]
	public void AFirstLaunchKeepsTheDesignersLanguageAtTheNextLaunch() {
		string english = Language.Get("Lv");
		for (int launch = 0; launch < 2; launch++) {
			EngineHost.Reset();
			Application.persistentDataPath = dataPath;
			// The language set before the first step plays the scene's setting. After two launches
			// the saved and shown language is still TW.
			new GameObject("Language").AddComponent<LanguageSetting>().currentLanguage = LanguageCode.TW;
			EngineHost.Step();
		}
		Assert.Equal((int)LanguageCode.TW, PlayerPrefs.GetInt("Language"));
		Assert.NotEqual(english, Language.Get("Lv"));
	}

	[Fact]
	public void TogglesSaveMuteTheMusicAndEffectsAndTellListeners() {
		// BGM is saved as off before start, so the music toggle starts off and the song muted. SFX
		// has no saved value and starts on.
		PlayerPrefs.SetInt("BGM", 0);
		GameObject options = new GameObject("Options");
		OptionController controller = options.AddComponent<OptionController>();
		controller.toggleBgm = new GameObject("Bgm").AddComponent<UIToggle>();
		controller.toggleSfx = new GameObject("Sfx").AddComponent<UIToggle>();
		GameObject enemy = new GameObject("Enemy");
		AudioSource source = enemy.AddComponent<AudioSource>();
		enemy.AddComponent<ControlAudioSource>();
		GameObject music = new GameObject("Bgm") { tag = "Bgm" };
		AudioSource song = music.AddComponent<AudioSource>();
		// BgmController sits on the object tagged GameController and refers to the Bgm component
		// on the music object tagged Bgm.
		new GameObject("GameController") { tag = "GameController" }.AddComponent<BgmController>().music = music.AddComponent<Bgm>();
		int changes = 0;
		OptionController.onSFXChanged += () => changes++;
		EngineHost.Step();
		Assert.False(controller.toggleBgm.value);
		Assert.True(controller.toggleSfx.value);
		Assert.False(source.mute);
		Assert.True(song.mute);

		// Setting a toggle's value saves, raises the event and mutes at once, with no step in
		// between.
		controller.toggleSfx.value = false;
		Assert.Equal(0, PlayerPrefs.GetInt("SFX"));
		Assert.Equal(1, changes);
		Assert.True(source.mute);
		controller.toggleBgm.value = true;
		Assert.Equal(1, PlayerPrefs.GetInt("BGM"));
		Assert.False(song.mute);
	}
}
