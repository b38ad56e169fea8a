/*
 * Aligns a written word with its phoneme list to find which letters spell which phoneme.
 * FindWordMatchSetForPhonemeList takes each word/phoneme pair and runs the recursive
 * WordToPhonemeMap search against the phoneAlpha spelling table. It then passes the resulting
 * {phoneme, characters} segments through ProcessSilentLetters and then ProcessMissingPhonemes,
 * which fold unmatched letters and unmatched phonemes into neighbouring segments. The cleaned
 * segments become CharacterMatchSet entries of a WordMatchSet, keyed by the pair's position in the
 * input. All members are static and the table is only read, so no state carries over between
 * calls.
 */
using System.Collections.Generic;
using SpeechRecognition;
using System.Linq;

namespace SpeechRecognition.Internal
{
	public class PhonemeMapper
	{
		/// <summary>
		/// Dictionary mapping Phoneme to all possible Character mappings
		/// </summary>
		static Dictionary<string,List<string>> phoneAlpha = new Dictionary<string,List<string>>() {
			{ "AA0", new List<string>{ "A", "E", "I", "O", "U", "OI", "OU", "OH", "AE", "AH", "AU", "AW", "HO", "AA", "'A", "AHE", "AGH", "UA" }},
			{ "AA1", new List<string>{ "A", "E", "I", "O", "U", "OI", "OU", "OH", "AE", "AH", "AU", "AW", "HO", "AA", "'A", "AHE", "AGH", "UA" }},
			{ "AA2", new List<string>{ "A", "E", "I", "O", "U", "OI", "OU", "OH", "AE", "AH", "AU", "AW", "HO", "AA", "'A", "AHE", "AGH", "UA" }},
			{ "AE0", new List<string>{ "A", "E", "I", "O", "U", "AE", "YA", "AA", "IA", "'A" }},
			{ "AE1", new List<string>{ "A", "E", "I", "O", "U", "AE", "YA", "AA", "IA", "'A" }},
			{ "AE2", new List<string>{ "A", "E", "I", "O", "U", "AE", "YA", "AA", "IA", "'A" }},
			{ "AH0", new List<string>{ "A", "E", "I", "O", "U", "EE", "EU", "IH", "IO", "UI", "UH", "UA", "AU", "EIGH", "AUGH" }},
			{ "AH1", new List<string>{ "A", "E", "I", "O", "U", "EE", "EU", "IH", "IO", "UI", "UH", "UA", "AU", "EIGH", "AUGH" }},
			{ "AH2", new List<string>{ "A", "E", "I", "O", "U", "EE", "EU", "IH", "IO", "UI", "UH", "UA", "AU", "EIGH", "AUGH" }},
			{ "AH0 L", new List<string>{ "L" }},
			{ "AH1 L", new List<string>{ "L" }},
			{ "AH2 L", new List<string>{ "L" }},
			{ "AO0", new List<string>{ "A", "E", "I", "O", "U", "AUGH", "OU", "AU", "EO", "EA", "'O", "AW", "EOU" }},
			{ "AO1", new List<string>{ "A", "E", "I", "O", "U", "AUGH", "OU", "AU", "EO", "EA", "'O", "AW", "EOU" }},
			{ "AO2", new List<string>{ "A", "E", "I", "O", "U", "AUGH", "OU", "AU", "EO", "EA", "'O", "AW", "EOU" }},
			{ "AW0", new List<string>{ "A", "O", "AU", "AUGH", "OW", "OU", "HO", "AO" }},
			{ "AW1", new List<string>{ "A", "O", "AU", "AUGH", "OW", "OU", "HO", "AO" }},
			{ "AW2", new List<string>{ "A", "O", "AU", "AUGH", "OW", "OU", "HO", "AO" }},
			{ "AY0", new List<string>{ "A", "I", "Y", "AE", "AI", "AJ", "AY", "EI", "EY", "OY", "IGH" }},
			{ "AY1", new List<string>{ "A", "I", "Y", "AE", "AI", "AJ", "AY", "EI", "EY", "OY", "IGH" }},
			{ "AY2", new List<string>{ "A", "I", "Y", "AE", "AI", "AJ", "AY", "EI", "EY", "OY", "IGH" }},
			{ "B", new List<string>{ "B", "BE", "BB" }},
			{ "CH", new List<string>{ "C", "T", "Q", "X", "CH", "CI", "TCH", "CZ" }},
			{ "D", new List<string>{ "D" }},
			{ "DH", new List<string>{ "DH", "TH" }},
			{ "EH0", new List<string>{ "A", "E", "U", "AI", "EA", "EH", "EO", "IE", "UE", "'E" }},
			{ "EH1", new List<string>{ "A", "E", "U", "AI", "EA", "EH", "EO", "IE", "UE", "'E" }},
			{ "EH2", new List<string>{ "A", "E", "U", "AI", "EA", "EH", "EO", "IE", "UE", "'E" }},
			{ "ER0", new List<string>{ "RE", "AR", "ER", "IR", "OR", "UR", "YR", "AER", "AHR", "ERR", "ORE", "EIR", "UOR", "ORR", "OUR", "URR" }},
			{ "ER1", new List<string>{ "RE", "AR", "ER", "IR", "OR", "UR", "YR", "AER", "AHR", "ERR", "ORE", "EIR", "UOR", "ORR", "OUR", "URR" }},
			{ "ER2", new List<string>{ "RE", "AR", "ER", "IR", "OR", "UR", "YR", "AER", "AHR", "ERR", "ORE", "EIR", "UOR", "ORR", "OUR", "URR" }},
			{ "EY0", new List<string>{ "A", "E", "AI", "AE", "AY", "EI", "ER", "UE", "'E", "AYE", "UAY", "UEY", "EIGH" }},
			{ "EY1", new List<string>{ "A", "E", "AI", "AE", "AY", "EI", "ER", "UE", "'E", "AYE", "UAY", "UEY", "EIGH" }},
			{ "EY2", new List<string>{ "A", "E", "AI", "AE", "AY", "EI", "ER", "UE", "'E", "AYE", "UAY", "UEY", "EIGH" }},
			{ "F", new List<string>{ "F", "V", "W", "GH", "PH", "FF" }},
			{ "G", new List<string>{ "X", "G", "Q", "GH", "GG" }},
			{ "G Z", new List<string>{ "X" }},
			{ "HH", new List<string>{ "H", "X", "W", "J", "GH" }},
			{ "IH0", new List<string>{ "A", "E", "I", "O", "U", "Y", "EE", "EO", "EY", "IA", "IE", "II", "IJ", "IW", "IU" }},
			{ "IH1", new List<string>{ "A", "E", "I", "O", "U", "Y", "EE", "EO", "EY", "IA", "IE", "II", "IJ", "IW", "IU" }},
			{ "IH2", new List<string>{ "A", "E", "I", "O", "U", "Y", "EE", "EO", "EY", "IA", "IE", "II", "IJ", "IW", "IU" }},
			{ "IY0", new List<string>{ "E", "I", "Y", "AE", "AI", "EA", "EE", "EY", "IE", "IJ", "IY", "YE", "YI", "EIGH" }},
			{ "IY1", new List<string>{ "E", "I", "Y", "AE", "AI", "EA", "EE", "EY", "IE", "IJ", "IY", "YE", "YI", "EIGH" }},
			{ "IY2", new List<string>{ "E", "I", "Y", "AE", "AI", "EA", "EE", "EY", "IE", "IJ", "IY", "YE", "YI", "EIGH" }},
			{ "JH", new List<string>{ "G", "J", "Q", "Z", "DG", "DJ", "DU", "DZ", "JH", "JI", "JJ" }},
			{ "K", new List<string>{ "C", "G", "K", "Q", "CC", "CH", "CK", "KH" }},
			{ "K S", new List<string>{ "X" }},
			{ "K SH", new List<string>{ "X" }},
			{ "L", new List<string>{ "L", "LL" }},
			{ "M", new List<string>{ "M", "MB", "MM", "MN" }},
			{ "N", new List<string>{ "N", "GN", "KN", "NN" }},
			{ "NG", new List<string>{ "N", "NG" }},
			{ "OW0", new List<string>{ "O", "AU", "OA", "OE", "OH", "OU", "OW", "EAU", "EUX", "EAUX", "OUGH" }},
			{ "OW1", new List<string>{ "O", "AU", "OA", "OE", "OH", "OU", "OW", "EAU", "EUX", "EAUX", "OUGH" }},
			{ "OW2", new List<string>{ "O", "AU", "OA", "OE", "OH", "OU", "OW", "EAU", "EUX", "EAUX", "OUGH" }},
			{ "OY0", new List<string>{ "EU", "OI", "OJ", "OY", "UOI" }},
			{ "OY1", new List<string>{ "EU", "OI", "OJ", "OY", "UOI" }},
			{ "OY2", new List<string>{ "EU", "OI", "OJ", "OY", "UOI" }},
			{ "P", new List<string>{ "P", "PP" }},
			{ "R", new List<string>{ "R", "WR" }},
			{ "S", new List<string>{ "C", "S", "Z", "SC", "SS", "SZ" }},
			{ "SH", new List<string>{ "C", "T", "X", "CH", "CI", "SH", "SZ", "SS", "SCH" }},
			{ "T", new List<string>{ "D", "T", "Z", "PT", "BT" }},
			{ "TH", new List<string>{ "TH" }},
			{ "T TH", new List<string>{ "TH" }},
			{ "UH0", new List<string>{ "U", "OU", "EU", "IU", "UE", "OO", "UH" }},
			{ "UH1", new List<string>{ "U", "OU", "EU", "IU", "UE", "OO", "UH" }},
			{ "UH2", new List<string>{ "U", "OU", "EU", "IU", "UE", "OO", "UH" }},
			{ "UW0", new List<string>{ "O", "U", "EW", "OO", "OU", "UA", "UE", "UH", "UW", "OUX" }},
			{ "UW1", new List<string>{ "O", "U", "EW", "OO", "OU", "UA", "UE", "UH", "UW", "OUX" }},
			{ "UW2", new List<string>{ "O", "U", "EW", "OO", "OU", "UA", "UE", "UH", "UW", "OUX" }},
			{ "V", new List<string>{ "F", "V", "W" }},
			{ "W", new List<string>{ "V", "W", "UI", "UA", "UE", "OU" }},
			{ "W IY0", new List<string>{ "UI" }},
			{ "W IY1", new List<string>{ "UI" }},
			{ "W IY2", new List<string>{ "UI" }},
			{ "W AA0", new List<string>{ "UA", "OIS", "EOIS" }},
			{ "W AA1", new List<string>{ "UA", "OIS", "EOIS" }},
			{ "W AA2", new List<string>{ "UA", "OIS", "EOIS" }},
			{ "W AH0", new List<string>{ "O", "UA" }},
			{ "W AH1", new List<string>{ "O", "UA" }},
			{ "W AH2", new List<string>{ "O", "UA" }},
			{ "W AY0", new List<string>{ "UI" }},
			{ "W AY1", new List<string>{ "UI" }},
			{ "W AY2", new List<string>{ "UI" }},
			{ "W EH0", new List<string>{ "UE", "UA" }},
			{ "W EH1", new List<string>{ "UE", "UA" }},
			{ "W EH2", new List<string>{ "UE", "UA" }},
			{ "W EY0", new List<string>{ "UE", "UAI" }},
			{ "W EY1", new List<string>{ "UE", "UAI" }},
			{ "W EY2", new List<string>{ "UE", "UAI" }},
			{ "W IH0", new List<string>{ "UI" }},
			{ "W IH1", new List<string>{ "UI" }},
			{ "W IH2", new List<string>{ "UI" }},
			{ "Y", new List<string>{ "E", "H", "I", "J", "Y", "EA" }},
			{ "Y AA0", new List<string>{ "A" }},
			{ "Y AA1", new List<string>{ "A" }},
			{ "Y AA2", new List<string>{ "A" }},
			{ "Y AE0", new List<string>{ "A" }},
			{ "Y AE1", new List<string>{ "A" }},
			{ "Y AE2", new List<string>{ "A" }},
			{ "Y AH0", new List<string>{ "A", "O", "U" }},
			{ "Y AH1", new List<string>{ "A", "O", "U" }},
			{ "Y AH2", new List<string>{ "A", "O", "U" }},
			{ "Y AO0", new List<string>{ "O", "U" }},
			{ "Y AO1", new List<string>{ "O", "U" }},
			{ "Y AO2", new List<string>{ "O", "U" }},
			{ "Y ER0", new List<string>{ "OR", "UR" }},
			{ "Y ER1", new List<string>{ "OR", "UR" }},
			{ "Y ER2", new List<string>{ "OR", "UR" }},
			{ "Y OW0", new List<string>{ "O" }},
			{ "Y OW1", new List<string>{ "O" }},
			{ "Y OW2", new List<string>{ "O" }},
			{ "Y UH0", new List<string>{ "U", "UH" }},
			{ "Y UH1", new List<string>{ "U", "UH" }},
			{ "Y UH2", new List<string>{ "U", "UH" }},
			{ "Y UW0", new List<string>{ "U", "UE", "EW" }},
			{ "Y UW1", new List<string>{ "U", "UE", "EW" }},
			{ "Y UW2", new List<string>{ "U", "UE", "EW" }},
			{ "Z", new List<string>{ "S", "Z", "X", "CS", "CZ", "ZZ" }},
			{ "ZH", new List<string>{ "G", "J", "S", "Q", "Z", "T", "ZH", "SI", "XI", "SH", "ZI", "SS", "TI" }}
		};

