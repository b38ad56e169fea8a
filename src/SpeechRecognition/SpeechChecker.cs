/*
 * Entry point that checks spoken text against an expected sentence through the similarity checker,
 * using a threshold that Settings can override. It also exposes per-word phoneme results for a
 * sentence.
 */
using System;
using System.Collections.Generic;
namespace SpeechRecognition
{
	public class SpeechChecker
	{
		private Internal.SpeechExceptionChecker exceptionChecker;
		private Internal.SpeechSimilarityChecker similarityChecker;
		/// <summary>
		/// These thresholds are static, so any construction with non-zero Settings values changes
		/// them for every instance.
		/// </summary>
		public static float Threshold = 0.6f;
		public static float SmallWinThreshold = 0.5f; 
		private string checkerType = "similarity";


		public SpeechChecker()
		{
			similarityChecker = new Internal.SpeechSimilarityChecker ();
			if (Settings.instance.BigWinThreshold != 0)
			{
				Threshold = Settings.instance.BigWinThreshold;
			}

			if (Settings.instance.SmallWinThreshold != 0)
			{
				SmallWinThreshold = Settings.instance.SmallWinThreshold;
			}
		}

		public List<object> MatchSpokenToExpected(string expected, string spoken)
		{
			List<object> res = null;

			// checkerType selects the similarity checker, which receives the current Threshold.
			if (checkerType.Equals("similarity"))
			{
				res = similarityChecker.MatchSpokenToExpected(expected, spoken, Threshold);
			}
			else
			{
				res = exceptionChecker.MatchSpokenToExpected(expected, spoken);
			}

			return res;
		}

		public Dictionary<int, WordMatchSet> GetPhonemesForSentence(string sent)
		{
			return similarityChecker.GetPhonemesForSentence(sent);
		}
		

	}
}
