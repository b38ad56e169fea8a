/*
 * Settings saves these by name in PlayerPrefs (LANGUAGE, SETTINGS_TARGET_LANGUAGE, SETTINGS_SRCLIENT)
 * and the hidden settings screen matches toggle names against them, so the names are fixed.
 */
public enum Language
{
    English,
    Chinese,
    Spanish,
    Pinyin,
}

/// <summary>The speech recognition service; Azure is the default.</summary>
public enum SRClient
{
    Azure,
    Baidu,
}

/// <summary>Names of the On and Off toggles of the hidden settings screen.</summary>
public enum Switch
{
    Off,
    On,
}
