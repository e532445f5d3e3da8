// Stand-in for the Unity engine: GameObject, with its components, tags, active state and lookups.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed partial class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool asset;
		internal bool keep;
		bool _active = true;
		public string tag = "Untagged";
		public int layer;
		public bool isStatic;
		public Transform transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string _name) : this(_name, false) { }
		public GameObject(string _name, params Type[] _components) : this(_name, false) {
			foreach (Type t in _components)
				AddComponent(t);
		}
		internal GameObject(string _name, bool _asset) {
			name = _name;
			asset = _asset;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			EngineHost.Register(this);
		}

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy {
			get {
				if (!_active || destroyed)
					return false;
				Transform p = transform.parent;
				if (p != null)
					return p.gameObject.activeInHierarchy;
				return !asset;
			}
		}
		public bool active {
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}
		public void SetActive(bool value) {
			if (_active == value)
				return;
			_active = value;
			EngineHost.Refresh(this);
		}
		internal void SetActiveQuiet(bool value) { _active = value; }
		public void SetActiveRecursively(bool state) {
			foreach (Transform t in GetComponentsInChildren<Transform>(true))
				t.gameObject._active = state;
			EngineHost.Refresh(this);
		}

		public bool CompareTag(string _tag) { return tag == _tag; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			EngineHost.Added(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) {
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			return null;
		}
		public Component GetComponent(string type) {
			foreach (Component c in components)
				if (c.GetType().Name == type && !c.destroyed)
					return c;
			return null;
		}
		public T[] GetComponents<T>() { return Cast<T>(GetComponents(typeof(T))); }
		public Component[] GetComponents(Type type) {
			return components.FindAll(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
		}

		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component GetComponentInChildren(Type type) {
			Component[] all = GetComponentsInChildren(type, false);
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) {
			List<Component> found = new List<Component>();
			Collect(transform, type, includeInactive, found);
			return found.ToArray();
		}
		static void Collect(Transform t, Type type, bool includeInactive, List<Component> found) {
			GameObject go = t.gameObject;
			if (!includeInactive && !go._active)
				return;
			if (!includeInactive && t.parent == null && go.asset)
				return;
			foreach (Component c in go.components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					found.Add(c);
			foreach (Transform child in t.children.ToArray())
				Collect(child, type, includeInactive, found);
		}
		public T GetComponentInParent<T>() {
			for (Transform t = transform; t != null; t = t.parent) {
				T c = t.gameObject.GetComponent<T>();
				if (c != null && t.gameObject.activeInHierarchy)
					return c;
			}
			return default(T);
		}
		static T[] Cast<T>(Component[] all) {
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++)
				result[i] = (T)(object)all[i];
			return result;
		}

		// Unity 4 shortcuts to the usual components.
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			if (!EngineHost.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) {
			bool received = false;
			foreach (Transform t in GetComponentsInChildren<Transform>())
				received |= EngineHost.Send(t.gameObject, methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name) {
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in EngineHost.SceneObjects()) {
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
					continue;
				Transform t = go.transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0 && match; i--) {
					t = t.parent;
					match = t != null && t.name == parts[i];
				}
				if (match && (!rooted || t.parent == null))
					return go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) {
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}
		/// <summary>
		/// Any tag string is accepted here, and one that no object carries gives an empty array.
		/// Unity throws for a tag that is not defined in its tag manager, and so does
		/// FindGameObjectWithTag, which calls this.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in EngineHost.SceneObjects())
				if (go.tag == tag && go.activeInHierarchy)
					found.Add(go);
			return found.ToArray();
		}
	}
}
