// Stand-in for the Unity engine: the player loop that runs the scripts. The host (a program or a test)
// registers scenes and prefabs, steps frames and resets; everything else is the engine's own rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class EngineHost {
		static List<GameObject> objects = new List<GameObject>();
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<Invocation> invocations = new List<Invocation>();
		static List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
		static Dictionary<string, MethodInfo[]> methods = new Dictionary<string, MethodInfo[]>();
		internal static string levelToLoad;
		static float fixedTime;

		/// <summary>Raised after a scene has been loaded, with its name.</summary>
		public static event Action<string> sceneLoaded;

		class Invocation {
			public MonoBehaviour owner;
			public string name;
			public float time, repeat;
		}

		/// <summary>Destroys every object and forgets scenes, prefabs and time: a fresh engine.</summary>
		public static void Reset() {
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null)
					DestroyNow(go);
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invocations.Clear();
			doomed.Clear();
			scenes.Clear();
			prefabs.Clear();
			levelToLoad = null;
			sceneLoaded = null;
			Time.Reset();
			fixedTime = 0f;
			Application.loadedLevelName = "";
			Application.isPlaying = true;
			Input.Reset();
			Debug.logs.Clear();
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static void RegisterPrefab(string path, Object prefab) { prefabs[path] = prefab; }

		/// <summary>A new prefab root: an asset that gets no messages and is found by no lookup until instantiated.</summary>
		public static GameObject CreatePrefab(string name) { return new GameObject(name, true); }

		/// <summary>Loads the named scene now, as the first scene of a run.</summary>
		public static void LoadFirstScene(string name) {
			levelToLoad = name;
			LoadPendingLevel();
		}

		public static void Step() { Step(1); }
		public static void Step(int frames) {
			for (int i = 0; i < frames; i++)
				Frame();
		}
		/// <summary>Runs frames until the given game time has passed.</summary>
		public static void Run(float seconds) {
			float end = Time.time + seconds;
			while (Time.time < end - Time.deltaTime * 0.5f)
				Frame();
		}

		static void Frame() {
			Time.Advance();
			RunStarts();
			// As many fixed steps as the frame's time holds: one a frame while both steps are equal.
			for (fixedTime += Time.deltaTime; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime) {
				foreach (MonoBehaviour b in behaviours.ToArray())
					if (b.live)
						Message(b, "FixedUpdate");
				Resume(c => c.waitFor is WaitForFixedUpdate);
			}
			// Physics runs once a frame here, after all of the frame's fixed steps, whereas Unity
			// simulates after each FixedUpdate step; when one frame holds several fixed steps, the
			// FixedUpdate calls after the first see no physics change between them.
			Physics.Simulate();
			RunStarts();
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.live)
					Message(b, "Update");
			RunInvokes();
			Resume(c => Ready(c));
			Animator.UpdateAll();
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.live)
					Message(b, "LateUpdate");
			// OnGUI gets one call a frame with no event, whereas Unity calls it several times a
			// frame, once per GUI event such as layout and repaint.
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.live)
					Message(b, "OnGUI");
			Resume(c => c.waitFor is WaitForEndOfFrame);
			Input.EndFrame();
			foreach (KeyValuePair<Object, float> d in doomed.ToArray())
				if (d.Value <= Time.time) {
					doomed.Remove(d);
					DestroyNow(d.Key);
				}
			LoadPendingLevel();
		}

		static void RunStarts() {
			for (int i = 0; i < behaviours.Count; i++) {
				MonoBehaviour b = behaviours[i];
				if (b.live && !b.started) {
					b.started = true;
					Message(b, "Start");
				}
			}
		}

		static void LoadPendingLevel() {
			if (levelToLoad == null)
				return;
			string name = levelToLoad;
			levelToLoad = null;
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.keep && !go.asset)
					DestroyNow(go);
			Action build;
			if (!scenes.TryGetValue(name, out build)) {
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Application.loadedLevelName = name;
			build();
			if (sceneLoaded != null)
				sceneLoaded(name);
		}

		internal static IEnumerable<GameObject> SceneObjects() {
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed)
					yield return go;
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static void Added(Component c) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null) {
				behaviours.Add(b);
				Refresh(b);
			}
		}

		/// <summary>Sends Awake, OnEnable and OnDisable where a change of active state or enabled calls for it.</summary>
		internal static void Refresh(GameObject go) {
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour)
					Refresh((MonoBehaviour)c);
			foreach (Transform child in go.transform.children.ToArray())
				Refresh(child.gameObject);
		}
		internal static void Refresh(Behaviour c) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b.destroyed)
				return;
			bool active = b.gameObject.activeInHierarchy;
			if (active && !b.awoken) {
				b.awoken = true;
				Message(b, "Awake");
			}
			bool shouldLive = active && b.enabled && !b.destroyed;
			if (shouldLive && !b.live) {
				b.live = true;
				Message(b, "OnEnable");
			} else if (!shouldLive && b.live) {
				b.live = false;
				Message(b, "OnDisable");
			}
			if (!active)
				StopCoroutines(b, null, null);
		}

		internal static void DestroyLater(Object obj, float delay) {
			doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj) {
			if (obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			if (go != null) {
				// OnDisable runs on the whole tree while everything still exists, then OnDestroy.
				foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(true))
					if (b.live) {
						b.live = false;
						Message(b, "OnDisable");
					}
				foreach (Transform child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray())
					DestroyComponent(c);
				if (go.transform.parent != null)
					go.transform.parent.children.Remove(go.transform);
				go.destroyed = true;
				objects.Remove(go);
			} else if (obj is Transform) {
				DestroyNow(((Transform)obj).gameObject);
			} else if (obj is Component) {
				DestroyComponent((Component)obj);
				((Component)obj).gameObject.components.Remove((Component)obj);
			} else {
				obj.destroyed = true;
			}
		}
		static void DestroyComponent(Component c) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null) {
				if (b.live) {
					b.live = false;
					Message(b, "OnDisable");
				}
				if (b.awoken)
					Message(b, "OnDestroy");
				behaviours.Remove(b);
				StopCoroutines(b, null, null);
				invocations.RemoveAll(i => i.owner == b);
			}
			c.destroyed = true;
		}

		// Messages: the most derived class that declares the method wins, private ones included.
		static MethodInfo[] Methods(Type type, string name) {
			string key = type.FullName + ":" + name;
			MethodInfo[] found;
			if (methods.TryGetValue(key, out found))
				return found;
			found = new MethodInfo[0];
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType) {
				List<MethodInfo> declared = new List<MethodInfo>();
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1)
						declared.Add(m);
				if (declared.Count > 0) {
					found = declared.ToArray();
					break;
				}
			}
			methods[key] = found;
			return found;
		}

		static bool TryCall(Component target, string name, object value, bool withValue, out object result) {
			result = null;
			MethodInfo best = null;
			foreach (MethodInfo m in Methods(target.GetType(), name)) {
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && withValue && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) {
					best = m;
					break;
				}
				if (ps.Length == 0 && best == null)
					best = m;
				if (ps.Length == 1 && !withValue && best == null && !ps[0].ParameterType.IsValueType)
					best = m;
			}
			if (best == null)
				return false;
			object[] args = best.GetParameters().Length == 1 ? new object[] { value } : new object[0];
			// An exception thrown by a message leaves the step and reaches the host with its
			// original stack trace, whereas Unity logs it and carries on with the other scripts
			// and the rest of the frame.
			try {
				result = best.Invoke(target, args);
			} catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			return true;
		}

		// Outside play only [ExecuteInEditMode] scripts get the engine's messages, as in the editor.
		static bool Runs(MonoBehaviour b) { return Application.isPlaying || b.GetType().IsDefined(typeof(ExecuteInEditMode), false); }
		internal static void Message(MonoBehaviour b, string name) { Message(b, name, null, false); }
		internal static void Message(MonoBehaviour b, string name, object value) { Message(b, name, value, true); }
		static void Message(MonoBehaviour b, string name, object value, bool withValue) {
			if (!Runs(b))
				return;
			object result;
			TryCall(b, name, value, withValue, out result);
			if (result is IEnumerator)
				StartCoroutine(b, (IEnumerator)result, null);
		}

		// SendMessage: every enabled-or-not script on an active object that has the method.
		internal static bool Send(GameObject go, string name, object value) {
			bool received = false;
			if (!go.activeInHierarchy)
				return false;
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.destroyed)
					continue;
				object result;
				if (TryCall(b, name, value, true, out result)) {
					received = true;
					if (result is IEnumerator)
						StartCoroutine(b, (IEnumerator)result, null);
				}
			}
			return received;
		}

		internal static object Call(MonoBehaviour b, string name, object value) {
			object result;
			if (!TryCall(b, name, value, value != null, out result))
				Debug.LogError("Coroutine '" + name + "' couldn't be started!");
			return result;
		}

		// Coroutines.
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			if (routine == null || !owner.gameObject.activeInHierarchy) {
				c.done = true;
				return c;
			}
			coroutines.Add(c);
			Advance(c);
			return c;
		}
		static void Advance(Coroutine c) {
			if (c.done)
				return;
			bool more;
			try {
				more = c.routine.MoveNext();
			} catch {
				// The coroutine ends and the exception goes on out of the frame; Unity also ends
				// the coroutine but only logs the exception.
				Finish(c);
				throw;
			}
			if (!more || c.done) {
				Finish(c);
				return;
			}
			object y = c.routine.Current;
			if (y is WaitForSeconds)
				c.waitFor = Time.time + ((WaitForSeconds)y).seconds;
			else if (y is IEnumerator)
				c.waitFor = StartCoroutine(c.owner, (IEnumerator)y, null);
			else
				c.waitFor = y;
			c.resumeFrame = Time.frameCount + 1;
		}
		static void Finish(Coroutine c) {
			c.done = true;
			coroutines.Remove(c);
		}
		static bool Ready(Coroutine c) {
			object w = c.waitFor;
			if (w is float)
				return Time.time >= (float)w - 0.0001f;
			if (w is Coroutine)
				return ((Coroutine)w).done;
			if (w is IPending)
				return ((IPending)w).isDone;
			if (w is WaitForFixedUpdate || w is WaitForEndOfFrame)
				return false;
			return Time.frameCount >= c.resumeFrame;
		}
		static void Resume(Predicate<Coroutine> ready) {
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && coroutines.Contains(c) && !c.owner.destroyed && ready(c))
					Advance(c);
		}
		internal static void StopCoroutines(MonoBehaviour owner, string methodName, IEnumerator routine) {
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner == owner && (methodName == null || c.methodName == methodName) && (routine == null || c.routine == routine))
					Finish(c);
		}

		// Invoke.
		internal static void Invoke(MonoBehaviour owner, string name, float time, float repeat) {
			invocations.Add(new Invocation { owner = owner, name = name, time = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string name) {
			invocations.RemoveAll(i => i.owner == owner && (name == null || i.name == name));
		}
		internal static bool IsInvoking(MonoBehaviour owner, string name) {
			return invocations.Exists(i => i.owner == owner && i.name == name);
		}
		static void RunInvokes() {
			foreach (Invocation i in invocations.ToArray()) {
				if (!invocations.Contains(i) || i.time > Time.time + 0.0001f)
					continue;
				if (i.repeat > 0f)
					i.time += i.repeat;
				else
					invocations.Remove(i);
				if (!i.owner.destroyed)
					Message(i.owner, i.name);
			}
		}

		// Instantiate: a deep copy of the hierarchy; references into the original point into the copy.
		internal static GameObject Clone(GameObject original, Vector3? position, Quaternion? rotation) {
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject copy = CopyTree(original, null, map);
			copy.name = original.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields((Component)pair.Key, (Component)pair.Value, map);
			if (position.HasValue)
				copy.transform.position = position.Value;
			if (rotation.HasValue)
				copy.transform.rotation = rotation.Value;
			Refresh(copy);
			return copy;
		}
		internal static Component CloneComponent(Component original, Vector3? position, Quaternion? rotation) {
			GameObject copy = Clone(original.gameObject, position, rotation);
			return copy.GetComponent(original.GetType());
		}
		static GameObject CopyTree(GameObject original, Transform parent, Dictionary<object, object> map) {
			GameObject go = new GameObject(original.name, false);
			go.SetActiveQuiet(original.activeSelf);
			go.tag = original.tag;
			go.layer = original.layer;
			go.isStatic = original.isStatic;
			map[original] = go;
			map[original.transform] = go.transform;
			Transform t = go.transform;
			t.localPosition = original.transform.localPosition;
			t.localRotation = original.transform.localRotation;
			t.localScale = original.transform.localScale;
			if (parent != null)
				t.SetParentQuiet(parent);
			foreach (Component c in original.components) {
				if (c is Transform || c.destroyed)
					continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.gameObject = go;
				go.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in original.transform.children)
				CopyTree(child.gameObject, t, map);
			return go;
		}
		// Scripts get the copy of their serialized fields only; the rest keep their initial values.
		static void CopyFields(Component from, Component to, Dictionary<object, object> map) {
			for (Type type = from.GetType(); type != typeof(Component) && type != null; type = type.BaseType)
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (type.Assembly == typeof(Component).Assembly || Serialized(f))
						f.SetValue(to, Remap(f.GetValue(from), map));
			if (to is MonoBehaviour)
				behaviours.Add((MonoBehaviour)to);
		}
		static bool Serialized(FieldInfo f) {
			return !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType);
		}
		static bool Serializable(Type t) {
			if (t.IsArray)
				return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Serializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Namespace == "UnityEngine")
				return true;
			return t.IsSerializable && !typeof(IEnumerable).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
		}
		static object Remap(object value, Dictionary<object, object> map) {
			if (value == null)
				return null;
			object mapped;
			if (map.TryGetValue(value, out mapped))
				return mapped;
			if (value is Array) {
				Array a = (Array)((Array)value).Clone();
				for (int i = 0; i < a.Length && !a.GetType().GetElementType().IsPrimitive; i++)
					a.SetValue(Remap(a.GetValue(i), map), i);
				return a;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType && !(value is Array)) {
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object o in list)
					copy.Add(Remap(o, map));
				return copy;
			}
			// Any other object, including an instance of a [Serializable] class, is shared by
			// reference with the original, whereas Unity's Instantiate serializes such fields
			// inline and gives the copy its own instance.
			return value;
		}
	}
}
