namespace GameState
{
    /// <summary>
    /// Game events. TriggerEventHandler.InvokeEventHandler calls the public method named after the
    /// event, and the app state machine (appstateengine.json) takes the name as its event.
    /// </summary>
    public enum TriggerEvent
    {
        OpenBook,
        EndBook,
        PuzzleDone,
        HSPuzzleDone,
        PuzzleFailed,
        HSPuzzleFailed,
        PageStarts,
        PageDone,
        FifthPageDone,
        PuzzleStarts,
        AgeSelection,
        ScoreUpdated,
        CaughtStar,
        AppAssetUpdated,
    }
}
