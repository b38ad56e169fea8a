/*
 * String helpers of the game: version comparison, aspect ratios ("768*1136" is width*height),
 * colours from hex, and the trimming the learning model and the speech checks share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class StringUtil
{
    // The ASCII punctuation SpeechSimilarityChecker strips, apostrophe included.
    private const string SpecialCharacters = "!\"#$%&()*+,-./:;<=>?@[\\]^_`{|}~'";

    /// <summary>Compares dotted versions part by part as numbers ("1.10" > "1.9"); a missing part is 0.</summary>
    public static int CompareVersion(string version1, string version2)
    {
        string[] parts1 = (version1 ?? string.Empty).Split('.');
        string[] parts2 = (version2 ?? string.Empty).Split('.');
        for (int i = 0; i < Math.Max(parts1.Length, parts2.Length); i++)
        {
            int n1 = 0, n2 = 0;
            if (i < parts1.Length) int.TryParse(parts1[i].Trim(), out n1);
            if (i < parts2.Length) int.TryParse(parts2[i].Trim(), out n2);
            if (n1 != n2) return n1.CompareTo(n2);
        }
        return 0;
    }

    /// <summary>Width over height of a "W*H" resolution; 1 when it cannot be read.</summary>
    public static float FindAspectRatio(string resolution)
    {
        string[] parts = (resolution ?? string.Empty).Split('*');
        float width, height;
        if (parts.Length == 2
            && float.TryParse(parts[0].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out width)
            && float.TryParse(parts[1].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out height)
            && height != 0)
        {
            return width / height;
        }
        return 1f;
    }

    /// <summary>"RRGGBB" or "RRGGBBAA", with or without '#'; white when it cannot be read.</summary>
    public static Color HexToColor(string hex)
    {
        hex = (hex ?? string.Empty).Trim().TrimStart('#');
        byte[] rgba = { 255, 255, 255, 255 };
        if (hex.Length != 6 && hex.Length != 8)
            return new Color(1f, 1f, 1f, 1f);
        for (int i = 0; i < hex.Length / 2; i++)
        {
            if (!byte.TryParse(hex.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber, null, out rgba[i]))
                return new Color(1f, 1f, 1f, 1f);
        }
        return new Color(rgba[0] / 255f, rgba[1] / 255f, rgba[2] / 255f, rgba[3] / 255f);
    }

    /// <summary>Escapes text for a URL (mailto subject); a space becomes %20. Also called as text.MyEscapeURL().</summary>
    public static string MyEscapeURL(this string text)
    {
        return Uri.EscapeDataString(text ?? string.Empty);
    }

    /// <summary>Turns the two characters \n of remotely configured Lua code into line breaks.</summary>
    public static string NewLineReplace(string text)
    {
        return text == null ? null : text.Replace("\\n", "\n");
    }

    /// <summary>"big red dog" gives "big red"; a single word gives the empty string.</summary>
    public static string RemoveLastWord(string text)
    {
        string trimmed = (text ?? string.Empty).Trim();
        int lastSpace = trimmed.LastIndexOf(' ');
        return lastSpace < 0 ? string.Empty : trimmed.Substring(0, lastSpace).Trim();
    }

    public static string RemoveSpecialCharactersInString(string text)
    {
        if (text == null) return null;
        return new string(text.Where(c => SpecialCharacters.IndexOf(c) < 0).ToArray());
    }

    /// <summary>Removes punctuation from both ends: "Hello, world!" gives "Hello, world".</summary>
    public static string TrimPunctuation(string text)
    {
        if (text == null) return null;
        int start = 0, end = text.Length;
        while (start < end && char.IsPunctuation(text[start])) start++;
        while (end > start && char.IsPunctuation(text[end - 1])) end--;
        return text.Substring(start, end - start);
    }

    /// <summary>Removes prefix once from the start of text, when text starts with it.</summary>
    public static string TrimStart(string text, string prefix)
    {
        if (!string.IsNullOrEmpty(prefix) && text.StartsWith(prefix, StringComparison.Ordinal))
            return text.Substring(prefix.Length);
        return text;
    }

    public static string UppercaseFirst(string text)
    {
        if (string.IsNullOrEmpty(text)) return text;
        return char.ToUpper(text[0]) + text.Substring(1);
    }

    /// <summary>The items joined with commas, for analytics.</summary>
    public static string ConvetToString(List<string> items)
    {
        return items == null ? string.Empty : string.Join(",", items);
    }
}
