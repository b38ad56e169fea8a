/*
 * Trims each word set of a hide-and-seek word down to at most two forms: the base form for its
 * part of speech, and the form whose text equals the word being sought. GetBaseform supplies the
 * base form and GetWordForm the matching form, while WordForm and PartOfSpeech hold the string
 * keys they compare.
 */
using System.Collections.Generic;

public class HideAndSeekWord : Word
{
	public List<WordSet> wordset = new List<WordSet> ();
	public void UpdateWordSetForLevel ()
	{
		// Each set is changed in place and re-added in its original order. Example: a noun with
		// SING "cat" and PLR "cats" keeps both when wordName is "cats", and keeps only SING when
		// wordName is "cat". A set with no base form keeps all its forms.
		List<WordSet> result = new List<WordSet> ();
		foreach (WordSet wordData in wordset) {
			Dictionary<string, string> forms = new Dictionary<string, string> ();
			string baseForm = GetBaseform (wordData);
			if (baseForm != null) {
				if (wordData.forms.ContainsKey (baseForm)) {
					forms [baseForm] = wordData.forms [baseForm];
				}
				// The match search also runs when the base key is missing, so the sought form can
				// remain on its own.
				if (!wordData.forms.ContainsKey (baseForm) || !wordName.Equals (wordData.forms [baseForm])) {
					string wordForm = GetWordForm (wordName, wordData.forms);
					if (wordForm != null) {
						forms [wordForm] = wordData.forms [wordForm];
					}
				}
				wordData.forms = forms;
			}
			result.Add (wordData);
		}
		wordset = result;
	}

	public string GetBaseform (WordSet wordData)
	{
		string baseForm = null;
		// An unknown part of speech, or a describe set with neither POS nor ADV, gives null;
		// describe prefers POS over ADV.
		switch (wordData.pos) {

		case PartOfSpeech.noun:
			baseForm = WordForm.SING;
			break;
		case PartOfSpeech.verb:
			baseForm = WordForm.PRS;
			break;
		case PartOfSpeech.describe:
			if (wordData.forms.ContainsKey (WordForm.POS)) {
				baseForm = WordForm.POS;
			} else if (wordData.forms.ContainsKey (WordForm.ADV)) {
				baseForm = WordForm.ADV;
			}
			break;
		case PartOfSpeech.pronoun:
			baseForm = WordForm.SUB;
			break;
		case PartOfSpeech.other:
			baseForm = WordForm.OTH;
			break;
		}

		return baseForm;
	}

	public string GetWordForm (string wordname, Dictionary<string, string> forms)
	{

		// Returns the first key, in dictionary order, whose text equals wordname exactly, or null
		// when none does.
		foreach (KeyValuePair<string, string> kvPair in forms) {
			if (kvPair.Value.Equals (wordname)) {
				return kvPair.Key;
			}
		}
		return null;
	}
}

public class WordSet
{
	public string pos = string.Empty;
	public Dictionary<string, string> forms = new Dictionary<string, string> ();
	public string word = string.Empty;
}

public class PartOfSpeech
{
	public const string pronoun = "pronoun";
	public const string noun = "noun";
	public const string verb = "verb";
	public const string describe = "describe";
	public const string other = "other";
}

public class WordForm
{
	public const string SUB = "SUB";
	public const string OBJ = "OBJ";
	public const string POSnADJ = "POS&ADJ";
	public const string POS = "POS";
	public const string REFL = "REFL";
	public const string SING = "SING";
	public const string PLR = "PLR";
	public const string SINGnPOS = "SING&POS";
	public const string PLRnPOS = "PLR&POS";
	public const string PRS = "PRS";
	public const string PAS = "PAS";
	public const string PTP = "PTP";
	public const string GER = "GER";
	public const string _3PSnPRS = "3PS&PRS";
	public const string CMP = "CMP";
	public const string SUP = "SUP";
	public const string ADV = "ADV";
	public const string OTH = "OTH";
}