		/// <summary>
		/// Holds no state; every member is static, so no instance is needed to use the mapper.
		/// </summary>
		public PhonemeMapper ()
		{
		}

		/// <summary>
		/// Returns a two-item list: the best alignment score as a double, and the chosen {phoneme
		/// span, spelling} pairs as List&lt;List&lt;string&gt;&gt; in word order. Each matched
		/// segment adds 1, each phoneme skipped before a match costs 0.2 and each unmatched letter
		/// costs 0.1. Example: "DUMB" with D AH1 M matches D to D and AH1 to U. It then matches M
		/// to MB (score 1), which beats M to M plus a leftover B (1 - 0.1), for a total of 3. The
		/// level argument is only passed down.
		/// </summary>
		private static List<object> WordToPhonemeMap(string word, List<string> phonemes, int level = 0)
		{
			// Best score so far across every start index i. A candidate must beat it, so one
			// scoring 0 or less is never taken and the result stays {0, empty}.
			double score = 0;
			var usedPhonemesAndChars = new List<List<string>>();

			int wordLen = word.Length;
			int phoneLen = phonemes.Count;

			// Letters exhausted: any remaining phonemes are dropped with no penalty and no pair.
			if (wordLen == 0)
			{
				return new List<object>() { score, usedPhonemesAndChars };
			}

			// Phonemes exhausted: all leftover letters go into one pair with an empty phoneme,
			// costing 0.1 each; e.g. a leftover "B" gives -0.1. ProcessSilentLetters later folds
			// such pairs into a neighbour.
			if (phoneLen == 0)
			{
				score -= 0.100 * wordLen;
				var fl = new List<string>() { string.Empty, word };
				usedPhonemesAndChars.Add(fl);
				return new List<object>() { score, usedPhonemesAndChars };
			}

			// i is the index of the first phoneme to match; phonemes 0..i-1 are treated as
			// skipped.
			for (int i = 0; i < phoneLen; ++i)
			{
				var usedSep = new List<List<string>>();
				var usedMis = new List<List<string>>();
				double scoreSoFar = 0;

				if (i > 0)
				{
					// The skipped phonemes become one pair with empty characters; e.g. i = 2 over
					// [AH0, S, T] gives {"AH0 S", ""} and a 0.4 penalty. ProcessMissingPhonemes
					// later merges this pair.
					string p = string.Join(" ", phonemes.GetRange(0, i).ToArray());
					usedSep.Add( new List<string>() { p, string.Empty });
					scoreSoFar -= 0.200 * i;
				}

				// j is the letter offset where the match starts; letters before j are recorded in
				// usedMis as unmatched.
				for (int j = 0; j < wordLen; ++j)
				{
					// k is how many phonemes the spelling covers, 1 or 2, so two-phoneme keys like
					// "K S" (spelled X) can match. The break stops spans from running past the end
					// of the list.
					for (int k = 1; k < 3; ++k)
					{
						if (i + k > phoneLen)
						{
							break;
						}

						string curPhone = string.Join(" ", phonemes.GetRange(i, k).ToArray());

						// Spans with no table entry, such as most two-phoneme joins, are skipped.
						// Keys are upper-case ARPAbet symbols with stress digits on vowels.
						if (!phoneAlpha.ContainsKey(curPhone))
						{
							continue;
						}

						var matchingAlph = new List<string>();

						foreach (string alph in phoneAlpha[curPhone])
						{
							// StartsWith here is case-sensitive, so only upper-case letters in
							// word can match the upper-case spellings in the table.
							if (word.Substring(j).StartsWith(alph))
							{
								matchingAlph.Add(alph);
							}
						}

						if (matchingAlph.Count == 0)
						{
							continue;
						}

						foreach (string alph in matchingAlph)
						{
							/// Recurse with remaining arguments
							var res = WordToPhonemeMap(word.Substring(j + alph.Length), phonemes.GetRange(i + k, phonemes.Count - (i + k)), level + 1);

							// Adds the skip penalty for this i, the best score of the rest of the
							// word, and 1 for this segment. Penalties for letters skipped before j
							// are charged after the j loop.
							double nscore = scoreSoFar + (double)res[0] + 1;

							// Strictly greater, so among equal scores the candidate found first in
							// loop order (i, j, k, then table order of spellings) is kept.
							if (nscore > score)
							{
								var curl = new List<string>() { curPhone, alph };

								var useds = new List<List<string>>();
								useds.Add(curl);
								// Pairs are ordered as skipped phonemes, then this segment, then
								// the recursive rest.
								useds = usedSep.Concat(useds).ToList();

								usedPhonemesAndChars = useds.Concat((List<List<string>>)res[1]).ToList();

								score = nscore;


							}
						}

					}
  
					
					// While nothing has been found yet, letter j is logged as unmatched and the
					// scan tries the next offset. Once any alignment exists, including one from an
					// earlier i, the scan stops, so later i values only try offset 0.
					if (usedPhonemesAndChars.Count == 0)
					{
						var mislist = new List<string>() { string.Empty, word[j].ToString() };
						usedMis.Add(mislist);
					}
					else
					{
						break;
					}
				}

				// Prepends the letters skipped before the match and charges 0.1 each against the
				// stored best. usedMis is empty when the best came from an earlier i, so that best
				// is left unchanged.
				if (usedPhonemesAndChars.Count != 0)
				{
					usedPhonemesAndChars = usedMis.Concat(usedPhonemesAndChars).ToList();
					score -= 0.100 * usedMis.Count;
				}

			}

			// When there are phonemes and letters but no candidate scored above 0, the result is
			// {0, empty list} and the word's letters get no pairs.
			return new List<object>() { score, usedPhonemesAndChars };
		}

