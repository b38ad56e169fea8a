/*
 * Runs a hide-and-seek word game one page at a time. For each page it places draggable word
 * objects in shuffled hiding spots, shows a sentence with one blank, and waits for the player to
 * drop the matching word on it before a 60 s timer runs out; shaking the device pushes the words
 * out with random force and torque. A correct drop and an expired timer both end in
 * OnChaseComplete_Async, which plays the worm and sentence animations, advances currentPageIndex,
 * and then either builds the next page or plays the end-of-story sequence. The coroutines
 * coordinate through the hasAteWord and hasCompletedAnimation_* flags. Worm animation-event
 * listeners set these flags, and polling loops wait on them and clear them again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

public class HideAndSeekManager : GamesManager
{
	#region Inspector Properties

	[Header("For Earth Quake")]
	[SerializeField]
	private RectTransform parent_Layer01;

	[SerializeField]
	private RectTransform parent_Layer02;

	public List<Rigidbody2D> ridigBodies;

	/// <summary>
	/// Ground and border colliders are switched between trigger mode, where words pass through
	/// them, and solid mode, where words collide with them again.
	/// </summary>
	[Header("Physics Box Colliders")]
	[SerializeField]
	private List<BoxCollider2D> boxColliders_Ground = new List<BoxCollider2D>();

	[SerializeField]
	private List<BoxCollider2D> boxColliders_Border = new List<BoxCollider2D>();

	/// <summary>
	/// Force and torque ranges are passed unchanged to each hiding word's
	/// AddEarthQuakeForceAndTorque when the device is shaken.
	/// </summary>
	public float forceMin = 500f;

	public float forceMax = 1000f;

	public float torqueMin = -500f;

	public float torqueMax = 500f;

	public float rotationSpeed = 0.5f;

	public float velocityThreshold = 10f;

	public float pushBackForce = 100f;

	[Header("Transforms Position References")]
	[SerializeField]
	private Transform trans_Pos_BurrowedWorm_WaitForFindingWords;

	[SerializeField]
	private Transform trans_Pos_Worm_Wait;

	/// <summary>
	/// Anchor for the timer; GetTimerPos takes its position and shifts it 60 units to the left.
	/// </summary>
	[SerializeField]
	private Transform trans_Pos_Timer;

	/// <summary>
	/// Handles to the end-of-word, end-of-sentence and end-of-story sequences. Each later stage
	/// uses them to stop a still-registered earlier stage before it starts.
	/// </summary>
	private Coroutine coroutine_OnSentenceEnd;

	private Coroutine coroutine_OnStoryEnd;

	private Coroutine coroutine_OnWordEnd;

	private Coroutine coroutine_PlayAnimation_WormEatWord;

	/// <summary>
	/// Set by the worm animation-event listeners and polled by the eat, spit and burrow coroutines.
	/// Each flag is set back to false after it is consumed, so the next word waits for a fresh
	/// event.
	/// </summary>
	private bool hasCompletedAnimation_Eat;

	private bool hasCompletedAnimation_Spit;

	private bool hasCompletedAnimation_HideInBurrow;

	[Header("Hiding Worm")]
	public UI_Worm_Burrowed worm_burrowed;

	[Header("Hiding and Unhiding Spots")]
	[SerializeField]
	private HideAndRevealSpots[] hidingAndRevealSpots;

	[Header("Words Parent")]
	[SerializeField]
	private Transform parent_DraggingWord;

	[Header("Position To Clone Word Name Text")]
	[SerializeField]
	private Transform posToClone_WordNameText;

	#endregion

	#region Hiding Spot Variables

	/// <summary>
	/// Filled once in InitializeGame from the starting page's data and reused on every later page
	/// to create that page's words.
	/// </summary>
	private List<HideAndSeekWord> hsWordsToShowInGame = new List<HideAndSeekWord>();

	/// <summary>
	/// Word objects currently in play. A word leaves this list when it is dropped correctly or when
	/// DestroyHidingWords clears the list.
	/// </summary>
	private List<UI_HidingWord> hidingWords = new List<UI_HidingWord>();

	/// <summary>
	/// Spots not yet given to a word. CreateUIWord always takes index 0, so the shuffled order
	/// decides where each word hides.
	/// </summary>
	private List<HideAndRevealSpots> unusedHideAndRevealSpots = new List<HideAndRevealSpots>();

	/// <summary>
	/// Answer word chosen for the last page. InitializeSentenceBox prefers a different word on the
	/// next page and falls back to this one only when nothing else matches.
	/// </summary>
	private HideAndSeekWord previousWord = new HideAndSeekWord();

	/// <summary>
	/// Counts drops on a blank during the current page. ResetVariables clears it and GenerateScore
	/// turns it into points.
	/// </summary>
	private int numberOfAttempts;

	#endregion

	#region For testing in Editor

	[Header("For testing in Editor")]
	public GameObject parent_TestButtons;

	#endregion

	#region Asynchronous Methods

	/// <summary>
	/// Registered with MeasureShaking in InitInternal as the device-shaken callback.
	/// </summary>
	private void OnRealShook()
	{
		OnDeviceShook("real");
	}

	/// <summary>
	/// Shared by real shakes and both shake buttons; the source string only labels the analytics
	/// event.
	/// </summary>
	private void OnDeviceShook(string source)
	{
		PromptManager.instance.StopPrompting();

		Play_EarthQuake();

		FSEventManager.Instance.AddEvent("Device Shaked", new Dictionary<string, object>
		{
			{ "source", source }
		});
	}

	private void OnDeviceNotShaking()
	{
	}

	public void OnButtonClick_Shake()
	{
		OnDeviceShook("shake button");
	}

	/// <summary>
	/// Plays the shake sound and marks onboarding done if the second shake prompt was already
	/// shown. It then pushes every non-null word with a random force and torque taken from the
	/// configured ranges.
	/// </summary>
	public void Play_EarthQuake()
	{
		AudioManager.instance.PlaySFX_Hns_ShakeDevice();

		if (PromptManager.instance.hasShownPrompt_ShakeDevice_SecondTime)
		{
			PromptManager.instance.SetOnboardingAsDone();
		}

		foreach (var item in hidingWords)
		{
			// Destroyed Unity objects compare equal to null, so such entries receive no force.
			if (item != null)
			{
				item.AddEarthQuakeForceAndTorque(forceMin, forceMax, torqueMin, torqueMax);
			}
		}
	}

	/// <summary>
	/// Makes the border colliders solid again after a 0.2 s delay. DisableBorderColliders does the
	/// reverse, and it acts at once.
	/// </summary>
	public IEnumerator EnableBorderColliders_Async()
	{
		yield return new WaitForSeconds(0.2f);

		foreach (var _collider in boxColliders_Border)
		{
			_collider.isTrigger = false;
		}
	}

	/// <summary>
	/// Same 0.2 s delayed re-enable as the border version, applied to the ground colliders.
	/// </summary>
	public IEnumerator EnableGroundColliders_Async()
	{
		yield return new WaitForSeconds(0.2f);

		foreach (var _collider in boxColliders_Ground)
		{
			_collider.isTrigger = false;
		}
	}



	public void DisableAllWallColliders()
	{
	}

	public void DisableBorderColliders()
	{
		foreach (var _collider in boxColliders_Border)
		{
			_collider.isTrigger = true;
		}
	}

	public void DisableGroundColliders()
	{
		foreach (var _collider in boxColliders_Ground)
		{
			_collider.isTrigger = true;
		}
	}

	/// <summary>
	/// Central end of a round, used for a correct drop (true, word) and for a timeout or a page
	/// without blanks (false, null). It blocks clicks, pauses the timer and plays the word ending.
	/// The sentence ending and the page change only happen when no blank is left or the chase
	/// failed.
	/// </summary>
	private IEnumerator OnChaseComplete_Async(bool isSucessfulChase, UI_HidingWord _uiWord)
	{
		Debug.Log("OnChaseComplete_Async: Is sucessful chase ?" + isSucessfulChase);

		GameSupportManagers.instance.SetActiveState_ClickBlocker(true);

		timer.Pause(true);
		yield return StartCoroutine(OnWordEnd_Async(isSucessfulChase, _uiWord));
		// When a correct drop leaves other blanks on the sentence, only the word ending runs and
		// the same page continues.
		if (!sentenceBox.HasBlankTiles() || !isSucessfulChase)
		{
			// The sentence ending only plays while the index still names an existing page.
			if (currentPageIndex < mBook.pages.Count)
			{
				yield return StartCoroutine(OnSentenceEnd_Async(isSucessfulChase, _uiWord));
			}
				
			// Example: with 5 pages and currentPageIndex 4, the index becomes 5, which equals the
			// count, so the story ends instead of loading a sixth page.
			currentPageIndex++;

			if (currentPageIndex >= mBook.pages.Count)
			{
				yield return StartCoroutine(OnStoryEnd_Async());
			}
			else
			{
				// Page data is rebuilt for the new index before SetUI_Async(false) recreates the
				// words and the sentence box.
				currentPageData = GetCurrentPageData(currentPageIndex);
				yield return StartCoroutine(SetUI_Async(false));
			}
		}
		// Runs only after every nested sequence has finished, including the setup of the next
		// page.
		GameSupportManagers.instance.SetActiveState_ClickBlocker(false);
		timer.Pause(false);
	}

	/// <summary>
	/// Keeps the handle while the animation runs so OnSentenceEnd_Async can stop it. Afterwards it
	/// clears the eat flags so the next word's polling loops start from false.
	/// </summary>
	private IEnumerator OnWordEnd_Async(bool isSucessfulChase, UI_HidingWord _uiWord)
	{
		coroutine_OnWordEnd = StartCoroutine(PlayAnimation_EndOfWord(isSucessfulChase, _uiWord));
		yield return coroutine_OnWordEnd;
		coroutine_OnWordEnd = null;

		hasAteWord = false;
		hasCompletedAnimation_Eat = false;
	}

	/// <summary>
	/// Stops a word-end sequence that is still registered, then runs the sentence animation and
	/// keeps its handle until it finishes.
	/// </summary>
	private IEnumerator OnSentenceEnd_Async(bool isSucessfulChase, UI_HidingWord _uiWord)
	{
		if (coroutine_OnWordEnd != null)
		{
			StopCoroutine(coroutine_OnWordEnd);
			coroutine_OnWordEnd = null;
		}

		coroutine_OnSentenceEnd = StartCoroutine(PlayAnimation_EndOfSentence(isSucessfulChase, _uiWord));
		yield return coroutine_OnSentenceEnd;
		coroutine_OnSentenceEnd = null;
	}

	/// <summary>
	/// Reports the book end with the book code, accumulated score and game type, and sends a
	/// completion analytics event. It then stores the completed flag in PlayerPrefs, plays the
	/// end-of-story sequence and resets wordListIndex to 0.
	/// </summary>
	private IEnumerator OnStoryEnd_Async()
	{
		if (coroutine_OnSentenceEnd != null)
		{
			StopCoroutine(coroutine_OnSentenceEnd);
			coroutine_OnSentenceEnd = null;
		}

		GameInitManager.instance.stateManager.HandleEvent(GameState.TriggerEvent.EndBook, new List<object> {
			bookcode,
			-1,
			GameSupportManagers.instance.scoreManager.GetAccumulatedScore(),
			GameSupportManagers.instance.currentGameType.ToString()
		});

		FSEventManager.Instance.SendEvent("Game Completed", null);

		coroutine_OnStoryEnd = StartCoroutine(PlayAnimation_EndOfStory());
		// The PlayerPrefs flag is written before the animation is awaited, so it is stored even if
		// the animation never finishes.
		PlayerPrefs.SetInt("COMPLETED_ONE_HIDEnSEEK", 1);
		yield return coroutine_OnStoryEnd;
		coroutine_OnStoryEnd = null;

		wordListIndex = 0;
	}

	#region Intro


	/// <summary>
	/// Entry point of a session. It loads data for the book and page and creates the words, then
	/// parades them to their revealed spots and has each speak its name. It sends them back into
	/// hiding, plays the worm intro, builds the progress bar and fills it to the current page
	/// without audio, and starts play. Clicks stay blocked for the whole intro.
	/// </summary>
	public IEnumerator ShowIntro_Async(string _bookCode, int pageIndex = 0)
	{
		AudioManager.instance.PlayBGM_HideAndSeek_Intro();

		GameSupportManagers.instance.SetActiveState_ClickBlocker(true);

		// Must run before word creation, because it fills hsWordsToShowInGame and reshuffles the
		// free spots.
		InitializeGame(_bookCode, pageIndex);

		CreateUIWordsFromLearningElements();

		yield return StartCoroutine(MoveWordsToCenterOfScreen_Async());

		yield return StartCoroutine(AllWordsSpeakTheirName_Async());

		yield return StartCoroutine(MoveWordsBackToHidingSpot_Async());

		yield return new WaitForSeconds(1f);

		yield return StartCoroutine(PlayWormIntroAnimation_Async());

		CreateProgressBar();

		yield return StartCoroutine(PlayAnimationAsync_UpdateProgressBar(currentPageIndex, false));

		yield return new WaitForSeconds(1f);

		ShowGame();

		GameSupportManagers.instance.SetActiveState_ClickBlocker(false);
	}

	/// <summary>
	/// Starts every word 1000 units left of and 400 below this manager and sends all of them at
	/// once toward their revealed spots at speed 800. It then polls AreWordsMovingInScreen each
	/// frame and waits one more second after the last word stops.
	/// </summary>
	private IEnumerator MoveWordsToCenterOfScreen_Async()
	{
		Debug.Log("MoveWordsToCenterOfScreen_Async");

		for (int i = hidingWords.Count - 1; i >= 0; i--)
		{
			var hidingWord = hidingWords[i];

			hidingWord.transform.position = new Vector3(transform.position.x - 1000, transform.position.y - 400, 0);
			// Normalizing the vector passes OnMoveBegin only the heading, not the distance.
			var _dir = (hidingWord.HideAndRevealSpots.revealedSpot.position - hidingWord.transform.position).normalized;
			hidingWord.OnMoveBegin(_dir);
			// Not awaited, so all words move at the same time; the loop below waits for them
			// together.
			StartCoroutine(hidingWord.MoveToPosition_Async(800f, hidingWord.HideAndRevealSpots.revealedSpot.position, () => {
				hidingWord.SetTrigger_Idle();
			}));
		}

		while (AreWordsMovingInScreen())
		{
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForSeconds(1);
	}

	/// <summary>
	/// Runs strictly one word at a time: bubble on, speak, idle, 1 s pause, bubble off, 0.5 s
	/// pause. So 4 words take at least 6 s plus their speaking time.
	/// </summary>
	private IEnumerator AllWordsSpeakTheirName_Async()
	{
		Debug.Log("AllWordsSpeakTheirName_Async");

		foreach (var hidingWord in hidingWords)
		{
			hidingWord.SetTrigger_MoveRight();
			hidingWord.EnableSpeechBubble();
			yield return StartCoroutine(hidingWord.Speak_Async());
			hidingWord.SetTrigger_Idle();
			yield return new WaitForSeconds(1f);
			hidingWord.DisableSpeechBubble();
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// Sends the words back 0.1 s apart without waiting for them to arrive; ShowIntro_Async then
	/// waits a fixed second before the worm intro.
	/// </summary>
	private IEnumerator MoveWordsBackToHidingSpot_Async()
	{
		Debug.Log("MoveWordsBackToHidingSpot_Async");

		foreach (var hidingWord in hidingWords)
		{
			yield return new WaitForSeconds(0.1f);
			hidingWord.MoveBackToHidingPlace(isScurrying: true, onMove_Complete: () =>
			{
			});
		}
	}

	/// <summary>
	/// Places the worm 120 units below the manager. Each step then waits for the length of the
	/// matching clip, read from the animator, rather than for an animation event.
	/// </summary>
	private IEnumerator PlayWormIntroAnimation_Async()
	{
		worm_burrowed.transform.position = new Vector3(transform.position.x, transform.position.y - 120, 0);
		worm_burrowed.SetTrigger_ComeOutOfBeforeCamera(isShowingIntro: true);

		yield return new WaitForSeconds(AnimatorUtils.GetAnimationClipLength(worm_burrowed.animator, "ComeOutBeforeCamera"));
		yield return new WaitForSeconds(AnimatorUtils.GetAnimationClipLength(worm_burrowed.animator, "LookAround"));

		yield return StartCoroutine(worm_burrowed.Speak_LookingAtCamera_WhereAreTheWords());

		yield return new WaitForSeconds(0.1f);
		worm_burrowed.SetTrigger_BurrowIntoGround();

		yield return new WaitForSeconds(AnimatorUtils.GetAnimationClipLength(worm_burrowed.animator, "BurrowIntoGround"));

		yield return StartCoroutine(PlayAnimation_ShowWormInFrontOfCamera_Async());

		yield return new WaitForSeconds(AnimatorUtils.GetAnimationClipLength(worm_burrowed.animator, "Idle_LookAtUser"));
	}



	#endregion

	#region EndOfSentence

	/// <summary>
	/// Closes a page. It stops prompts, looping sound and the timer, removes the remaining words
	/// and shows the main worm. On success it shows confetti at once; on failure the worm cries,
	/// waits 3 s, and every word of the sentence is revealed. Both branches then play the sentence
	/// dance, the illustration and a return to idle.
	/// </summary>
	private IEnumerator PlayAnimation_EndOfSentence(bool isSucessfulChase, UI_HidingWord _uiWord)
	{
		DebugExtension.Log(" ========== PlayAnimation_EndOfSentence ========== ");

		PromptManager.instance.StopPrompting();
		AudioManager.instance.StopSFX_Loop();
		timer.StopTimer();
		timer.ResetTimer();

		DestroyHidingWords();
		ShowMainWorm();

		if (isSucessfulChase)
		{
			ShowTimerConfetti(ChaseSuccessState.Success);
			WormStartSmilingAfterCrying();
		}
		else
		{
			worm.Cry();
			AudioManager.instance.PlaySFX_Hns_Worm_SadOnTimerExpires();

			yield return new WaitForSeconds(3f);
			WormStartSmilingAfterCrying();
			// On failure the blanks are laid out and filled automatically, so the full sentence is
			// shown before the dance.
			yield return StartCoroutine(sentenceBox.EnableAutomaticLayout_FillInTheBlanks_Async());
			yield return StartCoroutine(sentenceBox.RevealAllWords());
		}

		yield return StartCoroutine(PlayAnimation_SentenceDances());

		// Background music pauses for the illustration and resumes afterwards. The worm dance loop
		// starts only on success, but StopSFX_Loop runs in both cases.
		AudioManager.instance.PauseBGMusic();
		if (isSucessfulChase)
		{
			AudioManager.instance.PlaySFX_Hns_Celebration_Small();
			AudioManager.instance.PlaySFX_Loop_WormDance();
			worm.SetTrigger_Dance();
		}

		yield return StartCoroutine(PlayAnimation_IllustrationAppear(isSucessfulChase));

		AudioManager.instance.StopSFX_Loop();
		AudioManager.instance.ResumeBGMusic();

		worm.SetTrigger_Idle();

		yield return new WaitForSeconds(0.1f);
		worm_burrowed.SetTrigger_Idle_LookAtUser();
		ShowMainWorm();
		AudioManager.instance.PlayBGM_HideAndSeek();
	}

	/// <summary>
	/// Only one worm is visible at a time. The other is parked at (9999, 9999), far off screen, and
	/// stays active, so its animator state is kept.
	/// </summary>
	private void ShowMainWorm()
	{
		worm.transform.position = trans_Pos_Worm_Wait.position;
		worm_burrowed.transform.position = new Vector2(9999, 9999);
	}

	private void ShowBurrowedWorm()
	{
		worm_burrowed.transform.position = trans_Pos_BurrowedWorm_WaitForFindingWords.position;
		worm.transform.position = new Vector2(9999, 9999);
	}

	private IEnumerator PlayAnimation_SentenceDances()
	{
		DebugExtension.Log("PlayAnimation_SentenceDances :" + Time.time);

		yield return StartCoroutine(sentenceBox.PlayAnimation_SentenceDances());
	}

	/// <summary>
	/// Fairy dust plays first. The blanks are then hidden before the billboard page appears.
	/// </summary>
	private IEnumerator PlayAnimation_IllustrationAppear(bool isSuccessfulChase)
	{
		yield return StartCoroutine(PlayAnimationAsync_ShowFairyDustParticles()); 

		sentenceBox.HideFillInTheBlanks();

		yield return StartCoroutine(PlayAnimationAsync_ShowBillboardPage(isSuccessfulChase));

		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// Spawns the page-end particles at the centre of the billboard parent and schedules their
	/// destruction at the Play clip length plus 0.5 s. It then waits at least one frame and until
	/// isPlayingSentenceParticleAnimation turns false. Without an Animator the method returns at
	/// once.
	/// </summary>
	private IEnumerator PlayAnimationAsync_ShowFairyDustParticles()
	{
		DebugExtension.Log("PlayAnimationAsync_ShowFairyDustParticles :" + Time.time);

		GameObject fxGo = ResourceLoader.instance.CreateParticles_PageEnd();

		fxGo.transform.SetParent(parent_ImageBillBoard, false);

		fxGo.transform.localPosition = new Vector3(0, 0, 0);

		Animator fxAnimator = fxGo.GetComponent<Animator>();
		if (fxAnimator != null)
		{
			fxAnimator.Play("Play");
			float destroyAfterTime = (AnimatorUtils.GetAnimationClipLength(fxAnimator, "Play") + 0.5f);
			Destroy(fxGo, destroyAfterTime);

			do
			{
				yield return new WaitForEndOfFrame();
			} while (GameSupportManagers.instance.isPlayingSentenceParticleAnimation);
		}
	}

	/// <summary>
	/// Reports the page start, shows the illustration popup and sends it toward the current page's
	/// slot on the progress bar. The popup's end action grows the bar and closes the billboard, and
	/// the final loop waits until isShowingBillboard turns false.
	/// </summary>
	private IEnumerator PlayAnimationAsync_ShowBillboardPage(bool isSuccessfulChase)
	{
		DebugExtension.Log("PlayAnimationAsync_ShowBillboardPage :" + Time.time);

		GameInitManager.instance.stateManager.HandleEvent(GameState.TriggerEvent.PageStarts, new List<object> {
			mBook.pages.Count,
			currentPageIndex + 1,
			GameSupportManagers.instance.scoreManager.GetAccumulatedScore()
		});

		FSEventManager.Instance.OnPageShown(bookcode, currentPageIndex, this.wordListIndex);

		billboardImageGameobject = ResourceLoader.instance.CreatePopup_BillBoardImage_HnS();

		billboardImageGameobject.transform.SetParent(parent_ImageBillBoard, false);

		billboardImageGameobject.transform.localPosition = new Vector3(0, 0, 0);

		ShowProgressBar();

		Popup_BillBoardImage_HnS bookPage = billboardImageGameobject.GetComponent<Popup_BillBoardImage_HnS>();
		GameSupportManagers.instance.isShowingBillboard = true;

		Vector3 toPos = GetCurrentPageFromProgressBar().transform.position;

		bookPage.Initialize(bookcode, currentPageIndex, toPos,
			_beginAction: () =>
		{
			AudioManager.instance.PlaySFX_Hns_StoryPage_Appear();
		},
			_middleAction: () =>
		{
			AudioManager.instance.PlaySFX_Hns_StoryPage_MoveToProgressBar();
		},
			_endAction: () =>
		{
			// Started rather than awaited, because this callback is a plain action; the coroutine
			// grows the bar and then destroys the popup.
			StartCoroutine(PlayAnimationAsync_ProgressBarIncreases());
			OnBillboardPageClose();
		});

		yield return StartCoroutine(bookPage.ShowAndSpeakSentence_Async());

		yield return StartCoroutine(bookPage.MoveToProgressBar_Async());

		while (GameSupportManagers.instance.isShowingBillboard)
		{
			yield return new WaitForEndOfFrame();
		}
		ShowMainWorm();
	}

	/// <summary>
	/// Raises the worm, enlarged to 1.5, from y -1200 to its resting height at x 280 while it
	/// dances, then plays the love confetti. It sends the worm back down without waiting, stops the
	/// dance, restores the saved scale and starts the burrowed worm's camera pose.
	/// </summary>
	private IEnumerator PlayAnimation_WormCelebrates()
	{
		DebugExtension.Log("PlayAnimation_WormCelebrates :" + Time.time);

		ShowMainWorm();
		worm.transform.position = new Vector3(280, worm.transform.position.y, worm.transform.position.z);

		var toPos_Y = worm.transform.position.y;
		var startPos = new Vector2(280, -1200);
		var endPos = new Vector2(280, toPos_Y);
		var wormScale = worm.transform.localScale;
		worm.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
		AudioManager.instance.PlaySFX_Loop_WormDance();
		worm.SetTrigger_Dance();
		yield return null;
		yield return StartCoroutine(GameSupportManagers.instance.bezierUtils.SmoothMove(worm.transform, startPos, endPos, 1f));

		yield return StartCoroutine(ShowLoveConfetti_Async());

		StartCoroutine(GameSupportManagers.instance.bezierUtils.SmoothMove(worm.transform, endPos, startPos, 1f));

		// Stop dance.
		yield return StartCoroutine(PlayAnimation_Worm_StopCelebrate());

		// Restore scale.
		worm.transform.localScale = wormScale;

		StartCoroutine(PlayAnimation_ShowWormInFrontOfCamera_Async());
	}

	/// <summary>
	/// Reparents the worm under the confetti object, keeping its world position, so it moves with
	/// that animation. It waits for the confetti's end-show event, restores the original parent,
	/// and destroys the confetti. A missing prefab is only logged.
	/// </summary>
	private IEnumerator ShowLoveConfetti_Async()
	{
		GameObject loveConfettiGO = ResourceLoader.instance.CreateGameObject_Animator_LoveConfetti();

		if (loveConfettiGO != null)
		{
			var wormParent = worm.transform.parent;
			worm.transform.SetParent(loveConfettiGO.transform, true);

			// Starts as true, so the loop waits even if the begin event never fires; only the end
			// event releases it.
			bool isShowingLoveConfetti = true;

			var animEvent = loveConfettiGO.GetComponent<AnimationEvent_LoveConfetti>();
			animEvent.SetAction_OnBeginShow(() =>
			{
				isShowingLoveConfetti = true;
			});

			animEvent.SetAction_OnEndShow(() =>
			{
				isShowingLoveConfetti = false;
			});

			while (isShowingLoveConfetti)
			{
				yield return new WaitForEndOfFrame();
			}

			yield return new WaitForEndOfFrame();
			worm.transform.SetParent(wormParent, true);

			ResourceLoader.instance.DestroyPopup(loveConfettiGO);
		}
		else
		{
			DebugExtension.LogError("CANNOT LOAD prefab from ODR: Animator_LoveConfetti");
		}
	}

	private IEnumerator PlayAnimation_Worm_StopCelebrate()
	{
		DebugExtension.Log("PlayAnimation_Worm_StopCelebrate :" + Time.time);

		worm.SetTrigger_StopDance();

		yield return new WaitForSeconds(worm.GetAnimClipLength("Dance_Stop"));
	}

	/// <summary>
	/// Advances the bar to currentPageIndex + 1 completed pages, then destroys the billboard popup
	/// if it still exists.
	/// </summary>
	private IEnumerator PlayAnimationAsync_ProgressBarIncreases()
	{
		DebugExtension.Log("PlayAnimationAsync_ProgressBarIncreases :" + Time.time);

		yield return StartCoroutine(PlayAnimationAsync_UpdateProgressBar(currentPageIndex + 1));

		if (billboardImageGameobject != null)
		{
			ResourceLoader.instance.DestroyPopup(billboardImageGameobject);
			billboardImageGameobject = null;
		}
	}

	/// <summary>
	/// Accepts indices from 0 to the page count inclusive, so both an empty bar and a full bar are
	/// valid; other values do nothing. The resource path is the book resource root followed by the
	/// book code.
	/// </summary>
	private IEnumerator PlayAnimationAsync_UpdateProgressBar(int pageIndex, bool playAudio = true)
	{
		DebugExtension.Log("PlayAnimationAsync_UpdateProgressBar :" + Time.time);

		if (pageIndex >= 0 && pageIndex <= mBook.pages.Count)
		{
			string resourcePath = Settings.instance.resourcePath_Book + mBook.bookcode;
			yield return StartCoroutine(progressBar.UpdateBarAR(pageIndex, mBook, resourcePath, mBook.aspect_ratio, playAudio));
		}
	}

	#endregion

	#region Story Complete

	/// <summary>
	/// Final sequence: confetti and dance music, hidden blanks, a big celebration, book badges, the
	/// progress bar closing, the book coming alive and the worm's thanks. After that it stops and
	/// destroys the particles and shows the intro, whose callback exits the game.
	/// </summary>
	private IEnumerator PlayAnimation_EndOfStory()
	{
		DebugExtension.Log(" ========== PlayAnimation_EndOfStory ========== ");

		PromptManager.instance.StopPrompting();

		ShowMainWorm();
		worm.SetTrigger_Idle();
		AudioManager.instance.PlaySFX_Loop_BookAndWormDance();

		particles_BookEnd = CreateConfettiCrackers();

		yield return StartCoroutine(PlayAnimation_HideFillInTheBlanks());

		AudioManager.instance.PlaySFX_Hns_Celebration_Big();

		yield return StartCoroutine(GameSupportManagers.instance.badgeManager.CheckForNewBadgesUnlockedAsync_Book());

		yield return StartCoroutine(progressBar.PlayAnimation_Shut());

		yield return StartCoroutine(PlayAnimation_BookBecomesAliveFromProgressBar());

		yield return StartCoroutine(worm.Speak_ThankYou());

		particles_BookEnd.Stop();
		
		AudioManager.instance.StopSFX_Loop();

		Destroy(particles_BookEnd.gameObject);

		yield return StartCoroutine(PlayAnimation_ShowIntro(true));
	}

	/// <summary>
	/// Whatever the caller asks for, the callback handed to the base intro always calls ExitGame.
	/// </summary>
	public override IEnumerator PlayAnimation_ShowIntro(bool showBookDetailsPopup, UnityEngine.Events.UnityAction action_ExecuteBeforeShowingIntro = null)
	{
		yield return StartCoroutine(base.PlayAnimation_ShowIntro(showBookDetailsPopup, () => {
			ExitGame();
		}));
	}

	#endregion

	#region Correct Word

	/// <summary>
	/// Only a successful chase has a word-level animation; a failure goes straight to the sentence
	/// ending.
	/// </summary>
	private IEnumerator PlayAnimation_EndOfWord(bool isSucessfulChase, UI_HidingWord _uiWord)
	{
		if (isSucessfulChase)
		{
			yield return StartCoroutine(PlayAnimation_EndOfWord_CatchSucessful(_uiWord));
		}
	}

	/// <summary>
	/// Stops any earlier eat coroutine and starts the worm eating this word, while the score popup
	/// plays at the word's position. It then flies the word's label into the blank, waits for the
	/// worm to return, destroys the word, plays the correct-answer sound and checks word badges.
	/// </summary>
	private IEnumerator PlayAnimation_EndOfWord_CatchSucessful(UI_HidingWord _uiWord)
	{
		PromptManager.instance.StopPrompting();

		// Worm moves towards the letter.
		// Worm opens its mouth to eat the letter.
		if (coroutine_PlayAnimation_WormEatWord != null)
		{
			StopCoroutine(coroutine_PlayAnimation_WormEatWord);
			coroutine_PlayAnimation_WormEatWord = null;
		}
		coroutine_PlayAnimation_WormEatWord = StartCoroutine(PlayAnimation_WormEatWord(_uiWord, isCorrectWord: true));
		// The score is generated before the eat animation is awaited, so the popup plays at the
		// same time.
		GenerateScore(_uiWord.transform.position);
		yield return coroutine_PlayAnimation_WormEatWord;

		yield return StartCoroutine(PlayAnimation_WordFillsInTheBlank(true, _uiWord));

		yield return StartCoroutine(MoveBurrowedWormBackToWaitingPosition_Async());

		Destroy(_uiWord.gameObject);
		AudioManager.instance.PlaySFX_CorrectAnswer();
		AudioManager.instance.StopSFX_Loop_MicFlip();

		yield return StartCoroutine(GameSupportManagers.instance.badgeManager.CheckForNewBadgesUnlockedAsync_Word());
	}

	/// <summary>
	/// Points drop with each try on the page: 1 attempt gives 100, 2 give 50, 3 give 25, and 4 or
	/// more give 10. With 0 attempts no popup is shown.
	/// </summary>
	private void GenerateScore(Vector3 _position)
	{
		if (numberOfAttempts == 1)
		{
			StartCoroutine(GameSupportManagers.instance.scoreManager.PlayAnimation_ScorePopup(_position, 100));
		}
		else if (numberOfAttempts == 2)
		{
			StartCoroutine(GameSupportManagers.instance.scoreManager.PlayAnimation_ScorePopup(_position, 50));
		}
		else if (numberOfAttempts == 3)
		{
			StartCoroutine(GameSupportManagers.instance.scoreManager.PlayAnimation_ScorePopup(_position, 25));
		}
		else if (numberOfAttempts > 3)
		{
			StartCoroutine(GameSupportManagers.instance.scoreManager.PlayAnimation_ScorePopup(_position, 10));
		}
	}

	/// <summary>
	/// Used for both correct and wrong drops. It clears all four flags, moves the word onto the
	/// drag layer, burrows the worm and waits the clip length plus 0.5 s. It then moves the worm
	/// onto the word, sets the animator's eat and correctness bools, and triggers the eat. The word
	/// is hidden once hasAteWord is set, and the method returns when the eat animation completes.
	/// </summary>
	private IEnumerator PlayAnimation_WormEatWord(UI_HidingWord _uiWord, bool isCorrectWord)
	{
		hasAteWord = false;
		hasCompletedAnimation_Eat = false;
		hasCompletedAnimation_Spit = false;
		hasCompletedAnimation_HideInBurrow = false;

		yield return new WaitForEndOfFrame();

		_uiWord.transform.SetParent(parent_DraggingWord, true);

		ShowBurrowedWorm();
		worm_burrowed.SetTrigger_BurrowIntoGround();
		yield return new WaitForSeconds(AnimatorUtils.GetAnimationClipLength(worm_burrowed.animator, "BurrowIntoGround"));

		yield return new WaitForSeconds(0.5f);
		worm_burrowed.transform.position = _uiWord.transform.position;

		AudioManager.instance.Play_SpeedUpToCatchWord();

		worm_burrowed.SetBool_CanEatWord(state: true);
		worm_burrowed.SetBool_IsCorrectWord(state: isCorrectWord);
		worm_burrowed.SetTrigger_ComeOutOfBurrowAndEatWord();

		// These loops have no timeout; they depend on the worm's animation events arriving.
		while (!hasAteWord)
		{
			yield return new WaitForEndOfFrame();
		}

		_uiWord.gameObject.SetActive(false);

		while (!hasCompletedAnimation_Eat)
		{
			yield return new WaitForEndOfFrame();
		}
		// Cleared again so a later call waits for fresh events.
		hasAteWord = false;
		hasCompletedAnimation_Eat = false;
	}

	/// <summary>
	/// Clones the word's text as a label at posToClone_WordNameText and flies it over 1 s to the
	/// first matching blank. The path is a curve whose midpoint lies 150 units off the straight
	/// line. The label is destroyed on arrival.
	/// </summary>
	private IEnumerator PlayAnimation_WordNameMovesTowardsBlankInSentenceBox(UI_HidingWord _uiWord)
	{
		if (_uiWord != null)
		{
			GameObject wordNameGo = ResourceLoader.instance.CreateGameObject_WordName(text: _uiWord.wordNameText.text, textColor: Color.white, showBG: true);

			Transform wordNameTrans = wordNameGo.transform;
			wordNameTrans.SetParent(transform, false);

			wordNameTrans.position = posToClone_WordNameText.position;

			Vector3 startPoint = wordNameTrans.position;
			Vector3 endPoint = GetEndPointForWordNameAnimation(_uiWord.wordNameText.text);
			Vector3 midPoint = GameSupportManagers.instance.bezierUtils.GetMidPointFromDistance(startPoint, endPoint, 150f);

			float moveTime = 1f;
			UnityAction moveCompleteAction = (() =>
			{
				Destroy(wordNameGo);
			});

			yield return StartCoroutine(GameSupportManagers.instance.bezierUtils.SmoothMove_Bezier(wordNameTrans, startPoint, midPoint, endPoint, moveTime, false, moveCompleteAction));
		}
	}

	/// <summary>
	/// Falls back to (0, 900, 0) when no blank text view matches the word.
	/// </summary>
	private Vector3 GetEndPointForWordNameAnimation(string wordName)
	{
		Vector3 endPoint = new Vector3(0, 900, 0);

		List<UI_TextView_BlankWord> textViews = GetTextViewFromBlankWordList(wordName);

		if (textViews.Count > 0)
		{
			endPoint = textViews[0].transform.position;
		}

		return endPoint;
	}

	/// <summary>
	/// Acts only while the fill-in-the-blanks view is shown. A successful chase first flies the
	/// label, then the blank is updated, and after two frames the timer moves to the recalculated
	/// anchor.
	/// </summary>
	private IEnumerator PlayAnimation_WordFillsInTheBlank(bool isSucessfulChase, UI_HidingWord _uiWord)
	{
		if (_uiWord != null)
		{
			if (IsShowingFillInTheBlanks())
			{
				if (isSucessfulChase)
				{
					yield return StartCoroutine(PlayAnimation_WordNameMovesTowardsBlankInSentenceBox(_uiWord));
				}

				yield return StartCoroutine(UpdateFillInTheBlanks_Async(_uiWord.wordNameText.text, isSucessfulChase));

				yield return new WaitForEndOfFrame();
				yield return new WaitForEndOfFrame(); // Need to wait for layout to update

				timer.transform.position = GetTimerPos();
				// SetAsFirstSibling makes the anchor's object draw first, behind its UI siblings.
				trans_Pos_Timer.SetAsFirstSibling();
			}
		}
		else
		{
			DebugExtension.LogError("WORD IS NULL.. Cannot create Score Word...");
		}
	}

	#endregion

	#endregion

	#region For Hide and Seek

	/// <summary>
	/// The progress bar and the test buttons start hidden; InitInternal later shows the test
	/// buttons if Settings allows them.
	/// </summary>
	void Start ()
	{
		progressBar.gameObject.SetActive(false);

		SetState_TestButtons(false);
	}

	/// <summary>
	/// Called from InitializeGame. It turns off multi-touch so only one touch is tracked and
	/// refills and shuffles the spot pool. It also wires the pause-menu exit, the worm animation
	/// events and the shake callback.
	/// </summary>
	private void InitInternal()
	{
		Input.multiTouchEnabled = false;

		unusedHideAndRevealSpots = hidingAndRevealSpots.ToList();
		unusedHideAndRevealSpots.Shuffle();

		SetState_TestButtons(Settings.instance.ShowTestButtons);

		GameSupportManagers.instance.pauseMenu.ToggleGameMode(true);
		GameSupportManagers.instance.pauseMenu.SetListener_OnButtonClick_Exit(OnButtonClick_ExitGame);

		#region WORM LISTENER

		worm_burrowed.SetListener_OnBeginBitingWord(OnBeginBitingWord);
		worm_burrowed.SetListener_OnEndEatingWord(OnEndEatingWord);
		worm_burrowed.SetListener_OnHasCompletedEatAnimation(OnHasCompletedEatAnimation);
		worm_burrowed.SetListener_OnHasCompletedSpitAnimation(OnHasCompletedSpitAnimation);
		worm_burrowed.SetListener_OnHasCompletedHideInBurrowAnimation(OnHasCompletedHideInBurrowAnimation);

		#endregion
		MeasureShaking.instance.SetOnDeviceShakenAction(OnRealShook);
	}

	/// <summary>
	/// Sets the game type and resets the first shake prompt, runs the shared init, and then the
	/// base init. It then loads the page data, takes this game's word list from it and wires the
	/// timer's run-out callback.
	/// </summary>
	public override void InitializeGame(string _bookCode, int pageIndex = 0)
	{
		GameSupportManagers.instance.currentGameType = MiniGameType.HideAndSeek;
		PromptManager.instance.hasShownPrompt_ShakeDevice_FirstTime = false;

		InitInternal();

		base.InitializeGame(_bookCode, pageIndex);

		currentPageData = GetCurrentPageData(pageIndex);

		hsWordsToShowInGame = currentPageData.GetHSWordsToTest();

		timer.parentGameManager = this.transform;
		timer.SetTimerRanOutListener(OnTimerRanOut);

		// write event for type of game
		FSEventManager.Instance.OnWordSelectedForHS(hsWordsToShowInGame);
	}

	public override void SetState_TestButtons(bool state)
	{
		if (parent_TestButtons != null)
		{
			parent_TestButtons.gameObject.SetActive(state);
		}
	}

	/// <summary>
	/// Shaking is enabled only here, after the intro. The first page starts with isCallingFromIntro
	/// true, so the words created by the intro are kept.
	/// </summary>
	public void ShowGame()
	{
		GameSupportManagers.instance.scoreManager.ShowScoreDisplay();

		MeasureShaking.instance.enableShake = true;

		AudioManager.instance.PlayBGM_HideAndSeek();

		StartCoroutine(SetUI_Async(true));
	}

	/// <summary>
	/// Builds page data from the book, the page index, the book's hide-and-seek word list and the
	/// learning model; OnChaseComplete_Async calls it again on every page change.
	/// </summary>
	public override GamePageData GetCurrentPageData(int currentPageIndex)
	{
		var learningElements = GameInitManager.instance.stateManager.appStateController.GetHSLearningModel();

		return new GamePageData(mBook, currentPageIndex,
										AppUtils.GetWordList_HideAndSeekGame(mBook.bookcode),
		                                learningElements);
	}

	/// <summary>
	/// Sets up one page. A trial promo book without a valid subscription stops at page index 3 with
	/// a subscription popup. Otherwise it resets attempts, rebuilds words unless called from the
	/// intro, and builds the sentence box. A page with blanks starts a 60 s timer after 1 s; a page
	/// without blanks moves on automatically.
	/// </summary>
	private IEnumerator SetUI_Async(bool isCallingFromIntro)
	{
		bool isPromoBook = GameInitManager.instance.stateManager.appStateController.IsPromoBook(bookcode, GameState.Internal.SubscriptionState.Trial);
		bool hasValidSubscription = GameInitManager.instance.stateManager.appStateController.HasValidSubscription(bookcode);

		// Example: pages at index 0 to 2 play normally, but reaching index 3, the fourth page,
		// shows the popup instead.
		if (!hasValidSubscription && isPromoBook && currentPageIndex >=3)
		{
			CreateAndShowModalPopup_NotSubscribed();
		}
		else
		{
			ResetVariables();

			if (!isCallingFromIntro)
			{
				DestroyWordsAndFreeHidingSpots();
				CreateUIWordsFromLearningElements();
			}

			PromptManager.instance.CheckToShowPrompt(true);

			InitializeSentenceBox();

			if (!sentenceBox.HasBlankTiles())
			{
				// Player is simply listening to the gist, but blank tiles which means no challange.
				yield return StartCoroutine(ShowNextChallengeSentenceAfterDelay_Async());
			}
			else
			{
				yield return new WaitForSeconds(1f);
				timer.StartTimer(60f, GetTimerPos());
			}
		}
	}

	private void ResetVariables()
	{
		numberOfAttempts = 0;
	}

	/// <summary>
	/// Example: an anchor at (500, 300) gives a timer position of (440, 300).
	/// </summary>
	private Vector2 GetTimerPos()
	{
		return new Vector2(trans_Pos_Timer.position.x - 60, trans_Pos_Timer.position.y);
	}

	/// <summary>
	/// Hides the timer, waits 2 s, and then passes false and null to OnChaseComplete_Async, which
	/// plays the sentence ending and advances the page.
	/// </summary>
	private IEnumerator ShowNextChallengeSentenceAfterDelay_Async()
	{
		yield return StartCoroutine(timer.HideTimer_Async(false));

		yield return new WaitForSeconds(2f);

		// Load next page.
		yield return StartCoroutine(OnChaseComplete_Async(false, null));
	}

	/// <summary>
	/// Returns null when there is no prefab for the word's part of speech. Otherwise it takes the
	/// first free spot, parents the word under that hiding spot, copies the spot's layer, sets the
	/// word's text for the current sentence and wires the drag listeners. The free-spot list must
	/// not be empty, because index 0 is read directly.
	/// </summary>
	private UI_HidingWord CreateUIWord(HideAndSeekWord hsWord)
	{
		GameObject wordGO = GameSupportManagers.instance.GetWordFromPartOfSpeech(hsWord);

		if (wordGO != null)
		{
			var uiWord = wordGO.GetComponent<UI_HidingWord>();
			uiWord.hideAndSeekManager = this;

			// The spot is taken only after a prefab is found, so a failed lookup does not use up a
			// spot.
			var _hideAndRevealSpot = unusedHideAndRevealSpots[0];
			unusedHideAndRevealSpots.RemoveAt(0);

			uiWord.parent = _hideAndRevealSpot.hidingSpot;
			uiWord.transform.SetParent(uiWord.parent, false);

			uiWord.SetUI(hsWord, bookcode, currentPageData.sentence, false);
			uiWord.SetWordForm();
			uiWord.gameObject.layer = _hideAndRevealSpot.hidingSpot.gameObject.layer;

			uiWord.transform.position = _hideAndRevealSpot.hidingSpot.position;
			uiWord.HideAndRevealSpots = _hideAndRevealSpot;

			SetWordEventListeners(uiWord);

			return uiWord;
		}

		return null;
	}
		
	/// <summary>
	/// Words beyond the number of free spots are skipped, and a null result is not added.
	/// </summary>
	private void CreateUIWordsFromLearningElements()
	{
		Debug.Log("CreateUIWordsFromLearningElements");

		foreach (HideAndSeekWord hsWord in hsWordsToShowInGame)
		{
			if (unusedHideAndRevealSpots.Count > 0)
			{
				// Create words.
				UI_HidingWord uiWord = CreateUIWord(hsWord);
				if (uiWord != null)
				{
					hidingWords.Add(uiWord);
				}
			}
		}
	}

	private void SetWordEventListeners(UI_HidingWord uiWord)
	{
		uiWord.SetListener_OnBeginDrag(OnBeginDragOfWord);
		uiWord.SetListener_OnEndDrag(OnEndDragOfWord);
	}

	/// <summary>
	/// Picks one answer word for the sentence, looking for a whole-word, case-insensitive match. It
	/// tries game words other than previousWord first, then learnt words other than previousWord,
	/// then previousWord if it still matches, and finally the word mapped to this sentence in
	/// AppUtils.wordsInPages. It then builds the sentence box around that answer, wires every text
	/// view and adds hint shapes to blanks.
	/// </summary>
	private void InitializeSentenceBox()
	{
		sentenceBox.ShowFillInTheBlanks();
		sentenceBox.SetLevel(SLevel.Show_Blanks);

		var resultList = new List<HideAndSeekWord>();

		// find the first match from the hiding words
		foreach (HideAndSeekWord word in hsWordsToShowInGame)
		{
			// The pattern needs the start, the end or a non-word character on each side. In 'The
			// cat sat.', 'cat' matches but 'at' does not; Regex.Escape keeps any punctuation in a
			// word name literal.
			bool isMatch = Regex.Match(currentPageData.sentence, "(^|\\W)" + Regex.Escape(word.wordName) + "($|\\W)", RegexOptions.IgnoreCase).Success;
			if (isMatch && !previousWord.Equals(word))
			{
				previousWord = word;
				resultList.Add(word);
				break;
			}
		}

		if (resultList.Count == 0)
		{
			foreach (HideAndSeekWord word in currentPageData.GetHSWordsLearnt())
			{
				bool isMatch = Regex.Match(currentPageData.sentence, "(^|\\W)" + Regex.Escape(word.wordName) + "($|\\W)", RegexOptions.IgnoreCase).Success;
				if (isMatch && !previousWord.Equals(word))
				{
					previousWord = word;
					resultList.Add(word);
					break;
				}

			}
			// still not found, use the previous word as the answer

			if (resultList.Count == 0)
			{
				// previousWord is reused only when its name is not empty and still appears in the
				// sentence.
				if (!previousWord.wordName.Equals(String.Empty) && Regex.Match(currentPageData.sentence, "(^|\\W)" + Regex.Escape(previousWord.wordName) + "($|\\W)", RegexOptions.IgnoreCase).Success)
				{
					resultList.Add(previousWord);
				}

				// Still not found just take the first one
				if (resultList.Count == 0)
				{
					// Looked up by the full sentence text.
					resultList.Add(AppUtils.wordsInPages[currentPageData.sentence]);
				}
			}
		}
		
		// first find out the hsword used in this page
		// then initialize the sentence box using that hsword
		var uiWord = CreateUIWord(resultList[0]);
		if (uiWord != null)
		{
			// Compared by hsWord, so the answer is not doubled when it is already in play; in that
			// case the extra object is destroyed, and its spot stays taken.
			if (!hidingWords.Exists(w => w.hsWord.Equals(uiWord.hsWord)))
			{
				hidingWords.Add(uiWord);
			}
			else
			{
				Destroy(uiWord.gameObject);
			}
		}

		Initialize_SentenceBox(MiniGameType.HideAndSeek, currentPageData.sentence, resultList, true);

		// Every text view gets drop, click and hover listeners; only blanks get a hint shape.
		foreach (var textView in sentenceBox.TextViewChildren)
		{
			textView.SetWordDropListener(OnWordDropOnSentenceBoxTextView);
			textView.SetListener_OnClick_TextView(OnTextViewClick);
			textView.SetWordPointerEnterListener(OnWordPointerEnterSentenceBoxTextView);

			if (textView.isBlank)
			{
				CreateHintShapeForBlankTile(textView);
			}
		}

		// Runs after the text views are set up, so the first blank can be found.
		PromptForNextAnswerWord();
	}
	/// <summary>
	/// Handle to the repeating spoken prompt. Each PromptForNextAnswerWord replaces it, and a
	/// correct drop stops it.
	/// </summary>
	Coroutine promptCoroutine;
	/// <summary>
	/// Normalizes both names by removing special characters, lower-casing and trimming. Returns the
	/// word sets of the first word in play whose name matches, or an empty list when none does.
	/// </summary>
	public List<WordSet> GetWordSet(string wordName)
	{
		var iWordNameLower = StringUtil.RemoveSpecialCharactersInString(wordName).ToLower().Trim();
		foreach (var uiWord in hidingWords)
		{
			var hsWord = uiWord.hsWord;
			var hsWordNameLower = StringUtil.RemoveSpecialCharactersInString(hsWord.wordName).ToLower().Trim();
			if (iWordNameLower.Equals(hsWordNameLower))
			{
				// We have found the HS words that matches our uiWord.wordNameText !!!!
				return hsWord.wordset;
			}
		}

		return new List<WordSet>();
	}

	/// <summary>
	/// Looks up the word sets for the blank's text and finds the first form whose value equals the
	/// blank, lower-cased with punctuation trimmed. That form's key and the set's part of speech
	/// choose the hint shape, which is parented at the tile's centre and shown. The search stops at
	/// the first matching form, even if no shape could be created.
	/// </summary>
	private void CreateHintShapeForBlankTile(UI_TextView_DropListener uiTextView)
	{
		Debug.Log("SB HINTING >>  CreateHintShapeForBlankTile");
		string iWordNameLower = uiTextView.textView.text.Trim().ToLower();
		iWordNameLower = StringUtil.TrimPunctuation(iWordNameLower);
		var wordSetList = GetWordSet(iWordNameLower);
		if (wordSetList != null && wordSetList.Count > 0)
		{
			foreach (WordSet wordSet in wordSetList)
			{
				foreach (KeyValuePair<string, string> entry in wordSet.forms)
				{
					String key = entry.Key;
					String value = entry.Value; // this is the actual word form
					String vWordNameLower = StringUtil.TrimPunctuation(value.Trim().ToLower());
					Debug.Log(" >>>>> SB HINTING >> Word Name :" + vWordNameLower + ", TextView Name :" + iWordNameLower);
					if (vWordNameLower.Equals(iWordNameLower))
					{
						Debug.Log("  >>>>>>>>>> Create Hint Shape.....");
						GameObject hintShapeGo = ResourceLoader.instance.CreateGameObject_AnimalHintShape(wordSet.pos, key);

						if (hintShapeGo != null)
						{
							hintShapeGo.transform.SetParent(uiTextView.transform, false);
							hintShapeGo.transform.localPosition = new Vector2(0, 0);

							uiTextView.hintShapeGO = hintShapeGo;

							uiTextView.SetTrigger_Show_HintShape();
						}

						return;
					}
				}
			} // end of iterate wordSetList
		}
		else
		{
			DebugExtension.LogError("CANNOT FIND WORD SET OF WORD NAME >" + iWordNameLower + "<");
		}
	}

	/// <summary>
	/// Currently not used.
	/// </summary>
	/// <returns>The hint shape based on word form.</returns>
	private GameObject CreateHintShapeBasedOnWordForm()
	{
		return null;
	}

	private void OnWordPointerEnterSentenceBoxTextView(UI_TextView_DropListener textView, WordDropEventArgs args)
	{
		sentenceBox.OnTextViewPointerEnter(textView);
	}

	/// <summary>
	/// Used as the timer's callback and by the Next Page test button. It removes the hint shapes,
	/// then runs the timeout sequence.
	/// </summary>
	public override void OnTimerRanOut()
	{
		(sentenceBox as SentenceBox_HideAndSeek).DestroyAllHintShapes();

		StartCoroutine(OnTimerRanOut_Async());
	}

	private IEnumerator OnTimerRanOut_Async()
	{
		// If the worm has already eaten a word this round, the timeout does nothing, and the
		// correct-drop path ends the page.
		if (!hasAteWord)
		{
			Debug.Log("OnTimerRanOut");
			AudioManager.instance.PlaySFX_Hns_Timer_Expiring();
			yield return StartCoroutine(timer.PlayTimerRanOutAnimation_Async());
			yield return StartCoroutine(OnChaseComplete_Async(false, null));
		}
	}

	/// <summary>
	/// The blank being prompted and its word, exposed to the prompt system through
	/// GetBlankTextViewForPrompting and GetHidingWordForPrompting.
	/// </summary>
	private UI_TextView_BlankWord currentBlankTextView = null;
	private UI_HidingWord currentHidingWord = null;

	/// <summary>
	/// Tapping a blank points prompting at it and speaks its prompt once.
	/// </summary>
	private void OnTextViewClick(UI_TextView_DropListener textView)
	{
		if (textView.isBlank)
		{
			currentBlankTextView = textView;
			currentHidingWord = GetHidingWordFromName(textView.textView.text);

			string prompt = currentPageData.mPage.GetPrompt(textView.textView.text, Settings.instance.language);
			DebugExtension.Log("OnTextViewClick >> Prompt :" + prompt);
			StartCoroutine(AudioManager.instance.SpeakUsingTTS_Async(prompt, Settings.instance.language, () => { }));
		} 
	}

	/// <summary>
	/// A drop is correct when the dropped word's text, trimmed and lower-cased, equals the blank's
	/// text with special characters removed, and the sentence box also accepts the tile's index.
	/// Example: a word showing 'Cat' matches a blank reading 'cat'.
	/// </summary>
	private bool IsCorrectWordDropped(UI_TextView_DropListener uiTextView, UI_HidingWord uiHidingWord)
	{
		string _wordName = uiHidingWord.wordNameText.text.Trim().ToLower();
		string learningElement = uiTextView.textView.text.Trim().ToLower();
		learningElement = StringUtil.RemoveSpecialCharactersInString(learningElement);

		if (_wordName.Equals(learningElement) && sentenceBox.IsCorrectIndex(uiTextView))
		{
			DebugExtension.Log("Correct Word Dropped");
			return true;
		}
		DebugExtension.Log("Correct Word Not Dropped >> _wordName :" + _wordName + ", _learningElement :" + learningElement);
		return false;
	}

	#region Destroy Hiding Words and Reset variables

	/// <summary>
	/// Used on a page change: every spot goes back into the pool in a new random order before the
	/// old words are destroyed.
	/// </summary>
	private void DestroyWordsAndFreeHidingSpots()
	{
		unusedHideAndRevealSpots = hidingAndRevealSpots.ToList();
		unusedHideAndRevealSpots.Shuffle();

		DestroyHidingWords();
	}

	/// <summary>
	/// Removes entries from the front until the list is empty, destroying each one that is not
	/// null.
	/// </summary>
	private void DestroyHidingWords()
	{
		while (hidingWords.Count > 0)
		{
			var hidingWord = hidingWords[0];
			hidingWords.RemoveAt(0);

			if (hidingWord != null)
			{
				Destroy(hidingWord.gameObject);
			}
		}

		hidingWords.Clear();
	}

	#endregion

	/// <summary>
	/// Tears the game down. It stops prompts and shaking, removes the shake callback, and hides the
	/// score, game menu and intro. It clears the current game, unblocks clicks and destroys
	/// leftover end-of-book particles. Last, it removes this manager's object and unloads the
	/// game's bundle.
	/// </summary>
	public override void ExitGame()
	{
		PromptManager.instance.StopPrompting();
		MeasureShaking.instance.enableShake = false;
		MeasureShaking.instance.SetOnDeviceShakenAction(null);

		GameSupportManagers.instance.scoreManager.HideScoreDisplay();
		GameSupportManagers.instance.pauseMenu.ToggleGameMode(false);

		GameSupportManagers.instance.introManager.Show(false);
		GameSupportManagers.instance.currentGamesManager = null;
		GameSupportManagers.instance.SetActiveState_ClickBlocker(false);

		if (particles_BookEnd != null)
		{
			Destroy(particles_BookEnd.gameObject);
		}

		ResourceLoader.instance.DestroyPopup(this.gameObject);
		GameODRHandler.instance.UnloadODRBundle(MiniGameType.HideAndSeek);
	}


	#endregion

	#region Event Handlers

	/// <summary>
	/// While a word is dragged it sits under parent_DraggingWord at the same world position;
	/// OnEndDragOfWord returns it to its own hiding-spot parent.
	/// </summary>
	private void OnBeginDragOfWord(UI_HidingWord uiWord)
	{
		uiWord.transform.SetParent(parent_DraggingWord, worldPositionStays: true);

		(sentenceBox as SentenceBox_HideAndSeek).OnHidingWordBeginDrag(uiWord);
	}

	private void OnEndDragOfWord(UI_HidingWord uiWord)
	{
		uiWord.transform.SetParent(uiWord.parent, worldPositionStays: true);
		(sentenceBox as SentenceBox_HideAndSeek).OnHidingWordEndDrag(uiWord);
	}

	/// <summary>
	/// Blocks clicks on every drop. Other active words scurry back, and the dropped word stops
	/// moving. A drop on a blank counts an attempt, parks the word 10 units below the tile, scales
	/// it down, and branches on correctness; both branches unblock clicks later. A drop anywhere
	/// else sends the word back and unblocks clicks at once.
	/// </summary>
	private void OnWordDropOnSentenceBoxTextView(UI_TextView_DropListener textView, WordDropEventArgs args)
	{
		Debug.Log("OnWordDropOnSentenceBoxTextView");
		GameSupportManagers.instance.SetActiveState_ClickBlocker(true);
		AudioManager.instance.PlaySFX_Hns_Word_DropInBlankTile();

		// Set the word that is being dropped.
		UI_HidingWord _uiWord = args.uiWord as UI_HidingWord;

		foreach (var uiWord in hidingWords)
		{
			if (uiWord.isActive)
			{
				if (uiWord != _uiWord)
				{
					uiWord.MoveBackToHidingPlace(isScurrying: true, onMove_Complete: () =>
					{
					});
				}
				else
				{
					uiWord.StopAutomaticMoving();
				}
			}
		}

		if (textView.isBlank)
		{
			// Counted before the check, so a first-try correct drop sees numberOfAttempts 1 and
			// scores 100.
			numberOfAttempts++;

			_uiWord.transform.SetParent(parent_DraggingWord, worldPositionStays: true);
			_uiWord.transform.position = textView.transform.position + new Vector3(0, -10, 0);
			_uiWord.ScaleDown();
			_uiWord.isDroppedInBlank = true;

			string iAnswer = textView.textView.text.Trim();
			string wordDropped = _uiWord.wordNameText.text.Trim();
			bool correctDropStatus = IsCorrectWordDropped(textView, _uiWord);
			if (correctDropStatus)
			{
				textView.myCanvasGroup.alpha = 0;
				sentenceBox.SetBlankTileAsValidTile();

				StartCoroutine(OnWordDropped_Correct(_uiWord));
			}
			else
			{
				StartCoroutine(OnWordDropped_Incorrect(_uiWord, textView));
			}

			// Analytics record the blank text, the dropped text, the outcome and the timer value
			// for both outcomes.
			FSEventManager.Instance.SendEvent("Word Dropped", new Dictionary<string, object>
			{
				{ "blank word", iAnswer },
				{ "dropped word", wordDropped },
				{ "status", correctDropStatus },
				{ "Timer", timer.time }
			});
		}
		else
		{
			// move it back to the previous parent
			_uiWord.MoveBackToHidingPlace(isScurrying: true, onMove_Complete: () =>
			{
				CheckToShowPrompt();
			});

			GameSupportManagers.instance.SetActiveState_ClickBlocker(false);
		}
	}

	/// <summary>
	/// Stops the spoken prompt and removes the word from hidingWords so lookups and prompts skip
	/// it. It reports the solved puzzle with the timer value, runs the chase ending, unblocks
	/// clicks, and prompts for the next blank if one is found.
	/// </summary>
	private IEnumerator OnWordDropped_Correct(UI_HidingWord _uiWord)
	{
		DebugExtension.Log("OnWordDropped_Correct");

		// Stop prompt.
		if (promptCoroutine != null)
			StopCoroutine(promptCoroutine);

		hidingWords.Remove(_uiWord);

		var pr = new GameState.Internal.HSPuzzleResult();
		pr.wordName = _uiWord.wordNameText.text.ToLower();
		pr.time = timer.time;

		GameInitManager.instance.stateManager.HandleEvent(GameState.TriggerEvent.HSPuzzleDone,
			new List<object>{
				pr
			});

		yield return StartCoroutine(WordDroppedProperly(_uiWord, byUser: true));

		GameSupportManagers.instance.SetActiveState_ClickBlocker(false);

		PromptForNextAnswerWord();
	}

	private IEnumerator OnWordDropped_Incorrect(UI_HidingWord _uiWord, UI_TextView_DropListener uiTextView)
	{
		DebugExtension.Log("OnWordDropped_Incorrect");
		yield return StartCoroutine(PlayAnimation_WrongWordDropped_Async(_uiWord, uiTextView));
	}

	/// <summary>
	/// The worm takes the wrong word and the failure is reported. After the spit event the word
	/// reappears at the worm's spit point at normal scale. If one of its forms matches the blank,
	/// it changes form and hides again; otherwise it is disabled once it gets back. Then the text
	/// views' alpha is reset, the worm returns, and clicks unblock.
	/// </summary>
	private IEnumerator PlayAnimation_WrongWordDropped_Async(UI_HidingWord _uiWord, UI_TextView_DropListener uiTextView)
	{
		DebugExtension.Log("PlayAnimation_WrongWordDropped_Async");

		yield return StartCoroutine(PlayAnimation_WormEatWord(_uiWord, isCorrectWord: false));

		SendEvent_HnS_OnWrongWordDropped(_uiWord);

		// The spit event arrives after the eat wait in PlayAnimation_WormEatWord has already
		// returned.
		while (!hasCompletedAnimation_Spit)
		{
			yield return new WaitForEndOfFrame();
		}

		hasCompletedAnimation_Spit = false;

		_uiWord.transform.SetParent(_uiWord.parent, true);

		_uiWord.transform.position = worm_burrowed.trans_SpitWordPos.position;
		_uiWord.gameObject.SetActive(true);

		_uiWord.ResetScale();

		AudioManager.instance.PlaySFX_Hns_Worm_SadOnWrongWordDropped();
		yield return new WaitForSeconds(0.2f);
		if (HasCorrectForm(_uiWord, uiTextView))
		{
			SetCorrectForm(_uiWord, uiTextView);
			_uiWord.MoveBackToHidingPlace(isScurrying: true, onMove_Complete: () =>
			{
				CheckToShowPrompt();
			});
		}
		else
		{
            _uiWord.MoveBackToHidingPlace(isScurrying: true, onMove_Complete: () =>
            {
                DisableHiddenWord(_uiWord);
            });
		}
		

		yield return new WaitForSeconds(1f);
		(sentenceBox as SentenceBox_HideAndSeek).ResetCanvasGroupAlphaOfTextViews();

		// Worm hides in burrow.
		yield return StartCoroutine(MoveBurrowedWormBackToWaitingPosition_Async());

		GameSupportManagers.instance.SetActiveState_ClickBlocker(false);
	}

	/// <summary>
	/// True when any form value in any of the word's sets equals the blank's text, trimmed,
	/// lower-cased and stripped of special characters. Example: a word with forms 'run' and 'ran'
	/// matches the blank 'Ran' through 'ran'.
	/// </summary>
	public bool HasCorrectForm(UI_HidingWord uiWord, UI_TextView_BlankWord uiTextView)
    {
		var blankWord = uiTextView.textView.text.Trim().ToLower();
		blankWord = StringUtil.RemoveSpecialCharactersInString(blankWord);

		var wordSet = uiWord.hsWord.wordset;

		foreach (var wordSet1 in wordSet)
		{
			var wordDict = wordSet1.forms;
			foreach (KeyValuePair<string, string> dictItem in wordDict)
			{
				if (blankWord.Equals(dictItem.Value.ToLower()))
					return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Moves the word to its next form; the blank text view does not affect which form is chosen.
	/// </summary>
	public void SetCorrectForm(UI_HidingWord uiWord, UI_TextView_BlankWord  uiTextView)
    {
		uiWord.CycleToNextWordForm(false, -1);
	}

	/// <summary>
	/// Marks the word inactive and hides it; the drop handler skips inactive words when it sends
	/// words back.
	/// </summary>
	public void DisableHiddenWord(UI_HidingWord uiWord)
	{
		uiWord.isActive = false;
		uiWord.gameObject.SetActive(false);
	}

	/// <summary>
	/// Sends the same payload as a solved puzzle, but as a failure event.
	/// </summary>
	private void SendEvent_HnS_OnWrongWordDropped(UI_HidingWord _uiWord)
	{
		var pr = new GameState.Internal.HSPuzzleResult();
		pr.wordName = _uiWord.wordNameText.text.ToLower();
		pr.time = timer.time;

		GameInitManager.instance.stateManager.HandleEvent(GameState.TriggerEvent.HSPuzzleFailed,
	new List<object>
	{
				pr
	});
	}

	/// <summary>
	/// Waits for the hide-in-burrow event, then for the FadeOffBurrow clip length, then shows the
	/// worm facing the camera. Finally it clears the spit and burrow flags for the next word.
	/// </summary>
	private IEnumerator MoveBurrowedWormBackToWaitingPosition_Async()
	{
		while (!hasCompletedAnimation_HideInBurrow)
		{
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForSeconds(AnimatorUtils.GetAnimationClipLength(worm_burrowed.animator, "FadeOffBurrow"));

		yield return StartCoroutine(PlayAnimation_ShowWormInFrontOfCamera_Async());

		hasCompletedAnimation_Spit = false;
		hasCompletedAnimation_HideInBurrow = false;
	}

	/// <summary>
	/// Shows the burrowed worm for the length of its come-out clip and sets it to look at the user,
	/// then swaps back to the main worm.
	/// </summary>
	private IEnumerator PlayAnimation_ShowWormInFrontOfCamera_Async()
	{
		ShowBurrowedWorm();
		worm_burrowed.SetTrigger_ComeOutOfBeforeCamera(isShowingIntro: false);

		yield return new WaitForSeconds(AnimatorUtils.GetAnimationClipLength(worm_burrowed.animator, "ComeOutBeforeCamera"));

		worm_burrowed.SetTrigger_Idle_LookAtUser();

		ShowMainWorm();
	}

	/// <summary>
	/// Ends the chase as a success unless hasAteWord is already set.
	/// </summary>
	public IEnumerator WordDroppedProperly(UI_HidingWord _uiWord, bool byUser)
	{
		if (!hasAteWord)
		{
			var pos = new Vector2(0, 0);
			if (_uiWord != null)
				pos = _uiWord.wordNameText.transform.position;

			yield return StartCoroutine(OnChaseComplete_Async(true, _uiWord));
		}
	}

	/// <summary>
	/// Targets the first blank in text-view order. It records that blank and its word and restarts
	/// the repeating prompt.
	/// </summary>
	private void PromptForNextAnswerWord()
	{
		foreach (var textView in sentenceBox.TextViewChildren)
		{
			if (textView.isBlank)
			{
				currentBlankTextView = textView;
				currentHidingWord = GetHidingWordFromName(textView.textView.text);

				string prompt = currentPageData.mPage.GetPrompt(textView.textView.text, Settings.instance.language);
				DebugExtension.Log("PromptForNextAnswerWord :" + prompt);

				if (promptCoroutine != null)
					StopCoroutine(promptCoroutine);
				promptCoroutine = StartCoroutine(RepeatPromptQuestion(prompt, Settings.instance.language));
				break;
			}
		}
	}

	/// <summary>
	/// Speaks the prompt four times with growing gaps: after 1 s, then after a further 5, 10 and 15
	/// s. So the fourth prompt starts at least 31 s after the first wait, plus speaking time.
	/// </summary>
	IEnumerator RepeatPromptQuestion(string prompt, Language lan)
	{
		yield return new WaitForSeconds(1);
		yield return StartCoroutine(AudioManager.instance.SpeakUsingTTS_Async(prompt, lan, () => { }));
		yield return new WaitForSeconds(5);
		yield return StartCoroutine(AudioManager.instance.SpeakUsingTTS_Async(prompt, lan, () => { }));
		yield return new WaitForSeconds(10);
		yield return StartCoroutine(AudioManager.instance.SpeakUsingTTS_Async(prompt, lan, () => { }));
		yield return new WaitForSeconds(15);
		yield return StartCoroutine(AudioManager.instance.SpeakUsingTTS_Async(prompt, lan, () => { }));
	}

	/// <summary>
	/// Shows the timed prompt if every word is exposed, or if no word is still moving back to its
	/// hiding place.
	/// </summary>
	public void CheckToShowPrompt()
	{
		if (IsAllWordsOnGround())
		{
			PromptManager.instance.CheckToShowPrompt(useTimer: true);
		}
		else if (IsAllWordsHidden())
		{
			PromptManager.instance.CheckToShowPrompt(useTimer: true);
		}
	}

	/// <summary>
	/// Null entries are ignored, and an empty list counts as true.
	/// </summary>
	public bool IsAllWordsOnGround()
	{
		foreach (var hidingWord in hidingWords)
		{
			if (hidingWord != null)
			{
				if (!hidingWord.IsExposed)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Null entries are ignored, and an empty list counts as true.
	/// </summary>
	public bool IsAllWordsHidden()
	{
		foreach (var hidingWord in hidingWords)
		{
			if (hidingWord != null)
			{
				if (hidingWord.isMovingBackToHidingPlace)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Null entries are ignored, and an empty list gives false.
	/// </summary>
	public bool AreWordsMovingInScreen()
	{
		foreach (var hidingWord in hidingWords)
		{
			if (hidingWord != null)
			{
				if (hidingWord.isMoving)
				{
					return true;
				}
			}
		}
		return false;
	}

	public UI_TextView_BlankWord GetBlankTextViewForPrompting()
	{
		return currentBlankTextView;
	}

	public UI_HidingWord GetHidingWordForPrompting()
	{
		return currentHidingWord;
	}

	/// <summary>
	/// Special characters are removed only from the input; each word's own name is only lower-cased
	/// and trimmed. Returns null when nothing matches.
	/// </summary>
	public UI_HidingWord GetHidingWordFromName(string wordName)
	{
		string iLearningElement_LowerCase = StringUtil.RemoveSpecialCharactersInString(wordName).ToLower().Trim();
		foreach (var hidingWord in hidingWords)
		{
			if (hidingWord != null)
			{
				if (iLearningElement_LowerCase.Equals(hidingWord.mWord.wordName.ToLower().Trim()))
				{
					return hidingWord;
				}
			}
		}
		return null;
	}

	#region Worm Animation Event Listeners

	public void OnBeginBitingWord()
	{
	}

	/// <summary>
	/// Animation event: lets PlayAnimation_WormEatWord hide the word. While the flag is set,
	/// OnTimerRanOut_Async and WordDroppedProperly do nothing.
	/// </summary>
	public void OnEndEatingWord()
    {
		hasAteWord = true;
	}

	public void OnHasCompletedEatAnimation()
	{
		Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@ OnHasCompletedEatAnimation");
		hasCompletedAnimation_Eat = true;
	}

	public void OnHasCompletedSpitAnimation()
	{
		Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@ OnHasCompletedSpitAnimation");
		hasCompletedAnimation_Spit = true;
	}

	public void OnHasCompletedHideInBurrowAnimation()
	{
		Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@ OnHasCompletedHideInBurrowAnimation");
		hasCompletedAnimation_HideInBurrow = true;
	}
	#endregion

	/// <summary>
	/// Leaving from the pause menu plays the base intro without the book details popup and then
	/// exits the game.
	/// </summary>
	public override void OnButtonClick_ExitGame(bool _isShowingPauseMenu)
	{
		StartCoroutine(base.PlayAnimation_ShowIntro(false, () =>
		{
			ExitGame();
		}));
	}

	public void OnButtonClick_Test_DeviceShook()
	{
		OnDeviceShook("shake button");
	}

	/// <summary>
	/// Test button: behaves like an expired timer, so the page fails and the game moves on.
	/// </summary>
	public void OnButtonClick_Test_NextPage()
	{
		OnTimerRanOut();
	}

	/// <summary>
	/// Test button: jumps straight to the story ending from any page.
	/// </summary>
	public void OnButtonClick_Test_SkipStory()
	{
		StartCoroutine(OnStoryEnd_Async());
	}
	#endregion
}
