using UnityEngine;
using System.Collections.Generic;
using SpeechRecognition;
public class ReadModeManager : MonoBehaviour {

	public static ReadModeManager instance;
	//**********************************************************************//
	//*** Book - Managed By ReadModeManager ***********************************//
	//**********************************************************************//
	public bool isShowingBookScreen = false;//Need to account for special scenes
	UIBook uiBook;
	public UIBook UI_Book{
		get{ return uiBook; }
		set{
			uiBook = value;
			if (uiBook != null) {
				uiBook.transform.SetParent (parent_uiBook, false);
			}
		}
	}
	[SerializeField] Transform parent_uiBook = null;


	//********************************************************************************//
	//*** 録音 - Recorder ***********************************************************************//
	//********************************************************************************//
	public VoiceRecorder_ReadMode recorder;
	public bool bookOpenedFirstTime = false;
	public UI_Canvas_Timer timer;

	//********************************************************************************//
	//*** SPEECH RECOGNITION ***********************************************************************//
	//********************************************************************************//
	public double speechAccuracy = 0;

	//Debug - Speech Recognition - After we have recorded a few lines, RecorderReadMode
	//may forgot to release "isRecording" flag
	private string currentCodePath = string.Empty;

	//Teacher Mode Tracking File Used to store speech recognition & teacher feedback
	public Dictionary<string, List<object>> matchData = new Dictionary<string, List<object>>();

	public string matchedString = string.Empty;


	//********************************************************************************//
	//*** Append to UIBook ***********************************************************************//
	//********************************************************************************//
	public void Append_OpenBook_FromRecorder(){
		Reset_Recorder ();
	}

	public void Append_OnDragBegin_FromRecorder(){
		if (recorder.isShowingMic) {
			recorder.HideRecordButton (0f);
		}
		recorder.HideIcons_RightAndWrong ();

		StopRecording ();
	}

	public void Append_OnReleasePage_FromRecorder(){
		//*********** ページをめくる ***************
		//check page is an animation page
		if (UI_Book.CurrentPage.pageType == UIBookPageType.NORMAL && UI_Book.currentPageIndex > 0 && UI_Book.currentPageIndex < UI_Book.TotalPageCount - 1) {
			StartRecording ("Start Recording From Read Mode");
		}
	}

	public void Append_OnPageChangeBegin_FromRecorder(){
		//教師モードでは問題が発生する可能性が高いためスタートを立てる
		//、そもそもCloseするタイミングはReleaseだけだから
	}

	public void Append_OnPageChange_FromRecorder(){
		if (UI_Book.CurrentPage.pageType == UIBookPageType.NORMAL) {
			StartRecording ("Start Recording From Read Mode");
		}
	}

	public void Append_Close_FromRecorder(){
		Reset_Recorder ();
	}




	//********************************************************************************//
	//*** 録音メソッド Recording METHOD HERE ***********************************************************************//
	//********************************************************************************//
	/// <summary>
	/// Starts the recording.
	/// Decides the recording path, 
	/// Decides show record btn
	/// Show record sign on the left bottom
	/// </summary>
	public void StartRecording(string codepath){
		if (recorder.isRecording == false) {
            Debug.Log("Start Recording from Read mode");

            //***** Debug - Speech Recognition - After we have recorded a few lines, RecorderReadMode
            //some time may forgot to release "isRecording" flag
            if (currentCodePath != string.Empty)
                FSEventManager.Instance.SendEvent("bug found - started recording but current code path not null");
            currentCodePath = codepath;
            //*****

            string recFolderPath = Application.persistentDataPath + "/Recordings/" + UI_Book.mBook.bookcode + "/Audio";
			System.IO.Directory.CreateDirectory(recFolderPath);
			AudioManager.instance.PauseBGMusic ();
			recorder.ShowRecordButton ();
			string fileName = System.Text.RegularExpressions.Regex.Replace (UI_Book.CurrentPage.GetText().Replace(" ","_"), @"\W", string.Empty);
			recorder.StartRecording ( recFolderPath + "/" + fileName.Substring (0, Mathf.Min (fileName.Length, 100)), true);
			timer.StartTimer (0f, Vector2.zero, false, false);
		} else {
            FSEventManager.Instance.SendEvent("another bug found - duplicate startrecording called when codepath is" + currentCodePath + "from codepath" + codepath);
        }
        
	}

	public void StopRecording(bool showLoading = true){
		timer.StopTimer ();
        Debug.Log("Stop Recording from Read mode");

        //***** Debug - Speech Recognition - After we have recorded a few lines, RecorderReadMode
        //some time may forgot to release "isRecording" flag
        currentCodePath = string.Empty;

        AudioManager.instance.ResumeBGMusic();
		recorder.StopRecording (showLoading);
		timer.ResetTimer ();
	}

	public void OnSpeechRecorded(string _data, string bestdata){
		Debug.Log ("OnSpeechRecorded :" + _data);
		//Called On Success on Text To Speech
		recorder.StartAnimation_StartListening ();

		string data = _data.ToLower ();
		List<object> result = MiniGameManager.instance.speechChecker.MatchSpokenToExpected(UI_Book.CurrentPage.GetText().ToLower(), data.ToLower());
        matchData[_data] = result;
    }

    public void ProcessBestMatch(List<object> matchResult)
    {
        speechAccuracy = (double) matchResult[2];

        if (speechAccuracy >= SpeechChecker.Threshold)
        {
            matchedString = (string) matchResult[1];
            WordSpokenProperly();
            //The recommendation is to close after the app has determined the user pronounced correctly. This is to avoid interruptions.
            StopRecording();
        }
        else
        {
            WordSpokenWrong();
        }
    }

    void WordSpokenProperly(){
		recorder.ShowIcon_RightAnswer ();
		recorder.StartAnimation_Celebrate ();
	}

	void WordSpokenWrong(){
	}

	void Reset_Recorder(){
		recorder.HideIcons_RightAndWrong ();
		recorder.HideRecordButton (1f);
	}

	//********************************************************************************//
	//*** SINGLETON ***********************************************************************//
	//********************************************************************************//
	void Awake () {
		instance = this;
	}

	public void Reset(){
		recorder.Reset();
	}
}
