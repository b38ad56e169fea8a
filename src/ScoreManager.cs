/*
 * Keeps the player's running score, shows it in a text label, and spawns floating popups whose
 * amounts join the total only after their animation ends. For a spoken word, GetScores splits the
 * award into a base part per word and, above an accuracy threshold, a bonus. The accuracy overload
 * starts one popup per part, 0.8 s apart, and prefixes each part after the first with "+". Every
 * label refresh waits for the score animator's Update clip, then reports the book code and new
 * total as a ScoreUpdated event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Parse;
using UnityEngine.Networking;
using SmartLocalization;

public class ScoreManager : MonoBehaviour
{
    public Transform parent_ScoreDisplay;

    public const int ScorePerWord = 100;

    public const int BadgeScore = 100;
    public const int StarScore = 25;

	/// <summary>
	/// AccurateWord is matched with ==, the other two thresholds with strict &gt;, so exactly 0.75
	/// earns no bonus and exactly 0.9 earns only the half score.
	/// </summary>
	public const double AccurateWord = 1.0;
	public const double HighlyAccurateWord = 0.9;
	public const double AvgAccurateWord = 0.75;

	private int accumulatedScore;

    [SerializeField]
    private Animator animator_Score;

    [SerializeField]
    private Text scoreText;


//---------------------------------------------------------------------------------
//-------------------Play Animation------------------------------------------------
//---------------------------------------------------------------------------------
    public void ShowScoreDisplay()
    {
        parent_ScoreDisplay.gameObject.SetActive(true);
    }
    public void HideScoreDisplay()
    {
        parent_ScoreDisplay.gameObject.SetActive(false);
    }

    /// <summary>
    /// Replaces the total rather than adding to it, then refreshes the label through the same
    /// animated path, so a ScoreUpdated event is raised here too.
    /// </summary>
    public void SetAccumulatedScore(int score)
    {
        accumulatedScore = score;
        StartCoroutine(UpdateScoreUI_Async());
    }
    
    public IEnumerator PlayAnimation_ScorePopup(Vector2 positionToClone, double speechAccuracy, int factor = 1)
    {
        Debug.Log("PlayAnimation_ScorePopup");

        bool isBonusScore = false;
        List<int> scores = GetScores(speechAccuracy, factor);
        foreach(int score in scores)
        {
            // Not awaited, so the next popup can appear while this one still animates; only the
            // first part is shown without "+".
            StartCoroutine(PlayAnimation_ScorePopup(positionToClone, score, isBonusScore));

            yield return new WaitForSeconds(0.8f);

            isBonusScore = true;
        }
    }

    /// <summary>
    /// A call with an int score binds here rather than to the double overload, since int is an
    /// exact match. The score is added only after the popup clip plus 0.2 s, and the popup is
    /// destroyed once the label refresh has finished.
    /// </summary>
    public IEnumerator PlayAnimation_ScorePopup(Vector2 positionToClone, int score, bool isBonus = false)
    {
        Debug.Log("PlayAnimation_ScorePopup , pos: " + positionToClone);

        GameObject scorePopupGo = ResourceLoader.instance.CreatePopup_Score();
        Transform scorePopupTrans = scorePopupGo.transform;
        UI_ScorePopup uiScorePopup = scorePopupTrans.GetComponent<UI_ScorePopup>();

        string scoreText = (isBonus ? "+" : string.Empty) + score;
        uiScorePopup.ShowScore(scoreText);

        scorePopupTrans.SetParent(transform, false);
        scorePopupTrans.position = positionToClone;
        float waitTime = AnimatorUtils.GetAnimationClipLength(uiScorePopup.myAnimator, "Play");
        yield return new WaitForSeconds(waitTime + 0.2f);

        yield return StartCoroutine(UpdateAccumulatedScore_Async(score));

        ResourceLoader.instance.DestroyPopup(scorePopupGo);
    }

    /// <summary>
    /// For "big red dog" with factor 2 and accuracy 0.95, the base is (100 * 3) / 2 = 150. Since
    /// 0.95 &gt; 0.75, the bonus is 100 * 3 = 300, giving [150, 300]. Integer division truncates,
    /// and the word count is the number of pieces between single spaces.
    /// </summary>
    private List<int> GetScores(double speechAccuracy, int factor)
    {
        List<int> scores = new List<int>();

        int numOfWords = MiniGameManager.instance.currentUiword.mWord.wordName.Split(' ').Length;
        scores.Add((ScorePerWord * numOfWords) / factor);

        if (speechAccuracy > AvgAccurateWord)
        {
            int accuracy = GetAccuracyScore(speechAccuracy);
            scores.Add(accuracy * numOfWords);
        }

        return scores;
    }

    private IEnumerator UpdateAccumulatedScore_Async(int score)
    {
        accumulatedScore += score;
        
        yield return StartCoroutine(UpdateScoreUI_Async());
    }

    private IEnumerator UpdateScoreUI_Async()
    {
        animator_Score.SetTrigger("Update");

        float waitTime = AnimatorUtils.GetAnimationClipLength(animator_Score, "Update");
        yield return new WaitForSeconds(waitTime);

        scoreText.text = accumulatedScore.ToString();

        List<object> eventParams = new List<object>();
        eventParams.Add(GameSupportManagers.instance.Bookcode);
        eventParams.Add(accumulatedScore);
        GameInitManager.instance.stateManager.HandleEvent(GameState.TriggerEvent.ScoreUpdated, eventParams);
    }

    public int GetAccuracyScore(double speechAccuracy)
    {
        if (speechAccuracy == AccurateWord)
        {
            return ScorePerWord;
        }

        if (speechAccuracy > HighlyAccurateWord)
        {
            return ScorePerWord;
        }

        return ScorePerWord / 2;
    }

    public int GetAccumulatedScore()
    {
        return accumulatedScore;
    }
}
