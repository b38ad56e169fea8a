/*
 * Book model with localized titles, descriptions, a page list and a runtime list of puzzle words.
 * Title, title audio and page lookup follow Settings.instance.targetLanguage. ProcessData flags
 * pages lacking a unl as image-only, so it must run after pages are assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;


//MBook Is used to represent a book. Entire book point to this class
public class MBook  
{
	public string cohort;
	public string title_en;
	public string title_zh;
	public string title_zhp;
	public string title_es;
	public string cover_image;
	public string titleImage;
	public string bookcode;
	public string level;
	public string min_app_version;
	public string ptier;
	public string bgColor;
	public string bookversion;
	public string contentversion;
	public string illustrated_by;
	public string story_by;
	public string description_en;
	public string description_es;
	public string description_zh;
	public string description_zhp;
	public string title_zh_audio;
	public string title_zhp_audio;
	public string title_en_audio;
	public string title_es_audio;
	public string layoutCode;


	// if there is specific language code embedded in our FSBook, we use this parameter to store it.
	public string language;
	public string content_manager;
	public string date_of_release;
	public string aspect_ratio;
	public List<MPage> pages;


	// additional meta data about this book
	public MBookMetaData metaData;

	/// <summary>
	/// This list is filled only through AddToPuzzledWords, and GetPuzzledWord hands out this same
	/// list, so changes made by callers show up here.
	/// </summary>
	private List<Word> puzzledWords = new List<Word>();

	public MBook(){
		
	}

	
	public void ProcessData(){

		// Throws if pages is null.
		foreach (MPage page in this.pages) {
			if(!page.HasValidUnl()){
				page.SetImageOnly(true);
			}
		}
	}



	// Get all the puzzle words in a book
	public List<Word> GetPuzzledWord(){
		return puzzledWords;
	}

	public void AddToPuzzledWords(Word word){
		// Duplicates are detected by List.Contains, which uses Word's equality.
		if (!puzzledWords.Contains (word)) {
			this.puzzledWords.Add (word);
		}
	}

	public void ClearPuzzledWords(){
		this.puzzledWords.Clear ();
	}
		
	public MPage GetPage(string sentence){
		foreach (MPage page in pages) {
			// Matching ignores case and drops trailing periods from the page text only. For
			// example, page "The cat sat." matches "the cat sat" but not "the cat sat.". The first
			// match wins, and the result is null if none matches.
			string pageLine = page.GetText().TrimEnd(new char[]{'.'});
			if(pageLine.ToLower().Equals(sentence.ToLower())){
				return page;
			}
		}

		return null;
	}
		
	public string GetTitle(){
		string bookTitle = title_en;

		// Only Spanish picks its own field, and every other language reads title_en. A null
		// Spanish title falls back to title_en.
		switch (Settings.instance.targetLanguage) {
		case Language.English:
			bookTitle = title_en;
			break;
		case Language.Chinese:
			bookTitle = title_en;
			break;
		case Language.Spanish:
			bookTitle = title_es;
			break;
		case Language.Pinyin:
			bookTitle = title_en;
			break;
		default:
			bookTitle = title_en;
			break;
		}

		if (bookTitle == null) {
			bookTitle = title_en;
		}
		return bookTitle;
	}

	public string GetTitleAudio () {
		string titleAudioAssetPath = title_en_audio;
		
		switch (Settings.instance.targetLanguage) {
		case Language.English:
			titleAudioAssetPath = title_en_audio;
			break;
		case Language.Chinese:
			titleAudioAssetPath = title_en_audio;
			break;
		case Language.Spanish:
			titleAudioAssetPath = ""; // spanish has no audio now
			break;
		case Language.Pinyin:
			titleAudioAssetPath = title_en_audio;
			break;
		default:
			titleAudioAssetPath = title_en_audio;
			break;
		}
		
		return titleAudioAssetPath;
	}
	
}
