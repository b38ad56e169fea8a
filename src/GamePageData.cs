/*
 * Chooses which words one story page will test, using learning-progress data keyed by the
 * lower-cased word name. The sentence constructor looks for whole-word matches in the page text,
 * skips pre-blanked words, and keeps at most MAX_WORDS_COUNT words that are not yet learnt; if it
 * finds none, it falls back to random learnt words. The hide-and-seek constructor splits every
 * element into learnt and to-test lists, then trims the to-test list. The getters pass these
 * lists, the sentence and the word sets on to the game.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

public class GamePageData 
{
	/// <summary>
	/// This is static and writable, so every instance shares it. The sentence constructor stops
	/// collecting at this many candidates and draws this many random learnt words as its fallback.
	/// </summary>
	public static int MAX_WORDS_COUNT = 1;

	public MPage mPage;
	public string sentence;

	/// <summary>
	/// Each constructor fills only its own lists, so the other kind stays as the empty lists
	/// created here.
	/// </summary>
	public List<Word> wordsToTest = new List<Word>();
	public List<HideAndSeekWord> hsWordsToTest = new List<HideAndSeekWord>();
	public List<HideAndSeekWord> hsWordsLearnt = new List<HideAndSeekWord>();

	public GamePageData(MBook mBook, int pageIndex, List<Word> learningElements, Dictionary<string, object> learningModel, List<List<Word>> preSenBlanks)
	{
		this.mPage = mBook.pages [pageIndex];

		List<Word> allPreBlanks = new List<Word>();
		foreach (List<Word> preSenBlank in preSenBlanks)
		{
			allPreBlanks.AddRange(preSenBlank);
		}

		//only those words will be used which are not the prebalnks in the story page.
		//since learning elements are sorted on the basis of pages, the first pages will come up first.
		List<Word> learntLearningElements = new List<Word>();
		List<Word> candidateWordsToTest = new List<Word>();

		this.sentence = this.mPage.GetText ();


		foreach (Word word in learningElements)
		{
			if (allPreBlanks.Contains(word))
			{
				continue;
			}

			// The match is whole-word and case-insensitive, so "cat" matches "The cat sat." but
			// not "category".
			if (Regex.Match(this.sentence, "(^|\\W)" + Regex.Escape(word.wordName) + "($|\\W)", RegexOptions.IgnoreCase).Success)
			{
				bool isLEFullyLearned = false;
				// The model is keyed by the trimmed, lower-cased name, and a word with no entry
				// counts as not fully learnt.
				if (learningModel.ContainsKey (word.wordName.ToLower ().Trim ()))
				{
					Dictionary<string, object> le = (Dictionary<string, object>)learningModel [word.wordName.ToLower ().Trim ()];
					int successCount = Convert.ToInt32 (le [GameState.Internal.LearningElementState.Status.ToString ()]);
					isLEFullyLearned = (successCount >= RemoteSettingsHelper.instance.MAX_SUCCESS_COUNT);
				}

				if (isLEFullyLearned)
				{
					learntLearningElements.Add(word);
				}
				else if (IsAllSubLEsLearnt(learningModel, word))
				{
					// A word that is not fully learnt is added only if IsAllSubLEsLearnt passes;
					// otherwise it is dropped.
					candidateWordsToTest.Add(word);
				}

				// This check runs only after a match. With MAX_WORDS_COUNT at 1, the loop ends at
				// the first candidate, and later learnt words never reach learntLearningElements.
				if (candidateWordsToTest.Count >= GamePageData.MAX_WORDS_COUNT)
				{
					break;
				}
			}
		}

		//if there is no strung word which meet the criteria then get random words from learntLearningElements
		if (candidateWordsToTest.Count == 0)
		{
			candidateWordsToTest = AppUtils.GetRandomElements<Word> (learntLearningElements, GamePageData.MAX_WORDS_COUNT);
		}

		this.wordsToTest = candidateWordsToTest;
	}

	public GamePageData(MBook mBook, int pageIndex, List<HideAndSeekWord> hsLearningElements, Dictionary<string, object> hsLearningModel)
	{
		this.mPage = mBook.pages [pageIndex];
		this.sentence = this.mPage.GetText ();

		// These locals shadow the fields of the same names, and the fields are assigned only at
		// the end.
		List<HideAndSeekWord> hsWordsLearnt = new List<HideAndSeekWord>();
		List<HideAndSeekWord> hsWordsToTest = new List<HideAndSeekWord>();
		foreach (HideAndSeekWord word in hsLearningElements)
		{
			bool isLEFullyLearned = false;
			word.UpdateWordSetForLevel ();
			if (hsLearningModel.ContainsKey (word.wordName.ToLower ().Trim ()))
			{
				Dictionary<string, object> le = (Dictionary<string, object>)hsLearningModel [word.wordName.ToLower ().Trim ()];
				int correctAttempts = Convert.ToInt32 (le [GameState.Internal.HSLearningElementState.CorrectAttempts.ToString ()]);
				// More than three correct attempts counts as learnt: 4 does, 3 does not.
				isLEFullyLearned = (correctAttempts > 3);
			}

			if (isLEFullyLearned)
			{
				hsWordsLearnt.Add(word);
			}
			else
			{
				hsWordsToTest.Add(word);
			}
		}

		//if there is no word which meet the criteria then get random words from learntLearningElements
		if (hsWordsToTest.Count == 0)
		{
			hsWordsToTest = AppUtils.GetRandomElements<HideAndSeekWord> (hsWordsLearnt, Settings.HS_MAX_WORDS_COUNT);
		}
		else
		{
			// There is no sentence matching or pre-blank filtering here, and only the to-test list
			// is capped.
			hsWordsToTest = AppUtils.GetTopElements (hsWordsToTest, Settings.HS_MAX_WORDS_COUNT, mBook); 
		}

		this.hsWordsToTest = hsWordsToTest;
		this.hsWordsLearnt = hsWordsLearnt;
	}

	public List<WordSet> GetWordSet(string wordName)
	{
		// Names are compared after removing special characters, lower-casing and trimming. The
		// to-test list is searched before the learnt list, the first match wins, and a name with
		// no match gets a new empty list.
		string formattedWordName = StringUtil.RemoveSpecialCharactersInString(wordName).ToLower().Trim();
		foreach (HideAndSeekWord word in this.hsWordsToTest)
		{
			string formattedLEName = StringUtil.RemoveSpecialCharactersInString(word.wordName).ToLower().Trim();
			if (formattedWordName.Equals(formattedLEName))
			{
				return word.wordset;
			}
		}

		foreach (HideAndSeekWord word in this.hsWordsLearnt)
		{
			string formattedLEName = StringUtil.RemoveSpecialCharactersInString(word.wordName).ToLower().Trim();
			if (formattedWordName.Equals(formattedLEName))
			{
				return word.wordset;
			}
		}

		return new List<WordSet>();
	}
		
	public bool IsAllSubLEsLearnt(Dictionary<string, object> learningModel, Word word)
	{
		// Sub-elements missing from the model do not block the word, and a word with no
		// sub-elements passes. These keys are lower-cased but not trimmed.
		List<string> subLeArray = word.GetSubLEs ();
		foreach (string sub in subLeArray)
		{
			if (learningModel.ContainsKey(sub.ToLower()))
			{
				Dictionary<string, object> le = (Dictionary<string, object>)learningModel [sub.ToLower ()];
				int successCount = Convert.ToInt32 (le [GameState.Internal.LearningElementState.Status.ToString ()]);
				bool isLEFullyLearned = (successCount >= RemoteSettingsHelper.instance.MAX_SUCCESS_COUNT);

				if (!isLEFullyLearned)
				{
					return false;
				}
			}
		}
		return true;
	}

	public string GetSentence()
	{
		return this.sentence;
	}
	public List<Word> GetWords()
	{
		return this.wordsToTest;
	}

	public List<HideAndSeekWord> GetAllHSWords()
	{
		// Returns a new list with to-test words first, then learnt ones.
		List<HideAndSeekWord> allWords = new List<HideAndSeekWord> (this.hsWordsToTest);
		allWords.AddRange (this.hsWordsLearnt);
		return allWords;
	}

	public List<HideAndSeekWord> GetHSWordsToTest()
	{
		return this.hsWordsToTest;
	}

	public List<HideAndSeekWord> GetHSWordsLearnt()
	{
		// Shuffle is called on the stored list, and that same list object is returned.
		this.hsWordsLearnt.Shuffle<HideAndSeekWord> ();
		return this.hsWordsLearnt;
	}
}
