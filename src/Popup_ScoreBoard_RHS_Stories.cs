/*
 * The right-hand panel of the score board for one story (prefab Popup_ScoreBoard_RHS_PerStory):
 * a row per sentence of the book holding a score card per learning element found in it (the words
 * and the sentence itself) with its best score; a card with a recording plays it when tapped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameState.LearningModel;

public class Popup_ScoreBoard_RHS_Stories : MonoBehaviour
{
	[SerializeField] Text text_Title;
	[SerializeField] Transform parent_Sentences;

	public void SetUI(MBook mBook)
	{
		text_Title.text = mBook.GetTitle();

		LearningElementStory story;
		if (!GameInitManager.instance.stateManager.leData.GetLEStoryDict().TryGetValue(mBook.bookcode, out story))
			return;

		foreach (KeyValuePair<string, List<LearningElement>> sentence in story.Sentences)
		{
			GameObject row = new GameObject("Sentence_" + sentence.Key);
			row.transform.SetParent(parent_Sentences, false);
			row.AddComponent<FlowLayoutGroup>().Spacing = 10;

			foreach (LearningElement le in sentence.Value)
				CreateScoreCard(le, row.transform);
		}
	}

	void CreateScoreCard(LearningElement le, Transform parent)
	{
		GameObject card = ResourceLoader.instance.CreateGameObject_ScoreCard_WordInSentence();
		card.transform.SetParent(parent, false);
		card.GetComponentInChildren<Text>().text = le.Name + " " + le.BestScore + "%";

		if (le.BestScore > 0)
		{
			Dictionary<string, object> recording = new Dictionary<string, object>()
			{
				{ "isLearnt", true }, { "audio", le.BestAudio }, { "startTime", le.StartTime }, { "duration", le.Duration }
			};
			card.GetComponent<UIButton>().SetListener(() => StartCoroutine(AudioManager.instance.SpeakUserRecordedAudio(recording)));
		}
	}
}
