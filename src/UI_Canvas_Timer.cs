/*
 * Runs a round timer: Update advances elapsed time each frame unless it is paused or not running,
 * and fills a progress bar. Past a warning point it blends the bar toward a warning color and
 * starts a looped warning sound and warning animation once per run. An expiring timer invokes the
 * registered listener when elapsed time reaches its limit, while a non-expiring one keeps
 * counting. StartTimer always resets state first, and HideTimer_Async ends a round, optionally
 * detaching an explosion or confetti effect before moving the timer off-screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class UI_Canvas_Timer : MonoBehaviour
{
    public delegate void TimerRanOutListener();

    [SerializeField]
	Image bgProgressBar;

	public float timeLimit = 0f;
	public float time = 0f;

	/// <summary>
	/// Elapsed seconds after which the warning starts: limit times normalizedWarningTime, rounded
	/// up. A 10 s limit with 0.6 gives 6; a 7 s limit gives ceil(4.2) = 5.
	/// </summary>
	float dangerTimeZone;

	[SerializeField]
	[Range(0,1)]
	float normalizedWarningTime = 0.6f;
	
	[SerializeField]
	bool test_RunTimer;
	bool canRunTimer;
	bool isPaused;

	bool isPlayingAudio;

	bool showUI;

    //Animator
    public Animator animator_Timer;
    public Animator animator_Explosion;
    public Animator animator_Confetti;

	//Sound
	public AudioSource audioSource;
    [SerializeField]
    AudioClip audioClip_Warning;
    [SerializeField]
    AudioClip audioClip_Explode;
    
	//Colors
	[SerializeField]
	Color normalColor;
	[SerializeField]
	Color warningColor;

	//Confetti
	[SerializeField]
	Image image_CorrectAnswer;

	[SerializeField]
	Sprite sprite_CorrectAnswer_Partial;
	[SerializeField]
	Sprite sprite_CorrectAnswer_Complete;

	float colorChangeTime = 0f;
	Coroutine coroutine_WarningSound;

	public Transform parentGameManager;
	TimerRanOutListener timerRanOutListener;
	bool isExpiringTimer = true;

    public void SetTimerRanOutListener(TimerRanOutListener listener)
    {
        this.timerRanOutListener = listener;
    }

    /// <summary>
    /// Only stops the timer when a listener is set; without one, RunTimer keeps reaching this every
    /// frame after the limit.
    /// </summary>
    public void OnTimerRanOut()
    {
        if(timerRanOutListener != null)
        {
            canRunTimer = false;
            timerRanOutListener.Invoke();
        }
    }

    /// <summary>
    /// Falls back to components when the inspector fields are empty; GetComponentInChildren also
    /// checks this object itself.
    /// </summary>
    void Awake()
    {
        if(audioSource == null)
        {
            audioSource = gameObject.GetComponent<AudioSource>();
        }

        if(animator_Timer == null)
        {
            animator_Timer = transform.GetComponentInChildren<Animator>();
        }
    }

	void Update()
	{
        if(!isPaused && canRunTimer)
        {
            RunTimer();
        }
	}

	public void Pause(bool flag)
    {
        this.isPaused = flag;
    }

    public void StartTimer(float _limit, Vector2 position, bool showTimer = true, bool _isExpiringTimer = true)
    {
		ResetTimer();

        this.showUI = showTimer;

		timeLimit = _limit;
		dangerTimeZone = Mathf.CeilToInt(timeLimit * normalizedWarningTime);

		this.isExpiringTimer = _isExpiringTimer;

        if (showUI)
        {
            this.ShowTimer(position);
        }
        else
        {
            // With showAnimation false the coroutine has no yield, so it finishes at once,
            // including setting canRunTimer false. canRunTimer is assigned after this, so a hidden
            // timer still runs.
            StartCoroutine(HideTimer_Async(false));
        }

        if (this.isExpiringTimer)
        {
            // An expiring timer with a limit of zero or less never starts; a non-expiring one
            // starts whatever the limit.
            canRunTimer = (this.timeLimit > 0f) ? true : false;
        }else{
            canRunTimer = true;
        }
    }

	void RunTimer()
	{
		time += Time.deltaTime;

        if (showUI)
        {
            bgProgressBar.fillAmount = time / timeLimit;

            // Warning color, sound and animation happen only while the UI is shown. With limit 10,
            // warning point 6 and time 8, the blend is (8 - 6) / (10 - 6) = 0.5, halfway between
            // the two colors.
            if (time > dangerTimeZone)
            {
                colorChangeTime = (time - dangerTimeZone) / (timeLimit - dangerTimeZone);

                if (colorChangeTime > 1)
                {
                    colorChangeTime = 1;
                }

                bgProgressBar.color = Color.Lerp(normalColor, warningColor, colorChangeTime);

                if (!isPlayingAudio)
                {
                    isPlayingAudio = true;
                    PlayWarningSound();
                    PlayWarningAnim();
                }
            }
        }

        // Expiry is checked whether or not the UI is shown.
        if (isExpiringTimer && (time >= timeLimit))
        {
            OnTimerRanOut();
        }
	}

	public void StopTimer()
	{
		canRunTimer = false;
	}

	public void ResetTimer()
	{
		canRunTimer = false;
		isPaused = false;
		isPlayingAudio = false;

		this.showUI = false;

		time = 0f;
		colorChangeTime = 0f;
		bgProgressBar.color = normalColor;
	}
    
    public void ShowTimer(Vector2 position)
    {
        // Clears any effect left from the previous round before the Float trigger.
        HideExplosion();
        HideConfetti();
        animator_Timer.SetTrigger("Float");
        transform.position = position;
    }

	/// <summary>
	/// With showAnimation true, Failure shows the explosion and Success or PartialSucess shows the
	/// matching confetti, while None changes no effect. In every case the bar is emptied, its color
	/// reset, the animator sent to Idle, and the widget placed at local y 999 with x unchanged.
	/// </summary>
	public IEnumerator HideTimer_Async(bool showAnimation, ChaseSuccessState chaseSucessState = ChaseSuccessState.None)
	{
        canRunTimer = false;
        StopAudio();

        if (showAnimation)
        {
            if(chaseSucessState == ChaseSuccessState.Failure)
            {
                ShowExplosion();
                HideConfetti();
                yield return new WaitForSeconds(0.1f);
            }
            else if(chaseSucessState == ChaseSuccessState.PartialSucess)
            {
                ShowConfetti(false);
                HideExplosion();
                yield return new WaitForSeconds(0.1f);
            }
            else if(chaseSucessState == ChaseSuccessState.Success)
            {
                ShowConfetti(true);
                HideExplosion();
                yield return new WaitForSeconds(0.1f);
            }
        }
        else
        {
            HideConfetti();
            HideExplosion();
        }

        bgProgressBar.fillAmount = 0.0f;
        bgProgressBar.color = normalColor;
        animator_Timer.SetTrigger("Idle");
        transform.localPosition = new Vector2(transform.localPosition.x, 999f);
	}

    void ShowExplosion()
    {
        animator_Explosion.gameObject.SetActive(true);
        // Reparenting under parentGameManager lets the effect stay where the timer was while the
        // timer itself moves away; after SetParent it is placed at the timer's world position.
        animator_Explosion.transform.SetParent(parentGameManager, false);
        animator_Explosion.transform.position = transform.position;
        animator_Explosion.SetTrigger("Explode");
    }

    void HideExplosion()
    {
        animator_Explosion.SetTrigger("Idle");
        // Returns the effect under the timer at its local origin, inactive and ready for the next
        // ShowExplosion.
        animator_Explosion.transform.SetParent(transform, false);
        animator_Explosion.transform.localPosition = new Vector2(0f, 0f);
        animator_Explosion.gameObject.SetActive(false);
    }

    void ShowConfetti(bool isCompleteSucess)
    {
        SetConfettiSuccessImage(isCompleteSucess);

        animator_Confetti.gameObject.SetActive(true);
        animator_Confetti.transform.SetParent(parentGameManager, false);
        animator_Confetti.transform.position = transform.position;
        animator_Confetti.SetTrigger("Confetti");
    }

    void HideConfetti()
    {
        animator_Confetti.SetTrigger("Idle");
        animator_Confetti.transform.SetParent(transform, false);
        animator_Confetti.transform.localPosition = new Vector2(0f, 0f);
        animator_Confetti.gameObject.SetActive(false);
    }

    void SetConfettiSuccessImage(bool isCompleteSucess)
    {
        if (image_CorrectAnswer != null)
        {
            if (isCompleteSucess)
            {
                if (sprite_CorrectAnswer_Complete != null)
                {
                    image_CorrectAnswer.sprite = sprite_CorrectAnswer_Complete;
                }
            }
            else
            {
                if (sprite_CorrectAnswer_Partial != null)
                {
                    image_CorrectAnswer.sprite = sprite_CorrectAnswer_Partial;
                }
            }
        }
    }

	public IEnumerator PlayTimerRanOutAnimation_Async()
	{
        // Not awaited; the wait below uses the explosion animator's Explode clip plus 0.5 s, so
        // callers can yield on this until the effect ends.
        StartCoroutine(HideTimer_Async(true, ChaseSuccessState.Failure));
        float waitTime = AnimatorUtils.GetAnimationClipLength(animator_Explosion, "Explode");
        yield return new WaitForSeconds(waitTime + 0.5f);
	}

	#region Audio

	void PlayWarningSound()
    {
        if(audioClip_Warning == null)
        {
            return;
        }

        // The handle is kept so StopAudio can cancel the warning before its delayed start.
        coroutine_WarningSound = StartCoroutine(PlayWarningSound_Async());
    }

    IEnumerator PlayWarningSound_Async()
    {
        // After 0.9 s the warning loops at full volume until StopAudio.
        yield return new WaitForSeconds(0.9f);

        audioSource.clip = audioClip_Warning;
        audioSource.loop = true;
        audioSource.volume = 1f;
        audioSource.Play();
    }

	void PlayExplodeSound()
    {
        if (audioClip_Explode == null)
        {
            return;
        }

        StopAudio();

		audioSource.volume = 0.5f;
        audioSource.PlayOneShot(audioClip_Explode);
    }

    void StopAudio()
    {
        if (coroutine_WarningSound != null)
        {
            StopCoroutine(coroutine_WarningSound);
            coroutine_WarningSound = null;
        }
        audioSource.Stop();
    }

	void PlayWarningAnim()
    {
		animator_Timer.SetTrigger("Warning");
    }

	IEnumerator PlayAnim_Explode()
    {
        PlayExplodeSound();
		animator_Timer.SetTrigger("Explode");
		float waitTime = AnimatorUtils.GetAnimationClipLength(animator_Timer, "Explode");
		yield return new WaitForSeconds(waitTime + 0.1f);
    }

	#endregion Audio

}
