/*
 * The mini games a book can be played in. The shelf and the chase game name the chase game Chase;
 * the intro cut-scene and the resume button test QuickChase. Both names are one value, so a game
 * started as Chase (and saved as "Chase" in currentGame) takes the chase paths there too.
 */
public enum MiniGameType
{
    None,
    Chase,
    QuickChase = Chase,
    HideAndSeek,
    ARGame,
}

/// <summary>Star compares this by number with the current MiniGameType: RUNNING is the chase game.</summary>
public enum GameType
{
    RUNNING = (int)MiniGameType.Chase,
}
