/*
 * A word (or phrase, or whole sentence) of a book's word list, read from wordlist.json. Two words
 * are equal when their wordName is, so list look-ups (Contains) find a word by its text.
 * Sub-LEs are the shorter consecutive parts of the phrase that are words of the list too.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Word
{
    public string wordName = string.Empty;

    private List<string> subLEs = new List<string>();

    public Word()
    {
    }

    /// <summary>
    /// The one caller (LearningElementsData, adding a page's sentence) passes an empty id and false;
    /// nothing reads either back, so only the name is kept.
    /// </summary>
    public Word(string id, string wordName, bool flag)
    {
        this.wordName = wordName;
    }

    public void AddSubLE(string subLE)
    {
        if (!subLEs.Contains(subLE))
            subLEs.Add(subLE);
    }

    public List<string> GetSubLEs()
    {
        return subLEs;
    }

    public override bool Equals(object obj)
    {
        Word other = obj as Word;
        return !ReferenceEquals(other, null) && string.Equals(wordName, other.wordName);
    }

    public override int GetHashCode()
    {
        return wordName == null ? 0 : wordName.GetHashCode();
    }

    public static bool operator ==(Word a, Word b)
    {
        return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
    }

    public static bool operator !=(Word a, Word b)
    {
        return !(a == b);
    }
}
