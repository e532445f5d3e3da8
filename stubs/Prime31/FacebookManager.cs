// Stand-in for the Prime31 Facebook plugin: FacebookManager's static events, a plain stand-in raised by FacebookAndroid.
using System;

namespace Prime31 {
	/// <summary>
	/// Internal raisers invoke these static events synchronously, inside the caller's call; a raise
	/// with no subscribers does nothing.
	/// </summary>
	public static class FacebookManager {
		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;
		public static event Action<string> dialogCompletedWithUrlEvent;
		public static event Action<P31Error> dialogFailedEvent;
		public static event Action reauthorizationSucceededEvent;
		public static event Action<P31Error> reauthorizationFailedEvent;

		internal static void SessionOpened() { sessionOpenedEvent?.Invoke(); }
		internal static void LoginFailed(P31Error _error) { loginFailedEvent?.Invoke(_error); }
		internal static void DialogCompleted(string _url) { dialogCompletedWithUrlEvent?.Invoke(_url); }
		internal static void ReauthorizationSucceeded() { reauthorizationSucceededEvent?.Invoke(); }
		internal static void ReauthorizationFailed(P31Error _error) { reauthorizationFailedEvent?.Invoke(_error); }
	}
}
