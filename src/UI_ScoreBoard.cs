/*
 * The score board popup (Popup_ScoreBoard), opened from the library: the stories tab lists the
 * books on the left and shows the chosen story's scores on the right; the words tab lists the words
 * met (or all words) and shows them in a grid on the right. The LHS panels build their right-hand
 * panels under parent_RHS and keep them here.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameState.LearningModel;

public class UI_ScoreBoard : MonoBehaviour
{
	public Transform parent_RHS;
	[System.NonSerialized] public Popup_ScoreBoard_RHS_Stories popup_ScoreBoard_RHS_Stories;
	[System.NonSerialized] public Popup_ScoreBoard_RHS_Words popup_ScoreBoard_RHS_Words;

	[SerializeField] Popup_ScoreBoard_LHS_Stories lhs_Stories;
	[SerializeField] Popup_ScoreBoard_LHS_Words lhs_Words;
	[SerializeField] UIButton button_ShowStories;
	[SerializeField] UIButton button_ShowWords;
	[SerializeField] UIButton button_Close;

	bool hasSetUI_Words;

	public void Initialize(string bookcode)
	{
		button_ShowStories.SetListener(OnButtonClick_ShowStories);
		button_ShowWords.SetListener(OnButtonClick_ShowWords);
		button_Close.SetListener(OnButtonClick_Close);

		lhs_Words.gameObject.SetActive(false);
		lhs_Stories.SetUI(bookcode);
	}

	/// <summary>The words of the learning model in name order: all, or only those met so far.</summary>
	public List<LearningElementWord> GetLEWordList()
	{
		IEnumerable<LearningElementWord> words = GameInitManager.instance.stateManager.leData.GetLEWordDict().Values;
		if (!lhs_Words.showAllWords)
			words = words.Where(word => word.Exposures > 0);
		return words.OrderBy(word => word.Name).ToList();
	}

	public void ShowScoreOfWords()
	{
		DestroyRHS();
		lhs_Words.CreateAndShowRHS_LearningWords();
	}

	void OnButtonClick_ShowStories()
	{
		lhs_Words.gameObject.SetActive(false);
		lhs_Stories.gameObject.SetActive(true);
		DestroyRHS();
		if (lhs_Stories.currentShowingMbook != null)
			lhs_Stories.CreateAndShowRHS_StorySentences(lhs_Stories.currentShowingMbook);
	}

	void OnButtonClick_ShowWords()
	{
		lhs_Stories.gameObject.SetActive(false);
		lhs_Words.gameObject.SetActive(true);
		if (!hasSetUI_Words)
		{
			hasSetUI_Words = true;
			lhs_Words.SetUI();
		}
		ShowScoreOfWords();
	}

	void OnButtonClick_Close()
	{
		AudioManager.instance.ResumeBGMusic();
		ResourceLoader.instance.DestroyPopup(gameObject);
	}

	void DestroyRHS()
	{
		if (popup_ScoreBoard_RHS_Stories != null)
			Destroy(popup_ScoreBoard_RHS_Stories.gameObject);
		if (popup_ScoreBoard_RHS_Words != null)
			Destroy(popup_ScoreBoard_RHS_Words.gameObject);
	}
}
