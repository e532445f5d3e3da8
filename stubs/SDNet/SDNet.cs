// Stand-in for the SDNet network kit: SDNet posts form fields to Game.Instance.MainUrl + path and answers with a JSONObject.
//
// Requests (form-urlencoded POST; the reply is one JSON object; HTTP 2xx means OK, any other status an error):
//   master/      ContactMasterServer  fields: none                        reply: error (on failure)
//   version/     VersionCheck         fields: none                        reply: ver (the game wants "1.2.0"), error
//   login/       Login                fields: name, pw                    reply: error (shown even on success), opt_email_notify (number, optional)
//   register/    Register             fields: email, pw, name, extra1, extra2, extra3 (the game sends email and extras empty)
//                                                                         reply: friend_code, error
//   update_user/ PriorityRequest      fields: opt_email_notify (number)   reply: not read
//   listf/       NormalRequest        fields: none                        reply: friends[] {fid: "<int>", status: <number>, name}
//   listfreq/    NormalRequest        fields: none                        reply: the requests, also under "friends", same shape
//   confirmf/    NormalRequest        fields: fid                         reply: fid ("<int>"), name
//   delfreq/     NormalRequest        fields: fid                         reply: not read
//   delf/        NormalRequest        fields: u (friend id)               reply: not read
//   addf/        NormalRequest        fields: u (name typed)              reply: recipient_id ("<int>"), name; error on failure
// One HttpClient serves every request, so cookies the server sets (a session) are sent back.
// A failed connection answers ConnectionError with {"error": message}; a reply that is not a JSON object answers Error.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Boomlagoon.JSON;
using UnityEngine;

public class SDNet : MonoBehaviour {
	public enum ReturnCode { OK, Error, ConnectionError }
	public delegate void OnNetResult(ReturnCode code, JSONObject res);

	static SDNet instance;
	static readonly HttpClient client = new HttpClient();

	// A hidden object kept across scenes; made again after the engine is reset.
	public static SDNet Instance {
		get {
			if (instance == null) {
				GameObject go = new GameObject("SDNet");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<SDNet>();
			}
			return instance;
		}
	}

	public IEnumerator ContactMasterServer(OnNetResult _cb) {
		return Send(Game.Instance.MainUrl + "master/", _cb, null);
	}

	public IEnumerator VersionCheck(OnNetResult _cb) {
		return Send(Game.Instance.MainUrl + "version/", _cb, null);
	}

	public IEnumerator Login(OnNetResult _cb, string _name, string _pw) {
		return Send(Game.Instance.MainUrl + "login/", (code, res) => {
			if (code == ReturnCode.OK) {
				double notify = res.GetNumber("opt_email_notify");
				if (!double.IsNaN(notify))
					Game.Instance.opt_email_notify = (int)notify;
			}
			_cb(code, res);
		}, new Dictionary<string, string>() { { "name", _name }, { "pw", _pw } });
	}

	public IEnumerator Register(OnNetResult _cb, string _email, string _pw, string _name, string _extra1, string _extra2, string _extra3) {
		return Send(Game.Instance.MainUrl + "register/", _cb, new Dictionary<string, string>() {
			{ "email", _email }, { "pw", _pw }, { "name", _name }, { "extra1", _extra1 }, { "extra2", _extra2 }, { "extra3", _extra3 }
		});
	}

	// Both run at once on this object; the kit's priority order is not visible to the game.
	public void NormalRequest(string _url, OnNetResult _cb, Dictionary<string, string> _fields) {
		StartCoroutine(Send(_url, _cb, _fields));
	}

	public void PriorityRequest(string _url, OnNetResult _cb, Dictionary<string, string> _fields) {
		StartCoroutine(Send(_url, _cb, _fields));
	}

	// The post runs on a task; the callback runs on the frame where the coroutine sees it done, never in the sending call.
	IEnumerator Send(string _url, OnNetResult _cb, Dictionary<string, string> _fields) {
		Task<KeyValuePair<ReturnCode, JSONObject>> task = Post(_url, _fields);
		do
			yield return null;
		while (!task.IsCompleted);
		_cb(task.Result.Key, task.Result.Value);
	}

	static async Task<KeyValuePair<ReturnCode, JSONObject>> Post(string _url, Dictionary<string, string> _fields) {
		try {
			FormUrlEncodedContent form = new FormUrlEncodedContent(_fields ?? new Dictionary<string, string>());
			using (HttpResponseMessage reply = await client.PostAsync(_url, form).ConfigureAwait(false)) {
				string body = await reply.Content.ReadAsStringAsync().ConfigureAwait(false);
				JSONObject res = JSONObject.Parse(body);
				if (res == null)
					return Answer(ReturnCode.Error, "Bad reply: " + (int)reply.StatusCode);
				return new KeyValuePair<ReturnCode, JSONObject>(reply.IsSuccessStatusCode ? ReturnCode.OK : ReturnCode.Error, res);
			}
		} catch (Exception e) {
			return Answer(ReturnCode.ConnectionError, e.Message);
		}
	}

	static KeyValuePair<ReturnCode, JSONObject> Answer(ReturnCode _code, string _error) {
		JSONObject res = new JSONObject();
		res.Add("error", _error);
		return new KeyValuePair<ReturnCode, JSONObject>(_code, res);
	}
}
