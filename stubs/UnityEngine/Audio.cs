// Stand-in for the Unity engine: audio sources, clips, the listener, and the microphone (a plain stand-in for
// a device: it lists one microphone and records silence). Nothing is heard; a source counts as playing for
// its clip's length, or for ever when it loops.
namespace UnityEngine {
	public partial class AudioClip : Object {
		public int samples;
		public int channels = 1;
		public int frequency = 44100;
		float[] data = new float[0];

		internal AudioClip() { }
		internal AudioClip(string _name, int _samples, int _channels, int _frequency) {
			name = _name;
			samples = _samples;
			channels = _channels;
			frequency = _frequency;
			data = new float[_samples * _channels];
		}
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		// Sample frames from offsetSamples on, channels interleaved.
		public bool GetData(float[] _data, int _offsetSamples) {
			for (int i = 0; i < _data.Length; i++) {
				int at = _offsetSamples * channels + i;
				_data[i] = at < data.Length ? data[at] : 0f;
			}
			return true;
		}
		public bool SetData(float[] _data, int _offsetSamples) {
			for (int i = 0; i < _data.Length && _offsetSamples * channels + i < data.Length; i++)
				data[_offsetSamples * channels + i] = _data[i];
			return true;
		}
	}

	public partial class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public bool mute;
		public bool loop;
		float playEnd = float.NegativeInfinity, oneShotEnd = float.NegativeInfinity;

		public void Play() {
			if (clip != null)
				playEnd = loop ? float.PositiveInfinity : Time.time + clip.length;
		}
		public void Stop() { playEnd = oneShotEnd = float.NegativeInfinity; }
		public void PlayOneShot(AudioClip _clip) { PlayOneShot(_clip, 1f); }
		public void PlayOneShot(AudioClip _clip, float _volumeScale) {
			if (_clip != null)
				oneShotEnd = Mathf.Max(oneShotEnd, Time.time + _clip.length);
		}
		public bool isPlaying { get { return Time.time < playEnd || Time.time < oneShotEnd; } }

		// A "One shot audio" object at the position that plays the clip and is destroyed when it ends.
		public static void PlayClipAtPoint(AudioClip _clip, Vector3 _position) {
			if (_clip == null)
				return;
			GameObject go = new GameObject("One shot audio");
			go.transform.position = _position;
			AudioSource s = go.AddComponent<AudioSource>();
			s.clip = _clip;
			s.Play();
			Object.Destroy(go, _clip.length);
		}
	}

	public partial class AudioListener : Behaviour { }

	public static class Microphone {
		public static string[] devices = { "Built-in Microphone" };

		// A silent clip of the asked length.
		public static AudioClip Start(string _deviceName, bool _loop, int _lengthSec, int _frequency) {
			return new AudioClip("Microphone", _lengthSec * _frequency, 1, _frequency);
		}
		public static void End(string _deviceName) { }
	}
}
