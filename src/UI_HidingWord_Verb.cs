/*
 * Maps a verb form code to a background sprite and turns movement callbacks into run triggers on
 * the inherited myAnimator. Ending a move calls SetTrigger_Idle, which is not overridden here, so
 * the base class behaviour applies.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_HidingWord_Verb : UI_HidingWord
{
    [Header("Sprites Verb")]
    public Sprite Sprite_Verb_PRS;
    public Sprite Sprite_Verb_PAS;
    public Sprite Sprite_Verb_PTP;
    public Sprite Sprite_Verb_GER;
    public Sprite Sprite_Verb_3PSnPRS; //3rd person singular & present
    public Sprite Sprite_Verb_FallBack;


    /// <summary>
    /// A non-negative x, zero included, selects "Run_Left" via SetTrigger_MoveLeft, and a negative
    /// x selects "Run_Right".
    /// </summary>
    public override void OnMoveBegin(Vector2 direction)
    {
        if (direction.x >= 0)
            SetTrigger_MoveLeft();
        else
            SetTrigger_MoveRight();
    }

    public override void OnMoveEnd()
    {
        SetTrigger_Idle();
    }

    /// <summary>
    /// Five codes are matched literally, including "3PS&amp;PRS". Anything else, null included,
    /// returns null.
    /// </summary>
    public override Sprite GetPartOfSpeechBGImageSprite(string _wordForm)
    {
        switch (_wordForm)
        {
            case "PRS":
                return Sprite_Verb_PRS;

            case "PAS":
                return Sprite_Verb_PAS;

            case "PTP":
                return Sprite_Verb_PTP;

            case "GER":
                return Sprite_Verb_GER;

            case "3PS&PRS":
                return Sprite_Verb_3PSnPRS;

            default:
                return null;
        }
    }

    public override void SetTrigger_MoveRight()
    {
        // A missing animator is logged with the object name instead of throwing.
        if (myAnimator != null)
            myAnimator.SetTrigger("Run_Right");
        else
            DebugExtension.LogError("Animator is Null for :" + gameObject.name);
    }

    public override void SetTrigger_MoveLeft()
    {
        if (myAnimator != null)
            myAnimator.SetTrigger("Run_Left");
        else
            DebugExtension.LogError("Animator is Null for :" + gameObject.name);
    }
}
