// A plain stand-in for the game's server: the console start. The setting GAME_SERVER_PORT (default 8642) is its port.
using System;
using System.Threading;

static class Program {
	static void Main() {
		int port;
		if (!int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port))
			port = 8642;
		GameServer server = new GameServer(port);
		server.Start();
		Console.WriteLine("Game server on " + server.url + " (Ctrl+C stops it)");
		Thread.Sleep(Timeout.Infinite);
	}
}
