/*
 * Binds the title layout's buttons: Play runs the play action and then the close action, Read runs
 * only the read action, and both listeners are cleared on destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIPage_Title : UIPageContent
{
    public Text text_Title_en;
    public Text text_Title_zh;
    public UIButton button_Play;
    public UIButton button_Read;

    public void Initialize(UnityAction action_ButtonClick_Close, UnityAction action_ButtonClick_Play, UnityAction action_buttonClick_Read)
    {
        button_Play.SetListener(() =>
        {
            action_ButtonClick_Play();
            action_ButtonClick_Close();
        });

        button_Read.SetListener(() =>
        {
            action_buttonClick_Read();
        });
    }

    private void OnDestroy()
    {
        button_Play.RemoveAllListeners();
        button_Read.RemoveAllListeners();
    }
}
