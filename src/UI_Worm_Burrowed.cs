/*
 * Drives a worm character's Animator through named triggers and bools, and turns its
 * animation-event methods into sound effects and callbacks. Other code registers one callback per
 * event through the SetListener methods, then fires triggers such as come-out-of-burrow or
 * hide-in-burrow. The event methods play AudioManager sounds and call the stored callback if one
 * is set. Both idle triggers clear CanEatWord and IsCorrectWord first, so a return to idle never
 * keeps an eating state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_Worm_Burrowed : UI_Worm
{
    #region Input
    /// <summary>
    /// Plain delegate fields: each SetListener call overwrites the previous handler rather than
    /// adding one, so only the last registered handler runs.
    /// </summary>
    public System.Action listener_OnBeginBitingWord;
    public System.Action listener_OnEndEatingWord;
    #endregion

    #region Outputs
    public System.Action listener_HasCompletedEatAnimation;
    public System.Action listener_HasCompletedSpitAnimation;
    public System.Action listener_HasCompletedHideInBurrowAnimation;

    public void SetListener_OnBeginBitingWord(System.Action listener){listener_OnBeginBitingWord = listener;}
    public void SetListener_OnEndEatingWord(System.Action listener){listener_OnEndEatingWord = listener;}
    public void SetListener_OnHasCompletedEatAnimation(System.Action listener){listener_HasCompletedEatAnimation = listener;}
    public void SetListener_OnHasCompletedSpitAnimation(System.Action listener){listener_HasCompletedSpitAnimation = listener;}
    public void SetListener_OnHasCompletedHideInBurrowAnimation(System.Action listener){listener_HasCompletedHideInBurrowAnimation = listener;}
    #endregion

    [Header("Assign in Inspector")]
    public Transform trans_SpitWordPos;

    /// <summary>
    /// These names must match parameters defined on the Animator controller for the SetTrigger and
    /// SetBool calls to have any effect.
    /// </summary>
    public const string EAT = "Eat";
    public const string SPIT = "Spit";

    const string IDLE = "Idle";
    public const string COME_OUT_BEFORE_CAMERA = "ComeOutBeforeCamera";
    public const string LOOK_AROUND = "LookAround";
    public const string BURROW_INTO_GROUND = "BurrowIntoGround";
    public const string IDLE_LOOK_AT_USER = "Idle_LookAtUser";
    const string LOOK_AT_USER_AND_SPEAK = "LookAtUserAndSpeak";
    public const string COME_OUT_OF_BURROW = "ComeOutOfBurrow";
    public const string HIDE_IN_BURROW = "HideInBurrow";
    public const string FADE_OFF_BURROW = "FadeOffBurrow";

    public const string CAN_EAT_WORD = "CanEatWord";
    public const string IS_CORRECT_WORD = "IsCorrectWord";
    public const string IS_SHOWING_INTRO = "IsShowingIntro";

    /// <summary>
    /// Coroutine: it sets the speaking pose, waits until the audio coroutine finishes, then
    /// switches to looking-at-user idle. It must be started with StartCoroutine, and if the object
    /// is deactivated midway, the idle trigger is never reached.
    /// </summary>
    public IEnumerator Speak_LookingAtCamera_WhereAreTheWords()
    {
        SetTrigger_LookAtUserAndSpeak();
        yield return StartCoroutine(AudioManager.instance.PlayAudioAsync_Worm_WhereAreTheWords());
        SetTrigger_Idle_LookAtUser();
    }

    /// <summary>
    /// Empty override: a speak request sets no trigger here, whereas stop-speak still moves to
    /// looking-at-user idle.
    /// </summary>
    public override void SetTrigger_Speak()
    {
    }

    public override void SetTrigger_StopSpeak()
    {
        SetTrigger_Idle_LookAtUser();
    }

    public override void SetTrigger_Idle()
    {
        SetBool_CanEatWord(false);
        SetBool_IsCorrectWord(false);
        animator.SetTrigger(IDLE);
    }

    public void SetTrigger_Idle_LookAtUser()
    {
        SetBool_CanEatWord(false);
        SetBool_IsCorrectWord(false);
        animator.SetTrigger(IDLE_LOOK_AT_USER);
    }

    public void SetTrigger_ComeOutOfBeforeCamera(bool isShowingIntro)
    {
        // The intro flag is written in the same call as the trigger, so the controller can read it
        // during the come-out animation.
        animator.SetBool(IS_SHOWING_INTRO, isShowingIntro);
        animator.SetTrigger(COME_OUT_BEFORE_CAMERA);
    }

    public void SetTrigger_LookAtUserAndSpeak()
    {
        animator.SetTrigger(LOOK_AT_USER_AND_SPEAK);
    }

    public void SetTrigger_BurrowIntoGround()
    {
        animator.SetTrigger(BURROW_INTO_GROUND);
    }

    /// <summary>
    /// Despite the method name, it fires only COME_OUT_OF_BURROW. Any eating that follows depends
    /// on the controller's own transitions.
    /// </summary>
    public void SetTrigger_ComeOutOfBurrowAndEatWord()
    {
        animator.SetTrigger(COME_OUT_OF_BURROW);
    }

    public void SetTrigger_HideInBurrow()
    {
        animator.SetTrigger(HIDE_IN_BURROW);
    }

    public void SetTrigger_FadeOffBurrow()
    {
        animator.SetTrigger(FADE_OFF_BURROW);
    }

    public void SetBool_CanEatWord(bool state)
    {
        animator.SetBool(CAN_EAT_WORD, state);
    }

    public void SetBool_IsCorrectWord(bool state)
    {
        animator.SetBool(IS_CORRECT_WORD, state);
    }

    #region Animation Event - ComeOutOfBeforeCamera
    public void OnBeginComingOutFromGround()
    {
        AudioManager.instance.PlaySFX_Hns_Worm_AppearFromGround();
    }
    #endregion

    #region Animation Event - ComeOutOfBurrow
    /// <summary>
    /// Plays the eating sound first, then notifies the listener. The null check makes the call a
    /// no-op for the callback when nothing is registered.
    /// </summary>
    public override void OnBeginBitingWord()
    {
        AudioManager.instance.PlaySFX_Hns_Worm_EatingWord();

        if (listener_OnBeginBitingWord != null)
            listener_OnBeginBitingWord();
    }

    public override void OnEndEatingWord()
    {
        if (listener_OnEndEatingWord != null)
            listener_OnEndEatingWord();
    }

    public void OnBeginLickingLips()
    {
        AudioManager.instance.PlaySFX_Hns_Worm_LickingLips();
    }

    public void OnBeginBurping()
    {
        AudioManager.instance.PlaySFX_Hns_Worm_Burp();
    }

    public void OnBeginSpittingWord()
    {
        AudioManager.instance.PlaySFX_Hns_Worm_Vomit();
    }

    /// <summary>
    /// Forwards to OnHasCompletedSpitAnimation, so ending the spit and completing it reach the same
    /// listener.
    /// </summary>
    public void OnEndSpittingWord()
    {
        OnHasCompletedSpitAnimation();
    }

    public void OnHasCompletedEatAnimation()
    {
        if (listener_HasCompletedEatAnimation != null)
            listener_HasCompletedEatAnimation();
    }

    #endregion

    #region Animation Event - LookingAround
    /// <summary>
    /// Each completion method invokes its listener only when one is set, and otherwise does
    /// nothing.
    /// </summary>
    public void OnHasCompletedSpitAnimation()
    {
        if (listener_HasCompletedSpitAnimation != null)
            listener_HasCompletedSpitAnimation();
    }

    public void OnHasCompletedHideInBurrowAnimation()
    {
        if (listener_HasCompletedHideInBurrowAnimation != null)
            listener_HasCompletedHideInBurrowAnimation();
    }
    #endregion
}
