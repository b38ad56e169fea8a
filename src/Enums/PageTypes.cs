/*
 * Kinds of book pages and page views. A page whose JSON sets no pageType is a Normal page
 * (UIPage tests default(PageType)); a page without puzzle data has NoPuzzle.
 */
public enum PageType
{
    Normal,
    End,
    NoPage,
}

public enum PuzzleType
{
    NoPuzzle,
    FreeSpeechPuzzle,
    RacePuzzle,
}

/// <summary>Which part of a page a UIPageContent view shows.</summary>
public enum PageContentType
{
    Sentence,
    Title,
    End,
}

/// <summary>Kind of a page in the read-mode book.</summary>
public enum UIBookPageType
{
    NORMAL,
    TITLE,
    END,
}
