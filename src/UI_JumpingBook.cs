/*
 * Tints a jumping book's cover and exposes the Jump_Begin, Jump_Loop, Jump_End and Idle animator
 * triggers as separate calls. It also returns the Jump_End clip length so a caller can wait for
 * the landing to finish.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_JumpingBook : MonoBehaviour
{
    [SerializeField]
    Animator myAnimator;
    [SerializeField]
    Image image_BookCover;

    public void SetUI(Color color)
    {
        image_BookCover.color = color;
    }

    public void SetTrigger_JumpBegin()
    {
        myAnimator.SetTrigger("Jump_Begin");
    }

    public void SetTrigger_JumpLoop()
    {
        myAnimator.SetTrigger("Jump_Loop");
    }

    public void SetTrigger_JumpEnd()
    {
        myAnimator.SetTrigger("Jump_End");
    }

    public void SetTrigger_Idle()
    {
        myAnimator.SetTrigger("Idle");
    }

    public float GetClipLength_JumpEnd()
    {
        return AnimatorUtils.GetAnimationClipLength(myAnimator, "Jump_End");
    }
}
