// Stand-in for the Prime31 Facebook plugin: the Graph requests (Facebook, HTTPVerb), a plain stand-in answering from static fields.
using System;
using System.Collections.Generic;

namespace Prime31 {
	public enum HTTPVerb { GET, DELETE }

	public class Facebook {
		public static Facebook instance = new Facebook();

		// Set by a run or test, shaped like the Graph's JSON (Dictionary<string,object> and List<object>).
		public static Dictionary<string, object> me = new Dictionary<string, object>() { { "id", "1000000000000001" }, { "name", "Sample Player" } };
		// Each {id, name, picture: {data: {url}}}.
		public static List<object> friends = new List<object>();
		// Each {id, data, from: {id}, to: {id}}.
		public static List<object> appRequests = new List<object>();

		// Answers at once: "me", "me/friends" and "me/apprequests" (GET), a request id (DELETE removes it).
		public void graphRequest(string _path, HTTPVerb _verb, Dictionary<string, object> _parameters, Action<string, object> _completionHandler) {
			if (!FacebookAndroid.signedIn) {
				_completionHandler("not signed in", null);
				return;
			}
			if (_verb == HTTPVerb.GET && _path == "me")
				_completionHandler(null, me);
			else if (_verb == HTTPVerb.GET && _path == "me/friends")
				_completionHandler(null, new Dictionary<string, object>() { { "data", new List<object>(friends) } });
			else if (_verb == HTTPVerb.GET && _path == "me/apprequests")
				_completionHandler(null, new Dictionary<string, object>() { { "data", new List<object>(appRequests) } });
			else if (_verb == HTTPVerb.DELETE && appRequests.RemoveAll(r => (r as Dictionary<string, object>)?["id"] as string == _path) > 0)
				_completionHandler(null, true);
			else
				_completionHandler("unknown object: " + _path, null);
		}
	}
}
