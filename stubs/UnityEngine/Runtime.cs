// Stand-in for the Unity engine: Time, Application, Debug, Screen, PlayerPrefs, Resources and device info.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
	public static class Time {
		public static float deltaTime = 0.02f;
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		public static float time { get; private set; }
		/// <summary>
		/// Scaled game time here; Unity's realtimeSinceStartup is wall-clock time, unaffected by
		/// timeScale or pauses.
		/// </summary>
		public static float realtimeSinceStartup { get { return time; } }
		public static float timeSinceLevelLoad { get { return time; } }
		public static int frameCount { get; private set; }
		internal static void Advance() {
			frameCount++;
			if (frameCount > 1)
				time += deltaTime;
		}
		internal static void Reset() {
			time = 0f;
			frameCount = 0;
			deltaTime = 0.02f;
		}
	}

	public static class Application {
		public static bool isPlaying = true;
		public static string loadedLevelName = "";
		public static RuntimePlatform platform = RuntimePlatform.Android;
		static string dataPath;
		/// <summary>Where the game keeps its files: the setting GAME_DATA_PATH, or a folder under the temp folder.</summary>
		public static string persistentDataPath {
			get {
				if (dataPath == null)
					dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "game-data");
				Directory.CreateDirectory(dataPath);
				return dataPath;
			}
			set {
				dataPath = value;
				PlayerPrefs.Reload();
			}
		}
		public static void LoadLevel(string name) { EngineHost.levelToLoad = name; }
	}

	public enum RuntimePlatform { Android, IPhonePlayer, WindowsEditor, OSXEditor }

	public static class Debug {
		/// <summary>Every line logged, for the host to read.</summary>
		public static List<string> logs = new List<string>();
		public static bool echo;
		static void Write(string kind, object message) {
			string line = kind + (message == null ? "Null" : message.ToString());
			logs.Add(line);
			if (echo)
				Console.WriteLine(line);
		}
		public static void Log(object message) { Write("", message); }
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class Screen {
		/// <summary>
		/// Fixed sizes; Unity reports the real screen or window size.
		/// </summary>
		public static int width = 960;
		public static int height = 640;
		public static int sleepTimeout;
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
	}

	public static class SystemInfo {
		/// <summary>
		/// A fixed value; Unity gives one unique to each device.
		/// </summary>
		public static string deviceUniqueIdentifier = "device-0001";
		public static int processorCount = Environment.ProcessorCount;
		public static int graphicsPixelFillrate = 1000;
	}

	public static class QualitySettings {
		public static QualityLevel currentLevel = QualityLevel.Good;
		public static int GetQualityLevel() { return (int)currentLevel; }
	}

	/// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath.</summary>
	public static class PlayerPrefs {
		static Dictionary<string, JsonElement> values;
		static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, JsonElement> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, JsonElement>();
					if (System.IO.File.Exists(File))
						values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(File));
				}
				return values;
			}
		}
		internal static void Reload() { values = null; }
		static void Set(string key, object value) {
			Values[key] = JsonSerializer.SerializeToElement(value);
			// Every change is written to disk at once; Unity holds changes in memory until Save or
			// quitting.
			Save();
		}
		public static void Save() { System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values)); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) {
			Values.Remove(key);
			Save();
		}
		public static void DeleteAll() {
			Values.Clear();
			Save();
		}
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) {
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) {
			JsonElement e;
			// A value set with SetInt also reads back here, as both are JSON numbers; Unity
			// returns the default instead.
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) {
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}
	}

	public class TextAsset : Object {
		public string text = "";
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}

	public static class Resources {
		static readonly string[] extensions = { ".txt", ".bytes", ".csv", ".json", ".xml", "" };

		/// <summary>A prefab the host registered, a TextAsset from the Resources folder beside the build, or null.</summary>
		public static Object Load(string path) {
			Object found;
			if (EngineHost.prefabs.TryGetValue(path, out found))
				return found;
			foreach (string ext in extensions) {
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
				if (System.IO.File.Exists(file))
					return new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = System.IO.File.ReadAllText(file) };
			}
			return null;
		}
		/// <summary>As Load, with a blank placeholder of the asked type for missing art.</summary>
		public static Object Load(string path, Type type) {
			Object found = Load(path);
			if (found is GameObject && typeof(Component).IsAssignableFrom(type))
				return ((GameObject)found).GetComponent(type);
			if (found != null && type.IsInstanceOfType(found))
				return found;
			if (type == typeof(TextAsset))
				return null;
			// Unity's Resources.Load gives null in this case rather than a new object.
			return Placeholder(path, type);
		}
		internal static Object Placeholder(string path, Type type) {
			string name = Path.GetFileName(path);
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) {
				GameObject go = EngineHost.CreatePrefab(name);
				if (type == typeof(GameObject))
					return go;
				return go.GetComponent(type) ?? go.AddComponent(type);
			}
			if (type == typeof(Object) || type.IsAbstract)
				return null;
			Object o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}
		public static Object LoadAssetAtPath(string assetPath, Type type) {
			string path = assetPath.Replace("Assets/Resources/", "");
			int dot = path.LastIndexOf('.');
			if (dot > path.LastIndexOf('/'))
				path = path.Substring(0, dot);
			return Load(path, type);
		}
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public class AsyncOperation : YieldInstruction, IPending {
		/// <summary>
		/// Always finished; Unity's operations run over frames and report progress until done.
		/// </summary>
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
	}
}
