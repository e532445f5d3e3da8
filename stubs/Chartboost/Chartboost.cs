// Stand-in for the Chartboost SDK (ChartboostSDK.Chartboost, CBLocation), a plain stand-in that records what was cached and shown.
using System.Collections.Generic;

namespace ChartboostSDK {
	public class CBLocation {
		public static readonly CBLocation HomeScreen = new CBLocation("Home Screen");

		public readonly string name;
		CBLocation(string _name) { name = _name; }
		public override string ToString() { return name; }
	}

	public static class Chartboost {
		public static List<CBLocation> cached = new List<CBLocation>();
		public static List<CBLocation> shown = new List<CBLocation>();

		public static void cacheInterstitial(CBLocation _location) { cached.Add(_location); }
		public static void showInterstitial(CBLocation _location) { shown.Add(_location); }
	}
}
