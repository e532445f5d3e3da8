// Stand-in for NGUI: EventDelegate, a callback or a target script's method by name, kept in lists such as UIToggle.onChange.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate {
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	Callback mCallback;

	public EventDelegate(Callback _call) { mCallback = _call; }
	public EventDelegate(MonoBehaviour _target, string _methodName) {
		target = _target;
		methodName = _methodName;
	}

	public void Execute() {
		if (mCallback != null) {
			mCallback();
			return;
		}
		if (target == null || string.IsNullOrEmpty(methodName))
			return;
		for (System.Type t = target.GetType(); t != null; t = t.BaseType) {
			MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
			if (m != null) {
				m.Invoke(target, null);
				return;
			}
		}
	}

	public static EventDelegate Add(List<EventDelegate> _list, Callback _call) { return Add(_list, new EventDelegate(_call)); }
	public static EventDelegate Add(List<EventDelegate> _list, EventDelegate _del) {
		_list.Add(_del);
		return _del;
	}
	public static void Set(List<EventDelegate> _list, Callback _call) {
		_list.Clear();
		Add(_list, _call);
	}
	public static void Execute(List<EventDelegate> _list) {
		if (_list == null)
			return;
		foreach (EventDelegate d in _list.ToArray())
			d.Execute();
	}
}
