/*
 * Collects a word's character-to-phoneme matches. Each added match raises n_phonemes, and also
 * raises match_phonemes when the expected and actual phonemes are equal.
 */
using System.Collections.Generic;

namespace SpeechRecognition
{
	/// <summary>
	/// Class containing all character matches for the given word
	/// </summary>
	public class WordMatchSet
	{
		public string word;
		public List<CharacterMatchSet> charMatchSet;
		public int n_phonemes;
		public int match_phonemes;

		public WordMatchSet (string w)
		{
			word = w;
			charMatchSet = new List<CharacterMatchSet> ();
			n_phonemes = match_phonemes = 0;
		}

		public void AddToCharacterMatchSet (string c, string exp, string act, double accuracy)
		{
			charMatchSet.Add (new CharacterMatchSet (c, exp, act, accuracy));
			n_phonemes++;
			// Ordinal string equality, so two empty strings count as a match.
			if (exp == act) {
				match_phonemes++;
			}
		}
	}

}
