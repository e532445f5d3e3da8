// A plain stand-in for the game's server (not rebuilt): an HTTP server on 127.0.0.1 that keeps users, friends,
// friend requests, messages, ranks and stage results in memory and answers the requests the game makes, the
// SDNet paths listed at the top of stubs/SDNet/SDNet.cs and the Connector paths listed at the top of src/Connector.cs.
// A request is a form post; the reply is one JSON object, {"error": text} with a 4xx status when refused.
// login/ sets the cookie "session"; every path but master/, version/ and register/ needs it.
// login/ with an unknown name makes a new player (an empty name gets "Player<id>"); a known name needs its password.
// SDNet friend lists give fid = the other player's id, status 0 friend, 1 request received, 4 request sent;
// Connector's friend requests have their own id (fid).
// Tests seed the state through the public fields and Add methods between requests.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

public class GameServer : IDisposable {
	public class User {
		public int id, level, coins, diamonds, emailNotify;
		public string name, pw, friendCode, icon = "", fbId = "", fbName = "";
		public List<int> friends = new List<int>();
	}
	public class Request { public int id, from, to; }
	public class Mail { public int id, to, from, type, stage, brokenSuit; }
	public class RankEntry { public string name, icon = ""; public int level; public double value; }

	public readonly int port;
	public readonly string url;
	public string version = "1.2.0";
	public int repairCost = 100;
	public List<User> users = new List<User>();
	public List<Request> requests = new List<Request>();
	public List<Mail> messages = new List<Mail>();
	// leaderboards by ranking type, best first, sent with the login as rank0, rank1...
	public SortedDictionary<int, List<RankEntry>> ranks = new SortedDictionary<int, List<RankEntry>>();
	// stage results: stage -> user id -> score
	public Dictionary<int, Dictionary<int, int>> scores = new Dictionary<int, Dictionary<int, int>>();

