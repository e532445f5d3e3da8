// Stand-in for the Unity engine: Animator (Mecanim). The animator controller is an engine asset, so the host
// sets the current (and next) state of each layer; parameters and IK goals are kept as the scripts set them.
using System.Collections.Generic;

namespace UnityEngine {
	public enum AnimatorCullingMode { AlwaysAnimate, BasedOnRenderers }
	public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

	public struct AnimatorStateInfo {
		internal string name, tag;
		public bool IsTag(string _tag) { return tag == _tag; }
	}

	public partial class Animator : Behaviour {
		public bool applyRootMotion = true;
		public AnimatorCullingMode cullingMode;
		/// <summary>Host: the controller's layers; OnAnimatorIK is sent once a frame for each.</summary>
		public int layerCount = 1;
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		Dictionary<int, AnimatorStateInfo> current = new Dictionary<int, AnimatorStateInfo>();
		Dictionary<int, AnimatorStateInfo> next = new Dictionary<int, AnimatorStateInfo>();
		// What the IK calls last set, for the host to read.
		public Dictionary<AvatarIKGoal, Vector3> ikPosition = new Dictionary<AvatarIKGoal, Vector3>();
		public Dictionary<AvatarIKGoal, Quaternion> ikRotation = new Dictionary<AvatarIKGoal, Quaternion>();
		public Dictionary<AvatarIKGoal, float> ikPositionWeight = new Dictionary<AvatarIKGoal, float>();
		public Dictionary<AvatarIKGoal, float> ikRotationWeight = new Dictionary<AvatarIKGoal, float>();
		public Vector3 lookAtPosition;
		public float lookAtWeight, lookAtBodyWeight, lookAtHeadWeight, lookAtEyesWeight, lookAtClampWeight;
		// The instance id the tables belong to: a copy made by Instantiate takes copies before it changes them.
		int owner;

		void Own() {
			if (owner == GetInstanceID())
				return;
			owner = GetInstanceID();
			floats = new Dictionary<string, float>(floats);
			bools = new Dictionary<string, bool>(bools);
			current = new Dictionary<int, AnimatorStateInfo>(current);
			next = new Dictionary<int, AnimatorStateInfo>(next);
			ikPosition = new Dictionary<AvatarIKGoal, Vector3>(ikPosition);
			ikRotation = new Dictionary<AvatarIKGoal, Quaternion>(ikRotation);
			ikPositionWeight = new Dictionary<AvatarIKGoal, float>(ikPositionWeight);
			ikRotationWeight = new Dictionary<AvatarIKGoal, float>(ikRotationWeight);
		}

		/// <summary>Host: the state the layer is in now.</summary>
		public void SetState(int _layer, string _name, string _tag) {
			Own();
			current[_layer] = new AnimatorStateInfo { name = _name, tag = _tag };
		}
		/// <summary>Host: the state the layer is moving to (none when the name is null).</summary>
		public void SetNextState(int _layer, string _name, string _tag) {
			Own();
			if (_name == null)
				next.Remove(_layer);
			else
				next[_layer] = new AnimatorStateInfo { name = _name, tag = _tag };
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int _layer) {
			AnimatorStateInfo s;
			current.TryGetValue(_layer, out s);
			return s;
		}
		public AnimatorStateInfo GetNextAnimatorStateInfo(int _layer) {
			AnimatorStateInfo s;
			next.TryGetValue(_layer, out s);
			return s;
		}

		public void SetFloat(string _name, float _value) {
			Own();
			floats[_name] = _value;
		}
		// Moves toward the value with time constant dampTime.
		public void SetFloat(string _name, float _value, float _dampTime, float _deltaTime) {
			Own();
			float v = GetFloat(_name);
			floats[_name] = _dampTime <= 0f ? _value : v + (_value - v) * (1f - (float)System.Math.Exp(-_deltaTime / _dampTime));
		}
		public float GetFloat(string _name) {
			float v;
			return floats.TryGetValue(_name, out v) ? v : 0f;
		}
		public void SetBool(string _name, bool _value) {
			Own();
			bools[_name] = _value;
		}
		public bool GetBool(string _name) {
			bool v;
			return bools.TryGetValue(_name, out v) && v;
		}

		public Vector3 rootPosition { get { return transform.position; } }

		public void SetIKPosition(AvatarIKGoal _goal, Vector3 _goalPosition) {
			Own();
			ikPosition[_goal] = _goalPosition;
		}
		public void SetIKRotation(AvatarIKGoal _goal, Quaternion _goalRotation) {
			Own();
			ikRotation[_goal] = _goalRotation;
		}
		public void SetIKPositionWeight(AvatarIKGoal _goal, float _value) {
			Own();
			ikPositionWeight[_goal] = _value;
		}
		public void SetIKRotationWeight(AvatarIKGoal _goal, float _value) {
			Own();
			ikRotationWeight[_goal] = _value;
		}
		public void SetLookAtPosition(Vector3 _lookAtPosition) { lookAtPosition = _lookAtPosition; }
		public void SetLookAtWeight(float _weight, float _bodyWeight, float _headWeight, float _eyesWeight, float _clampWeight) {
			lookAtWeight = _weight;
			lookAtBodyWeight = _bodyWeight;
			lookAtHeadWeight = _headWeight;
			lookAtEyesWeight = _eyesWeight;
			lookAtClampWeight = _clampWeight;
		}

		// The IK pass of a frame (the engine calls it after Update): OnAnimatorIK(layer) to the live scripts
		// beside every enabled Animator on an active object, once for each layer.
		internal static void UpdateAll() {
			foreach (GameObject go in EngineHost.SceneObjects()) {
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.components.ToArray()) {
					Animator a = c as Animator;
					if (a == null || a.destroyed || !a.enabled)
						continue;
					for (int layer = 0; layer < a.layerCount; layer++)
						foreach (Component b in go.components.ToArray())
							if (b is MonoBehaviour && ((MonoBehaviour)b).live)
								EngineHost.Message((MonoBehaviour)b, "OnAnimatorIK", layer);
				}
			}
		}
	}
}
