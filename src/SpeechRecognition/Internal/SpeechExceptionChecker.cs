/*
 * Decides whether a spoken transcript contains an expected sentence, allowing each word or phrase
 * to be replaced by a variant listed in wordMap. The constructor loads wordMap and a bad-word list
 * from per-language JSON files, and GetDataFromParse can add more variants later.
 * MatchSpokenToExpected tries each way of splitting the sentence into consecutive pieces, and for
 * each split MatchComboInSpoken checks recursively that the pieces or their variants appear in
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Utilities;


namespace SpeechRecognition.Internal
{
	public class SpeechExceptionChecker
	{

		/// <summary>
		/// Keys and values are lowercase, because the whole JSON text is lowercased before it is
		/// parsed. A missing or unreadable file leaves the empty collection in place.
		/// </summary>
		Dictionary<string, IList<string>> wordMap = new Dictionary<string, IList<string>>();
		List<string> badwords = new List<string>();
		public SpeechExceptionChecker()
		{

			string path = UnityEngine.Application.persistentDataPath + "/Data/" + Settings.instance.GetLanguageCode(MiniGameManager.language) + "/wordmap.json"; ;
			try
			{
				var data = File.ReadAllText(path);
				AotHelper.EnsureList<IList<string>>();
				wordMap = JsonConvert.DeserializeObject<Dictionary<string, IList<string>>>(data.ToLower());
			}
			catch (Exception)
			{
			}
			path = UnityEngine.Application.persistentDataPath + "/Data/" + Settings.instance.GetLanguageCode(MiniGameManager.language) + "/badwords.json";
			try
			{
				var data = File.ReadAllText(path);
				badwords = JsonConvert.DeserializeObject<List<string>>(data.ToLower());
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Fetches at most 1000 "WordException" rows asynchronously and merges them into wordMap in
		/// the continuation, overwriting keys that already exist. Calls made before that
		/// continuation runs see only the file data.
		/// </summary>
		public void GetDataFromParse()
		{
			var query = from exceptions in ParseObject.GetQuery("WordException")
						orderby exceptions.Get<string>("Word")
						select exceptions;
			query = query.Limit(1000);
			query.FindAsync().ContinueWith(t =>
			{
				IEnumerable<ParseObject> exceptionsList = t.Result;

				foreach (ParseObject ex in exceptionsList)
				{
					string word = ex.Get<string>("Word");
					IList<string> wordMapList = ex.Get<IList<string>>("ExceptionList");
					wordMap[word.ToLower()] = wordMapList.Select(w => w.ToLower()).ToList();
				}
			});
		}

		/// <summary>
		/// Returns [true, matched text] for the first split that matches, or [false, ""] if none
		/// does. The whole sentence is always the first split tried.
		/// </summary>
		public List<object> MatchSpokenToExpected(string expected, string spoken)
		{
			List<List<string>> combos = FindAllCombos(expected);
			foreach (List<string> combo in combos)
			{
				List<object> match = MatchComboInSpoken(combo, spoken);
				if ((bool)match[0])
				{
					return match;
				}
			}
			return (new object[] { false, string.Empty }).ToList();

		}

		/// <summary>
		/// First accepts the answer if the full expected text appears in the spoken text. Otherwise
		/// each non-empty expected word must be matched, in order, by a later spoken word that
		/// contains the expected word or one of its variants. Spoken words that are skipped or
		/// matched are used up.
		/// </summary>
		bool IsSpokenCorrectly(string spokenData, string actualData)
		{
			if (spokenData.Contains(actualData))
			{
				return true;
			}

			string[] correctWords = actualData.Split(' ');
			string[] spokenWords = spokenData.Split(' ');

			//Fail Case
			if (spokenWords.Length < correctWords.Length)
			{
				return false;
			}

			bool result = true;
			int index = 0;


			for (int i = 0; i < correctWords.Length; i++)
			{
				if (correctWords[i].Length > 0)
				{
					IList<string> variations = wordMap.ContainsKey(correctWords[i]) ? wordMap[correctWords[i]] : new List<string> { correctWords[i] };
					bool isFound = false;

					while (index < spokenWords.Length)
					{
						isFound = variations.Any(word =>
						{
							return spokenWords[index].Contains(word);
						});

						index++;

						if (isFound)
						{
							break;
						}
					}

					//This means both fail as the combination couldn't be found
					if (!isFound)
					{
						result = false;
						break;
					}
				}
			}
			return result;

		}

		/// <summary>
		/// Replaces each space-separated word found in badwords with an empty string and rejoins
		/// the words with single spaces, so a removed word leaves adjacent spaces. The comparison
		/// is exact, while badwords holds lowercase text.
		/// </summary>
		public string RemoveBadWordsIFExist(string data)
		{
			string[] split = data.Split(' ');
			List<string> filteredData = split.Select(c =>
			{
				if (badwords.Contains(c))
				{
					return string.Empty;
				}
				return c;
			}).ToList<string>();
			return filteredData.Aggregate((current, next) => current + " " + next);

		}

		/// <summary>
		/// Finds the earliest occurrence of the first piece or one of its variants, then recurses
		/// on the text after that occurrence. matchedString joins the matched pieces with no
		/// separator. For example, ["the cat","sat"] against "oh the cat sat" matches "the cat",
		/// then finds "sat" in " sat", and returns [true, "the catsat"].
		/// </summary>
		public List<object> MatchComboInSpoken(List<string> combo, string actual, string matchedString = "")
		{
			//Return if combo is empty.
			if (combo.Count == 0)
			{
				return (new object[] { true, matchedString }).ToList();
			}
			//If actual is empty return false
			if (actual.Length == 0)
			{
				return (new object[] { false, matchedString }).ToList();
			}

			List<string> checkStrings = new List<string>(new[] { combo[0] });

			// Variants are looked up under the lowercased piece, but the piece itself is searched
			// for as given.
			if (wordMap.Keys.Contains(combo[0].ToLower()))
			{
				checkStrings.AddRange(wordMap[combo[0].ToLower()]);
			}

			bool flag = false;

			foreach (string checkString in checkStrings)
			{
				int index = actual.IndexOf(checkString);
				if (index != -1)
				{
					List<object> match = MatchComboInSpoken(combo.GetRange(1, combo.Count - 1), actual.Substring(index + checkString.Length), matchedString + checkString);
					flag = (bool)match[0];
					if (flag)
					{
						matchedString = (string)match[1];
						break;
					}
				}
			}

			return (new object[] { flag, matchedString }).ToList();
		}

		/// <summary>
		/// Strips ?, ! and . from the sentence ends and splits on whitespace. For each split point
		/// it adds [prefix, rest] and then the prefix followed by every split of the rest, found by
		/// recursion. For "a b c" this includes ["a b c"], ["a","b c"] and ["a","b","c"].
		/// </summary>
		public List<List<string>> FindAllCombos(string sent)
		{
			List<List<string>> combos = new List<List<string>>();
			List<string> words = new List<string>(sent.Trim('?', '!', '.').Split());

			if (!combos.Contains(new List<string> { sent }))
			{
				string s = string.Join(" ", words.ToArray());
				combos.Add(new List<string> { s });
			}
			for (int i = 0; i < words.Count - 1; i++)
			{
				string sb1 = string.Join(" ", words.GetRange(0, i + 1).ToArray());
				string sb2 = string.Join(" ", words.GetRange(i + 1, (words.Count - i - 1)).ToArray());

				List<string> testSB1 = new List<string> { sb1, sb2 };

				if (!combos.Contains(testSB1))
				{
					combos.Add(testSB1);
				}

				List<List<string>> subCombos = FindAllCombos(sb2);

				foreach (List<string> subcombo in subCombos)
				{
					List<string> testSubCombo = new List<string> { sb1 };
					testSubCombo.AddRange(subcombo);

					if (!combos.Contains(testSubCombo))
					{
						combos.Add(testSubCombo);
					}
				}

			}
			return combos;
		}

	}

}
