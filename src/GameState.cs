public enum GameState {
	// 0 is a level that has not been won
	LevelWin = 1,
}
