/*
 * Abstract base for the mini-game screens: it starts a game on a book page and hides the shared UI
 * pieces (sentence box, timer, progress bar, worm, dancing book) behind small calls.
 * InitializeGame must run first. It makes this the current manager on GameSupportManagers, loads
 * the book there if the code changed, clamps the page index, sets the starting score and raises
 * the OpenBook state event. The book and book code are read through that singleton, not stored
 * here. Subclasses supply timer-expiry, exit, per-page data and test-button behaviour, and the
 * exit path fades back through the intro.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public abstract class GamesManager : MonoBehaviour
{
	#region Public Variables
	[Header("For Animations")]
	public Animator dancingBookAnimator;

	public ParticleSystem particles_BookEnd;

	[Header("Sentence Box")]
	public UI_SentenceBox sentenceBox;

	[Header("UI Worm")]
	public UI_Worm worm;

	[HideInInspector] public GameObject billboardImageGameobject;

	public bool hasAteWord;

	[Header("Game Specific Items")]
	public UI_Canvas_Timer timer;
	public bool isShowing = true;
	public Transform parent_ImageBillBoard;
	public UIProgressBar progressBar;

	[Header("Story Specific Items")]
	public int currentPageIndex;
	public GamePageData currentPageData;
	public int wordListIndex = -1;
	/// <summary>
	/// Has the same shape as the pre-blank list that GamePageData's sentence constructor takes.
	/// </summary>
	public List<List<Word>> preSenblanks = new List<List<Word>>();
	#endregion

	#region Private and Protected Variables
	private RectTransform _myRectTrans;
	#endregion

	#region Abstract Functions
	/// <summary>
	/// InitializeGame registers this as the timer's ran-out listener.
	/// </summary>
	public abstract void OnTimerRanOut();
	public abstract void ExitGame ();
	public abstract GamePageData GetCurrentPageData (int currentPageIndex);
	public abstract void SetState_TestButtons (bool state);
	#endregion

	// Base Functions
	public ParticleSystem CreateConfettiCrackers()
	{
		// The particle object is created and played but not kept here; the returned system lets
		// the caller stop or remove it.
		GameObject go = ResourceLoader.instance.CreateParticles_BookEnd ();

		ParticleSystem particleSystem = go.GetComponent<ParticleSystem> ();
		particleSystem.Play();
		AudioManager.instance.PlaySFX_Fireworks ();

		return particleSystem;
	}

	#region Animations
	public IEnumerator PlayAnimation_HideFillInTheBlanks()
	{
		DebugExtension.Log ("PlayAnimation_HideFillInTheBlanks");

		// Hides at once, then yields a single frame before finishing.
		this.HideFillInTheBlanks ();

		yield return null;
	}

	public IEnumerator PlayAnimation_BookBecomesAliveFromProgressBar()
	{
		DebugExtension.Log ("PlayAnimation_BookBecomesAliveFromProgressBar");

		AudioManager.instance.PlaySFX_ProgressBarToBook();

		this.dancingBookAnimator.Play ("BecomeAlive");
		// Waits for the clip length plus one second, so a 2.5-second clip waits 3.5 seconds.
		yield return new WaitForSeconds (AnimatorUtils.GetAnimationClipLength (this.dancingBookAnimator, "BecomeAlive") + 1);
	}

	/// <summary>
	/// The base version ignores showBookDetailsPopup. It fades to black, runs the optional action
	/// while the screen is black, then fades back, and each fade finishes before the next step
	/// starts.
	/// </summary>
	public virtual IEnumerator PlayAnimation_ShowIntro(bool showBookDetailsPopup, UnityAction action_ExecuteBeforeShowingIntro)
	{
		DebugExtension.Log ("PlayAnimation_ShowIntro");

		yield return StartCoroutine(ScreenManager.instance.FadeInToBlack_Async());

		if(action_ExecuteBeforeShowingIntro != null)
		{
			action_ExecuteBeforeShowingIntro();
		}

		yield return StartCoroutine(ScreenManager.instance.FadeOutFromBlack_Async());
	}

	public IEnumerator PlayAnimation_ReadBookAppearsOnCompletedShelf()
	{
		DebugExtension.Log ("PlayAnimation_ReadBookAppearsOnCompletedShelf");
		yield return null;
	}
	#endregion

	#region Fill In The Blanks
	public virtual void Initialize_SentenceBox<T> (MiniGameType gameType, string sentence, List<T> words, bool show) where T : Word
	{
		this.sentenceBox.Initialize_FillInTheBlanks <T>(gameType, sentence, words, show);
	}

	public void AssignVariables_SentenceBox()
	{
		this.sentenceBox.AssignVariables_SentenceBox ();
	}

	public IEnumerator UpdateFillInTheBlanks_Async(string wordName, bool isCorrectlySpoken)
	{
		yield return StartCoroutine (this.sentenceBox.UpdateFillInTheBlanks_Async (wordName, isCorrectlySpoken));
	}

	public List<UI_TextView_BlankWord> GetTextViewFromBlankWordList(string learningElementName)
	{
		return this.sentenceBox.GetTextViewFromBlankWordList (learningElementName);
	}

	public bool IsShowingFillInTheBlanks()
	{
		return this.sentenceBox.isShowingFillInTheBlanks;
	}

	public void ShowFillInTheBlanks()
	{
		this.sentenceBox.ShowFillInTheBlanks ();
	}

	public void HideFillInTheBlanks()
	{
		this.sentenceBox.HideFillInTheBlanks ();
	}
	#endregion

	#region Timer
	public void ShowTimerExplosion()
	{
		// These timer coroutines run on this manager, so deactivating its GameObject stops them
		// partway. The explosion passes Failure, and the confetti passes the caller's state after
		// the burst sound.
		StartCoroutine(this.timer.HideTimer_Async (true, ChaseSuccessState.Failure));
	}

	public void ShowTimerConfetti(ChaseSuccessState chaseSuccessState)
	{
		AudioManager.instance.PlaySFX_TimerColorBurst();
		StartCoroutine(this.timer.HideTimer_Async (true, chaseSuccessState));
	}

	public void HideTimer()
	{
		StartCoroutine(this.timer.HideTimer_Async (false, ChaseSuccessState.None));
	}
	#endregion

	#region Progress Bar
	public void CreateProgressBar()
	{
		// The bar is activated and then built from the book held by GameSupportManagers, so
		// InitializeGame must already have loaded one.
		this.progressBar.gameObject.SetActive (true);
		this.progressBar.HideAnimatorImage ();
		this.progressBar.Create (this.mBook);
	}

	public void ClearProgressBar()
	{
		this.progressBar.Clear ();
	}

	public void ShowProgressBar()
	{
		this.progressBar.Show ();
	}


	public void HideProgressBar()
	{
		this.progressBar.Hide ();
	}

	public UIProgressBarTile GetCurrentPageFromProgressBar()
	{
		// Uses the page index that InitializeGame clamped.
		return this.progressBar.GetCurrentPageTile (this.currentPageIndex);
	}
	#endregion

	#region Message
	public virtual void OnBillboardPageClose()
	{
		GameSupportManagers.instance.isShowingBillboard = false;
	}
	#endregion

	#region Worm
	public virtual void WormStartCrying()
	{
		Debug.Log ("WormStartCrying");
		AudioManager.instance.Play_LoseWord();
		this.worm.Cry ();
	}

	public virtual void WormStartSmilingAfterCrying()
	{
		Debug.Log ("WormStartSmilingAfterCrying");
		this.worm.Smile ();
	}

	public virtual void WormStartEatingWord(UI_RunningWord uiWord)
	{
		Debug.Log ("WormStartEatingWord");
		this.worm.EatWord (uiWord);
	}
	#endregion

	#region Getters and Setters
	public RectTransform MyRectTrans
	{ get 
		{ 
			// The component is looked up on first use and then cached.
			if (this._myRectTrans == null) 
			{
				this._myRectTrans = this.gameObject.GetComponent <RectTransform> ();
			}
			return  this._myRectTrans; 
		} 
	}

	public string bookcode
	{ get { return GameSupportManagers.instance.Bookcode; } }

	public MBook mBook
	{ get { return GameSupportManagers.instance.Mbook; } }

	#endregion
	public virtual void InitializeGame(string _bookcode, int pageIndex)
	{
		// This runs before the book check, so this manager stays current even when no book loads
		// and the rest is skipped.
		GameSupportManagers.instance.currentGamesManager = this;
		PromptManager.instance.CheckForPromptMode ();

		// The same code reuses the MBook already loaded; a different code replaces it.
		if (!GameSupportManagers.instance.Bookcode.Equals(_bookcode))
		{
			GameSupportManagers.instance.SetMBook(_bookcode);
		}

		if (this.mBook != null)
		{
			//to switch off the autolock feature from Mobile settings.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			this.isShowing = true;
			this.hasAteWord = false;
			GameSupportManagers.instance.isShowingBillboard = false;

			//Stop Prompting..
			PromptManager.instance.StopPrompting();
			
			if(this.timer != null)
			{
				this.timer.parentGameManager = this.transform;
				this.timer.SetTimerRanOutListener (new UI_Canvas_Timer.TimerRanOutListener(OnTimerRanOut));
			}

			// An index past the end goes to the last page, so pageIndex 12 on a 10-page book gives
			// 9. Negative values are kept, and an empty book gives -1.
			if (pageIndex < this.mBook.pages.Count)
			{
				this.currentPageIndex = pageIndex;
			} 
			else
			{
				this.currentPageIndex = (this.mBook.pages.Count - 1);
			}

			int accumulatedScore = 0;
			// The first page starts at zero; later pages resume from the story score the app state
			// controller reports.
			if (this.currentPageIndex == 0)
			{
				accumulatedScore = 0;
			} 
			else
			{
				accumulatedScore = GameInitManager.instance.stateManager.appStateController.GetCurrentStoryScore ();
			}
			if(GameSupportManagers.instance.scoreManager != null)
				GameSupportManagers.instance.scoreManager.SetAccumulatedScore(accumulatedScore);

			// The event carries the requested pageIndex, not the clamped currentPageIndex,
			// together with the score and the game type name.
			GameInitManager.instance.stateManager.HandleEvent (GameState.TriggerEvent.OpenBook, new List<object> () { _bookcode, pageIndex, accumulatedScore, GameSupportManagers.instance.currentGameType.ToString ()});
		}
	}

	public virtual void OnButtonClick_ExitGame(bool _isShowingPauseMenu)
	{
		// Clears the unread-book marker and the blank word list, then plays the intro with no
		// pre-intro action.
		BookShelfScreenManager.instance.CurrentlyOpenedUnreadBookCode = string.Empty;

		Dictionary<string, object> evtAttributes = new Dictionary<string, object> ();
		evtAttributes ["bookName"] = bookcode;

		FSEventManager.Instance.SendEvent ("Back To Main Screen Tapped", evtAttributes);

		this.sentenceBox.ClearBlankWordList ();
			
		StartCoroutine (this.PlayAnimation_ShowIntro (false, null));
	}

	public virtual void OnButtonClick_Pause(bool isShowingPauseMenu)
	{
		Dictionary<string, object> evtAttributes = new Dictionary<string, object> ();
		evtAttributes ["bookName"] = bookcode;

		// True sends a pause event and false a resume event, while OnButtonClick_ClosePause always
		// sends resume.
		if (isShowingPauseMenu) {
			FSEventManager.Instance.SendEvent ("Game Paused", evtAttributes);
		} else {
			FSEventManager.Instance.SendEvent ("Game Resumed", evtAttributes);
		}

	}

	public virtual void OnButtonClick_ClosePause()
	{
		Dictionary<string, object> evtAttributes = new Dictionary<string, object> ();
		evtAttributes ["bookName"] = bookcode;

		FSEventManager.Instance.SendEvent ("Game Resumed", evtAttributes);
	}

	public void CreateAndShowModalPopup_NotSubscribed()
	{
		GameObject modalPopup = ResourceLoader.instance.CreateModalPopup ();
		ModalPanel uiPanel = modalPopup.GetComponent <ModalPanel> ();
		// If the created popup has no ModalPanel, nothing is set up or shown.
		if (uiPanel != null)
		{
			ModalPanelDetails panelDetails = new ModalPanelDetails();
			panelDetails.question = "TEXT_POPUP_MSG_SUBSCRIPTION_INFO".Localize();

			panelDetails.button1Details = new EventButtonDetails ();
			panelDetails.button1Details.buttonTitle = "OK".Localize();
			panelDetails.button1Details.action = delegate 
			{
				// The order matters: book details are shown for CurrentlyOpenedBookCode before
				// that code is cleared, then the subscription screen opens and the popup is
				// destroyed.
				this.OnButtonClick_ExitGame (false);
				BookShelfScreenManager.instance.ShowBookDetails (BookShelfScreenManager.instance.CurrentlyOpenedBookCode);
				BookShelfScreenManager.instance.CurrentlyOpenedBookCode = string.Empty;

				GameSupportManagers.instance.introManager.ShowSubscriptionScreen("from_promo_book");
				ResourceLoader.instance.DestroyPopup (modalPopup);
			};
				
			uiPanel.SetUIAndShow (panelDetails, ScreenManager.instance.transform);
		}
	}
}
