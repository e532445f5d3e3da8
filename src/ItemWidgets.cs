/// <summary>
/// Indexes into the UIWidgets arrays of a ranking row.
/// </summary>
public class ItemWidgets {

	public enum RankingItemWidgets { Rank, Score, Level, Name }
	public enum RankingItemObjects { HighlightLabel }
	public enum RankingItemTextMultis { HighlighLabel }
}
