// Stand-in for the Unity engine: legacy Animation, its states and clips. Clips move nothing here; a played
// state counts as playing for the clip's length (scaled by its speed), or for ever when the clip loops.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public partial class AnimationClip : Object {
		public float length;
		public WrapMode wrapMode;
	}

	public partial class AnimationState {
		public string name;
		public AnimationClip clip;
		public float speed = 1f;
		internal bool on;
		internal float start;

		internal AnimationState Copy() {
			AnimationState c = (AnimationState)MemberwiseClone();
			c.on = false;
			return c;
		}

		public float length { get { return clip != null ? clip.length : 0f; } }
		public float time { get { return on && Time.time >= start ? (Time.time - start) * speed : 0f; } }
		bool Loops { get { return clip != null && (clip.wrapMode == WrapMode.Loop || clip.wrapMode == WrapMode.PingPong || clip.wrapMode == WrapMode.ClampForever); } }
		internal bool playing { get { return on && Time.time >= start && (Loops || time < length); } }
		// When it stops playing by itself (infinity if it loops).
		internal float end { get { return Loops || speed <= 0f ? float.PositiveInfinity : start + length / speed; } }
	}

	public partial class Animation : Behaviour, IEnumerable {
		public AnimationClip clip;
		public bool playAutomatically = true;
		List<AnimationState> states = new List<AnimationState>();
		// The instance id the states belong to: a copy made by Instantiate takes copies before it touches them.
		int owner;

		List<AnimationState> States {
			get {
				if (owner != GetInstanceID()) {
					owner = GetInstanceID();
					states = states.ConvertAll(s => s.Copy());
				}
				return states;
			}
		}

		public void AddClip(AnimationClip _clip, string _newName) {
			AnimationState s = Find(_newName);
			if (s == null)
				States.Add(s = new AnimationState { name = _newName });
			s.clip = _clip;
		}
		AnimationState Find(string _name) { return States.Find(s => s.name == _name); }
		public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }

		// The default clip.
		public bool Play() {
			if (clip == null)
				return false;
			AnimationState s = States.Find(x => x.clip == clip);
			if (s == null)
				AddClip(clip, clip.name);
			return Play(s != null ? s.name : clip.name);
		}
		public bool Play(string _animation) {
			AnimationState s = Find(_animation);
			if (s == null) {
				Debug.LogWarning("The animation state " + _animation + " could not be played because it couldn't be found!");
				return false;
			}
			Stop();
			s.on = true;
			s.start = Time.time;
			return true;
		}
		// Starts once the states playing now have finished.
		public void PlayQueued(string _animation) {
			AnimationState s = Find(_animation);
			if (s == null) {
				Debug.LogWarning("The animation state " + _animation + " could not be played because it couldn't be found!");
				return;
			}
			float at = Time.time;
			foreach (AnimationState o in States)
				if (o.playing && o != s)
					at = Mathf.Max(at, o.end);
			s.on = true;
			s.start = at;
		}
		public void Stop() {
			foreach (AnimationState s in States)
				s.on = false;
		}
		public bool isPlaying { get { return States.Exists(s => s.playing); } }
		public bool IsPlaying(string _name) {
			AnimationState s = Find(_name);
			return s != null && s.playing;
		}
	}
}
