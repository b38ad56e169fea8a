/*
 * Tints a falling book's cover image and exposes its animator triggers Fall_Begin, Fall_Loop,
 * Fall_End and Idle as separate calls, with callers deciding order and timing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_FallingBook : MonoBehaviour
{
    [SerializeField]
    Animator myAnimator;
    [SerializeField]
    Image image_BookCover;

    public void SetUI(Color color)
    {
        image_BookCover.color = color;
    }

    public void SetTrigger_FallBegin()
    {
        myAnimator.SetTrigger("Fall_Begin");
    }

    public void SetTrigger_FallLoop()
    {
        myAnimator.SetTrigger("Fall_Loop");
    }

    public void SetTrigger_FallEnd()
    {
        myAnimator.SetTrigger("Fall_End");
    }

    public void SetTrigger_Idle()
    {
        myAnimator.SetTrigger("Idle");
    }
}
