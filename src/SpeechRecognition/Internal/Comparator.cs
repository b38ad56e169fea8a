namespace SpeechRecognition.Internal
{
	/// <summary>
	/// String comparison function.
	/// </summary>
	/// <param name="a">The first string.</param>
	/// <param name="b">The second string.</param>
	/// <returns>The returned value usually corresponds to some kind of difference between
	/// the two strings, where a 0 indicates a perfect match and a 1 indicates a complete
	/// mismatch.</returns>
	public delegate double Comparator(string a, string b);
}
