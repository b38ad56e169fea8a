/*
 * Sets the popup label and plays the score sound, while ScoreManager reads myAnimator for the Play
 * clip length.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ScorePopup : MonoBehaviour
{
    
    [SerializeField]
    UnityEngine.UI.Text text_Score;

    public Animator myAnimator;

    public void ShowScore(string score)
    {
        text_Score.text = score;
		AudioManager.instance.PlaySFX_Score();
    }
}
