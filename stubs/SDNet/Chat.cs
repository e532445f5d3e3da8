// Stand-in for the SDNet network kit: Chat, the friend and friend-request lists.
using System.Collections.Generic;

public class Chat {
	public class ChatPlayer {
		public int id;
		public int status;	// 0 friend, 4 request sent (as the game uses them)
		public string name;

		public ChatPlayer(int _id, int _status, string _name) {
			id = _id;
			status = _status;
			name = _name;
		}
	}

	static Chat instance;
	public static Chat Instance {
		get {
			if (instance == null)
				instance = new Chat();
			return instance;
		}
	}

	public List<ChatPlayer> friends = new List<ChatPlayer>();
	public List<ChatPlayer> requests = new List<ChatPlayer>();
	// Names by player id, from both lists.
	public Dictionary<int, string> names = new Dictionary<int, string>();

	public void UpdateNamesCache() {
		names.Clear();
		foreach (ChatPlayer p in requests)
			names[p.id] = p.name;
		foreach (ChatPlayer p in friends)
			names[p.id] = p.name;
	}
}
