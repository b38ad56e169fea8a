/* Small enums of the shelf, the sentence box and the prompts. */
public enum NavigationDirection
{
    None,
    Up,
    Down,
    Left,
    Right,
}

/// <summary>Hide-and-seek sentence box level: whether blank tiles show while a word is dragged.</summary>
public enum SLevel
{
    Show_Blanks,
    Hide_Blanks,
}

public enum HandPointDirection
{
    upwardLeft,
    upwardRight,
    downwardLeft,
    downwardRight,
}

public enum PromptMode
{
    onboarding,
    hinting,
}

/// <summary>Which subscription popup layout is shown; Type_03 is the renewal reminder.</summary>
public enum InAppType
{
    Type_01,
    Type_02,
    Type_03,
}
