namespace SpeechRecognition
{
	/// <summary>
	/// Class to keep track of match results between expected (Characters/Phonemes) and actual (SpokenPhonemes) Phonemes.
	/// </summary>
	public class CharacterMatchSet
	{
		/// <summary>
		/// Eg: Hello yolks, I am unicorn
		///     ^
		///     |
		///   characters
		/// </summary>
		public string characters;

		public string phonemes;
		public string spokenPhonemes;
		public double accuracy;

		public CharacterMatchSet (string c, string exp, string act, double a)
		{
			characters = c;
			phonemes = exp;
			spokenPhonemes = act;
			accuracy = a;
		}

	}
}
