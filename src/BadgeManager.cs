/*
 * Builds badge objects for a book from the values held by the game state's badge handler, and
 * turns badges into text and image paths. A Badge takes its level from the part of its name after
 * an underscore. GetBadgesForBook returns one badge for each of five types. The header and image
 * lookups work from the badge type. GetDisplayText picks a singular or plural text key from the
 * level, localises it, and also builds the English version from GetEnglishTextForKey. Both texts
 * come back together.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One badge entry. Its value and collected state depend on which constructor was used.
/// </summary>
[System.Serializable]
public class Badge
{
	public string badgeName;
	public string badgeLevel;
	public BadgeType badgeType;
	/// <summary>
	/// This holds a string count or an int 0, depending on the constructor, so readers must check
	/// the type.
	/// </summary>
	public object badgeValue;
	public bool isCollected;
	public string collectedCount;

	/// <summary>
	/// Builds a collected badge. The count string becomes both badgeValue and collectedCount, and
	/// the name comes from the enum.
	/// </summary>
	public Badge(BadgeType type, string _collectedCount)
	{
		badgeType = type;
		badgeName = type.ToString();
		badgeValue = _collectedCount;
		this.collectedCount = _collectedCount;
		isCollected = true;
		SetBadgeLevel();
	}
	/// <summary>
	/// Builds a badge with an explicit name, so a name such as "Stars_5" gives the name "Stars" and
	/// the level "5". isCollected is left false.
	/// </summary>
	public Badge(BadgeType type, string name, object val)
	{	
		badgeType = type;
		badgeName = name;
		badgeValue = val;
		SetBadgeLevel();
	}
	/// <summary>
	/// Used for badges that are not earned yet, with the collected flag and value set directly.
	/// </summary>
	public Badge(BadgeType type, object val, bool collected)
	{
		badgeType = type;
		badgeName = type.ToString();
		badgeValue = val;
		isCollected = collected;
		SetBadgeLevel();
	}

	private void SetBadgeLevel()
	{
		// Only the first two parts are used: "A_B_C" gives the name "A" and the level "B". A name
		// without '_' leaves badgeLevel null.
		string[] nameArray = badgeName.Split('_');
		if (nameArray.Length > 1)
		{
			badgeName = nameArray[0];
			badgeLevel = nameArray[1];
		}
	}
}

public class BadgeManager 
{
	const string BADGE_HEADER_BOOK_STREAK    = "BADGE_HEADER_BOOK_STREAK";
	const string BADGE_HEADER_BOOK_COUNT     = "BADGE_HEADER_BOOK_COUNT";
	const string BADGE_HEADER_WORD_STREAK    = "BADGE_HEADER_WORD_STREAK";
	const string BADGE_HEADER_WORD_COUNT     = "BADGE_HEADER_WORD_COUNT";
	const string BADGE_HEADER_SENTENCE_COUNT = "BADGE_HEADER_SENTENCE_COUNT";
	const string BADGE_HEADER_STAR_COUNT     = "BADGE_HEADER_STAR_COUNT";
    const string BADGE_HEADER_HIGH_SCORE     = "BADGE_HEADER_HIGH_SCORE";
    
    const string BADGE_TEXT_WORD_STREAK                                 = "BADGE_TEXT_WORD_STREAK";

    const string BADGE_TEXT_STARS_COLLECTED_ONE                         = "BADGE_TEXT_STARS_COLLECTED_ONE";
    const string BADGE_TEXT_STARS_COLLECTED_MANY                        = "BADGE_TEXT_STARS_COLLECTED_MANY";
    
    const string BADGE_TEXT_BOOK_STREAK_ONE                             = "BADGE_TEXT_BOOK_STREAK_ONE";
    const string BADGE_TEXT_BOOK_STREAK_MANY                            = "BADGE_TEXT_BOOK_STREAK_MANY";

    const string BADGE_TEXT_WORDS_SPOKEN_COUNT_ONE                      = "BADGE_TEXT_WORDS_SPOKEN_COUNT_ONE";
    const string BADGE_TEXT_WORDS_SPOKEN_COUNT_MANY                     = "BADGE_TEXT_WORDS_SPOKEN_COUNT_MANY";
    
    const string BADGE_TEXT_SENTENCE_SPOKEN_COUNT_ONE                   = "BADGE_TEXT_SENTENCE_SPOKEN_COUNT_ONE";
    const string BADGE_TEXT_SENTENCE_SPOKEN_COUNT_MANY                  = "BADGE_TEXT_SENTENCE_SPOKEN_COUNT_MANY";
    
    const string BADGE_TEXT_BOOKS_UNLOCKED_ONE                          = "BADGE_TEXT_BOOKS_UNLOCKED_ONE";
    const string BADGE_TEXT_BOOKS_UNLOCKED_MANY                         = "BADGE_TEXT_BOOKS_UNLOCKED_MANY";

    /// <summary>
    /// Always returns five badges in this order: WordStreak, WordsSpoken, SentencesSpoken,
    /// StarsCollected, HighScore.
    /// </summary>
    public static List<Badge> GetBadgesForBook(string bookcode)
    {
        List<Badge> badges = new List<Badge>();
        GameState.BadgesHandler badgeHandler = GameInitManager.instance.stateManager.badgesHandler;
        
        string wordStreak = badgeHandler.GetBadgeValue(bookcode, BadgeType.WordStreak);
        string wordsSpoken = badgeHandler.GetBadgeValue(bookcode, BadgeType.WordsSpoken);
        string sentencesSpoken = badgeHandler.GetBadgeValue(bookcode, BadgeType.SentencesSpoken);
        string starCount = badgeHandler.GetBadgeValue(bookcode, BadgeType.StarsCollected);
        string highScore = badgeHandler.GetBadgeValue(bookcode, BadgeType.HighScore);

        // A missing value or the string "0" both count as not earned, giving an uncollected badge
        // with int value 0. Any other string, even a non-number, gives a collected badge holding
        // that string.
        if (wordStreak == null || wordStreak.Equals("0"))
        {
            badges.Add(new Badge(BadgeType.WordStreak, 0, false));
        }
        else if (wordStreak != null)
        {
            badges.Add(new Badge(BadgeType.WordStreak, wordStreak));
        }

        if (wordsSpoken == null || wordsSpoken.Equals("0"))
        {
            badges.Add(new Badge(BadgeType.WordsSpoken, 0, false));
        }
        else if (wordsSpoken != null)
        {
            badges.Add(new Badge(BadgeType.WordsSpoken, wordsSpoken));
        }

        if (sentencesSpoken == null || sentencesSpoken.Equals("0"))
        {
            badges.Add(new Badge(BadgeType.SentencesSpoken, 0, false));
        }
        else if (sentencesSpoken != null)
        {
            badges.Add(new Badge(BadgeType.SentencesSpoken, sentencesSpoken));
        }

        if (starCount == null || starCount.Equals("0"))
        {
            badges.Add(new Badge(BadgeType.StarsCollected, 0, false));
        }
        else if (starCount != null)
        {
            badges.Add(new Badge(BadgeType.StarsCollected, starCount));
        }

        if (highScore == null || highScore.Equals("0"))
        {
            badges.Add(new Badge(BadgeType.HighScore, 0, false));
        }
        else if (highScore != null)
        {
            badges.Add(new Badge(BadgeType.HighScore, highScore));
        }

        return badges;
    }
    /// <summary>
    /// Returns the localised header for a badge type. Types without a case log an error and return
    /// fixed English text.
    /// </summary>
    public static string GetBadgeHeader(BadgeType badgeType)
    {
    	switch (badgeType)
        {
		case BadgeType.BookStreak:
			return BADGE_HEADER_BOOK_STREAK.Localize();
		case BadgeType.BooksUnlocked:
            return BADGE_HEADER_BOOK_COUNT.Localize();
        case BadgeType.WordStreak:
            return BADGE_HEADER_WORD_STREAK.Localize();
        case BadgeType.WordsSpoken:
            return BADGE_HEADER_WORD_COUNT.Localize();
        case BadgeType.StarsCollected:
            return BADGE_HEADER_STAR_COUNT.Localize();
        case BadgeType.SentencesSpoken:
            return BADGE_HEADER_SENTENCE_COUNT.Localize();
        case BadgeType.HighScore:
            return BADGE_HEADER_HIGH_SCORE.Localize();
        default:
            DebugExtension.LogError("BADGE HEADER NOT CREATED FOR:" + badgeType);
            return "Badge Collected";
        }
    }
    /// <summary>
    /// Returns a path for Resources-style loading. SentencesSpoken and HighScore have no case here,
    /// so they get the default image and an error is logged.
    /// </summary>
    public static string GetResourcePath(BadgeType badgeType)
    {
        switch (badgeType)
        {
		case BadgeType.BookStreak:
			return "Images/Badges/Badge_BookStreak";
		case BadgeType.BooksUnlocked:
            return "Images/Badges/Badge_BooksUnlocked";
        case BadgeType.StarsCollected:
            return "Images/Badges/Badge_StarCount";
        case BadgeType.WordsSpoken:
            return "Images/Badges/Badge_WordsSpoken";
        case BadgeType.WordStreak:
            return "Images/Badges/Badge_WordStreak";
        default:
            DebugExtension.LogError("FALLEN BACK TO DEFAULT BADGE IMAGE FOR:" + badgeType.ToString());
            return "Images/Badges/Badge_08";
        }
    }
    /// <summary>
    /// Returns the English text first and the localised text second. Types without a branch here,
    /// such as HighScore, give two empty strings.
    /// </summary>
    public static Tuple<string, string> GetDisplayText(Badge badge)
    {
    	string englishText = string.Empty;
    	string localizedText = string.Empty;
        
        int level = -1;
        // TryParse sets level to 0 when badgeLevel is null or not a number, so the parse failing
        // never leaves -1.
        int.TryParse(badge.badgeLevel, out level);
        // Only a level of exactly 1 uses the singular text. For example, level "5" with
        // StarsCollected gives "Caught 5 stars!", while a missing level picks the plural form.
        bool isMany = (level == 1) ? false : true;
        
        if(badge.badgeType == BadgeType.WordStreak) 
		{
            if (isMany)
            {
			    // The word-streak text has a single form with a {0} placeholder, so the level is
			    // always inserted.
			    localizedText = string.Format(BADGE_TEXT_WORD_STREAK.Localize(), badge.badgeLevel);
			    englishText = string.Format(GetEnglishTextForKey(BADGE_TEXT_WORD_STREAK), badge.badgeLevel);
            }
            else
            {
                localizedText = string.Format(BADGE_TEXT_WORD_STREAK.Localize(), badge.badgeLevel);
                englishText = string.Format(GetEnglishTextForKey(BADGE_TEXT_WORD_STREAK), badge.badgeLevel);
            }
        }
        
        if(badge.badgeType == BadgeType.StarsCollected) 
		{
			if (isMany)
            {
			    localizedText = string.Format(BADGE_TEXT_STARS_COLLECTED_MANY.Localize(), badge.badgeLevel);
			    englishText = string.Format(GetEnglishTextForKey(BADGE_TEXT_STARS_COLLECTED_MANY), badge.badgeLevel);
            }
            else
            {
                // The singular texts have no placeholder, so they are used without formatting.
                localizedText = BADGE_TEXT_STARS_COLLECTED_ONE.Localize();
                englishText = GetEnglishTextForKey(BADGE_TEXT_STARS_COLLECTED_ONE);
            }
        }
        
        if(badge.badgeType == BadgeType.WordsSpoken) 
		{
            if (isMany)
            {
			    localizedText = string.Format(BADGE_TEXT_WORDS_SPOKEN_COUNT_MANY.Localize(), badge.badgeLevel);
			    englishText = string.Format(GetEnglishTextForKey(BADGE_TEXT_WORDS_SPOKEN_COUNT_MANY), badge.badgeLevel);
            }
            else
            {
                localizedText = BADGE_TEXT_WORDS_SPOKEN_COUNT_ONE.Localize();
                englishText = GetEnglishTextForKey(BADGE_TEXT_WORDS_SPOKEN_COUNT_ONE);
            }
        }
        
        if(badge.badgeType == BadgeType.SentencesSpoken) 
		{
            if (isMany)
            {
			    localizedText = string.Format(BADGE_TEXT_SENTENCE_SPOKEN_COUNT_MANY.Localize(), badge.badgeLevel);
			    englishText = string.Format(GetEnglishTextForKey(BADGE_TEXT_SENTENCE_SPOKEN_COUNT_MANY), badge.badgeLevel);
            }
            else
            {
                localizedText = BADGE_TEXT_SENTENCE_SPOKEN_COUNT_ONE.Localize();
                englishText = GetEnglishTextForKey(BADGE_TEXT_SENTENCE_SPOKEN_COUNT_ONE);
            }
        }
        
        if(badge.badgeType == BadgeType.BookStreak) 
		{
			if (isMany)
            {
			    localizedText = string.Format(BADGE_TEXT_BOOK_STREAK_MANY.Localize(), badge.badgeLevel);
			    englishText = string.Format(GetEnglishTextForKey(BADGE_TEXT_BOOK_STREAK_MANY), badge.badgeLevel);
            }
            else
            {
                localizedText = BADGE_TEXT_BOOK_STREAK_ONE.Localize();
                englishText = GetEnglishTextForKey(BADGE_TEXT_BOOK_STREAK_ONE);
            }
        }
        
        if(badge.badgeType == BadgeType.BooksUnlocked) 
		{
			if (isMany)
            {
			    localizedText = string.Format(BADGE_TEXT_BOOKS_UNLOCKED_MANY.Localize(), badge.badgeLevel);
			    englishText = string.Format(GetEnglishTextForKey(BADGE_TEXT_BOOKS_UNLOCKED_MANY), badge.badgeLevel);
            }
            else
            {
                localizedText = BADGE_TEXT_BOOKS_UNLOCKED_ONE.Localize();
                englishText = GetEnglishTextForKey(BADGE_TEXT_BOOKS_UNLOCKED_ONE);
            }
        }

        return new Tuple<string, string>(englishText, localizedText);
    }

    /// <summary>
    /// Fixed English copy for each text key. The {0} placeholders are filled by GetDisplayText. An
    /// unknown key gives an empty string.
    /// </summary>
    public static string GetEnglishTextForKey(string key)
    {  
     	string text = string.Empty;

        switch (key)
        {
            case BADGE_TEXT_WORD_STREAK :
                text = "{0} words spoken correctly in a row!";
                break;
            case BADGE_TEXT_STARS_COLLECTED_ONE :
                text = "Caught first star!";
                break;
            case BADGE_TEXT_STARS_COLLECTED_MANY :
                text = "Caught {0} stars!";
                break;
            case BADGE_TEXT_BOOK_STREAK_ONE :
                text = "All words in 1 book spoken correctly!";
                break;
            case BADGE_TEXT_BOOK_STREAK_MANY :
                text = "All words in last {0} books spoken correctly!";
                break;
            case BADGE_TEXT_WORDS_SPOKEN_COUNT_ONE :
                text = "First word spoken correctly!";
                break;
            case BADGE_TEXT_WORDS_SPOKEN_COUNT_MANY :
                text = "{0} words spoken correctly!";
                break;
            case BADGE_TEXT_SENTENCE_SPOKEN_COUNT_ONE :
                text = "First sentence spoken correctly!";
                break;
            case BADGE_TEXT_SENTENCE_SPOKEN_COUNT_MANY :
                text = "{0} sentences spoken correctly!";
                break;
            case BADGE_TEXT_BOOKS_UNLOCKED_ONE :
                text = "Successfully unlocked 1 story";
                break;
            case BADGE_TEXT_BOOKS_UNLOCKED_MANY :
                text = "Successfully unlocked {0} stories";
                break;
        }
        return text;
    }
}
