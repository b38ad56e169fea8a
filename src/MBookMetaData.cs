/*
 * Book summary record whose word_list packs words as semicolon-separated entries, each optionally
 * followed by an equals sign and a suffix.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class MBookMetaData 
{
	public string cohort;
	public string title_en;
	public string title_zh;
	public string titleImage;
	public string cover_image;
	public string bookcode;
	public string level;
	public string ptier;
	public string bookversion;
	public string contentversion;
	public string min_app_version;
	public string bgColor;
	public string story_by;
	public string illustrated_by;
	public string description_en;
	public string description_zh;
	public string word_list;
	public bool isAvailableToRead;

	public DateTime createdAt = DateTime.UtcNow;

	public MBookMetaData(){
	}
		
	public List<string> GetWordList(){
		List<string> wordList = new List<string> ();
		

		if (this.word_list != null) {
			// Example: "Cat=2;dog;cat" yields ["cat", "dog"]. Text after '=' is dropped, words are
			// lowercased, and later repeats are skipped. Entries are not trimmed, so empty or
			// spaced pieces stay as they are.
			string[] words = this.word_list.Split (new[] { ';' });
			foreach (string word in words) {
				string word_without_level = word.ToLower();
				if (word.Contains ("=")) {
					word_without_level = word.Split (new[] { '=' })[0].ToLower();
				}
				if (!wordList.Contains (word_without_level)) {
					wordList.Add (word_without_level);
				}
			}
		}
		return wordList;
	}
}
