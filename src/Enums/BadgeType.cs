/*
 * Badge kinds. The name is a badge's name and the prefix of its id ("WordStreak_3"), split at
 * '_', so no name holds an underscore.
 */
public enum BadgeType
{
    BookStreak,
    BooksUnlocked,
    WordStreak,
    WordsSpoken,
    StarsCollected,
    SentencesSpoken,
    HighScore,
}
