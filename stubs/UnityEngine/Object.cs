// Stand-in for the Unity engine: Object, the base of everything the engine owns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public partial class Object {
		static int nextId = 1;
		int id = nextId++;
		string _name = "";
		internal bool destroyed;

		public virtual string name {
			// Still readable after destruction here; Unity throws a MissingReferenceException when
			// a destroyed object's name is read.
			get { return _name; }
			set { _name = value; }
		}

		public int GetInstanceID() { return id; }

		/// <summary>
		/// Gives the short type name; Unity gives the full one, as in "Cube
		/// (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		public static bool operator ==(Object a, Object b) {
			if (IsNull(a) || IsNull(b))
				return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
		public override int GetHashCode() { return id; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) {
			if (IsNull(obj))
				return;
			EngineHost.DestroyLater(obj, t);
		}
		public static void DestroyImmediate(Object obj) {
			if (IsNull(obj))
				return;
			EngineHost.DestroyNow(obj);
		}
		/// <summary>
		/// allowDestroyingAssets is ignored; Unity refuses to destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
				go.transform.root.gameObject.keep = true;
		}

		public static Object Instantiate(Object original) {
			if (original is GameObject)
				return EngineHost.Clone((GameObject)original, null, null);
			if (original is Component)
				return EngineHost.CloneComponent((Component)original, null, null);
			Object copy = (Object)original.MemberwiseClone();
			copy.id = nextId++;
			copy.name = original.name + "(Clone)";
			return copy;
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			if (original is GameObject)
				return EngineHost.Clone((GameObject)original, position, rotation);
			if (original is Component)
				return EngineHost.CloneComponent((Component)original, position, rotation);
			return Instantiate(original);
		}

		public static Object FindObjectOfType(Type type) {
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static Object[] FindObjectsOfType(Type type) {
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineHost.SceneObjects()) {
				if (!go.activeInHierarchy)
					continue;
				if (type.IsAssignableFrom(typeof(GameObject)))
					found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c))
						found.Add(c);
			}
			return found.ToArray();
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object {
			return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute {
		/// <summary>
		/// The type is dropped, so adding this component adds nothing else; Unity also adds the
		/// required component.
		/// </summary>
		public RequireComponent(Type type) { }
	}
	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)]
	public class AddComponentMenu : Attribute {
		public AddComponentMenu(string menuName) { }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
