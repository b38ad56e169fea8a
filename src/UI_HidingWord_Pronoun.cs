/*
 * Maps a pronoun form code to a background sprite and drives two wing animators from the click and
 * movement callbacks of UI_HidingWord. Starting a move makes both wings flap, while ending or
 * stopping a move and clicking return them to idle. Each trigger method checks that both wing
 * animators are assigned. If either is missing, it logs an error naming the GameObject and leaves
 * both wings untouched.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_HidingWord_Pronoun : UI_HidingWord
{
    [Header("Animators")]
    public Animator animator_Wing_R;
    public Animator animator_Wing_L;

    [Header("Sprites Pronoun")]
    public Sprite Sprite_Pronoun_SUB;
    public Sprite Sprite_Pronoun_OBJ;
    public Sprite Sprite_Pronoun_POSnADJ;
    public Sprite Sprite_Pronoun_POS;
    public Sprite Sprite_Pronoun_REFL;
    public Sprite Sprite_Pronoun_FallBack;

    /// <summary>
    /// Only the five listed codes return a sprite. Any other code, a null string included, falls to
    /// default and returns null rather than the fallback field.
    /// </summary>
    public override Sprite GetPartOfSpeechBGImageSprite(string _wordForm)
    {
        switch (_wordForm)
        {
            case "SUB":
                return Sprite_Pronoun_SUB;

            case "OBJ":
                return Sprite_Pronoun_OBJ;

            // The code string is matched literally with "&", while the field name spells the same
            // form with "n".
            case "POS&ADJ":
                return Sprite_Pronoun_POSnADJ;

            case "POS":
                return Sprite_Pronoun_POS;

            case "REFL":
                return Sprite_Pronoun_REFL;

            default:
                return null;
        }
    }

    public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Base click handling runs first, then the wings are reset to idle.
        base.OnPointerClick(eventData);
        SetTrigger_Idle();
    }

    public override void OnMoveBegin(Vector2 direction)
    {
        // Zero x counts as the non-negative case. Both move triggers fire the same "Flap" on both
        // wings, so the branch changes only which override runs, not the animation.
        if (direction.x >= 0)
            SetTrigger_MoveLeft();
        else
            SetTrigger_MoveRight();
    }

    public override void OnMoveEnd()
    {
        SetTrigger_Idle();
    }

    public override void StopMovingAnimation()
    {
        SetTrigger_Idle();
    }

    public override void SetTrigger_Idle()
    {
        // Both wings are required: if just one is assigned, neither receives the trigger.
        if (animator_Wing_R != null && animator_Wing_L != null)
        {
            animator_Wing_R.SetTrigger("Idle");
            animator_Wing_L.SetTrigger("Idle");
        }
        else
            DebugExtension.LogError("Wing Animator is Null for :" + gameObject.name);
    }

    public override void SetTrigger_MoveRight()
    {
        if (animator_Wing_R != null && animator_Wing_L != null)
        {
            animator_Wing_R.SetTrigger("Flap");
            animator_Wing_L.SetTrigger("Flap");
        }
        else
            DebugExtension.LogError("Wing Animator is Null for :" + gameObject.name);
    }

    public override void SetTrigger_MoveLeft()
    {
        if (animator_Wing_R != null && animator_Wing_L != null)
        {
            animator_Wing_R.SetTrigger("Flap");
            animator_Wing_L.SetTrigger("Flap");
        }
        else
            DebugExtension.LogError("Wing Animator is Null for :" + gameObject.name);
    }
}
