using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The asset bundles loaded in this run, by name ("Resources", "GameScenes", "Levels").
/// </summary>
public class AssetBundleTracker {
	public static AssetBundleTracker Instance = new AssetBundleTracker();

	Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

	public bool IsLoaded(string _name) {
		return bundles.ContainsKey(_name);
	}

	public void Loaded(string _name, AssetBundle _bundle) {
		bundles[_name] = _bundle;
	}

	// null if not loaded
	public AssetBundle Get(string _name) {
		AssetBundle _bundle;
		bundles.TryGetValue(_name, out _bundle);
		return _bundle;
	}
}
