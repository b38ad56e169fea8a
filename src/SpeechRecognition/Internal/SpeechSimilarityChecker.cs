/*
 * Scores how closely a spoken transcript matches an expected sentence by comparing phoneme
 * sequences. The constructor loads a pronunciation dictionary and a phoneme-to-phoneme similarity
 * matrix from the persistent data folder. Words missing from the dictionary are spelled out letter
 * by letter through the built-in character table. GetPhoneticSequence expands a sentence into
 * combinations of word pronunciations, and SimilarityWordLoose aligns each expected combination
 * against each spoken one and keeps the best normalised score. MatchSpokenToExpected turns that
 * score into a pass or fail against a threshold, so both data files must be in place before
 * construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace SpeechRecognition.Internal
{
	public class SpeechSimilarityChecker
	{
		const string cmuDictPath = "CMU_phonetic_dictionary.txt";
		const string similarPhonemesDataPath = "similarity.csv";

		/// <summary>
		/// Maps a dictionary word to all its pronunciations in file order, each one a list of
		/// phoneme tokens. It stays empty when the dictionary file is missing, so every lookup then
		/// falls back to letter-by-letter spelling.
		/// </summary>
		Dictionary<string, List<List<string>>> phd; // phonetic dictionary
		/// <summary>
		/// Symmetric matrix of similarity values between two phoneme tokens, stored as integers and
		/// divided by 100 when read. A pair whose CSV cell is blank is simply absent.
		/// </summary>
		Dictionary<string, Dictionary<string, int>> simd; // similarity index dictionary
		/// <summary>
		/// Fallback pronunciation per character. Code here reads element 1, a phoneme string ending
		/// in a space, so strings for consecutive letters can be joined directly. Entries holding
		/// only a space add no phonemes. Keys are upper-case letters, digits and a few symbols, so
		/// input must be upper-cased before lookup.
		/// </summary>
		Dictionary<string, System.Object[]> word_phonemes = new Dictionary<string, System.Object[]> {
			  {"'", new System.Object[]{5781," " }  }
			, {"-", new System.Object[]{449," " }  }
			, {".", new System.Object[]{61," " }  }
			, {"1", new System.Object[]{4,"AH1 N " }  }
			, {"0", new System.Object[]{1,"UW1 " }  }
			, {"3", new System.Object[]{2,"TH R " }  }
			, {"2", new System.Object[]{4,"UW1 " }  }
			, {"5", new System.Object[]{2,"AY1 V " }  }
			, {"4", new System.Object[]{4,"AO1 R " }  }
			, {"7", new System.Object[]{1," " }  }
			, {"6", new System.Object[]{2," " }  }
			, {"9", new System.Object[]{1,"UW1 " }  }
			, {"8", new System.Object[]{2," " }  }
			, {"½", new System.Object[]{2," " }  }
			, {"¿", new System.Object[]{2," " }  }
			, {"A", new System.Object[]{24476,"AH0 " }  }
			, {"C", new System.Object[]{25059,"K " }  }
			, {"B", new System.Object[]{19756,"B " }  }
			, {"E", new System.Object[]{47222,"EH0 " }  }
			, {"D", new System.Object[]{31429,"D " }  }
			, {"G", new System.Object[]{12821,"G " }  }
			, {"F", new System.Object[]{11810,"F " }  }
			, {"I", new System.Object[]{19779,"IH0 " }  }
			, {"H", new System.Object[]{16939,"HH " }  }
			, {"K", new System.Object[]{12875,"K " }  }
			, {"J", new System.Object[]{2056,"JH " }  }
			, {"M", new System.Object[]{28731,"M " }  }
			, {"L", new System.Object[]{48726,"L " }  }
			, {"O", new System.Object[]{10123,"AH0 " }  }
			, {"N", new System.Object[]{59555,"N " }  }
			, {"Q", new System.Object[]{1271,"K " }  }
			, {"P", new System.Object[]{19202,"P " }  }
			, {"S", new System.Object[]{40185,"S " }  }
			, {"R", new System.Object[]{44965,"R " }  }
			, {"U", new System.Object[]{7452,"AH1 " }  }
			, {"T", new System.Object[]{45842,"T " }  }
			, {"W", new System.Object[]{6661,"W " }  }
			, {"V", new System.Object[]{10262,"V " }  }
			, {"Y", new System.Object[]{8577,"IY0 " }  }
			, {"X", new System.Object[]{1093,"X " }  }
			, {"Z", new System.Object[]{4294,"Z " }  }
			, {"_", new System.Object[]{29," " }  }
			, {"ï", new System.Object[]{1," " }  }
		};

		/// <summary>
		/// Loading both files here guarantees that phd and simd are non-null for every later
		/// lookup, even when the files are missing.
		/// </summary>
		public SpeechSimilarityChecker()
		{
			ReadCMUDictPath();
			ReadSimilarPhonemesData();
		}

		void ReadCMUDictPath()
		{
			string dictPath = Application.persistentDataPath + "/" + cmuDictPath;

			phd = new Dictionary<string, List<List<string>>>();
			Dictionary<string, int> token_freq_dict = new Dictionary<string, int>();

			if (File.Exists(dictPath))
			{
				string[] lines = File.ReadAllLines(dictPath);
				// Strips double spaces and splits each line of the file by space, separating the word from its phonetic spelling.
				// For example: [hello(1) HH EH L OW]
				foreach (var line in lines)
				{
					// Splitting on a null separator splits on any whitespace and drops empty
					// entries, so runs of spaces or tabs collapse; each line must keep at least
					// one token because the rest is taken with GetRange(1, Count - 1).
					List<string> list = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries).ToList();
					List<string> phonemeSeq = list.GetRange(1, list.Count - 1);
					string word = list[0];
					if (word.Contains("("))
					{
						// One word can have multiple pronunciations, for example: 
						// he(1) HH IY
						// he(2) HH EH
						// So we only need the unique key in the dictionary: "he"
						word = word.Split('(')[0];
					}
					// Variants are appended in the order their lines appear, and that order later
					// decides which combinations survive the cap in GetPhoneticSequence.
					if (!phd.ContainsKey(word))
					{
						// Dictionary of words.
						// Key is each word and value is a List of all the possible pronunciation spelling of that word.
						phd[word] = new List<List<string>>();
					}
					phd[word].Add(phonemeSeq);

					foreach (var token in phonemeSeq)
					{
						// Dictionary of phonetic toekns.
						// Key is each phonetic unit way of pronouncing a word, and value is its frequency of appearence in the entire library.
						if (!token_freq_dict.ContainsKey(token))
						{
							token_freq_dict[token] = 0;
						}
						token_freq_dict[token] += 1;
					}
				}
			}
		}

		void ReadSimilarPhonemesData()
		{
			string simDataPath = Application.persistentDataPath + "/" + similarPhonemesDataPath;

			simd = new Dictionary<string, Dictionary<string, int>>();
			// When the file is missing, simd stays empty and every CompareSounds call logs a
			// warning and returns 0.
			if (File.Exists(simDataPath))
			{
				var lines = File.ReadAllLines(simDataPath).ToList();

				// The first header cell is skipped, and the remaining cells name the column
				// phonemes that also become the outer keys. Every row label must appear among
				// them, or the assignment below throws KeyNotFoundException.
				var cols = lines[0].Trim().Split(',').ToList();
				var rhs_cols = cols.GetRange(1, cols.Count - 1);
				foreach (var rhs_col in rhs_cols)
				{
					// rhs_col is a string value containing a phonetic spelling symbol, for example "M".
					simd[rhs_col] = new Dictionary<string, int>();
				}
				for (var i_row = 1; i_row < lines.Count; i_row++)
				{	
					var row = lines[i_row].Trim().Split(',').ToList();
					var srow_cols = row[0];
					// Only columns 0 to i_row - 1 are read, which is the lower triangle including
					// the diagonal when rows follow header order: row 2 reads columns 0 and 1. The
					// mirrored write means the upper triangle need not be filled, but each row
					// must hold at least i_row + 1 cells.
					for (var i_col = 0; i_col < i_row; i_col++)
					{
						if (row[i_col + 1].Trim().Equals(string.Empty))
						{
							continue;
						}
						// Non-numeric text throws FormatException; a cell of 85 becomes 0.85 once
						// read through CompareSounds.
						var value = Convert.ToInt32(row[i_col + 1]);

						// Fills the similarity values symmetrically for both phonemes.
						simd[srow_cols][rhs_cols[i_col]] = value;
						simd[rhs_cols[i_col]][srow_cols] = value;
					}

				}
			}
		}


		/// <summary>
		/// Comparator handed to SeqAlign and SeqMatch. It returns the stored value scaled by 1/100,
		/// so 70 gives 0.7. It returns 0 with a warning when either phoneme is absent, so unknown
		/// pairs count as full mismatches instead of stopping the alignment.
		/// </summary>
		double CompareSounds(string s1, string s2)
		{
			if (!simd.ContainsKey(s1))
			{
				Debug.LogWarning("missing key s1:" + s1 + "when s2 is" + s2);
				return 0;
			}
			if (!simd[s1].ContainsKey(s2))
			{
				Debug.LogWarning("missing key s2:" + s2 + "when s1 is" + s1);
				return 0;
			}
			return simd[s1][s2] * 1.0 / 100;
		}

		/// <summary>
		/// Scores a written character against a spoken phoneme by turning the character into its
		/// fallback string, so c becomes K, and then reading simd for K against sound. A
		/// two-phoneme entry, such as the one for 1, is looked up as one key and scores 0 unless
		/// the matrix has that label. An unknown character also gives 0.
		/// </summary>
		double MatchCharacterPhoneme(string alpha, string sound)
		{
			if (!word_phonemes.ContainsKey(alpha.ToUpper()))
			{
				return (0);
			}
			string s1 = ((string)word_phonemes[alpha.ToUpper()][1]).Trim();
			if (!simd.ContainsKey(s1))
			{
				return (0);
			}
			if (!simd[s1].ContainsKey(sound))
			{
				return (0);
			}
			return (simd[s1][sound] * 1.0 / 100);
		}

		/// <summary>
		/// Each listed ASCII punctuation character is removed with its own Replace pass; letters,
		/// digits, spaces and all other characters are left untouched.
		/// </summary>
		String RemoveSpecialCharactersInString(String word) {
			char[] specialChar = new char[]{'!','"','#','$','%','&','(',')','*','+',',','-','.','/',':',';','<','=','>','?','@','[','\\',']','^','_','`','{','|','}','~','\''};
			foreach(var c in specialChar)
			{
				word = word.Replace(c.ToString(), string.Empty);
			}

			return word;
		}

		/// <summary>
		/// Builds a pronunciation from the character table for words missing from phd. For example,
		/// CAB joins K, AH0 and B into "K AH0 B ", which is trimmed and split to [K, AH0, B].
		/// Characters absent from the table, including lower-case letters, are skipped. A word with
		/// no known characters gives one empty pronunciation, so the result always holds exactly
		/// one entry.
		/// </summary>
		List<List<string>> GeneratePhonemeForUnknownWord(string word) {
			var char_to_phoneme_l = new List<string>();
			foreach ( var alpha in word.ToCharArray())
			{
				if (!word_phonemes.ContainsKey(alpha.ToString()))
				{
					continue;
				}
				char_to_phoneme_l.Add((string) word_phonemes[alpha.ToString()][1]);
			}
			var phoneme_seq = string.Join(string.Empty, char_to_phoneme_l.ToArray());
			phoneme_seq =  phoneme_seq.Trim();

			var l = new List<List<String>>();
			l.Add(phoneme_seq.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries).ToList());
			return l;
		}

		/// <summary>
		/// Punctuation is stripped before lookup. A found word returns the list stored in phd
		/// itself rather than a copy, so callers must not modify it.
		/// </summary>
		List<List<String>> FindWordInPhd(string word)
		{
			word = StringUtil.RemoveSpecialCharactersInString(word);

			if (phd.ContainsKey(word))
			{
				return phd[word];
			}
			return GeneratePhonemeForUnknownWord(word);
		}

		/// <summary>
		/// Expands a sentence into combinations of pronunciations, each a list of [word, phoneme
		/// list] pairs in word order, and returns an empty list for input with no words. The list
		/// grows as a Cartesian product: READ with 2 pronunciations followed by THE with 3 gives 6
		/// sequences, ordered so that the last word varies fastest. The cap of 8 is applied only
		/// after the full product is built, so the first 8 are kept and these favour the earliest
		/// variants of the earlier words.
		/// </summary>
		List<List<List<object>>> GetPhoneticSequence(string word)
		{
			var MAX_PHONEME_SEQUENCES = 8; // Don't allow no more than this amount of different combinations of ways each possible word can be interpretted
			var phd_variation_list = new List<List<List<object>>>();

			// First, we split the sentence into its individual words
			List<string> words = word.Trim().ToUpper().Split((char[])null, StringSplitOptions.RemoveEmptyEntries).ToList();

			var previous_word = string.Empty;
			foreach(var w in words)
			{
				List<List<String>> phod_variation_per_word;
				// Only a repeat of the immediately preceding word is zeroed. Its single empty
				// pronunciation keeps the product size unchanged while adding no phonemes, so AND
				// AND is scored as one AND.
				if (w.Equals(previous_word))
				{
					// subsequent same word should be zero
					phod_variation_per_word = new List<List<String>> { new List<String>() };
				}
				else
				{
					// Now we have a long list of CMU phonetic spellings. If there's more than one 
					// way to pronounce each word, there are multiple entries per word
					phod_variation_per_word = FindWordInPhd(w);
				}

				// Handle the first word in the sentence
				if (phd_variation_list.Count == 0)
				{
					foreach (var s in phod_variation_per_word)
					{
						// Creates an list of alternative spellings of the first word in the sentence
						// For example, phd_variation_list = [[["AH0", "F", "TH"], ["W", "EY"], ["W", "AA1", "N"]]]
						var variation_per_start = new List<List<object>>();
						variation_per_start.Add(new List<object> { w, s });
						phd_variation_list.Add(variation_per_start);
					}
					previous_word = w;
					continue;
				}

				List<List<List<object>>> new_phd_variation_list = new List<List<List<object>>>();

				foreach (var variation_per_start in phd_variation_list)
				{
					foreach (var s in phod_variation_per_word)
					{
						var variation_per_word = new List<List<object>> {
							new List<object> {w, s}
						};
						new_phd_variation_list.Add(variation_per_start.Concat(variation_per_word).ToList());
					}
				}
				phd_variation_list = new_phd_variation_list;
				previous_word = w;
			}
			if (phd_variation_list.Count > MAX_PHONEME_SEQUENCES)
			{
				phd_variation_list = phd_variation_list.GetRange(0, MAX_PHONEME_SEQUENCES);
			}

			return phd_variation_list;
		}

		/// <summary>
		/// Flattens one combination into a single phoneme stream for alignment and drops the word
		/// labels; element 1 of each pair must be a List&lt;string&gt;.
		/// </summary>
		static List<string> GetPhonemeList(List<List<object>> p)
		{
			List<string> l = new List<string>();
			foreach(var w_p in p)
			{
				foreach(var q in (List<string>)w_p[1])
				{
					l.Add(q);
				}
			}
			return (l);
		}

		/// <summary>
		/// Returns a three-item list: the best score, the word match sets of the best pair, and a
		/// map from expected word to spoken word. Every expected combination is aligned against
		/// every spoken one, at most 8 by 8. The raw alignment score is divided by the expected
		/// phoneme count, so 6 over 8 phonemes gives 0.75. Only a strictly higher score replaces
		/// the best, so ties keep the earliest pair, and if no pair scores above 0 the result is 0
		/// with empty match data.
		/// </summary>
		List<object> SimilarityWordLoose(string w_correct, string w_test)
		{
			Dictionary<string, string> matchedWordMap = new Dictionary<string, string>{};
			// Whitespace-only speech returns a zero score without running any alignment.
			if (w_test.Trim().Equals(string.Empty))
			{
				return new List<object> {0.0, new Dictionary<int, WordMatchSet>(), matchedWordMap};
			}
			var phd1_variation_list = GetPhoneticSequence(w_correct);
			var phd2_variation_list = GetPhoneticSequence(w_test);

			double max_similarity_score = 0;
			var max_wms = new Dictionary<int, WordMatchSet>();
			List<List<object>> max_single_word_matches = null;
			foreach (var p1 in phd1_variation_list)
			{
				var total_num_phonemes = 0;
				foreach(var w_p1 in p1)
				{
					total_num_phonemes += ((List<string>) w_p1[1]).Count;
				}
				foreach (var p2 in phd2_variation_list)
				{
					var P1 = GetPhonemeList(p1);
					var P2 = GetPhonemeList(p2);
					// ret[0] must be a double and ret[1] the alignment map, which both SeqMatch
					// calls below consume.
					var ret = SeqAlign.AlignScore(P1, P2, 0.5, new Comparator(CompareSounds));
					double sim_score = (double)ret[0];
					var optimal_alignment_map = (List<List<int>>) ret[1];

			 		Dictionary<int, WordMatchSet> wms = SeqMatch.FindMatchPhoneme(p1, p2, optimal_alignment_map, new Comparator(CompareSounds));
					// The divisor counts only the expected side's phonemes. If it is 0, the double
					// division yields infinity or NaN instead of throwing, and NaN never wins the
					// comparison below.
					sim_score = sim_score / total_num_phonemes;
					if (sim_score > max_similarity_score)
					{
						max_similarity_score = sim_score;
						max_wms = wms;
						max_single_word_matches = SeqMatch.MatchWords(p1, p2, optimal_alignment_map);
					}
				}
			}
			// A correct word matched more than once keeps the spoken word from its last pair.
			if (max_single_word_matches != null) {
				foreach(var word_map in max_single_word_matches){
					var correctWord = (string)word_map[0];
					var spokenWord = (string)word_map[1];
					matchedWordMap[correctWord] = spokenWord;
				}
			}
			Debug.Log("Similarity check: [" + w_correct + "], [" + w_test + "],[" + max_similarity_score + "]");
			return new List<object> {max_similarity_score, max_wms, matchedWordMap};
		}

		/// <summary>
		/// Uses only the first pronunciation combination, so the input must contain at least one
		/// word or indexing the empty list throws ArgumentOutOfRangeException.
		/// </summary>
		public Dictionary<int, WordMatchSet> GetPhonemesForSentence(string sent)
		{
			var phd1_variation_list = GetPhoneticSequence(sent);
			return PhonemeMapper.FindWordMatchSetForPhonemeList(phd1_variation_list[0]);
		}

		/// <summary>
		/// Returns [passed, matched text, score, word match sets]. matched_text joins the spoken
		/// words from the word map with single spaces, in the dictionary's enumeration order. A
		/// score passes when it is at least threshold, so 0.25 passes with the default.
		/// </summary>
		public List<object> MatchSpokenToExpected(string expected, string spoken, double threshold = 0.25)
		{
			string matched_text = string.Empty;
			string sep = string.Empty;
			Debug.Log("exp:[" + expected + "], act:[" + spoken + "]");
			var ret = SimilarityWordLoose(expected, spoken);

			// Note: If wms has more than one word mathc has different subword or chars remaining after the first {}, 
			//		 this wou't work properly.

			foreach (var correctWord in new List<string>(((Dictionary<string, string>)ret[2]).Keys))
			{
				matched_text += sep + ((Dictionary<string, string>)ret[2])[correctWord];
				sep = " ";
			}

			Dictionary<int, WordMatchSet> wms = (Dictionary<int, WordMatchSet>)ret[1];


			// These totals feed only the debug log; with no match sets the logged ratio is 0 / 0,
			// which prints NaN.
			int total_num_phonemes = 0;
			int total_matched_phonemes = 0;

			foreach (var o_wid in new List<int>(wms.Keys))
			{
				// wid is json_board index of the word.
				total_num_phonemes += wms[o_wid].n_phonemes;
				total_matched_phonemes += wms[o_wid].match_phonemes;
				Debug.Log(wms[o_wid].word + " num: " + wms[o_wid].n_phonemes + " mat: " + wms[o_wid].match_phonemes);
				foreach(var chlev in wms[o_wid].charMatchSet)
				{
					Debug.Log("\t" + chlev.characters + "(" + chlev.phonemes + ") ====> " + chlev.spokenPhonemes);
				}
			}

			Debug.Log("overall np:" + total_num_phonemes + ", mp:" + total_matched_phonemes + "%:" + 1.0*total_matched_phonemes / total_num_phonemes);
			if ((double)ret[0] >= threshold)
			{
				return new List<object> { true, matched_text, (double)ret[0],(Dictionary<int, WordMatchSet>)ret[1]};
			}
			return new List<object> { false, matched_text, (double)ret[0],(Dictionary<int, WordMatchSet>)ret[1]};
		}

		/// <summary>
		/// Reads comma-separated expected,spoken pairs for the test runs and trims quotes and
		/// spaces from both cells. Lines with fewer than two cells or an empty first cell are
		/// skipped. A repeated expected word collects all its spoken variants in file order, and a
		/// missing file gives an empty map.
		/// </summary>
		Dictionary<string, List <string>> ReadSpokenWordsData(bool sortedfile)
		{
			Dictionary<string, List<string>> wordPairs = new Dictionary<string, List<string>>();
			string spokenWordPath = string.Empty;
			if (!sortedfile)
			{
				spokenWordPath = Application.persistentDataPath + "/" + "spoken_words_2.csv";
			}
			else
			{
				spokenWordPath = Application.persistentDataPath + "/" + "spoken_words_2_sorted.csv";
			}
			if (File.Exists(spokenWordPath))
			{
				List<string> lines = File.ReadAllLines(spokenWordPath).ToList();
				foreach (var line in lines)
				{
					List<string> cols = line.Trim().Split(',').ToList();
					if (cols.Count < 2)
					{
						continue;
					}
					if (cols[0].Trim(new char[]{'"'}).Trim().Equals(string.Empty))
					{
						continue;
					}
					if (!wordPairs.ContainsKey(cols[0].Trim(new char[]{'"'}).Trim()))
					{
						wordPairs[cols[0].Trim(new char[]{'"'}).Trim()] = new List<string>();
					}
					wordPairs[cols[0].Trim(new char[]{'"'}).Trim()].Add(cols[1].Trim(new char[]{'"'}).Trim());
				}
			}
			return wordPairs;
		}

		/// <summary>
		/// Times SimilarityWordLoose over the unsorted file and then the sorted one, logging the
		/// elapsed time and the mean score for each pass.
		/// </summary>
		public void TestSimilarityChecker()
		{
			// Runs once with the unsorted file and once with the sorted file
			for (var all = 0; all < 2; all++)
			{
				var sortedfile = true;
				if (all == 0)
				{
					sortedfile = false;
				}
				Dictionary<string, List<string>> wordPairs = ReadSpokenWordsData(sortedfile);
				System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
				double totalSim = 0;
				int numComaparison = 0;
				foreach (var correctWord in wordPairs.Keys)
				{
					foreach (var spokenWord in wordPairs[correctWord])
					{
						totalSim += (double)SimilarityWordLoose(correctWord, spokenWord)[0];
						numComaparison += 1;
					}
					// The cap is checked only after a whole expected word's list, so the count can
					// pass 30000 by that word's variants. An empty file leaves the count at 0, and
					// the logged mean is then NaN.
					if (numComaparison > 30000)
					{
						break;
					}
				}
				watch.Stop();
				var elapsedMs = watch.ElapsedMilliseconds;
				Debug.Log("total time taken for the test method:" + elapsedMs + " with accuracy: " + (totalSim / numComaparison));
			}

		}

		/// <summary>
		/// Runs one comparison and logs each matched word's phoneme counts and its per-character
		/// mapping to spoken phonemes.
		/// </summary>
		public void TestSimilarityChecker2_Helper(string correctWord, string spokenWord)
		{
			List<object> ret = SimilarityWordLoose(correctWord, spokenWord);
			string matched_text = string.Empty;
			double score = (double)ret[0];
			Dictionary<int, WordMatchSet> wms = (Dictionary<int, WordMatchSet>)ret[1];
			Debug.Log("match phoneme map:");

			var total_num_phonemes = 0;
			var total_matched_phonemes = 0;
			foreach (var o_wid in new List<int>(wms.Keys))
			{
				// wid is json_board index of the word.
				total_num_phonemes += wms[o_wid].n_phonemes;
				total_matched_phonemes += wms[o_wid].match_phonemes;
				Debug.Log(wms[o_wid].word + " num: " + wms[o_wid].n_phonemes + " mat: " + wms[o_wid].match_phonemes);
				foreach(var chlev in wms[o_wid].charMatchSet)
				{
					Debug.Log("\t" + chlev.characters + "(" + chlev.phonemes + ") ====> " + chlev.spokenPhonemes);
				}
			}

			Debug.Log("overall np:" + total_num_phonemes + ", mp:" + total_matched_phonemes + "%:" + 1.0*total_matched_phonemes / total_num_phonemes);

			Debug.Log("total time taken for the test method: " + matched_text + "with similarity" + score);
		}

		/// <summary>
		/// Fixed sample pairs covering repeated words, near-miss words, identical words and a
		/// multi-word sentence set against differently split speech.
		/// </summary>
		public void TestSimilarityChecker2()
		{
			var wms = GetPhonemesForSentence("Barbarism");
			TestSimilarityChecker2_Helper("Dad and I", "and and");
			TestSimilarityChecker2_Helper("and", "at");
			TestSimilarityChecker2_Helper("and", "add");
			TestSimilarityChecker2_Helper("apple", "apple");
			TestSimilarityChecker2_Helper("things", "thig");
			TestSimilarityChecker2_Helper("catches", "kitch kitch kitch kisses catch");
			TestSimilarityChecker2_Helper("hunters are moving fast", "and errs on move in past");
		}

	}
}
