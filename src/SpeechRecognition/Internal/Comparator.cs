namespace SpeechRecognition.Internal
{
	/// <summary>
	/// String comparison function.
	/// </summary>
	/// <param name="a">The first string.</param>
	/// <param name="b">The second string.</param>
	/// <returns>The similarity of the two strings, added to the alignment score: 1 for a
	/// perfect match and 0 for a complete mismatch.</returns>
	public delegate double Comparator(string a, string b);
}