		/// <summary>
		/// Handle the case where we have silent characters - e.g. the "b" in "dumb"
		/// Also handle case where "hurricane's" was mapped to "HH ER0 IH2 K EY1 N z", resulting in "'s" getting skipped,
		///      so they aren't part of the charmatchset
		/// </summary>
		/// <param name="bm">M segments in the form {phoneme, character} to the phoneme the given character maps to</param>
		/// <returns>M segments in the form {charseq, phoneme}</returns>
		private static List<List<string>> ProcessSilentLetters(List<List<string>> bm)
		{
			// firstp stays true until a pair with a phoneme is seen, and last is that pair's index
			// (-1 before then). The method rewrites bm in place before building the filtered list.
			bool firstp = true;
			int last = -1;

			for (int i = 0; i < bm.Count; ++i)
			{
				var curr = bm[i];
                string ph = curr[0];
                string ch = curr[1];
				if (!ph.Equals(string.Empty))
				{
					last = i;
					firstp = false;
				}
				else
				{
					// Leading letters, and a lone apostrophe anywhere, are prepended to the next
					// pair's characters; e.g. {"", "'"},{S, S} becomes {S, "'S"}. A chain of
					// leading empty pairs rolls forward one pair at a time.
					if (firstp || ch.Equals("'"))
					{
						if (bm.Count > i + 1)
						{
							string nph = bm[i + 1][0];
							string nch = ch + bm[i + 1][1];
							bm[i + 1] = new List<string>() { nph, nch };
							continue;
						}
					}

					// Other letters join the last pair that has a phoneme; e.g. {M, M},{"", "B"}
					// becomes {M, "MB"}. That pair may be a skipped-phoneme pair with empty
					// characters.
					if (last != -1)
					{
						string lph = bm[last][0];
						string lch = bm[last][1] + ch;
						bm[last] = new List<string>() { lph, lch };
					}
					else
					{
						// Reached when no phoneme pair comes before and none follows, e.g. a list
						// holding only {"", word]. These letters are logged here and then dropped
						// by the filter below.
						DebugExtension.LogError("ProcessSilentLetters: last is -1, bm.count: " + bm.Count + ", i: " + i + ", bm[0]:(" + ph + ", " + ch + ")");
					}
				}
			}
			// Copies only pairs with a phoneme, so every returned pair has a non-empty phoneme.
			var bm2 = new List<List<string>>();
			foreach (var l in bm)
			{
				if (!l[0].Equals(string.Empty))
				{
					bm2.Add(l);
				}
			}

			return bm2;
		}

