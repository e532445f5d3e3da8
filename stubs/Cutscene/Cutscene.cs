// Stands in for the cutscene path tool's Cutscene: plays its curves over time and sends its timed events to their targets.
using UnityEngine;

public class Cutscene : MonoBehaviour {
	[System.Serializable]
	public class CutsceneEvent {
		public float time;
		// Sent to each curve's target (NpcEvent's StartRun, StopRunNAttack, ...), in array order.
		public string message;
	}

	public Curve[] curves;
	public CutsceneEvent[] events = new CutsceneEvent[0];

	bool playing;
	float time;
	int nextEvent;

	/// <summary>Plays from the start; targets go to the first point at once.</summary>
	public void Play() {
		playing = true;
		time = 0f;
		nextEvent = 0;
		foreach (Curve c in curves) {
			if (c.activeCalculateOnly)
				c.Calculate();
			c.target.position = c.Evaluate(0f);
		}
	}

	/// <summary>Stops where the targets are; the next Play starts over.</summary>
	public void Stop() {
		playing = false;
	}

	void Update() {
		if (!playing)
			return;
		time += Time.deltaTime;
		bool running = false;
		foreach (Curve c in curves) {
			c.target.position = c.Evaluate(c.duration > 0f ? time / c.duration : 1f);
			running |= time < c.duration;
		}
		while (nextEvent < events.Length && events[nextEvent].time <= time) {
			foreach (Curve c in curves)
				c.target.SendMessage(events[nextEvent].message, SendMessageOptions.DontRequireReceiver);
			nextEvent++;
		}
		if (!running && nextEvent >= events.Length)
			playing = false;
	}
}
