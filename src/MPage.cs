/*
 * Model for one book page holding per-language text, audio paths, prompts, word lists and the word
 * lookup. Text and audio accessors follow Settings.instance.targetLanguage, and puzzle checks
 * compare pagePuzzle against PuzzleType values. The image-only flag is set from outside, as
 * MBook.ProcessData does for pages without a unl.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using System.Linq;


// This Class stores one Page in a Book
public class MPage
{
	   
	public List<string> zh_words;

	public string initial_unl;
	public List<string> extraWords;
	public string layout;
	public string english_audio;
	public string prompt_chinese;
	public string unl;
	public string image;
	public string chinese_audio;
	public string prompt_order;
	public string prompt_english;
	public List<Dictionary<string,string>> word_icons;
	public List<string> en_words;
	public string en_text;
	public string es_text;
	public string zh_text;
	public string zhp_text;
	public int page_id;
	public List<String> partial_sentence_list = new List<String>();
	public string partial_sentence;
	public string en_pinspot;
	public string audio;
	/// <summary>
	/// Keyed by unique word id. GetWord returns null for unknown ids, and GetAllWords copies the
	/// values into a new list.
	/// </summary>
	public Dictionary<string, Word> wordDict = new Dictionary<string, Word>();
	/// <summary>
	/// Sorted by its int key, so iteration runs in ascending key order.
	/// </summary>
	public SortedDictionary<int, Dictionary<string, object>> TextToPlay = new SortedDictionary<int, Dictionary<string, object>> ();
	public List<string> prompts_order;
	public List<string> prompts_chinese;
	public List<string> prompts_english;
	public PuzzleType pagePuzzle;
	private bool imageOnly = false;


	public PageType pageType;


	public MPage()
	{

	}

	
	public Word GetWord(string uniqueid) {
		if (wordDict.ContainsKey(uniqueid)) {
			return wordDict [uniqueid];
		}
		return null;
	}

	private int GiveMeANumber(int toRange, HashSet<int> exclude){
		var numList =
			from i in Enumerable.Range(0,toRange)
			where !exclude.Contains(i)
			select i;

		System.Random rnd =new System.Random();
		int position=rnd.Next(0, toRange - exclude.Count);
		return numList.ElementAt(position);
	}

	public string GetPartialSentence(int index){
		// A negative index passes this check and makes the list indexer throw. Indexes at or past
		// the count return null.
		if (index < partial_sentence_list.Count) {
			return partial_sentence_list [index];
		}
		return null;
	}
	
	private string GetUniqueIdFromUNL(string rawUnl){
		
		string wordUNL = string.Empty;
		string wordUniqueID = string.Empty;

		string[] words = rawUnl.Split(new[] {':'});
		string partOfSpeech = string.Empty;
		if (words.Length > 1) {
			partOfSpeech = words [1].Substring(0, 1);
		} 

		if (rawUnl.StartsWith ("00")) {
			wordUniqueID = words[0];
			wordUNL = rawUnl;
		} else {
			wordUniqueID = words[0].Split (new[] {'.'}) [0];
			wordUNL = wordUniqueID;
			if (!partOfSpeech.Equals (string.Empty)) {
				wordUNL = wordUniqueID + ":" + partOfSpeech;
			}
		}


		return wordUNL.ToLower();
	}


	/// <summary>
	/// Gets all words in the page. Returned words are not unique
	/// </summary>
	/// <returns>The all words.</returns>
	public List<Word> GetAllWords(){
		return wordDict.Values.ToList();
	}

	public void SetImageOnly(bool val){
		this.imageOnly = val;
	}

	public bool HasImageOnly(){
		return this.imageOnly;
	}
	public bool HasValidUnl(){
		// A unl that holds only whitespace counts as missing, the same as null or empty.
		if (unl != null && !unl.Trim ().Equals (string.Empty)) {
			return true;
		} else {
			return false;
		}
	}

	public bool IsPuzzleMode_FS(){
		return (this.pagePuzzle == PuzzleType.FreeSpeechPuzzle);
	}

	public bool IsPuzzleMode_Race(){
		return (this.pagePuzzle == PuzzleType.RacePuzzle);
	}

	public bool IsPuzzleEnabled(){
		return !(this.pagePuzzle == PuzzleType.NoPuzzle);
	}

	public string GetText(){
		string pageText = en_text;

		// Only Spanish uses its own text, and other languages use en_text. A null es_text falls
		// back to en_text, and MBook.GetPage compares against this result.
		switch (Settings.instance.targetLanguage) {
		case Language.English:
			pageText = en_text;
			break;
		case Language.Chinese:
			pageText = en_text;
			break;
		case Language.Spanish:
			pageText = es_text;
			break;
		case Language.Pinyin:
			pageText = en_text;
			break;
		default:
			pageText = en_text;
			break;
		}

		if (pageText == null) {
			pageText = en_text;
		}
		return pageText;
	}
	
	public string GetAudioPath () {
		string pageAudioAssetPath = english_audio;
		
		// Spanish yields an empty string, not null, and every other language uses english_audio.
		switch (Settings.instance.targetLanguage) {
		case Language.English:
			pageAudioAssetPath = english_audio;
			break;
		case Language.Chinese:
			pageAudioAssetPath = english_audio;
			break;
		case Language.Spanish:
			pageAudioAssetPath = ""; // spanish has no audio now
			break;
		case Language.Pinyin:
			pageAudioAssetPath = english_audio;
			break;
		default:
			pageAudioAssetPath = english_audio;
			break;
		}
		
		return pageAudioAssetPath;
	}
	
	public string GetPrompt(string word, Language lang){
		// prompt_order, prompt_chinese and prompt_english are parallel lists separated by '#' and
		// matched by position. For example, order "Cat#Dog" with English "Find the cat#Find the
		// dog" returns "find the dog", lowercased, for a word that trims to "dog". Null fields, or
		// a prompt list shorter than the order list, throw. An unknown word gives an empty string.
		List<string> promptWord = prompt_order.ToLower().Split(new char[]{'#'}).ToList();			
		
		int pos = promptWord.IndexOf(StringUtil.TrimPunctuation(word.ToLower()));
		
		if(pos!= -1){
			List<string> prompts = new List<string>();
			
			// Any language other than Chinese uses the English prompts.
			if (lang == Language.Chinese) {
				prompts = prompt_chinese.ToLower().Split(new char[]{'#'}).ToList();
			} else {
				prompts = prompt_english.ToLower().Split(new char[]{'#'}).ToList();
			}
			
			
			return prompts [pos];
		}
		
		return String.Empty;
	}
}
