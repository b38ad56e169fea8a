/*
 * The Chase game's microphone: what is heard is checked against the word being chased by
 * MiniGameManager. It also shows what was heard beside the wrong-answer icon, and the mic's moods.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using GameState.Internal;

public class VoiceRecorder_GameMode : VoiceRecorder
{
	public Text txtResult;

	/// <summary>The file of the current recording, as a file:// URL.</summary>
	public string _audioPath_android
	{ get { return audioPath; } }

	#region The manager's side
	protected override Dictionary<string, List<object>> MatchData
	{ get { return MiniGameManager.instance.matchData; } }

	protected override void OnSpeechRecorded(string spoken, string bestSpoken)
	{
		MiniGameManager.instance.OnSpeechRecorded(spoken, bestSpoken);
	}

	protected override void ProcessBestMatch(List<object> matchResult)
	{
		MiniGameManager.instance.ProcessBestMatch(matchResult);
	}

	protected override PuzzleResult CreateResult()
	{
		PuzzleResult result = new PuzzleResult();
		result.wordName = MiniGameManager.instance.currentUiword.mWord.wordName.ToLower();
		result.time = MiniGameManager.instance.timer.time;
		return result;
	}
	#endregion

	/// <summary>A recording that is not kept (a word missed): its local file goes.</summary>
	public void SaveAndDeleteLocalfile(string path)
	{
		string localPath = path.Replace("file://", string.Empty);
		if (File.Exists(localPath))
			File.Delete(localPath);
	}

	#region UI
	public void ShowIcon_WrongAnswer()
	{
		HideIcons_RightAndWrong();
		icon_WrongAnswer.SetActive(true);
	}

	public void StartAnimation_WakeUp()
	{
		animator_Mic.SetTrigger("WakeUp");
	}

	public void StartAnimation_Idle()
	{
		animator_Mic.SetTrigger("Idle");
	}

	public void StartAnimation_Sleep()
	{
		animator_Mic.SetTrigger("Sleep");
	}

	public void StartAnimation_Lose()
	{
		animator_Mic.SetTrigger("Lose");
	}
	#endregion
}
