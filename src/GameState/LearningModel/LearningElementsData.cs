/*
 * Keeps three tables of learning progress: general learning elements (single words and whole page
 * sentences) keyed by name, single words keyed by word, and stories keyed by book code. The
 * constructor fills the element table from saved data. GenerateDataFrom then walks a book's pages
 * as a coroutine, registering every word and each page's sentence as an element, linking elements
 * to the sentences that contain them, and building word entries on the first page only.
 * UpdateLearningElement merges a new result into a stored element, keeping the better recording
 * and counting an exposure, then tells the related words to recompute their values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GameState.Internal;
using System;

namespace GameState.LearningModel
{
	public class LearningElementsData
	{
		/// <summary>
		/// Entries built from book pages use lowercased, trimmed names; entries loaded from saved
		/// data keep their key exactly as stored.
		/// </summary>
		public Dictionary<string, LearningElement> leDict;
		/// <summary>
		/// Keyed by the space-separated parts of element names, so "big red dog" contributes "big",
		/// "red" and "dog".
		/// </summary>
		public Dictionary<string, LearningElementWord> leWordDict;
		public Dictionary<string, LearningElementStory> leStoryDict;
		
		public LearningElementsData(Dictionary<string,object> learningModel)
		{
			leDict = new Dictionary<string, LearningElement> ();
			leWordDict = new Dictionary<string, LearningElementWord>();
			leStoryDict = new Dictionary<string, LearningElementStory> ();
			GenerateLearningElementsFromJSON (learningModel);
		}

		/// <summary>
		/// Generates LE from json.
		/// </summary>
		/// <param name="learningModel">Json.</param>
		public void GenerateLearningElementsFromJSON(Dictionary<string,object> learningModel) 
		{
			foreach(KeyValuePair<string,object> kvp in learningModel)
			{
				// Each saved value must itself be a string-to-object map; any other shape throws
				// InvalidCastException here.
				LearningElement le = CreateLEFromDict(kvp.Key, (Dictionary<string,object>)kvp.Value);
				leDict[le.Name] = le;
			}
		}

		/// <summary>
		/// Generates learning elements and words from given book.
		/// </summary>
		public IEnumerator GenerateDataFrom(MBook mBook, List<Word> wordlist)
		{
			LearningElementStory leStory;
			// An existing story is reused, so sentences are added to what earlier runs built
			// rather than replacing it.
			if (leStoryDict.ContainsKey (mBook.bookcode)) {
				leStory = leStoryDict[mBook.bookcode];
			}else{
				leStory = new LearningElementStory(mBook.bookcode, mBook.GetTitle());
			}
			// related words to be added for the tags
			List<LearningElementWord> relatedWords = new List<LearningElementWord>();
			for (int pageCounter = 0; pageCounter < mBook.pages.Count; pageCounter++) {
				// page
				MPage page = mBook.pages [pageCounter];
				List<LearningElement> sentenceRelatedLE = new List<LearningElement> ();
				// Trim spaces and punctuation, then add the sentence itself as a word.
				string sentence = StringUtil.TrimPunctuation(page.GetText ().Trim());
				// The caller's list is changed: it grows by one sentence entry per page, and each
				// later page also iterates the sentences of earlier pages.
				wordlist.Add (new Word (string.Empty, sentence.ToLower().Trim () , false));
				for (int i = 0; i < wordlist.Count; i++) {
					Word word = wordlist [i];
					// make lower and trim
					string name = word.wordName.ToLower().Trim();
					// get or create LE
					LearningElement le;
					if (leDict.ContainsKey (name)) {
						le = leDict[name];
					}else{
						le = new LearningElement();
						le.Name = name;
					}
					// add book details
					le.AddStories(new List<string>(){mBook.bookcode});
					AddLEToDict(le);
					// match sentence
					if(Regex.Match(sentence,@"(^|\W)"+Regex.Escape(word.wordName)+@"($|\W)",RegexOptions.IgnoreCase).Success){
						sentenceRelatedLE.Add(le);
					}
					//If title is being created, create and add tags.
					if(pageCounter == 0){
						// get related words of LE
						List<LearningElementWord> words = GetLEWords(le, true);
						foreach(LearningElementWord leWord in words){
							leWord.AddStories(new List<string>(){mBook.bookcode});
							leWord.AddRelatedLElements(new List<LearningElement>(){le});
							AddLEWordToDict(leWord);
						}
						relatedWords.AddRange(words);
					}
					// Yields once per word so the work spreads across frames; nothing runs until
					// the enumerator is driven, for example by StartCoroutine.
					yield return null;
				}

				leStory.AddLearningElementsToSentence(sentence,sentenceRelatedLE);
			}
			// The story is stored only after every page is processed.
			AddLEStoryToDict (leStory);
		}
		
		/// <summary>
		/// Creates the LE from dictionary.
		/// </summary>
		/// <returns>The LE from dictionary.</returns>
		/// <param name="values">Values of the learning element.</param>
		public LearningElement CreateLEFromDict(string name, Dictionary<string, object> values){
			LearningElement le = new LearningElement ();
			le.Name = name;
			// Every field is optional; a missing key leaves the element's default value. Convert
			// throws if a stored value is not numeric.
			if (values.ContainsKey (LearningElementState.Status.ToString())) {
				le.State = Convert.ToInt32 (values [LearningElementState.Status.ToString()]);
			}
			if (values.ContainsKey (LearningElementState.BestScore.ToString())) {
				le.BestScore = Convert.ToInt32 (values [LearningElementState.BestScore.ToString()]);
			}
			if (values.ContainsKey (LearningElementState.Attempts.ToString())) {
				le.Exposures = Convert.ToInt32 (values [LearningElementState.Attempts.ToString()]);
			}
			if (values.ContainsKey (LearningElementState.AudioPath.ToString())) {
				// A direct cast, so a non-string value throws InvalidCastException.
				le.BestAudio = (string)values [LearningElementState.AudioPath.ToString()];
			}
			if (values.ContainsKey (LearningElementState.StartTime.ToString())) {
				le.StartTime = Convert.ToSingle (values [LearningElementState.StartTime.ToString()]);
			}
			if (values.ContainsKey (LearningElementState.Duration.ToString())) {
				le.Duration = Convert.ToSingle (values [LearningElementState.Duration.ToString()]);
			}
			return le;
		}
		
		/// <summary>
		/// Gets the LE words.
		/// </summary>
		/// <returns>The LE words.</returns>
		/// <param name="le">Le.</param>
		public List<LearningElementWord> GetLEWords(LearningElement le, bool createIfNotExist){
			HashSet<LearningElementWord> set = new HashSet<LearningElementWord> ();

			string name = le.Name;
			string[] splits = name.Split (new char[]{' '});
			foreach (string wordName in splits) {
				if(leWordDict.ContainsKey (wordName)){
					LearningElementWord leWord = leWordDict [wordName];
					set.Add (leWord);
				}else if(createIfNotExist){
					LearningElementWord leWord = new LearningElementWord ();
					leWord.Name = wordName;
					set.Add (leWord);
				}
			}
			return set.ToList();
		}

		public void AddLEToDict(LearningElement le) {
			// A duplicate name replaces the earlier entry.
			leDict [le.Name] = le;
		}

		public void AddLEWordToDict(LearningElementWord leWord){
			leWordDict[leWord.Name] = leWord;
		}

		public void AddLEStoryToDict(LearningElementStory leStory){
			leStoryDict[leStory.Bookcode] = leStory;
		}

		public Dictionary<string, LearningElementWord> GetLEWordDict()
		{
			// Returns the live table, not a copy, so caller changes affect this object.
			return leWordDict;
		}

		public Dictionary<string, LearningElementStory> GetLEStoryDict()
		{
			return leStoryDict;
		}
		
		/// <summary>
		/// Updates the learning element from the given values.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="leObjDict">Values of the learning element.</param>
		public void UpdateLearningElement(string name, Dictionary<string,object> leObjDict){
			// set le and le word
			LearningElement le = CreateLEFromDict(name, leObjDict);
			OnLearningElementUpdated (le);
		}

		/// <summary>
		/// Merges the updated values into the stored learning element and its words.
		/// </summary>
		private void OnLearningElementUpdated(LearningElement le)
		{
			LearningElement dictLE = null;
			if (leDict.ContainsKey(le.Name)) {
				dictLE = leDict[le.Name];
				// A strictly higher score is required. Stored 70 and new 70 keeps the old
				// recording; new 85 replaces audio, score, start time and duration together.
				if (le.BestScore > dictLE.BestScore){
					dictLE.BestAudio = le.BestAudio;
					dictLE.BestScore = le.BestScore;
					dictLE.StartTime = le.StartTime;
					dictLE.Duration = le.Duration;
				}
				// Exposures rise by one on every update whatever the score; the attempts value
				// read from the update is not used.
				dictLE.IncrementExposures(1);
				// Passing false returns only words already in the table, so no new word entries
				// are created during updates.
				List<LearningElementWord> relatedWords = GetLEWords(dictLE, false);
				foreach(LearningElementWord leWord in relatedWords){
					leWord.SetBestScoreAndAudio();
					leWord.SetExposures();					
				}
			} else {
				// An update for an unknown name is logged and dropped, not added.
				DebugExtension.LogError("Error in generating LEDATA :"+le.Name);
			}
		}
	}
}
