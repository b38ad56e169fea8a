/*
 * Static helpers that read book data from persistent storage and prepare word lists for the
 * mini-games. Book JSON, metadata bundles and word lists are loaded from a per-book folder under
 * persistentDataPath. Chase-game words are then linked to the shorter listed words they contain.
 * Hide-and-seek words are ranked by how many pages they appear on. That ranking also fills the
 * shared wordsInPages map.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using System.Linq;

public class AppUtils
{
    /// <summary>
    /// Shared static map from a page's English text to the hide-and-seek word last matched on that
    /// page. It is written by GetSortedElements and never cleared here, so entries from earlier
    /// books remain.
    /// </summary>
    public static Dictionary<string, HideAndSeekWord> wordsInPages = new Dictionary<string, HideAndSeekWord>();

    public static MBookMetaData GetBookMetaData(string bookcode)
    {
        string fileName = bookcode + "_meta";
        string pathStr = Application.persistentDataPath + "/Books/" + bookcode + "/" + fileName;
        if(!File.Exists(pathStr))
        {
            return null;
        }

        // File.Exists checks the path itself, but the asset is then loaded from a "meta" entry
        // beneath that path.
        TextAsset txtAsset = ILoadAssets.LoadBundle<TextAsset>(pathStr + "/meta");
        return JsonConvert.DeserializeObject<MBookMetaData>(txtAsset.text);
    }

    public static MBook GetMBook(string bookcode, int count = 0)
    {
        string path = Application.persistentDataPath + "/Books/" + bookcode + "/"+ bookcode + ".json";
        

        // Read or parse failures are retried by recursion. With the default count of 0, the calls
        // run with count 1, 2 and 3, so there are three attempts before null is returned.
        count++;
        try{
            string jsonString = File.ReadAllText(path);
            return JsonConvert.DeserializeObject<MBook>(jsonString);
        }
        catch(Exception)
        {
            if (count <= 2)
                return AppUtils.GetMBook(bookcode, count);
            else
                return null;
        }
        
    }

    public static Miscellaneous GetMiscellaneous()
    {
       string path = Application.persistentDataPath + "/miscellaneous.json";
       string jsonString = FileUtils.ReadContent(path, true);
       return JsonConvert.DeserializeObject<Miscellaneous>(jsonString);
    }

    public static void SaveMiscellaneous(Miscellaneous miscellaneous)
    {
        string path = Application.persistentDataPath + "/miscellaneous.json";
        string jsonString = JsonConvert.SerializeObject(miscellaneous, Formatting.Indented);
        FileUtils.WriteContent(jsonString, path, true);
    }

    public static List<Word> GetWordList_ChaseGame(string bookcode)
    {
        string path =  Application.persistentDataPath + "/Books/" + bookcode + "/" + Settings.GetWordList();

        try
        {
            string jsonString = File.ReadAllText(path);
            var jsonData = JsonConvert.DeserializeObject<List<Word>>(jsonString);
            // After deserialising, each word is linked to any shorter word phrase that is also in
            // the list. An unreadable or unparsable file gives null rather than an empty list.
            jsonData = AddSubLEs(jsonData);
            return jsonData;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Lists every run of consecutive words that is shorter than the whole sentence. For example,
    /// "the big dog" gives "the", "big", "dog", "the big" and "big dog". A one-word or empty
    /// sentence gives an empty list.
    /// </summary>
    public static List<string> GetAllConsecutiveCombinations(string sentence)
    {
        List<string> combinations = new List<string>();

        // Split the sentence into an array of words
        string[] words = sentence.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);

        // Generate combinations of consecutive words of length 1 to words.length - 1
        for (int length = 1; length < words.Length; length++)
        {
            // One buffer per length is reused. This works because string.Join copies its contents
            // into a new string each time.
            string[] combination = new string[length];

            // Generate combinations of length 'length'
            for (int start = 0; start <= words.Length - length; start++)
            {
                Array.Copy(words, start, combination, 0, length);
                combinations.Add(string.Join(" ", combination));
            }
        }

        return combinations;
    }

    /// <summary>
    /// Mutates the Word objects passed in and returns a new list holding those same objects in the
    /// same order.
    /// </summary>
    public static List<Word> AddSubLEs(List<Word> allWords)
    {
        List<Word> newList = new List<Word>();
        foreach(Word word in allWords)
        {
            List<string> smallerTexts = AppUtils.GetAllConsecutiveCombinations(word.wordName);
            foreach(string smallerText in smallerTexts)
            {
                Word partial = new Word();
                partial.wordName = smallerText;
                // The probe Word has only wordName set, so whether it counts as "contained"
                // depends on how Word defines equality.
                if(allWords.Contains(partial))
                {
                    word.AddSubLE(smallerText);
                }
            }
            newList.Add(word);
        }
        return newList;
    }

    public static List<HideAndSeekWord> GetWordList_HideAndSeekGame(string bookcode)
    {
        string path = Application.persistentDataPath + "/Books/" + bookcode + "/" + Settings.GetHSWordList();

        try
        {
            string jsonString = File.ReadAllText(path);
            return JsonConvert.DeserializeObject<List<HideAndSeekWord>>(jsonString);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Picks up to count distinct items at random. Each pick is removed from fromList, so the
    /// caller's list shrinks. A null list, a count of zero or less, or an empty list gives an empty
    /// result.
    /// </summary>
    public static List<T> GetRandomElements<T>(List<T> fromList, int count) where T : Word
    {
        List<T> newList = new List<T>();

        if(fromList == null)
            return newList;

        System.Random random = new System.Random();
        while(count > 0 && fromList.Count > 0)
        {
            int index = random.Next(0, fromList.Count);
            T listItem = fromList[index];
            fromList.RemoveAt(index);
            newList.Add(listItem);
            count--;
        }

        return newList;
    }

    public static List<HideAndSeekWord> GetTopElements(List<HideAndSeekWord> fromList, int count, MBook book)
    {
        List<HideAndSeekWord> newList = new List<HideAndSeekWord>();

        if(fromList == null)
            return newList;
        
        // The word ranking comes from the keys of the sorted dictionary.
        return GetSortedElements(fromList, count, book).Keys.ToList();
    }

    /// <summary>
    /// Counts, for each hide-and-seek word, the pages whose English text contains it as a whole
    /// word, ignoring case. It returns up to count of the highest-scoring words with their page
    /// counts.
    /// </summary>
    public static Dictionary<HideAndSeekWord, int> GetSortedElements(List<HideAndSeekWord> fromList, int count, MBook book)
    {
        Dictionary<HideAndSeekWord, int> counts = new Dictionary<HideAndSeekWord, int>();
        
        // Every page credit is recorded here across all words, so any one page can score for at
        // most three words in total.
        List<int> pagesAdded = new List<int>();

        foreach(HideAndSeekWord hiddenWord in fromList)
        {
            int thisWordCount = 0;
            for(int pageIndex=0; pageIndex < book.pages.Count; pageIndex++)
            {
                MPage page = book.pages[pageIndex];
                // Counts how many words have already claimed this page. For example, if earlier
                // words matched page 4 three times, a later word that also appears there gets no
                // credit for page 4.
                int pageIndexCount = pagesAdded.Where(x => x == pageIndex).Count();
                // The (^|\W) and ($|\W) guards make "cat" match "the cat." but not "catch".
                // Regex.Escape keeps punctuation in a word from being read as a pattern.
                if(Regex.Match(page.en_text, @"(^|\W)" + Regex.Escape(hiddenWord.wordName) + @"($|\W)", RegexOptions.IgnoreCase).Success && pageIndexCount < 3)
                {
                    pagesAdded.Add(pageIndex);
                    thisWordCount++;
                    // Later words overwrite earlier ones for the same page text, so the map keeps
                    // the last credited word per page.
                    wordsInPages[page.en_text] = hiddenWord;
                }
            }
            // Dictionary.Add throws if fromList holds two words that compare equal.
            counts.Add(hiddenWord, thisWordCount);
        }

        // Sort the dictionary by value in descending order and take the top 'count' key-value pairs
        return counts.OrderByDescending(pair => pair.Value).Take(count).ToDictionary(pair => pair.Key, pair => pair.Value);
    }
}