	readonly Dictionary<string, int> sessions = new Dictionary<string, int>();
	readonly HttpListener listener = new HttpListener();
	static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };
	int nextId = 1;

	class Refusal : Exception {
		public int status;
		public Refusal(int _status, string _message) : base(_message) { status = _status; }
	}

	// Port 0 takes a free one.
	public GameServer(int _port) {
		if (_port == 0) {
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			_port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		port = _port;
		url = "http://127.0.0.1:" + port + "/";
		listener.Prefixes.Add(url);
	}

	public void Start() {
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public void Dispose() {
		listener.Close();
	}

	public User AddUser(string _name, string _pw) {
		lock (this) {
			User u = new User { id = nextId++, pw = _pw };
			u.name = string.IsNullOrEmpty(_name) ? "Player" + u.id : _name;
			u.friendCode = (100000 + u.id).ToString();
			users.Add(u);
			return u;
		}
	}

	public void AddFriends(User _a, User _b) {
		lock (this) {
			_a.friends.Add(_b.id);
			_b.friends.Add(_a.id);
		}
	}

	public Request AddRequest(User _from, User _to) {
		lock (this) {
			Request r = new Request { id = nextId++, from = _from.id, to = _to.id };
			requests.Add(r);
			return r;
		}
	}

	public Mail AddMessage(User _to, User _from, int _type, int _stage, int _brokenSuit) {
		lock (this) {
			Mail m = new Mail { id = nextId++, to = _to.id, from = _from.id, type = _type, stage = _stage, brokenSuit = _brokenSuit };
			messages.Add(m);
			return m;
		}
	}

	public void AddScore(User _user, int _stage, int _score) {
		lock (this) {
			if (!scores.ContainsKey(_stage)) scores[_stage] = new Dictionary<int, int>();
			scores[_stage][_user.id] = _score;
		}
	}

	public void AddRank(int _type, string _name, int _level, double _value) {
		lock (this) {
			if (!ranks.ContainsKey(_type)) ranks[_type] = new List<RankEntry>();
			ranks[_type].Add(new RankEntry { name = _name, level = _level, value = _value });
		}
	}

	// One request at a time.
	void Serve() {
		while (listener.IsListening) {
			HttpListenerContext ctx;
			try { ctx = listener.GetContext(); } catch (Exception) { return; }
			int status = 200;
			string text;
			try {
				NameValueCollection f;
				using (StreamReader r = new StreamReader(ctx.Request.InputStream)) f = HttpUtility.ParseQueryString(r.ReadToEnd());
				// the reply's lists are read while it is written
				lock (this) text = JsonSerializer.Serialize(Answer(ctx.Request.Url.AbsolutePath.Trim('/'), f, ctx), json);
			} catch (Exception e) {
				status = e is Refusal ? ((Refusal)e).status : 500;
				text = JsonSerializer.Serialize(new { error = e.Message });
			}
			byte[] body = Encoding.UTF8.GetBytes(text);
			try {
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = "application/json";
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			} catch (Exception) {
				// the listener already answered (a bad request) or the client left
			}
		}
	}

	object Answer(string _path, NameValueCollection _f, HttpListenerContext _ctx) {
		switch (_path) {
		case "master": return new { };
		case "version": return new { ver = version };
		case "login": return Login(_f["name"], _f["pw"] ?? "", _ctx.Response);
		case "register":
			if (string.IsNullOrEmpty(_f["name"]) || users.Any(u => u.name == _f["name"])) throw new Refusal(400, "The name is taken");
			return new { friend_code = AddUser(_f["name"], _f["pw"] ?? "").friendCode };
		}
		Cookie c = _ctx.Request.Cookies["session"];
		int id;
		if (c == null || !sessions.TryGetValue(c.Value, out id)) throw new Refusal(401, "Not logged in");
		User me = Find(id);
		switch (_path) {
		case "update_user": return new { };
		case "listf": return new { friends = me.friends.Select(i => ChatEntry(Find(i), 0)).Concat(requests.Where(r => r.from == me.id).Select(r => ChatEntry(Find(r.to), 4))) };
		case "listfreq": return new { friends = requests.Where(r => r.to == me.id).Select(r => ChatEntry(Find(r.from), 1)) };
		case "confirmf": {
			User u = Accept(requests.Find(r => r.to == me.id && r.from.ToString() == _f["fid"]));
			return new { fid = u.id.ToString(), name = u.name };
		}
		case "delfreq": requests.RemoveAll(r => r.to == me.id && r.from.ToString() == _f["fid"]); return new { };
		case "delf": {
			User u = users.Find(x => x.id.ToString() == _f["u"]);
			if (u != null) { me.friends.Remove(u.id); u.friends.Remove(me.id); }
			requests.RemoveAll(r => r.from == me.id && r.to.ToString() == _f["u"]);
			return new { };
		}
		case "addf": {
			User u = Ask(me, users.Find(x => x.name == _f["u"]));
			return new { recipient_id = u.id.ToString(), name = u.name };
		}
		case "count_friend_request": return new { count = requests.Count(r => r.to == me.id) };
		case "list_friend": return new { friends = me.friends.Select(Find).Select(u => new { id = u.id, name = u.name, level = u.level, friend_code = u.friendCode, icon = u.icon }) };
		case "list_friend_request": return new { requests = requests.Where(r => r.to == me.id).Select(r => new { fid = r.id.ToString(), id = r.from, name = Find(r.from).name, level = Find(r.from).level }) };
		case "friend_detail": return new { friends = (_f["ids"] ?? "").Split(',').Select(s => users.Find(u => u.id.ToString() == s)).Where(u => u != null).Select(u => new { id = u.id, level = u.level, icon = u.icon }) };
		case "accept_friend": Accept(requests.Find(r => r.to == me.id && r.id.ToString() == _f["fid"])); return new { };
		case "deny_friend": requests.RemoveAll(r => r.to == me.id && r.id.ToString() == _f["fid"]); return new { };
		case "search_friend": {
			User u = ByCode(_f["code"]);
			return new { id = u.id, name = u.name, level = u.level, icon = u.icon, friend_code = u.friendCode };
		}
		case "add_friend": {
			User u = Ask(me, ByCode(_f["code"]));
			return new { id = u.id, name = u.name };
		}
		case "list_message": return new { messages = messages.Where(m => m.to == me.id).Select(m => new { id = m.id, type = m.type, from_uid = m.from, from_name = Find(m.from).name, from_icon = Find(m.from).icon, from_level = Find(m.from).level, stage = m.stage, broken_suit = m.brokenSuit }) };
		case "read_message": messages.RemoveAll(m => m.to == me.id && m.id.ToString() == _f["id"]); return new { };
		case "pay_repair": {
			Mail m = Mine(me, _f["id"]);
			me.coins = int.Parse(_f["coins"]);
			if (me.coins < repairCost) throw new Refusal(400, "Not enough coins");
			me.coins -= repairCost;
			messages.Remove(m);
			return new { coins = me.coins };
		}
		case "repair_suit_free": messages.Remove(Mine(me, _f["id"])); return new { coins = int.Parse(_f["coins"]), not_broken = 0 };
		case "rank": {
			Dictionary<int, int> s;
			scores.TryGetValue(int.Parse(_f["stage"]), out s);
			List<KeyValuePair<int, int>> all = (s ?? new Dictionary<int, int>()).OrderByDescending(p => p.Value).ToList();
			List<KeyValuePair<int, int>> mine = all.Where(p => p.Key == me.id || me.friends.Contains(p.Key)).ToList();
			// the game adds the asker's own row itself
			return new { global_rank = all.FindIndex(p => p.Key == me.id) + 1, friend_rank = mine.FindIndex(p => p.Key == me.id) + 1, globals = all.Where(p => p.Key != me.id).Select(Entry), friends = mine.Where(p => p.Key != me.id).Select(Entry) };
		}
		case "revenge": {
			User u = users.Find(x => x.id.ToString() == _f["opponent"]) ?? throw new Refusal(400, "No such player");
			Dictionary<int, int> s;
			int score = 0;
			if (scores.TryGetValue(int.Parse(_f["stage"]), out s)) s.TryGetValue(u.id, out score);
			return new { name = u.name, level = u.level, icon = u.icon, score = score };
		}
		case "stage_result": {
			// a won stage keeps its best score, as the game does; the opponent learns the outcome
			int stage = int.Parse(_f["stage"]), score = int.Parse(_f["score"]), best = 0;
			Dictionary<int, int> s;
			if (scores.TryGetValue(stage, out s)) s.TryGetValue(me.id, out best);
			if (_f["win"] == "1") AddScore(me, stage, Math.Max(best, score));
			User o = users.Find(x => x.id.ToString() == _f["opponent"]);
			if (o != null) AddMessage(o, me, _f["win"] == "1" ? 1 : 0, stage, 0); // Lose (1) when the poster won
			return new { };
		}
		case "read_list": {
			string[] ids = (_f["ids"] ?? "").Split(',');
			messages.RemoveAll(m => m.to == me.id && ids.Contains(m.id.ToString()));
			return new { count = messages.Count(m => m.to == me.id) };
		}
		case "free_reward": {
			int q = int.Parse(_f["quantity"]);
			if (_f["reward"] == "coin") me.coins += q;
			else if (_f["reward"] == "diamond") me.diamonds += q;
			else throw new Refusal(400, "No such reward");
			return new { };
		}
		}
		throw new Refusal(404, "No such request: " + _path);
	}

	object Login(string _name, string _pw, HttpListenerResponse _res) {
		User u = string.IsNullOrEmpty(_name) ? null : users.Find(x => x.name == _name);
		if (u == null) u = AddUser(_name, _pw);
		else if (u.pw != _pw) throw new Refusal(403, "Wrong name or password");
		string token = Guid.NewGuid().ToString("N");
		sessions[token] = u.id;
		_res.AppendCookie(new Cookie("session", token, "/"));
		Dictionary<string, object> reply = new Dictionary<string, object>() {
			{ "error", "" }, { "id", u.id.ToString() }, { "name", u.name }, { "fb_id", u.fbId }, { "fb_name", u.fbName },
			{ "friend_code", u.friendCode }, { "opt_email_notify", u.emailNotify }
		};
		foreach (KeyValuePair<int, List<RankEntry>> t in ranks) reply["rank" + t.Key] = t.Value;
		return reply;
	}

	User Find(int _id) {
		return users.Find(u => u.id == _id);
	}

	User ByCode(string _code) {
		return users.Find(u => u.friendCode == _code) ?? throw new Refusal(400, "No player has this friend code");
	}

	Mail Mine(User _me, string _id) {
		return messages.Find(m => m.to == _me.id && m.id.ToString() == _id) ?? throw new Refusal(400, "No such message");
	}

	// A request from _me to _u, once.
	User Ask(User _me, User _u) {
		if (_u == null) throw new Refusal(400, "No such player");
		if (_u == _me || _me.friends.Contains(_u.id)) throw new Refusal(400, "Already friends");
		if (!requests.Any(r => r.from == _me.id && r.to == _u.id)) AddRequest(_me, _u);
		return _u;
	}

	User Accept(Request _r) {
		if (_r == null) throw new Refusal(400, "No such friend request");
		requests.Remove(_r);
		AddFriends(Find(_r.from), Find(_r.to));
		return Find(_r.from);
	}

	static object ChatEntry(User _u, int _status) {
		return new { fid = _u.id.ToString(), status = _status, name = _u.name };
	}

	object Entry(KeyValuePair<int, int> _score) {
		User u = Find(_score.Key);
		return new { name = u.name, level = u.level, value = _score.Value, icon = u.icon };
	}
}
