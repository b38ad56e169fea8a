/*
 * Routes recording start and stop to the Baidu or Azure recognizer chosen in Settings, and relays
 * recognizer callbacks to whichever recorder screen is active. StartRecording stores the audio
 * path, and onPartialResults reuses it to start again while a recorder is still recording.
 * onResults forwards the final text through onResultCallback. The permission status methods answer
 * from a PlayerPrefs flag rather than by querying the device.
 */
using System;
using GameState.Internal;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Unity Wrapper for speech Recognition
/// 
/// </summary>

public class SpeechToText : MonoBehaviour
{
    /// <summary>
    /// Invoked with the final recognition text; when it is null, results are only logged.
    /// </summary>
    public System.Action<string> onResultCallback;
    private string audioPath;

    public static void Init(string _language)
    {
    }

	/// <summary>
	/// Starts the recording, call stop 
	/// </summary>
	public void StartRecording(string path, bool isNewWord)
    {
        audioPath = path;
		// Baidu is started with en-GB and Azure with en-US, and StopRecording passes the same
		// codes. Any other client value starts nothing.
		if (Settings.instance.srClient == SRClient.Baidu) {
			BaiduUtils.startRecognition ("en-GB", path);
		} else if (Settings.instance.srClient == SRClient.Azure) {
			AzureUtils.startRecognition ("en-US", path);
		}
    }

    public void StopRecording()
    {
		if (Settings.instance.srClient == SRClient.Baidu) {
			BaiduUtils.stopRecognition ("en-GB");
		} else if (Settings.instance.srClient == SRClient.Azure) {
			AzureUtils.stopRecognition ("en-US");
		}
    }

	/// <summary>
	/// Is the device is recording 
	/// 
	/// </summary>
	public bool IsRecording(){
		return false;
	}

	  /// <summary>
	/// Pauses recording
	/// </summary>
	public void PauseRecording()
	{
	}

	/// <summary>
	/// Resumes the recording. Only works after pause
	/// </summary>
	public void ResumeRecording()
	{
	}

    
	public static string GetMicStatus(string gameObjectName)
	{
		string returnVal="granted";
		// Reports undetermined until the landing-screen key has been saved, and granted after
		// that.
		if (!PlayerPrefs.HasKey ("ShownLandingScreenForAndroid")) {
			returnVal = "undetermined";
		} 
		return returnVal;

	}
	   
	public static string GetSpeechRecogStatus(string gameObjectName)
	{
		string returnVal="authorized";
		if (!PlayerPrefs.HasKey ("ShownLandingScreenForAndroid")) {
			returnVal = "notDetermined";
		} 
		return returnVal;

	}

	public static void PlayAudioFile(string path)
	{
        
	}

	public void onMessage(string _message)
	{
	}

	public void onErrorMessage(string _message)
	{
        Debug.Log(_message);
        DebugExtension.Log(_message);

        // The mini game is checked first, so when both screens report showing, only its indicator
        // changes.
        if(MiniGameManager.instance.isShowing)
        {
            MiniGameManager.instance.recorder.ShowIndicator_RecordingDisabled();
        }else if(ReadModeManager.instance.isShowingBookScreen)
        {
            ReadModeManager.instance.recorder.ShowIndicator_RecordingDisabled();
        }
	}

	public void onResults(string _results)
	{
        Debug.Log("onResultsC#:" + _results);
        if (MiniGameManager.instance.isShowing)
        {
            MiniGameManager.instance.recorder.HideIndicator_RecordingDisabled();
        }
        else if (ReadModeManager.instance.isShowingBookScreen)
        {
            ReadModeManager.instance.recorder.HideIndicator_RecordingDisabled();
        }
        if (this.onResultCallback != null) {
            this.onResultCallback(_results);
        }
	}
	public void onPartialResults(string _partialResults)
	{
        bool doRecord = false;
        // Both manager instances are dereferenced directly. The restart reuses audioPath, so an
        // earlier StartRecording call must have set it.
        if (MiniGameManager.instance.recorder != null && MiniGameManager.instance.recorder.isRecording)
        {
            doRecord = true;
        }
        if (ReadModeManager.instance.recorder != null && ReadModeManager.instance.recorder.isRecording)
        {
            doRecord = true;
        }
        if (doRecord)
        {
            StartRecording(this.audioPath, false);
        }


	}
}
