using System.Collections.Generic;
using SpeechRecognition;
using System.Linq;

namespace SpeechRecognition.Internal.Deprecated
{
	public class PhonemeSequenceMap
	{
		/// <summary>
		/// M CharacterSets with N phonemes each
		/// 
		///     character  
		///     ^ ^ ^ ^ ^
		/// M i| | | | | |
		///     --------->
		///         N j
		/// </summary>
		public List<CharacterSet> CharMap;

		public PhonemeSequenceMap(List<List<object>> phs)
		{
			/// Get all possible character maps from the phoneme map

			CharMap = new List<CharacterSet> ();

			for (int i = 0; i < phs.Count; ++i) {
				var p = PhonemeMapper.FindWordMatchSetForPhonemeList (phs.GetRange(i,1).ToList());
				foreach (var c in p[0].charMatchSet) {
					var phon = c.phonemes.Trim ().Split (new char[0], System.StringSplitOptions.RemoveEmptyEntries);
					var ph = phon.ToList ();

					foreach (var phh in ph) {
						CharacterSet cs = new CharacterSet (c.characters, phh, i);
    					CharMap.Add (cs);
					}
				}

			}
		}

	}


}
