/*
 * The read-mode microphone: what is heard is checked against the sentence of the book's current
 * page by ReadModeManager, and a sentence read correctly counts as a spoken sentence.
 */
using System.Collections.Generic;
using GameState.Internal;

public class VoiceRecorder_ReadMode : VoiceRecorder
{
	#region The manager's side
	protected override Dictionary<string, List<object>> MatchData
	{ get { return ReadModeManager.instance.matchData; } }

	protected override void OnSpeechRecorded(string spoken, string bestSpoken)
	{
		ReadModeManager.instance.OnSpeechRecorded(spoken, bestSpoken);
	}

	protected override void ProcessBestMatch(List<object> matchResult)
	{
		ReadModeManager.instance.ProcessBestMatch(matchResult);
	}

	protected override PuzzleResult CreateResult()
	{
		PuzzleResult result = new PuzzleResult();
		result.isSentence = true;
		result.wordName = StringUtil.TrimPunctuation(ReadModeManager.instance.UI_Book.CurrentPage.GetText().Trim()).ToLower();
		result.time = ReadModeManager.instance.timer.time;
		return result;
	}
	#endregion
}
