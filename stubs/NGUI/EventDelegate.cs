// Stand-in for NGUI: EventDelegate, a callback kept in lists such as UIToggle.onChange.
using System.Collections.Generic;

public class EventDelegate {
	public delegate void Callback();

	Callback mCallback;

	public EventDelegate(Callback _call) { mCallback = _call; }

	public void Execute() { mCallback(); }

	public static EventDelegate Add(List<EventDelegate> _list, Callback _call) {
		EventDelegate del = new EventDelegate(_call);
		_list.Add(del);
		return del;
	}
	public static void Execute(List<EventDelegate> _list) {
		if (_list == null)
			return;
		foreach (EventDelegate d in _list.ToArray())
			d.Execute();
	}
}
