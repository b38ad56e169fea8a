/*
 * Builds the scoreboard's left-hand list of story buttons and, for the selected story, the
 * right-hand panel of its sentences. SetUI orders the book codes and creates one toggle button per
 * book that loads, wiring each button to show that book's panel. CreateAndShowRHS_StorySentences
 * replaces whatever panel scoreBoard holds, so only one story panel exists at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Popup_ScoreBoard_LHS_Stories : MonoBehaviour
{
    [SerializeField] UI_ScoreBoard scoreBoard;
    [SerializeField] ToggleGroup togglrGroup_ToggleButtons;
    [SerializeField] Transform parent_StoryButtons;
    [SerializeField] GameObject toClone_StoryButton;
    
    [SerializeField] Color color_Button_IsOn;
    [SerializeField] Color color_Button_IsOff;

    public MBook currentShowingMbook;

    List<UIToggleButton> storyButtons = new List<UIToggleButton>();

    public void SetUI(string bookcode)
    {
        storyButtons.Clear();

        List<string> allBookcodes = StoryResourceHandler.instance.GetAllBookCodesIfContentExist();

        Dictionary<string, object> completedBooks = GameInitManager.instance.stateManager.appStateController.GetCompletedBooks();
        List<string> completedBookcodes = new List<string>(completedBooks.Keys);
        List<string> recentlyPlayedBookcodes = GameInitManager.instance.stateManager.appStateController.GetRecentlyReadBookList();
        // The order is recently read books first, then completed ones not recently read, then the
        // rest. Example: all [A,B,C,D], completed [B,D] and recent [D,C] give a merged list
        // [D,C,B] and a final order [D,C,B,A]. Recent or completed codes not in the content list
        // are still added.
        foreach (string item in recentlyPlayedBookcodes)
        {
            if (completedBookcodes.Contains(item))
            {
                completedBookcodes.Remove(item);
            }
        }
        completedBookcodes.InsertRange(0, recentlyPlayedBookcodes);

        foreach (string item in completedBookcodes)
        {
            if (allBookcodes.Contains(item))
            {
                allBookcodes.Remove(item);
            }
        }
        allBookcodes.InsertRange(0, completedBookcodes);
        
        foreach (string item in allBookcodes)
        {
            bool isPlayedBook = completedBookcodes.Contains(item);
            MBook mBook = AppUtils.GetMBook(item);
            // Any code whose MBook comes back null is logged and gets no button.
            if (mBook != null)
            {
                GameObject clone = GameObject.Instantiate(toClone_StoryButton);
                UIToggleButton storyButton = clone.GetComponent<UIToggleButton>();

                clone.name = "Button_ShowScore_OfStory_" + item;
                clone.transform.SetParent(parent_StoryButtons, false);
                storyButton.myText.text = mBook.GetTitle();

                storyButton.group = togglrGroup_ToggleButtons;
                storyButtons.Add(storyButton);
                // mBook and storyButton are declared inside the loop, so each listener captures
                // its own book and button.
                UnityAction onClick = () => OnButtonClick_ShowStoryScore(mBook);
                UnityAction onToggleOn = () => storyButton.myText.color = color_Button_IsOn;
                UnityAction onToggleOff = () => storyButton.myText.color = color_Button_IsOff;
                storyButton.SetListener(onClick, onToggleOn, onToggleOff);

                // The button for the requested bookcode starts selected, and its panel is built at
                // once.
                if (item.Equals(bookcode))
                {
                    HighlightButton(storyButton);
                    OnButtonClick_ShowStoryScore(mBook);
                }
            }
            else
            {
                DebugExtension.LogError("MBOOK IS NULL of bookcode :" + item);
            }
        }
        // With an empty bookcode the first button is only switched on; its panel is not built
        // here.
        if (bookcode.Length == 0 && storyButtons.Count > 0)
        {
            HighlightButton(storyButtons[0]);
        }
    }

    void HighlightButton(UIToggleButton toggleButton)
    {
        toggleButton.isOn = true;
    }

    void OnButtonClick_ShowStoryScore(MBook _mBook)
    {
        // A repeat click on the story already shown does nothing, so the panel is not rebuilt and
        // no second "Scorecard Shown" event is sent.
        if (currentShowingMbook == _mBook)
        {
            return;
        }

        CreateAndShowRHS_StorySentences(_mBook);

        var fSEventManager = FSEventManager.Instance;
        string eventName = "Scorecard Shown";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("source", "book_list");
        eventData.Add("bookName", _mBook.bookcode);
        fSEventManager.SendEvent(eventName, eventData);
    }

    public void CreateAndShowRHS_StorySentences(MBook _mBook)
    {
        if (scoreBoard.popup_ScoreBoard_RHS_Stories != null)
        {
            Destroy(scoreBoard.popup_ScoreBoard_RHS_Stories.gameObject);
        }

        currentShowingMbook = _mBook;
        // currentShowingMbook is set even for null, and the old panel is already destroyed, so a
        // null book leaves the right side empty.
        if (_mBook != null)
        {
            GameObject clone = ResourceLoader.instance.CreatePopup_ScoreBoard_RHS_PerStory();
            clone.transform.SetParent(scoreBoard.parent_RHS, false);
            scoreBoard.popup_ScoreBoard_RHS_Stories = clone.GetComponent<Popup_ScoreBoard_RHS_Stories>();
            scoreBoard.popup_ScoreBoard_RHS_Stories.SetUI(_mBook);
        }
        else
        {
            DebugExtension.LogError("MBOOK IS NULL");
        }
    }
}