		/// <summary>
		/// Handle "m'sterming'" being mapped to "M AH0 S TER1 M IH0 N G"
		/// </summary>
		/// <param name="bm">M segments in the form {phoneme, character} to the phoneme the given character maps to</param>
		/// <returns>M segments in the form {charseq, phoneme}</returns>
		private static List<List<string>> ProcessMissingPhonemes(List<List<string>> bm)
		{
			// Works like ProcessSilentLetters with the roles swapped: pairs with empty characters
			// are folded away, and last tracks the latest pair that has characters.
			bool firstp = true;
			int last = -1;

			for (int i = 0; i < bm.Count; ++i)
			{
				var curr = bm[i];
                string ph = curr[0];
                string ch = curr[1];
				if (!ch.Equals(string.Empty))
				{
					last = i;
					firstp = false;
				}
				else
				{
					// Leading skipped phonemes are prepended to the next pair's phoneme with a
					// space; e.g. {AH0, ""},{S, S} becomes {"AH0 S", S}.
					if (firstp && bm.Count > i + 1)
					{
						string nph = ph + " " + bm[i + 1][0];
						string nch = bm[i + 1][1];
						bm[i + 1] = new List<string>() { nph, nch };
						continue;
					}

					if (last != -1)
					{
						// Later skipped phonemes are appended to the last pair with characters;
						// e.g. {N, N},{G, ""} becomes {"N G", N}.
						string lph = bm[last][0] + " " + ph;
						string lch = bm[last][1];
						bm[last] = new List<string>() { lph, lch };
					}
					else
					{
						// Reached when no pair with characters comes before and none follows, e.g.
						// a lone {AH0, ""}. The phoneme is logged and then dropped by the filter
						// below.
						DebugExtension.LogError("ProcessMissingPhonemes: last is -1, bm.count: " + bm.Count + ", i: " + i + ", bm[0]:(" + ph + ", " + ch + ")");
					}
				}
			}

			// Keeps only pairs with characters. After ProcessSilentLetters has run first, each
			// returned pair therefore has both a phoneme and letters.
			var bm2 = new List<List<string>>();
			foreach (var l in bm)
			{
				if (!l[1].Equals(string.Empty))
				{
					bm2.Add(l);
				}
			}

			return bm2;
		}


