// Stand-in for the SDNet network kit: Game, the settings and session state the kit shares with the game.
using System;

public class Game {
	static Game instance;
	public static Game Instance {
		get {
			if (instance == null)
				instance = new Game();
			return instance;
		}
	}

	// The game server on this machine; the setting GAME_SERVER_URL overrides it.
	public string MainUrl;
	public bool loggedIn;
	public int opt_email_notify;

	Game() {
		MainUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		if (string.IsNullOrEmpty(MainUrl))
			MainUrl = "http://127.0.0.1:8642/";
		if (!MainUrl.EndsWith("/"))
			MainUrl += "/";
	}
}
