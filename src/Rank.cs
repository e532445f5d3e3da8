using System.Collections.Generic;

/// <summary>
/// A leaderboard entry. Lists are best first and null until the game server sent them.
/// </summary>
public class Rank {
	// ranking types, one per Constant.tabAdvs entry
	public static int typeCount = Constant.tabAdvs.Length;
	// by stage (Connector.GetRank)
	public static List<Rank>[] globals = new List<Rank>[Constant.stageStarScores.Length];
	public static List<Rank>[] friends = new List<Rank>[Constant.stageStarScores.Length];
	// by ranking type (sent with the login)
	public static List<Rank>[] types = new List<Rank>[typeCount];

	public string name;
	// zero-based
	public int level;
	public float value;
	public string icon;

	public static List<Rank> Get(int _type) {
		return types[_type];
	}
}
