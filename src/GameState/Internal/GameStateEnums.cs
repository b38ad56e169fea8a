namespace GameState.Internal
{
    /// <summary>Keys of one book's entry in the bookBadges state.</summary>
    public enum BookBadgeState { wordStreak, wordSpokenCount, sentencesSpokenCount, starCount }

    /// <summary>Keys of one word's entry in the hide-and-seek learning model.</summary>
    public enum HSLearningElementState { CorrectAttempts, WrongAttempts }

    /// <summary>
    /// Learning progress read from a learning element's Status (its success count): from Learning
    /// on, the word has been spoken right at least once.
    /// </summary>
    public enum LearningElementStatus { Learning = 1 }

    /// <summary>App-asset features; each name is a key of the AppAssetBundles state.</summary>
    public enum AppAssetFeature { Features, Phonemes, Subscription, Redpacket }
}
