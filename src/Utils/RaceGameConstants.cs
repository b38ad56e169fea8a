/// <summary>PlayerPrefs keys of the race (chase) game.</summary>
public static class RaceGameConstants
{
    public const string RACE_NUMBER_OF_TIMES_SHOWN = "RACE_NUMBER_OF_TIMES_SHOWN";
}
