using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A word tile of the games (the Chase game's running word, the Hide and Seek game's hiding word):
/// the word it stands for, its name text shaped as the sentence writes it, and speaking it.
/// Subclasses do their own set-up in AwakeCall and StartCall.
/// </summary>
public abstract class UI_Word : MonoBehaviour
{
	#region Inspector
	public Text wordNameText;
	public Image bgImage;
	public Image wordImage;
	public Button myButton;
	#endregion Inspector

	public Word mWord;
	public bool isBonusWord;

	#region Unity Methods
	void Awake()
	{
		AwakeCall();
	}

	void Start()
	{
		StartCall();
	}
	#endregion Unity Methods

	#region Custom Methods
	public virtual void AwakeCall() {}

	public virtual void StartCall() {}

	public virtual void SetUI(Word word, string code, string sentence)
	{
		mWord = word;
		wordNameText.text = GetDisplayName(sentence, word.wordName);
	}

	/// <summary>
	/// The word as the sentence writes it (its capitals), or the word itself when the sentence
	/// does not hold it.
	/// </summary>
	public string GetDisplayName(string sentence, string word)
	{
		if (string.IsNullOrEmpty(sentence) || string.IsNullOrEmpty(word))
		{
			return word;
		}
		foreach (string token in sentence.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string name = StringUtil.TrimPunctuation(token);
			if (name.Equals(word.Trim(), StringComparison.OrdinalIgnoreCase))
			{
				return name;
			}
		}
		return word;
	}

	public virtual IEnumerator Speak_Async(Action onFinished = null, bool isSqueaky = false)
	{
		yield return StartCoroutine(AudioManager.instance.SpeakUsingTTS_Async(System.Text.RegularExpressions.Regex.Replace(wordNameText.text, "<[^>]*>", ""), Settings.instance.targetLanguage, onFinished, isSqueaky));
	}
	#endregion Custom Methods
}
