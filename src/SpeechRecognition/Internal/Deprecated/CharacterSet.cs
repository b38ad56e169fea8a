/*
 * Pairs one character sequence with one phoneme and the index of its word.
 */
namespace SpeechRecognition.Internal.Deprecated
{
	public class CharacterSet
	{
		public string character;
		public string phoneme;
		public int wordIndex;

		public CharacterSet (string c, string p, int wi)
		{
			character = c;
			phoneme = p;
			wordIndex = wi;
		}
	}
}
