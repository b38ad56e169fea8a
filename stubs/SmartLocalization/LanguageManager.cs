// Stand-in for the SmartLocalization package's LanguageManager: the strings of a language come from a
// plain file, Resources/Localization/<language code>.json (key → text); a missing string (or language)
// gives the key itself.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace SmartLocalization
{
	public class LanguageManager
	{
		static LanguageManager instance;
		public static LanguageManager Instance { get { return instance ?? (instance = new LanguageManager()); } }

		Dictionary<string, string> texts = new Dictionary<string, string>();

		LanguageManager() { ChangeLanguage("en-US"); }

		public void ChangeLanguage(string languageCode)
		{
			TextAsset file = Resources.Load<TextAsset>("Localization/" + languageCode);
			texts = file == null ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(file.text);
		}

		public string GetTextValue(string key)
		{
			return key != null && texts.TryGetValue(key, out string text) ? text : key;
		}

		/// <summary>The manager is no scene object here: it outlives every scene load already.</summary>
		public static void SetDontDestroyOnLoad() { }
	}
}
