/*
 * Turns a phoneme alignment traceback back into word-level results. Each phoneme list entry is a
 * pair of a word string and that word's List<string> of phonemes, and alignment rows and columns
 * number these phonemes 1-based across the whole sentence. MatchWords groups aligned words into
 * expected/spoken string pairs. FindMatchPhoneme records, for each expected character group, which
 * spoken phoneme it aligned to and the comparator's score for that pairing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpeechRecognition.Internal
{
	public class SeqMatch
	{
		public SeqMatch()
		{
		}

		/// <summary>
		/// Reverses the caller's tb in place so that it runs from start to end, which means the
		/// caller's list stays reversed afterwards. The two Traceback counters hold how many
		/// phonemes belong to words already passed. A word is finished once trace[0]-1, minus its
		/// counter, reaches the word's phoneme count. For example, with "the" = [dh, ah], the trace
		/// (3, 3) gives 3-1-0 = 2, which finishes the word.
		/// </summary>
		public static List<List<object>> MatchWords(List<List<object>> phonemes_a, List<List<object>> phonemes_b, List<List<int>> tb)
		{
			tb.Reverse();

			List<List<object>> matches = new List<List<object>>();

			int phonIndexA = 0;
			int phonIndexB = 0;

			string phonA = string.Empty;
			string phonB = string.Empty;

			int phonATraceback = 0;
			int phonBTraceback = 0;

			foreach (List<int> trace in tb)
			{
				// When both sides finish a word at the same step, the pending words on each side
				// are emitted as one pair. When only one side finishes, its word is added with a
				// trailing space to that side's pending group.
				if (trace[0]-1-phonATraceback >= ((List<string>)phonemes_a[phonIndexA][1]).Count && trace[1]-1-phonBTraceback >= ((List<string>)phonemes_b[phonIndexB][1]).Count)
				{
					phonA += (string)phonemes_a[phonIndexA][0];
					phonB += (string)phonemes_b[phonIndexB][0];
					phonATraceback += ((List<string>)phonemes_a[phonIndexA][1]).Count;
					phonBTraceback += ((List<string>)phonemes_b[phonIndexB][1]).Count;
					matches.Add((new object[]{ phonA, phonB}).ToList());

					phonIndexA++;
					phonIndexB++;
					phonA = phonB = string.Empty;
				}
				else if (trace[0]-1-phonATraceback >= ((List<string>)phonemes_a[phonIndexA][1]).Count)
				{
					phonA += (string)phonemes_a[phonIndexA][0] + " ";
					phonATraceback += ((List<string>)phonemes_a[phonIndexA][1]).Count;
					phonIndexA++;
				}
				else if (trace[1]-1-phonBTraceback >= ((List<string>)phonemes_b[phonIndexB][1]).Count)
				{
					phonB += (string)phonemes_b[phonIndexB][0] + " ";
					phonBTraceback += ((List<string>)phonemes_b[phonIndexB][1]).Count;
					phonIndexB++;
				}
			}

			// The word that the alignment stopped inside is added to the last group. That group is
			// emitted only if both sides have text.
			if (phonIndexA < phonemes_a.Count)
			{
				phonA += (string)phonemes_a[phonIndexA][0];
			}

			if (phonIndexB < phonemes_b.Count)
			{
				phonB += (string)phonemes_b[phonIndexB][0];
			}

			if (!phonA.Equals(string.Empty) && !phonB.Equals(string.Empty))
			{
				matches.Add((new object[] { phonA.Trim(), phonB.Trim() }).ToList());
			}

			return matches;
		}

		/// <summary>
		/// Flattens the word phoneme lists in order, so spokenPhonemes[j-1] is the phoneme for
		/// alignment column j.
		/// </summary>
		private static List<string> GetPhonemeList(List<List<object>> p)
		{
			List<string> phonemeList = new List<string>();

			foreach (List<object> pword in p)
			{
				foreach (string phone in (List<string>)pword[1])
				{
					phonemeList.Add(phone);
				}
			}

			return phonemeList;
		}

		public static Dictionary<int, WordMatchSet> FindMatchPhoneme(List<List<object>> phs1, List<List<object>> phs2, List<List<int>> tb, Comparator s)
		{
			Dictionary<int, WordMatchSet> objectMap = new Dictionary<int, WordMatchSet>();
			Dictionary<int, WordMatchSet> expectedPhonemes = PhonemeMapper.FindWordMatchSetForPhonemeList(phs1);
			List<string> spokenPhonemes = GetPhonemeList(phs2);
			// Maps each expected phoneme row to its spoken column. If a row appears more than once
			// in tb, the entry that comes later in tb's current order overwrites the earlier one.
			Dictionary<int, int> trackBackList = new Dictionary<int, int>();

			foreach (List<int> trace in tb)
			{
				trackBackList[trace[0]] = trace[1];
			}

			int expectedIndex = 0;
			int spokenIndex = 0;

			for (int wordIndex = 0; wordIndex < expectedPhonemes.Count; wordIndex++)
			{
				objectMap[wordIndex] = new WordMatchSet((string)phs1[wordIndex][0]);

				foreach (CharacterMatchSet charMatchSet in expectedPhonemes[wordIndex].charMatchSet)
				{
					bool nextspoken = false;
					// Splitting with an empty separator array splits on whitespace.
					List<string> characterPhonemes = charMatchSet.phonemes.Trim().Split(new char[0], StringSplitOptions.RemoveEmptyEntries).ToList();

					foreach (string charPhoneme in characterPhonemes)
					{
						// Counts expected phonemes 1-based across the sentence, so the count can
						// be looked up as an alignment row.
						expectedIndex += 1;

						//There is a corresponding spoken phoneme
						if (trackBackList.ContainsKey(expectedIndex))
						{
							//Next spoken phoneme or the spoken phoneme repeated due to next expected phoneme
							if (trackBackList[expectedIndex] != spokenIndex || nextspoken == true)
							{
								spokenIndex = trackBackList[expectedIndex];
								nextspoken = true;

								string spokenPhon = spokenPhonemes[trackBackList[expectedIndex] - 1];
								objectMap[wordIndex].AddToCharacterMatchSet(charMatchSet.characters, charPhoneme, spokenPhon,
									s(charPhoneme, spokenPhon));
								continue;
							}
						}

						objectMap[wordIndex].AddToCharacterMatchSet(charMatchSet.characters, charPhoneme, string.Empty, 0);
					}

				}

			}
			return objectMap;
		}

	}
}
