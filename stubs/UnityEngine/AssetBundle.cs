// Stand-in for the Unity engine: AssetBundle. A bundle file is a zip archive with one entry per asset, named
// by its path; the extension says what the entry holds:
//   .prefab        the Resources path of a prefab the host registered (blank: the entry's name);
//   .png .jpg      an image (a Texture2D of its size);
//   .mat           a material, the text being its shader's name;
//   .wav .ogg .mp3 an audio clip;   .anim an animation clip, the text being its length in seconds;
//   .unity         a scene (scenes are registered by the host; Load never returns one);
//   .<TypeName>    a blank asset of that UnityEngine type (e.g. probes.LightProbes);
//   anything else  a TextAsset with the entry's text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine {
	public partial class AssetBundle : Object {
		Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
		Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		internal AssetBundle() { }

		internal static bool IsBundle(byte[] _data) {
			try {
				using (new ZipArchive(new MemoryStream(_data), ZipArchiveMode.Read))
					return true;
			} catch (InvalidDataException) {
				return false;
			}
		}
		internal static AssetBundle FromBytes(byte[] _data, string _name) {
			AssetBundle b = new AssetBundle { name = _name };
			using (ZipArchive zip = new ZipArchive(new MemoryStream(_data), ZipArchiveMode.Read))
				foreach (ZipArchiveEntry e in zip.Entries) {
					if (e.FullName.EndsWith("/"))
						continue;
					MemoryStream m = new MemoryStream();
					using (Stream s = e.Open())
						s.CopyTo(m);
					b.entries[e.FullName] = m.ToArray();
				}
			return b;
		}

		// An entry answers to its path or its file name, either without the extension.
		static bool Named(string _entry, string _name) {
			string bare = Path.ChangeExtension(_entry, null);
			return bare == _name || Path.GetFileName(bare) == _name;
		}

		public bool Contains(string _name) {
			foreach (string e in entries.Keys)
				if (Named(e, _name) && Path.GetExtension(e) != ".unity")
					return true;
			return false;
		}

		// The first asset of that name that is of the type, or null.
		public Object Load(string _name, Type _type) {
			foreach (KeyValuePair<string, byte[]> e in entries) {
				if (!Named(e.Key, _name))
					continue;
				Object asset;
				if (!loaded.TryGetValue(e.Key, out asset))
					loaded[e.Key] = asset = Make(e.Key, e.Value);
				if (asset != null && _type.IsInstanceOfType(asset))
					return asset;
			}
			return null;
		}

		static Object Make(string _entry, byte[] _data) {
			string name = Path.GetFileNameWithoutExtension(_entry);
			string ext = Path.GetExtension(_entry).TrimStart('.');
			string text = Encoding.UTF8.GetString(_data).TrimStart('\uFEFF');
			Object asset;
			switch (ext.ToLowerInvariant()) {
				case "prefab":
					return Resources.Load(text.Trim().Length > 0 ? text.Trim() : Path.ChangeExtension(_entry, null), typeof(GameObject));
				case "unity":
					return null;
				case "png": case "jpg": case "jpeg":
					asset = Texture2D.FromImage(_data);
					break;
				case "mat":
					asset = new Material(Shader.Find(text.Trim()));
					break;
				case "wav": case "ogg": case "mp3":
					asset = new AudioClip();
					break;
				case "anim":
					float length;
					asset = new AnimationClip { length = float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out length) ? length : 0f };
					break;
				default:
					Type t = typeof(Object).Assembly.GetType("UnityEngine." + ext);
					if (t != null && typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject))
						asset = (Object)Activator.CreateInstance(t, true);
					else
						asset = new TextAsset { text = text };
					break;
			}
			asset.name = name;
			return asset;
		}

		// Forgets the entries; with true, the assets made from them are destroyed too (prefabs stay the host's).
		public void Unload(bool _unloadAllLoadedObjects) {
			if (_unloadAllLoadedObjects)
				foreach (Object o in loaded.Values)
					if (o != null && !(o is GameObject))
						DestroyImmediate(o);
			entries.Clear();
			loaded.Clear();
		}
	}
}
