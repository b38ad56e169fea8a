/*
 * Shows a landing screen that tracks microphone and speech-recognition permission status as
 * strings and updates the welcome text or images to match. Start reads both statuses and wires up
 * the grant button. Only when both statuses are still undetermined does it start a delayed worm
 * greeting coroutine, whose handle OnDestroy stops. Pressing the button initializes speech-to-text
 * for the target language, stores a PlayerPrefs flag and marks both permissions as granted and
 * authorized. Every status change goes through updateStatus, which refreshes the UI and then sends
 * an analytics event carrying both statuses.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;


public class LandingScreenManager : MonoBehaviour
{
    [SerializeField] private Image textImage_Welcome_RequestAccess = null;
    [SerializeField] private Image textImage_Welcome_AccessDenied = null;
    [SerializeField] private Text text_Welcome = null;
    [SerializeField] private UIButton button_GrantPermission = null;
    [SerializeField] private InputField input_Name = null;
    [SerializeField] private InputField input_PhoneNumber = null;

    /// <summary>
    /// Its triggers frame the greeting audio: speaking pose before the clip, idle after it.
    /// </summary>
    [SerializeField] private UI_Worm worm;

    private const string WelcomeText_RequestAccess = "你好，我是虫虫！\n我会陪你玩游戏，一起学说英语！\n\n请开启语音识别功能，\n让虫虫理解你！";
    private const string WelcomeText_AccessDenied = "你好，我是虫虫！\n我会陪你玩游戏，一起学说英语！\n\n请开启语音识别功能，\n让虫虫理解你！\n\n请打开设置开启麦克风\n和语音识别功能。";
    /// <summary>
    /// Compared against literal values such as "granted", "denied", "undetermined", "authorized"
    /// and "notDetermined"; it stays empty until Start reads it.
    /// </summary>
    private string micStatus = string.Empty;
    private string speechRecogStatus = string.Empty;

    private Coroutine wormCorutine = null;
    /// <summary>
    /// Becomes non-null once the age-selection popup is created, so UpdateUI creates it at most
    /// once per screen.
    /// </summary>
    private GameObject popup_AgeSelection = null;

    public const string UserName = "USERNAME";
    public const string Phone = "PHONE";

    private void Start()
    {
        // The game object's name is passed to both status queries.
        micStatus = SpeechToText.GetMicStatus(gameObject.name);
        speechRecogStatus = SpeechToText.GetSpeechRecogStatus(gameObject.name);
        button_GrantPermission.SetListener(() => OnButtonClick_GrantPermission());

        // Both checks must hold; for example, mic "granted" with recognition "notDetermined" skips
        // the greeting entirely.
        if (micStatus.Equals("undetermined") && speechRecogStatus.Equals("notDetermined"))
        {
            wormCorutine = StartCoroutine(WormSaysImChongChong());
        }
        UpdateUI();
    }

    private void OnDestroy()
    {
        if (wormCorutine != null)
        {
            StopCoroutine(wormCorutine);
            wormCorutine = null;
        }
    }

    IEnumerator WormSaysImChongChong()
    {
        // Waits one second before the worm speaks, then waits for the audio coroutine to finish
        // before returning the worm to idle.
        yield return new WaitForSeconds(1f);
        worm.SetTrigger_IdleAndSpeak();
        yield return StartCoroutine(AudioManager.instance.PlayAudioAsync_ImChongChong());
        worm.SetTrigger_Idle();

        // request finished, also clear the handle
        wormCorutine = null;
    }

    private void OnButtonClick_GrantPermission()
    {
        SpeechToText.Init(Settings.instance.GetLanguageCode(Settings.instance.targetLanguage));
        SetPermissionFlagsForAndroid();
    }

    public void SetPermissionFlagsForAndroid()
    {
        // Stored as 1 before the statuses change; nothing in this class reads it back.
        PlayerPrefs.SetInt("ShownLandingScreenForAndroid", 1);

        // Each of these two calls runs updateStatus, so the UI refresh and the analytics event
        // both happen twice, the first time with the recognition status still unchanged.
        OnMicStatusChanged("granted");
        OnSpeechRecogStatusChanged("authorized");
    }
    public void OnMicStatusChanged(string status)
    {
        micStatus = status;
        updateStatus();
    }

    public void OnSpeechRecogStatusChanged(string status)
    {
        speechRecogStatus = status;
        updateStatus();
    }

    public void UpdateUI()
    {
        // The popup is created only when both permissions are granted and none exists yet; it is
        // parented to the canvas tagged FirstSceneCanvas without keeping world position, then
        // centred.
        if (micStatus.Equals("granted") && speechRecogStatus.Equals("authorized") && popup_AgeSelection == null)
        {
            popup_AgeSelection = ResourceLoader.instance.CreatePopup_AgeSelection();
            GameObject firstSceneCanvas = GameObject.FindGameObjectWithTag("FirstSceneCanvas");
            popup_AgeSelection.transform.SetParent(firstSceneCanvas.transform, false);
            popup_AgeSelection.transform.localPosition = new Vector3 (0f, 0f, 0f);
            

            // An assigned image takes precedence over text; when no image is assigned, the string
            // constant fills the label instead.
            if (textImage_Welcome_RequestAccess == null)
            {
                text_Welcome.text = WelcomeText_RequestAccess;
            }
            else
            {
                text_Welcome.text = string.Empty;
                textImage_Welcome_RequestAccess.gameObject.SetActive(true);
            }
        }

        // A denial of either permission is enough; when both images are assigned, the denied image
        // replaces the request-access image.
        if (micStatus.Equals("denied") || speechRecogStatus.Equals("denied"))
        {
            if (textImage_Welcome_AccessDenied == null)
            {
                text_Welcome.text = WelcomeText_AccessDenied;
            }
            else
            {
                text_Welcome.text = string.Empty;
                if (textImage_Welcome_RequestAccess == null)
                {
                    text_Welcome.text = string.Empty;
                }
                else
                {
                    textImage_Welcome_RequestAccess.gameObject.SetActive(false);
                }
                textImage_Welcome_AccessDenied.gameObject.SetActive(true);
            }
        }
    }

    public void updateStatus()
    {
        // The UI refreshes before the event is sent, so on a full grant the popup already exists
        // when analytics is notified.
        UpdateUI();
        
        var customUserProperties = new System.Collections.Generic.Dictionary<string, object> ();
        customUserProperties["speech_recognition_permission"] = speechRecogStatus;
        customUserProperties["microphone_permission"] = micStatus;
        FSEventManager.Instance.SendEvent("Grant Permission", customUserProperties);
    }
}
