/*
 * Acts as a word character for the running mini-game, built on UI_Word. SetUI adds resetting the
 * mouth and placing the phoneme button by text length. Body animations are mirrored onto an
 * optional shadow animator, speech is wrapped in mouth Speak and Idle triggers, and clicks go to
 * MiniGameManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class UI_RunningWord : UI_Word
{
    //Animator
    public Animator animator;
    [SerializeField]
    Animator animator_Shadow;
    [SerializeField]
    Animator animator_Mouth;
    
	public GameObject button_PlayPhoneme;

    /// <summary>
    /// Falls back to the Animator on this object when none is assigned.
    /// </summary>
    public override void AwakeCall() {
        if(animator == null)
        {
            animator = transform.GetComponent<Animator>();
        }
    }

    public override void SetUI(Word word, string code, string sentence)
    {
        base.SetUI(word, code, sentence);

        StopSpeakAnimation();

        AdjustPhonemeButtonPos(wordNameText);
    }

    /// <summary>
    /// Longer text pushes the button left: over 11 characters gives x = 10, 6 to 11 gives 35, and 5
    /// or fewer gives 90, with y kept. "elephant" (8 characters) gets 35, and spaces count toward
    /// the length.
    /// </summary>
    public void AdjustPhonemeButtonPos(Text mesh)
    {
        int count = mesh.text.Length;

        RectTransform rectTransform_Phoneme = button_PlayPhoneme != null ? button_PlayPhoneme.GetComponent<RectTransform>() : null;

        if(button_PlayPhoneme != null)
        {
            if(count > 11)
            {
                rectTransform_Phoneme.anchoredPosition = new Vector2(10f, rectTransform_Phoneme.anchoredPosition.y);
            }
            else if(count > 5)
            {
                rectTransform_Phoneme.anchoredPosition = new Vector2(35f, rectTransform_Phoneme.anchoredPosition.y);
            }
			else
            {
                rectTransform_Phoneme.anchoredPosition = new Vector2(90f, rectTransform_Phoneme.anchoredPosition.y);
            }
        }
    }
        
    #region Animations

	public override IEnumerator Speak_Async(Action onFinished = null, bool isSqueaky = false)
	{
        this.PlaySpeakAnimation();
		yield return base.Speak_Async(onFinished, isSqueaky);
        this.StopSpeakAnimation();
	}

    /// <summary>
    /// Starts Run at a random normalized time between 0.01 and 0.99 on layer 0. The shadow gets the
    /// same offset so body and shadow stay aligned, and PlayRunAnimation does the same.
    /// </summary>
    public void RandomizeRunAnimation()
    {
        float startTime = UnityEngine.Random.Range(0.01f, 0.99f);
        animator.Play("Run", 0, startTime);

        if (animator_Shadow != null)
        {
            animator_Shadow.Play("Run", 0, startTime);
        }
    }

    public void PlayIdleAnimation()
    {
        animator.Play("Idle" , 0, 0.0f);

        if (animator_Shadow != null)
        {
            this.animator_Shadow.Play("Idle", 0, 0.0f);
        }
    }

    public void PlayRunAnimation()
    {
        float startTime = UnityEngine.Random.Range(0.01f, 0.99f);
        animator.Play("Run", 0, startTime);

        if (animator_Shadow != null)
        {
            animator_Shadow.Play("Run", 0, startTime);
        }
    }

	/// <summary>
	/// Plays the jump sound, then Jump from its start on both body and shadow.
	/// </summary>
	public void PlayJumpAnimation()
    {
        AudioManager.instance.Play_TileJump();
        animator.Play("Jump", 0, 0.0f);

        if (animator_Shadow != null)
        {
            animator_Shadow.Play("Jump", 0, 0.0f);
        }
    }

	public void PlaySpeakAnimation()
    {
        animator_Mouth.SetTrigger("Speak");
    }

	public void StopSpeakAnimation()
    {
        animator_Mouth.SetTrigger("Idle");
    }

    public void OnClick()
    {
        // The coroutine runs on this object, so Unity stops it if this word is disabled or
        // destroyed.
        StartCoroutine(MiniGameManager.instance.OnUIWordClick(this));
    }

    public void OnPlayPhonemeButtonClick()
    {
        MiniGameManager.instance.OnPlayPhonemeButtonClick();
    }

	public void AnimEvent_OnJumpBegin()
	{
	}

	public void AnimEvent_OnJumpEnd()
	{

	}

    #endregion Animations
}
