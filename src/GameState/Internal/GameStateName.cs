namespace GameState.Internal
{
    /// <summary>
    /// Names of the saved game-state values: each name is the key of its value in gamestate.json
    /// (LearningModel and HideAndSeekLearningModel have files of their own) and on the Parse user.
    /// </summary>
    public enum GameStateName
    {
        age,
        currentStory,
        currentPage,
        currentStoryScore,
        currentStoryProgress,
        currentGame,
        wordStreak,
        numStories,
        booksRead,
        HSBooksRead,
        bookBadges,
        RecentlyReadBooks,
        LearningModel,
        HideAndSeekLearningModel,
        AppAssetBundles,
        AppFeatures,
        UserGroup,
        UserGroups,
        Promocode,
        SubscriptionConfig,
        SubscriptionState,
        SubscriptionStartDate,
        SubscriptionEndDate,
        UseServerDate,
        UsedPreview,
    }
}
