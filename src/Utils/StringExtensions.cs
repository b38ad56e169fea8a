using SmartLocalization;

public static class StringExtensions
{
    /// <summary>
    /// The text of a localization key in the current language. Callers also pass plain English
    /// sentences as keys; a key the language lacks comes back unchanged, so the message still shows
    /// (and a failure message is never turned into null).
    /// </summary>
    public static string Localize(this string key)
    {
        string text = LanguageManager.Instance.GetTextValue(key);
        return string.IsNullOrEmpty(text) ? key : text;
    }
}
