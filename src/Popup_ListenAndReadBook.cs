/*
 * Shows a popup that lists the sentences of a stored book as rows of word buttons, where learnt
 * words are tinted and play the user's own recording. Show plays the open-book sound, calls SetUI
 * to read and parse the book's JSON from persistent storage, and then wires the close button.
 * SetUI builds one flow-layout row per qualifying page through CreateSentenceParent. Tapping a
 * learnt word starts SpeakAudio_Async, which waits on the audio manager's playback. Closing
 * destroys the popup, stops any speech and shows the intro manager again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.UI;

public class Popup_ListenAndReadBook : MonoBehaviour
{
    [SerializeField]
    private UIPage_Image    titleImage;

    [SerializeField]
    private Transform       contentParent;

    [SerializeField]
    private Button		    button_ClosePopup;

    /// <summary>
    /// Displays User Recordings in a book.
    /// </summary>
    public void Show(string bookcode)
    {
        AudioManager.instance.Play_OpenBook();

        SetUI(bookcode);

        button_ClosePopup.onClick.AddListener(() => { OnButtonClick_ClosePopup(); });
    }

    private void SetUI(string bookcode)
    {
        // Any exception, such as a missing file, bad JSON or a missing key, is logged and stops
        // the build, leaving whatever rows were already added.
        try
        {
            // The book is read from persistentDataPath/Books/<bookcode>/<bookcode>.json; for
            // example, bookcode "B1" reads Books/B1/B1.json.
            string bookDirectory = Application.persistentDataPath + "/Books/" + bookcode;
            string bookPath = bookDirectory + "/" + bookcode + ".json";
            string bookAssetsPath = bookDirectory + "/" + bookcode + "_meta";

            string bookJson = System.IO.File.ReadAllText(bookPath);

            MBook book = JsonConvert.DeserializeObject<MBook>(bookJson);

            // The cover is passed the book directory so it can find its image file next to the
            // JSON.
            titleImage.SetCoverImage(bookcode, book.titleImage, bookDirectory);

            foreach (MPage page in book.pages)
            {
                // Pages for which GenerateLEInfo returns false get no row at all.
                bool hasLearntInSentenceWord = AudioManager.instance.GenerateLEInfo(page);

                if (hasLearntInSentenceWord)
                {
                    GameObject parent = CreateSentenceParent("Parent_Sentence_" + page.GetText());
                    // Each entry must hold a string "text" and a bool "isLearnt"; a missing key or
                    // wrong type throws into the catch and ends the whole list.
                    foreach (KeyValuePair<int, Dictionary<string, object>> item in page.TextToPlay)
                    {
                        string text = (string)item.Value["text"];

                        GameObject btn = ResourceLoader.instance.CreateGameObject_ScoreCard_WordInSentence();

                        btn.transform.SetParent(parent.transform, false);

                        if((bool)item.Value["isLearnt"])
                        {
                            // Unity rich text colours learnt words blue; only these buttons get a
                            // listener.
                            btn.GetComponentInChildren<Text>().text = "<color=blue>" + text.Trim() + "</color>";

                            // In C# 5 and later the foreach variable is fresh on each pass, so
                            // each button's lambda plays its own entry.
                            UnityEngine.Events.UnityAction callback = () => { StartCoroutine(SpeakAudio_Async(item.Value)); };

                            btn.GetComponent<UIButton>().SetListener(callback);
                        }
                        else
                        {
                            btn.GetComponentInChildren<Text>().text = text.Trim();
                        }
                    }
                }
            }
        }
        catch (System.Exception e)
        { DebugExtension.LogError("CANNOT SHOW THE SENTENCES OF " + bookcode + " :" + e.Message); }
    }

    /// <summary>
    /// Create the Row to hold the words for the sentence
    /// </summary>
    GameObject CreateSentenceParent(string _name)
    {
        GameObject parent = new GameObject(_name);
        parent.transform.SetParent(contentParent, false);

        FlowLayoutGroup flowLayoutGroup = parent.AddComponent<FlowLayoutGroup>();
        // FlowLayoutGroup wraps the word buttons onto new lines, keeping 10 units between them.
        flowLayoutGroup.Spacing = 10;

        UnityEngine.UI.ContentSizeFitter contentSizeFitter = parent.AddComponent<UnityEngine.UI.ContentSizeFitter>();
        contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.None;
        // Height follows the wrapped content while width is left to the parent, so long sentences
        // grow downward.
        contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

        return parent;
    }

    public IEnumerator SpeakAudio_Async(Dictionary<string, object> item)
    {
        // Waits until the recorded-audio coroutine finishes.
        yield return StartCoroutine(AudioManager.instance.SpeakUserRecordedAudio(item));
    }

    public void Hide()
    {
        ResourceLoader.instance.DestroyPopup(gameObject);
    }

    void OnDestroy()
    {
        // Drops the listener added in Show when the popup is destroyed.
        button_ClosePopup.onClick.RemoveAllListeners();
    }

    public void OnButtonClick_ClosePopup()
    {
        Hide();
        AudioManager.instance.StopSpeakingSentence();

		GameSupportManagers.instance.introManager.Show(false);
    }
}