		/// <summary>
		/// GENERIC TO ALL
		/// </summary>
		/// <param name="phlist">Word-Phoneme pairs</param>
		/// <returns>Dictionary mapping each word to its match list</returns>
		public static Dictionary<int, WordMatchSet> FindWordMatchSetForPhonemeList( List<List<object>> phlist)
		{
			// Each phlist entry must be a two-item list holding the word string and a List<string>
			// of phonemes; other types throw at the casts. Keys are the entry positions
			// 0..Count-1.
			var smap = new Dictionary<int, WordMatchSet>();

			for (int i = 0; i < phlist.Count; ++i)
			{
				smap[i] = new WordMatchSet((string)phlist[i][0]);
				var res = WordToPhonemeMap((string)phlist[i][0], (List<string>)phlist[i][1]);

				// Silent letters are folded first, which leaves only pairs with phonemes, so
				// ProcessMissingPhonemes only has empty-character pairs to merge.
				var bmr = ProcessSilentLetters((List<List<string>>)res[1]);
				bmr = ProcessMissingPhonemes(bmr);

				foreach (var b in bmr)
				{
					// Characters go in as c and the phonemes as the expected value, with no spoken
					// phonemes and accuracy 0. The expected value is never empty, so
					// match_phonemes stays 0 and n_phonemes equals the pair count.
					smap[i].AddToCharacterMatchSet(b[1], b[0], string.Empty, 0.0);
				}
			}
			return smap;

		}

	}
}
