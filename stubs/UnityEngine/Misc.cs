// Stand-in for the Unity engine: immediate-mode GUI and the quality levels.
using System.Collections.Generic;

namespace UnityEngine {
	public static class GUILayout {
		/// <summary>The labels drawn, in call order, for the host to read.</summary>
		public static List<string> labels = new List<string>();
		public static void Label(string _text) { labels.Add(_text); }
	}

	// Unity's order of the default quality levels.
	public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }
}
