/*
 * Shows a page's English sentence and, when Chinese is the default setting, its Chinese
 * translation, making each text a button that speaks its line through the audio manager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIPage_Sentence : UIPageContent
{
    public Text en_text;
    public Text zh_text;

    UIButton en_Button;
    UIButton zh_Button;

    private void Awake()
    {
        // Buttons are looked up on the text objects here, so SetSentence must run after Awake.
        en_Button = en_text.GetComponent<UIButton>();
        zh_Button = zh_text.GetComponent<UIButton>();
    }

    /// <summary>
    /// This overload only sets text and registers no speak listeners.
    /// </summary>
    public void SetSentence(string _en_text, string _zh_text)
    {
        en_text.text = _en_text;
        if (Settings.instance.IsDefaultChinese())
            zh_text.text = _zh_text;
        else
            zh_text.text = string.Empty;
    }

    public void SetSentence(MPage mPage, string resourcePath)
    {
        en_text.text = mPage.GetText();
        en_Button.SetListener(()=>{

            // The audio path is the resource folder, a slash and the page's relative audio path;
            // the coroutine runs on this component.
            StartCoroutine(AudioManager.instance.SpeakSentence_Async(resourcePath + "/" + mPage.GetAudioPath(), mPage.GetText(), Settings.instance.targetLanguage));

        });

        if (Settings.instance.IsDefaultChinese())
        {
            zh_text.text = mPage.zh_text;
            zh_Button.SetListener(() => {

                StartCoroutine(AudioManager.instance.SpeakSentence_Async(resourcePath + "/" + mPage.chinese_audio, mPage.zh_text, Language.Chinese));

            });
        }
        else
        {
            // Without Chinese as default the Chinese text is blanked and its button gets no
            // listener.
            zh_text.text = string.Empty;
        }
    }

    private void OnDestroy()
    {
        en_Button.RemoveAllListeners();
        zh_Button.RemoveAllListeners();
    }
}
