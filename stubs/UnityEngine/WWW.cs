// Stand-in for the Unity engine: WWW (http and https fetched with HttpClient on a task, file:// read from disk)
// and Caching (downloaded asset bundles kept under Application.persistentDataPath/Cache by URL and version).
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {
	public sealed class WWW : IDisposable, IPending {
		static readonly HttpClient client = new HttpClient();
		readonly string url;
		readonly string cacheFile;
		readonly uint crc;
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		volatile float loaded;
		byte[] data;
		string failure;
		AssetBundle bundle;

		public WWW(string _url) : this(_url, null, 0) { }
		WWW(string _url, string _cacheFile, uint _crc) {
			url = _url;
			cacheFile = _cacheFile;
			crc = _crc;
			Uri uri;
			if (cacheFile != null && File.Exists(cacheFile))
				Finish(File.ReadAllBytes(cacheFile), null, false);
			else if (string.IsNullOrEmpty(_url) || !Uri.TryCreate(_url, UriKind.Absolute, out uri))
				Finish(null, "Invalid URL: " + _url, false);
			else if (uri.IsFile)
				Finish(File.Exists(uri.LocalPath) ? File.ReadAllBytes(uri.LocalPath) : null, File.Exists(uri.LocalPath) ? null : "Couldn't open file " + uri.LocalPath, true);
			else if (uri.Scheme == "http" || uri.Scheme == "https")
				Task.Run(() => Fetch(uri));
			else
				Finish(null, "Unsupported URL: " + _url, false);
		}

		// Downloads an asset bundle, or takes it from the cache when this URL and version are there.
		// A non-zero crc must match the CRC32 of the downloaded file.
		public static WWW LoadFromCacheOrDownload(string _url, int _version, uint _crc) {
			string name = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(_url ?? ""))) + "_" + _version;
			return new WWW(_url, Path.Combine(Caching.Folder, name), _crc);
		}

		async Task Fetch(Uri _uri) {
			try {
				using (HttpResponseMessage r = await client.GetAsync(_uri, HttpCompletionOption.ResponseHeadersRead, cancel.Token)) {
					if (!r.IsSuccessStatusCode) {
						Finish(null, (int)r.StatusCode + " " + r.ReasonPhrase, false);
						return;
					}
					long total = r.Content.Headers.ContentLength ?? 0;
					MemoryStream got = new MemoryStream();
					using (Stream s = await r.Content.ReadAsStreamAsync(cancel.Token)) {
						byte[] buffer = new byte[65536];
						int n;
						while ((n = await s.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0) {
							got.Write(buffer, 0, n);
							if (total > 0)
								loaded = Math.Min(0.99f, (float)got.Length / total);
						}
					}
					Finish(got.ToArray(), null, true);
				}
			} catch (Exception e) {
				Finish(null, e.Message, false);
			}
		}

		// Runs once, on the main thread or the download's; done is set last.
		void Finish(byte[] _data, string _error, bool _fresh) {
			if (_error == null && cacheFile != null && _fresh) {
				uint got = Crc32(_data);
				if (crc != 0 && got != crc)
					_error = string.Format("CRC mismatch for {0}: expected {1:x8}, got {2:x8}", url, crc, got);
				else if (!AssetBundle.IsBundle(_data))
					_error = url + " is not a valid asset bundle";
				else {
					Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
					File.WriteAllBytes(cacheFile, _data);
				}
			}
			data = _error == null ? _data : null;
			failure = _error;
			done = true;
		}

		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1f : loaded; } }
		// Null until done, and null when it worked.
		public string error { get { return done ? failure : null; } }
		public byte[] bytes { get { return done ? data : null; } }
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
		// A texture of the image's size (see Texture2D.FromImage).
		public Texture2D texture { get { return Texture2D.FromImage(bytes); } }
		public AssetBundle assetBundle {
			get {
				if (bundle == null && bytes != null && AssetBundle.IsBundle(data))
					bundle = AssetBundle.FromBytes(data, Path.GetFileNameWithoutExtension(url));
				return bundle;
			}
		}
		public void Dispose() { cancel.Cancel(); }

		static uint[] table;
		internal static uint Crc32(byte[] _data) {
			if (table == null) {
				uint[] t = new uint[256];
				for (uint i = 0; i < 256; i++) {
					uint c = i;
					for (int k = 0; k < 8; k++)
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					t[i] = c;
				}
				table = t;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in _data)
				crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}
	}

	public static class Caching {
		internal static string Folder { get { return Path.Combine(Application.persistentDataPath, "Cache"); } }
		public static bool ready { get { return true; } }
		// Deletes every cached bundle.
		public static bool CleanCache() {
			if (Directory.Exists(Folder))
				Directory.Delete(Folder, true);
			return true;
		}
	}
}
