using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Loads scenes, from the downloaded bundles when Constant.useAssetBundle is set. Bundles are
/// fetched from path + name + ".unity3d"; the setting GAME_BUNDLE_PATH gives path, by default a
/// folder on this machine.
/// </summary>
public class SceneLoader : MonoBehaviour {
	public string path = (Environment.GetEnvironmentVariable("GAME_BUNDLE_PATH") ?? "file://" + System.IO.Path.GetTempPath() + "game-bundles").TrimEnd('/') + "/";

	public void LoadLevel(string _sceneName) {
		if (Constant.useAssetBundle) {
			StartCoroutine(LoadHelper(_sceneName, false));
		} else {
			Application.LoadLevel(_sceneName);
		}
	}

	/// <summary>
	/// The engine finds a bundled scene only while its bundle is loaded: stage scenes are in
	/// "Levels" (_level), the others in "GameScenes". A bundle not loaded in this run (cached by an
	/// earlier one) is loaded first.
	/// </summary>
	protected IEnumerator LoadHelper(string _sceneName, bool _level) {
		string _bundle = _level ? "Levels" : "GameScenes";
		if (!AssetBundleTracker.Instance.IsLoaded(_bundle)) {
			WWW _www = WWW.LoadFromCacheOrDownload(path + _bundle + ".unity3d", Constant.version, 0);
			yield return _www;
			if (_www.error != null) {
				Debug.LogError(_www.error);
				yield break;
			}
			AssetBundleTracker.Instance.Loaded(_bundle, _www.assetBundle);
		}
		Application.LoadLevel(_sceneName);
	}
}
