// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (coroutines, Invoke, messages).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public partial class Component : Object {
		/// <summary>
		/// A public, settable field here; in Unity gameObject is a read-only property.
		/// </summary>
		public GameObject gameObject;
		// Set when the engine has sent Awake, and while OnEnable holds (enabled and active).
		internal bool awoken, live, started;

		public Transform transform { get { return gameObject.transform; } }
		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}
		public string tag {
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}
		/// <summary>
		/// A plain string compare: a tag that is not defined just compares unequal here, whereas
		/// Unity reports an error for it.
		/// </summary>
		public bool CompareTag(string _tag) { return gameObject.tag == _tag; }

		public Renderer renderer { get { return gameObject.renderer; } }
		public Collider collider { get { return gameObject.collider; } }
		public Animation animation { get { return gameObject.animation; } }
		public AudioSource audio { get { return gameObject.audio; } }
		public Camera camera { get { return gameObject.camera; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public ParticleSystem particleSystem { get { return gameObject.particleSystem; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return gameObject.GetComponentsInChildren(type); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return gameObject.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { gameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { gameObject.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { gameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { gameObject.BroadcastMessage(methodName, parameter, options); }
	}

	public partial class Behaviour : Component {
		bool _enabled = true;
		public bool enabled {
			get { return _enabled; }
			set {
				if (_enabled == value)
					return;
				_enabled = value;
				EngineHost.Refresh(this);
			}
		}
		public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
	}

	public partial class MonoBehaviour : Behaviour {
		public static void print(object message) { Debug.Log(message); }

		/// <summary>
		/// On an inactive object this returns an already finished coroutine without any message
		/// (see EngineHost.StartCoroutine), whereas Unity logs an error that the coroutine couldn't
		/// be started.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value) {
			object routine = EngineHost.Call(this, methodName, value);
			return EngineHost.StartCoroutine(this, (IEnumerator)routine, methodName);
		}
		public void StopCoroutine(string methodName) { EngineHost.StopCoroutines(this, methodName, null); }
		public void StopCoroutine(IEnumerator routine) { EngineHost.StopCoroutines(this, null, routine); }
		public void StopAllCoroutines() { EngineHost.StopCoroutines(this, null, null); }

		public void Invoke(string methodName, float time) { EngineHost.Invoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.Invoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { EngineHost.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { EngineHost.CancelInvoke(this, methodName); }
		public bool IsInvoking(string methodName) { return EngineHost.IsInvoking(this, methodName); }
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object waitFor;
		internal int resumeFrame;
		internal bool done;
	}
	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float _seconds) { seconds = _seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	// What a coroutine may wait on until it is done (WWW, AsyncOperation).
	internal interface IPending {
		bool isDone { get; }
	}
}
