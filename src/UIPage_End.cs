/*
 * Fills the end-of-book layout with the book's English and Chinese titles and hands the Replay and
 * Share buttons to the caller's actions; both listeners are cleared when the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIPage_End : UIPageContent
{
    public Text text_Title_en;
    public Text text_Title_zh;
    public UIButton button_ReplayBook;
    public UIButton button_Share;
    
    public void Initialise(MBook mBook, UnityAction action_ButtonClick_Replay, UnityAction action_ButtonClick_Share)
    {
        text_Title_en.text = mBook.GetTitle();
        text_Title_zh.text = mBook.title_zh;

        button_ReplayBook.SetListener(() =>
        {
            action_ButtonClick_Replay();
        });

        button_Share.SetListener(() =>
        {
            action_ButtonClick_Share();
        });
    }

    private void OnDestroy()
    {
        button_ReplayBook.RemoveAllListeners();
        button_Share.RemoveAllListeners();
    }
}
