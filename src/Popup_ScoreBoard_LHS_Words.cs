/*
 * Fills the scoreboard's left-hand list of word buttons and switches it between all words and seen
 * words with two toggles. Each switch destroys the current buttons, rebuilds them from
 * scoreBoard.GetLEWordList and asks the scoreboard to refresh word scores.
 * CreateAndShowRHS_LearningWords adds the right-hand word panel and hands the scoreboard to its
 * grid.
 */
using frame8.ScrollRectItemsAdapter.GridExample;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Popup_ScoreBoard_LHS_Words : MonoBehaviour
{
    public bool showAllWords;

    [SerializeField] UI_ScoreBoard scoreBoard;
    [SerializeField] ToggleGroup toggleGroup_Buttons;
    [SerializeField] Toggle toggleButton_ShowAllWords;
    [SerializeField] Toggle toggleButton_ShowSeenWords;
    [SerializeField] Transform parent_WordButtons;
    [SerializeField] GameObject toClone_WordButton;
    List<GameObject> wordButtons = new List<GameObject>();
    
    private void Start()
    {
        // Both listeners ignore the new value, so any on or off change calls a handler, and the
        // guard on showAllWords decides whether to rebuild. Setting isOn below fires these
        // listeners whenever it changes a toggle's state.
        toggleButton_ShowAllWords.onValueChanged.AddListener((value) => OnButtonClick_ShowAllWords());
        toggleButton_ShowSeenWords.onValueChanged.AddListener((value) => OnButtonClick_ShowSeenWords());
        toggleButton_ShowAllWords.isOn = showAllWords;
        toggleButton_ShowSeenWords.isOn = !showAllWords;
    }

    public void SetUI()
    {
        List<GameState.LearningModel.LearningElementWord> learningElementWords = scoreBoard.GetLEWordList();
        // Only the first word created triggers the score display, and an empty word list creates
        // no buttons.
        bool showWordScoreOnceFlag = true;
        foreach (GameState.LearningModel.LearningElementWord item in learningElementWords)
        {
            GameObject clone = GameObject.Instantiate(toClone_WordButton);
            UIButton wordButton = clone.GetComponent<UIButton>();

            clone.name = "Button_ShowScore_OfWord_" + item.Name;
            clone.transform.SetParent(parent_WordButtons, false);
            clone.GetComponentInChildren<Text>().text = item.Name;
            wordButton.SetListener(() => OnButtonClick_ShowWordScore(0));

            //Show Score of first word if needed
            if (showWordScoreOnceFlag)
            {
                showWordScoreOnceFlag = false;
                OnButtonClick_ShowWordScore(0);
            }
            wordButtons.Add(clone);
        }
    }

    public void CreateAndShowRHS_LearningWords()
    {
        GameObject clone = ResourceLoader.instance.CreatePopup_ScoreBoard_RHS_PerWord();
        clone.transform.SetParent(scoreBoard.parent_RHS, false);
        scoreBoard.popup_ScoreBoard_RHS_Words = clone.GetComponent<Popup_ScoreBoard_RHS_Words>();

        GridExample gridExample = scoreBoard.popup_ScoreBoard_RHS_Words.GetComponent<GridExample>();
        gridExample.Initialize(scoreBoard);
    }

    void ClearChildren_WordButtons()
    {
        foreach (GameObject item in wordButtons)
        {
            Destroy(item);
        }
        // Clearing the list as well keeps the next SetUI from tracking destroyed buttons.
        wordButtons.Clear();
    }

    void OnButtonClick_ShowAllWords()
    {
        // This runs only when the mode actually changes, so a repeat toggle event does not rebuild
        // the list twice.
        if (showAllWords == false)
        {
            showAllWords = true;
            ClearChildren_WordButtons();
            SetUI();
            scoreBoard.ShowScoreOfWords();
        }
    }

    void OnButtonClick_ShowSeenWords()
    {
        if (showAllWords == true)
        {
            showAllWords = false;
            ClearChildren_WordButtons();
            SetUI();
            scoreBoard.ShowScoreOfWords();
        }
    }

    void OnButtonClick_ShowWordScore(float scrollToValue)
    {
    }   
}
