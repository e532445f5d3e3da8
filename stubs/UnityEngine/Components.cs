// Stand-in for the Unity engine: renderers, materials, shaders, textures, fonts, lighting data and particle systems.
// Nothing is drawn; they keep the state the scripts set and read back.
using System.Collections.Generic;

namespace UnityEngine {
	public partial class Renderer : Component {
		public bool enabled = true;
		public Material sharedMaterial;
		// The mesh's own box (a unit cube unless the host sets it); bounds is its world box.
		public Bounds localBounds = new Bounds(Vector3.zero, Vector3.one);
		// The instance id of the renderer whose own material sharedMaterial is (a copy made by Instantiate makes its own).
		int instancedFor;

		// Reading gives this renderer its own copy of the shared material, made once.
		public Material material {
			get {
				if (instancedFor != GetInstanceID() && sharedMaterial != null) {
					sharedMaterial = new Material(sharedMaterial);
					sharedMaterial.name += " (Instance)";
				}
				instancedFor = GetInstanceID();
				return sharedMaterial;
			}
			set {
				sharedMaterial = value;
				instancedFor = GetInstanceID();
			}
		}
		public Bounds bounds {
			get {
				Bounds b = new Bounds(transform.TransformPoint(localBounds.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(localBounds.center + Vector3.Scale(localBounds.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
				return b;
			}
		}
	}
	public partial class MeshRenderer : Renderer { }
	public partial class SkinnedMeshRenderer : Renderer { }

	public partial class Shader : Object {
		internal Shader() { }
		public static Shader Find(string _name) { return new Shader { name = _name }; }
	}

	// Properties exist once set (a shader's own defaults are engine assets).
	public partial class Material : Object {
		public Shader shader;
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>(), scales = new Dictionary<string, Vector2>();

		public Material(Shader _shader) { shader = _shader; }
		public Material(Material _source) {
			name = _source.name;
			shader = _source.shader;
			floats = new Dictionary<string, float>(_source.floats);
			colors = new Dictionary<string, Color>(_source.colors);
			textures = new Dictionary<string, Texture>(_source.textures);
			offsets = new Dictionary<string, Vector2>(_source.offsets);
			scales = new Dictionary<string, Vector2>(_source.scales);
		}
		internal Material() { }

		public Color color {
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}
		public Texture mainTexture {
			get {
				Texture t;
				return textures.TryGetValue("_MainTex", out t) ? t : null;
			}
			set { textures["_MainTex"] = value; }
		}
		public bool HasProperty(string _name) {
			return floats.ContainsKey(_name) || colors.ContainsKey(_name) || textures.ContainsKey(_name);
		}
		public void SetFloat(string _name, float _value) { floats[_name] = _value; }
		public float GetFloat(string _name) {
			float v;
			return floats.TryGetValue(_name, out v) ? v : 0f;
		}
		public void SetColor(string _name, Color _color) { colors[_name] = _color; }
		public Color GetColor(string _name) {
			Color c;
			return colors.TryGetValue(_name, out c) ? c : Color.white;
		}
		public void SetTextureOffset(string _name, Vector2 _offset) { offsets[_name] = _offset; }
		public Vector2 GetTextureOffset(string _name) {
			Vector2 v;
			return offsets.TryGetValue(_name, out v) ? v : Vector2.zero;
		}
		public void SetTextureScale(string _name, Vector2 _scale) { scales[_name] = _scale; }
		public Vector2 GetTextureScale(string _name) {
			Vector2 v;
			return scales.TryGetValue(_name, out v) ? v : new Vector2(1f, 1f);
		}
	}

	public partial class Texture : Object {
		public int width;
		public int height;
		internal Texture() { }
	}

	public enum TextureFormat { ARGB32 = 5, RGB24 = 3 }

	public partial class Texture2D : Texture {
		public Texture2D(int _width, int _height) {
			width = _width;
			height = _height;
		}
		public Texture2D(int _width, int _height, TextureFormat _format, bool _mipmap) : this(_width, _height) { }
		internal Texture2D() { }
		public void Apply(bool _updateMipmaps) { }

		// A texture of the size in a PNG or JPEG header; other data gives Unity's 8x8 "?" texture.
		internal static Texture2D FromImage(byte[] _data) {
			Texture2D t = new Texture2D(8, 8);
			t.ReadSize(_data);
			return t;
		}
		void ReadSize(byte[] _data) {
			if (_data == null || _data.Length < 24)
				return;
			if (_data[0] == 0x89 && _data[1] == 'P' && _data[2] == 'N' && _data[3] == 'G') {
				width = BigEndian(_data, 16, 4);
				height = BigEndian(_data, 20, 4);
				return;
			}
			if (_data[0] != 0xFF || _data[1] != 0xD8)
				return;
			// JPEG: walk the segments to a start-of-frame marker (C0..CF but C4, C8, CC).
			for (int i = 2; i + 9 < _data.Length; ) {
				if (_data[i] != 0xFF) {
					i++;
					continue;
				}
				int marker = _data[i + 1];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) {
					height = BigEndian(_data, i + 5, 2);
					width = BigEndian(_data, i + 7, 2);
					return;
				}
				if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7) || marker == 0xFF)
					i += marker == 0xFF ? 1 : 2;
				else
					i += 2 + BigEndian(_data, i + 2, 2);
			}
		}
		static int BigEndian(byte[] _data, int _at, int _count) {
			int v = 0;
			for (int i = 0; i < _count; i++)
				v = (v << 8) | _data[_at + i];
			return v;
		}
	}

	public partial class Font : Object { }

	// Lightmaps and probes are baked engine assets: kept as set.
	public partial class LightmapData {
		public Texture2D lightmapNear;
		public Texture2D lightmapFar;
	}
	public static class LightmapSettings {
		public static LightmapData[] lightmaps = new LightmapData[0];
	}
	public partial class LightProbes : Object { }

	public static class StaticBatchingUtility {
		// Batching only changes how meshes are drawn; there is nothing to merge here.
		public static void Combine(GameObject _staticBatchRoot) { }
	}

	// Particles are not simulated: the system keeps whether it plays and how many particles it holds.
	public partial class ParticleSystem : Component {
		public bool isPlaying;
		public int particleCount;

		public void Play() {
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
				p.isPlaying = true;
		}
		public void Clear() {
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
				p.particleCount = 0;
		}
		public void Emit(int _count) { particleCount += _count; }
	}
}
