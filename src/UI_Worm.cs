/*
 * Drives the worm's Animator through named triggers and runs its timed behaviour as coroutines.
 * Only one eat runs at a time: EatWord and Cry both stop any eat still running first. A new eat
 * therefore restarts the timing, and crying cancels the bite and end callbacks still to come.
 * Speaking plays an AudioManager coroutine between the Speak and StopSpeak triggers, so callers
 * can yield on it to know when the worm has finished talking.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The worm of the games: its animations are Animator triggers, and it speaks, cries, smiles and
/// eats the running word. Eating waits for the bite in the Eat clip (OnBeginBitingWord) and for its
/// end (OnEndEatingWord); both reach the Chase game's MiniGameManager.
/// </summary>
public class UI_Worm : MonoBehaviour
{
	#region Inspector
	public Animator animator;
	#endregion Inspector

	const string IDLE = "Idle";
	const string IDLE_AND_SPEAK = "IdleAndSpeak";
	const string SPEAK = "Speak";
	const string STOP_SPEAK = "StopSpeak";
	const string EXCLAIM = "Exclaim";
	const string RUN = "Run";
	const string RUN_AND_SPEAK = "RunAndSpeak";
	const string RUN_BEGIN = "Run_Begin";
	const string RUN_END = "Run_End";
	const string RUN_FAST = "Run_Fast";
	const string DANCE = "Dance";
	const string STOP_DANCE = "StopDance";
	const string LOOK_AT_BOOK = "LookAtBook";
	const string CRY = "Cry";
	const string SMILE = "Smile";
	const string EAT_WORD = "Eat";

	/// <summary>The bite comes this far into the Eat clip.</summary>
	const float BITE_AT = 0.5f;

	/// <summary>
	/// Handle of the eat coroutine, or null when none is running; StopEatingWord uses it to cancel
	/// that eat.
	/// </summary>
	Coroutine coroutine_EatWord;

	#region Unity Methods
	void Awake()
	{
		// An Animator set in the Inspector is used as is; otherwise the one on this object is
		// used. Every trigger call below depends on one of the two being present.
		if (animator == null)
		{
			animator = GetComponent<Animator>();
		}
	}
	#endregion Unity Methods

	#region Animations
	/// <summary>
	/// These three are virtual so a subclass can play idle and speaking its own way.
	/// </summary>
	public virtual void SetTrigger_Idle() { animator.SetTrigger(IDLE); }
	public virtual void SetTrigger_Speak() { animator.SetTrigger(SPEAK); }
	public virtual void SetTrigger_StopSpeak() { animator.SetTrigger(STOP_SPEAK); }
	public void SetTrigger_IdleAndSpeak() { animator.SetTrigger(IDLE_AND_SPEAK); }
	public void SetTrigger_Exclaim() { animator.SetTrigger(EXCLAIM); }
	public void SetTrigger_Run() { animator.SetTrigger(RUN); }
	public void SetTrigger_RunAndSpeak() { animator.SetTrigger(RUN_AND_SPEAK); }
	public void SetTrigger_Run_Begin() { animator.SetTrigger(RUN_BEGIN); }
	public void SetTrigger_Run_End() { animator.SetTrigger(RUN_END); }
	public void SetTrigger_Run_Fast() { animator.SetTrigger(RUN_FAST); }
	public void SetTrigger_Dance() { animator.SetTrigger(DANCE); }
	public void SetTrigger_StopDance() { animator.SetTrigger(STOP_DANCE); }
	public void SetTrigger_LookAtBook() { animator.SetTrigger(LOOK_AT_BOOK); }

	public float GetAnimClipLength(string clipName)
	{
		return AnimatorUtils.GetAnimationClipLength(animator, clipName);
	}

	public void Cry()
	{
		StopEatingWord();
		animator.SetTrigger(CRY);
	}

	public void Smile()
	{
		animator.SetTrigger(SMILE);
	}

	public void EatWord(UI_RunningWord uiWord)
	{
		StopEatingWord();
		coroutine_EatWord = StartCoroutine(EatWord_Async());
	}

	IEnumerator EatWord_Async()
	{
		animator.SetTrigger(EAT_WORD);
		float clipLength = GetAnimClipLength(EAT_WORD);

		// With a clip 1.2 s long and BITE_AT at 0.5, the bite callback fires at 0.6 s and the end
		// callback 0.6 s later, at 1.2 s.
		yield return new WaitForSeconds(clipLength * BITE_AT);
		OnBeginBitingWord();

		yield return new WaitForSeconds(clipLength * (1f - BITE_AT));
		// Cleared before the end callback, so an EatWord or Cry reached from that callback finds
		// no handle and does not stop this coroutine, which is still running.
		coroutine_EatWord = null;
		OnEndEatingWord();
	}

	void StopEatingWord()
	{
		if (coroutine_EatWord != null)
		{
			StopCoroutine(coroutine_EatWord);
			coroutine_EatWord = null;
		}
	}
	#endregion Animations

	#region Animation Events - Eat
	public virtual void OnBeginBitingWord()
	{
		if (MiniGameManager.instance != null)
		{
			MiniGameManager.instance.OnBeginBitingWord();
		}
	}

	public virtual void OnEndEatingWord()
	{
		if (MiniGameManager.instance != null)
		{
			MiniGameManager.instance.OnEndEatingWord();
		}
	}
	#endregion Animation Events - Eat

	#region Speak
	public IEnumerator Speak(Word word, string bookcode, Action onFinished)
	{
		SetTrigger_Speak();
		yield return StartCoroutine(AudioManager.instance.SpeakUsingTTS_Async(word.wordName, Settings.instance.targetLanguage));
		SetTrigger_StopSpeak();

		// Runs only after the speech coroutine has returned and StopSpeak has been set.
		if (onFinished != null)
		{
			onFinished();
		}
	}

	public IEnumerator Speak_YouSay()
	{
		SetTrigger_Speak();
		yield return StartCoroutine(AudioManager.instance.PlayAudioAsync_YouSay());
		SetTrigger_StopSpeak();
	}

	public IEnumerator Speak_ThankYou()
	{
		SetTrigger_Speak();
		yield return StartCoroutine(AudioManager.instance.PlayAudioAsync_ThankYou());
		SetTrigger_StopSpeak();
	}
	#endregion Speak
}
