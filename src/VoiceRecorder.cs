/*
 * The microphone shared by read mode and the Chase game: it records to a file through SpeechToText,
 * whose recogniser answers through UnitySendMessage to the scene object named SpeechToText as
 * "alternatives json;best text;recording path", the json giving each alternative's words with their
 * "start-duration" in seconds. Each alternative goes to the manager's OnSpeechRecorded, the best
 * match to its ProcessBestMatch, and a match at the threshold is reported to the game state as a
 * PuzzleDone with its accuracy, recording and timing. The record button, the right and wrong icons,
 * the recording-disabled indicator and the mic animations are shown on the managers' request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using GameState;
using GameState.Internal;
using SpeechRecognition;

public abstract class VoiceRecorder : MonoBehaviour
{
	const string SpeechReceiverName = "SpeechToText";

	#region Inspector Variables
	[SerializeField] GameObject go_RecordButton;
	[SerializeField] GameObject icon_RightAnswer;
	[SerializeField] protected GameObject icon_WrongAnswer;
	[SerializeField] GameObject indicator_RecordingDisabled;
	[SerializeField] protected Animator animator_Mic;
	#endregion

	#region Private and Protected Variables
	protected string audioPath = string.Empty;
	SpeechToText speechToText;
	Coroutine coroutine_RecordButton;
	#endregion

	#region Getters
	public bool isRecording { get; private set; }
	public bool isShowingMic { get; private set; }

	/// <summary>The one SpeechToText of the scene, on the object the recognisers answer to.</summary>
	public SpeechToText speech
	{
		get
		{
			if (speechToText == null)
			{
				GameObject go = GameObject.Find(SpeechReceiverName);
				if (go == null)
				{
					go = new GameObject(SpeechReceiverName);
					DontDestroyOnLoad(go);
				}
				speechToText = go.GetComponent<SpeechToText>() ?? go.AddComponent<SpeechToText>();
			}
			return speechToText;
		}
	}
	#endregion

	#region The manager's side
	protected abstract Dictionary<string, List<object>> MatchData { get; }
	protected abstract void OnSpeechRecorded(string spoken, string bestSpoken);
	protected abstract void ProcessBestMatch(List<object> matchResult);
	/// <summary>What a correct answer was said for: the word or sentence, and the time taken.</summary>
	protected abstract PuzzleResult CreateResult();
	#endregion

	#region Recording
	public void Initialize()
	{
		speech.onResultCallback = OnResults;
		HideIndicator_RecordingDisabled();
	}

	public void Reset()
	{
		StopRecording(false);
		HideIcons_RightAndWrong();
	}

	public void StartRecording(string path, bool isNewWord)
	{
		isRecording = true;
		// Each attempt keeps its own file: the best recording of a word stays where the state saved it.
		audioPath = "file://" + path + "_" + DateTime.UtcNow.Ticks + ".pcm";
		speech.onResultCallback = OnResults;
		speech.StartRecording(audioPath, isNewWord);
	}

	public void StopRecording(bool showLoading)
	{
		if (!isRecording)
			return;
		isRecording = false;
		speech.StopRecording();
		if (showLoading)
			animator_Mic.SetTrigger("Loading");
	}

	void OnResults(string results)
	{
		if (!isRecording)
			return;

		string[] parts = results.Split(';');
		var alternatives = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(parts[0]);
		MatchData.Clear();
		foreach (string spoken in alternatives.Keys)
			OnSpeechRecorded(spoken, parts.Length > 1 ? parts[1] : string.Empty);
		if (MatchData.Count == 0)
			return;

		KeyValuePair<string, List<object>> bestMatch = MatchData.OrderByDescending(m => (double)m.Value[2]).First();
		double accuracy = (double)bestMatch.Value[2];
		PuzzleResult result = accuracy >= SpeechChecker.Threshold ? CreateResult() : null;

		ProcessBestMatch(bestMatch.Value);

		if (result != null)
		{
			result.accuracy = (int)(accuracy * 100);
			result.audioUrl = AzureUtils.ConvertToWav(audioPath);
			SetTimes(result, alternatives[bestMatch.Key], (string)bestMatch.Value[1]);
			GameInitManager.instance.stateManager.HandleEvent(TriggerEvent.PuzzleDone, new List<object>() { result });
		}
	}

	/// <summary>The span of the matched words in the recording (all words when none is named).</summary>
	static void SetTimes(PuzzleResult result, Dictionary<string, string> wordTimes, string matchedText)
	{
		string[] matched = matchedText.ToLower().Split(' ');
		var times = wordTimes.Where(w => matched.Contains(w.Key.ToLower())).Select(w => w.Value).ToList();
		if (times.Count == 0)
			times = wordTimes.Values.ToList();

		float start = float.MaxValue, end = 0f;
		foreach (string time in times)
		{
			string[] startAndDuration = time.Split('-');
			float wordStart = float.Parse(startAndDuration[0], CultureInfo.InvariantCulture);
			start = Mathf.Min(start, wordStart);
			end = Mathf.Max(end, wordStart + float.Parse(startAndDuration[1], CultureInfo.InvariantCulture));
		}
		if (times.Count > 0)
		{
			result.startTime = start;
			result.duration = end - start;
		}
	}
	#endregion

	#region UI
	public void ShowRecordButton(float delay = 0f)
	{
		SetState_RecordButton(true, delay);
	}

	public void HideRecordButton(float delay)
	{
		SetState_RecordButton(false, delay);
	}

	void SetState_RecordButton(bool state, float delay)
	{
		isShowingMic = state;
		if (coroutine_RecordButton != null)
			StopCoroutine(coroutine_RecordButton);
		coroutine_RecordButton = StartCoroutine(SetState_RecordButton_Async(state, delay));
	}

	IEnumerator SetState_RecordButton_Async(bool state, float delay)
	{
		if (delay > 0f)
			yield return new WaitForSeconds(delay);
		go_RecordButton.SetActive(state);
	}

	public void ShowIcon_RightAnswer()
	{
		icon_WrongAnswer.SetActive(false);
		icon_RightAnswer.SetActive(true);
	}

	public void HideIcons_RightAndWrong()
	{
		icon_RightAnswer.SetActive(false);
		icon_WrongAnswer.SetActive(false);
	}

	public void ShowIndicator_RecordingDisabled()
	{
		indicator_RecordingDisabled.SetActive(true);
	}

	public void HideIndicator_RecordingDisabled()
	{
		indicator_RecordingDisabled.SetActive(false);
	}

	public void StartAnimation_StartListening()
	{
		animator_Mic.SetTrigger("StartListening");
	}

	public void StartAnimation_Celebrate()
	{
		animator_Mic.SetTrigger("Celebrate");
	}
	#endregion
}
