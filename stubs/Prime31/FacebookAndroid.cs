// Stand-in for the Prime31 Facebook plugin (Android): FacebookAndroid, a plain stand-in that answers from static fields.
using System.Collections.Generic;

namespace Prime31 {
	public enum FacebookSessionDefaultAudience { ONLY_ME }

	public static class FacebookAndroid {
		// Set by a run or test: whether login and reauthorization succeed.
		public static bool loginSucceeds = true;
		public static bool initialized;
		public static bool signedIn;
		public static List<string> permissions = new List<string>();
		// Every dialog shown, in order.
		public static List<(string dialog, Dictionary<string, string> parameters)> dialogs = new List<(string, Dictionary<string, string>)>();

		public static void init(bool _printDebug) {
			initialized = true;
		}

		// Events fire at once, inside the call.
		public static void loginWithReadPermissions(string[] _permissions) {
			if (!loginSucceeds) {
				FacebookManager.LoginFailed(new P31Error("login failed"));
				return;
			}
			signedIn = true;
			permissions.AddRange(_permissions);
			FacebookManager.SessionOpened();
		}

		public static void reauthorizeWithPublishPermissions(string[] _permissions, FacebookSessionDefaultAudience _audience) {
			if (!signedIn || !loginSucceeds) {
				FacebookManager.ReauthorizationFailed(new P31Error("reauthorization failed"));
				return;
			}
			permissions.AddRange(_permissions);
			FacebookManager.ReauthorizationSucceeded();
		}

		public static void logout() {
			signedIn = false;
			permissions.Clear();
		}

		public static void showDialog(string _dialog, Dictionary<string, string> _parameters) {
			dialogs.Add((_dialog, _parameters));
			FacebookManager.DialogCompleted("fbconnect://success");
		}
	}
}
