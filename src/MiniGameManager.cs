/*
 * Runs a reading game in which a worm chases word tiles across the screen while the player reads
 * each word aloud, and the speech result decides whether the worm catches the word. Show_Async
 * calls InitializeGame, which builds the first page's data; ExecuteChasing then walks the worm in,
 * and ChaseNextWord, InitializeChasingNextWord, PromptToSpeakAndStartRecording and
 * StartChasingCurrentWord run in sequence for each word. Speech arrives through OnSpeechRecorded
 * and ProcessBestMatch, and timer expiry arrives through OnTimerRanOut; all of these end in
 * OnChaseComplete_Async, which picks the next word, the next page or the end of the story. Every
 * worm move shares the coroutine_Worm handle and every tile move shares coroutine_Word, so
 * starting a new move stops the previous one. Reset stops all of it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class MiniGameManager : GamesManager
{
	//======================== Singleton ========================

	public static MiniGameManager instance = null;

	[Header("Buttons")]
	public UIButton button_StartGame;

	/// <summary>
	/// sprite_Off is shown on the current tile's phoneme button while phonemes play, and sprite_On
	/// is restored when they stop.
	/// </summary>
	[SerializeField]
	private Sprites_OnOff buttonImages_RunningWordPhoneme;

	#region Chase

	/// <summary>
	/// The worm is placed here by Start and by Reset.
	/// </summary>
	[SerializeField]
	private RectTransform initialPosWorm;

	[SerializeField]
	private RectTransform initialPosWord;

	/// <summary>
	/// Destination of the worm's second leg before each word's prompt; its arrival triggers the
	/// spoken prompt.
	/// </summary>
	[SerializeField]
	private RectTransform startChasePointWorm;

	[SerializeField]
	private RectTransform startChasePointWord;

	/// <summary>
	/// End point of the worm's run while the timer counts down; bonus words and the end-of-sentence
	/// celebration also move the worm here.
	/// </summary>
	[SerializeField]
	private RectTransform moveToPointWorm;

	[SerializeField]
	private RectTransform moveToPointWord;

	/// <summary>
	/// The worm moves exactly here, and the tile moves to 50 units right of it, so the worm ends
	/// just behind the word it catches.
	/// </summary>
	[SerializeField]
	private RectTransform point_CatchWord;
    
	[SerializeField]
	private RectTransform exitPointWorm;

	/// <summary>
	/// New tiles are parked here before they slide in, and tiles that escape run back here.
	/// </summary>
	[SerializeField]
	private RectTransform exitPointWord;

	[SerializeField]
	private float time_IntroDuration = 5;

	/// <summary>
	/// The inspector value is only a starting value, because StartChasingCurrentWord overwrites it
	/// with the state's chase time for each word.
	/// </summary>
	[SerializeField]
	private float time_WormRunBehindWordDuration = 12;

	/// <summary>
	/// Used both for the worm's final lunge at the word and for the word's escape to the exit
	/// point.
	/// </summary>
	[SerializeField]
	private float time_MoveToCatchWord = 0.5f;

	[SerializeField]
	private float time_WordEntry = 1;

	/// <summary>
	/// Duration of the first leg in InitializeChasingNextWord, which moves the worm to
	/// point_CatchWord rather than to the start point.
	/// </summary>
	[SerializeField]
	private float time_WormMoveTowardsStartPoint = 1f;

	[Header("For Chase")]
	[SerializeField]
	private List<UI_RunningWord> words = new List<UI_RunningWord>();

	[HideInInspector]
	public bool isShowingFirstTimeInBook = true;

	/// <summary>
	/// Tip1 to Tip3 hold the delayed replays of the word audio started for each chase; the others
	/// hold the end-of-word and end-of-sentence sequences so they can be stopped.
	/// </summary>
	Coroutine coroutine_Worm, coroutine_Word, coroutine_Tip1, coroutine_Tip2, coroutine_Tip3, coroutine_OnSentenceEnd, coroutine_OnWordEnd;

	public Coroutine coroutine_OnStoryEnd;

	#endregion

	#region Race Game Managers

	[Header("Race Game Managers")]
    public RelativeBackgroundMover relativeBackgroundMover;

	public VoiceRecorder_GameMode recorder;

	public StarCollectionManager starCollectionManager;

    #endregion

	#region Test

	[Header("For testing in Editor")]
	public GameObject parent_TestButtons;

	#endregion

	#region Page progression variables

	[Header("Page progression variables")]

	int uiWordIndex = -1;

	/// <summary>
	/// Lower-cased transcript of the latest recognition result; the wrong-answer icon shows it.
	/// </summary>
	string spokenString = string.Empty;

	[HideInInspector]
    public ChaseState chaseState;

    public bool isSpokenCorrectly;

	/// <summary>
	/// Set once the spoken word passes the threshold; it blocks further OnSpeechRecorded processing
	/// and makes OnTimerRanOut do nothing until ChaseNextWord clears it.
	/// </summary>
	bool hasDetectedCorrectWord;

	bool isPhoneticPlaying = false;

	/// <summary>
	/// Counts words that have started a chase, training words included; it is sent with the EndBook
	/// event.
	/// </summary>
	int chasedWordCount;

	List<Word> wordlist = new List<Word>();

	public string matchedString = string.Empty;

	/// <summary>
	/// Keys are the matched characters plus their running group number, for example "s1" and "s4",
	/// so a letter repeated in a word gives separate entries. Its Count is the numerator of the
	/// partial-success ratio in WordSpokenWrong.
	/// </summary>
	public Dictionary<string, bool> PhonemeMatchData = new Dictionary<string, bool>();

	/// <summary>
	/// Word index to match set, taken from the best recognition result or from the phoneme lookup
	/// used for playback.
	/// </summary>
	Dictionary<int, SpeechRecognition.WordMatchSet> phonemesWords = new Dictionary<int, SpeechRecognition.WordMatchSet>();

	[SerializeField]
	Transform posToClone_WordNameText;

	[HideInInspector]
	public UI_RunningWord currentUiword;

	public SpeechRecognition.SpeechChecker speechChecker;

	public static Language language;

	/// <summary>
	/// Set in Start to x = 0 and the y of startChasePointWord, so a "centre" move keeps the chase
	/// lane's height.
	/// </summary>
	Vector2 screenCenter;

	public double speechAccuracy;

	/// <summary>
	/// Match result for each raw transcript, filled by OnSpeechRecorded; every list has the layout
	/// that ProcessBestMatch reads.
	/// </summary>
	public Dictionary<string, List<object>> matchData = new Dictionary<string, List<object>>();

	/// <summary>
	/// Number of non-empty character groups in the latest match; zero makes the partial-success
	/// ratio zero.
	/// </summary>
	public int NumberOfPhonemes;

    #endregion

    /// <summary>
    /// Non-empty from StartRecording until StopRecording; a non-empty value at the next start is
    /// reported as an analytics event.
    /// </summary>
    string currentCodePath = string.Empty;

	Coroutine coroutine_SilentTimerTrigger;

	/// <summary>
	/// Tile text saved before phoneme highlighting, restored by StopPhonemes.
	/// </summary>
	string wordNameTextBeforePhonemes;

	Coroutine coroutine_PlayAudioForPhonemes;

	/// <summary>
	/// Holds the prompt coroutine so that a new prompt, or HideStartButtonAndMessagePopup, can
	/// cancel the running one.
	/// </summary>
	Coroutine msgPopupCoroutine;

	#region Code behind any UI

	/// <summary>
	/// Runs on every InitializeGame, wiring the start button and the pause menu's exit, pause and
	/// close-pause buttons to this manager.
	/// </summary>
	void SetListeners_Buttons()
	{
		button_StartGame.SetListener(() => { OnButtonClick_Start(); });

		GameSupportManagers.instance.pauseMenu.SetListener_OnButtonClick_Exit(OnButtonClick_ExitGame);
		GameSupportManagers.instance.pauseMenu.SetListener_OnButtonClick_Pause(OnButtonClick_Pause);
		GameSupportManagers.instance.pauseMenu.SetListener_OnButtonClick_ClosePause(OnButtonClick_ClosePause);
	}

	/// <summary>
	/// Hides the start button, starts the intro run and stops any prompt that is still playing.
	/// </summary>
	void OnButtonClick_Start()
	{
		HideButton_Start();
		ExecuteChasing();

		PromptManager.instance.StopPrompting();
	}

	void ShowButton_Start()
	{
		button_StartGame.gameObject.SetActive(true);
	}

	void HideButton_Start()
	{
		button_StartGame.gameObject.SetActive(false);
	}

	#endregion




	#region Logic: Page progression

	/// <summary>
	/// Prepares the first page. The list of blank words for each page is appended to preSenblanks,
	/// which acts as a sliding window: with DONT_REPEAT_TILL_PAGES at 3, adding a fourth entry
	/// removes the oldest. GamePageData receives that window when it picks words. A missing word
	/// list, or a book with no pages, shows the "content not available" popup and exits the game
	/// instead.
	/// </summary>
	public void InitializeChasing()
	{
		chasedWordCount = 0;

		var learningModel = GameInitManager.instance.stateManager.appStateController.GetLearningModel();

		wordlist = AppUtils.GetWordList_ChaseGame(mBook.bookcode);
		if (wordlist != null && mBook.pages.Count > 0)
		{
			HideStartButtonAndMessagePopup();
			HideTimer();

			// Draws the progress bar at the current page without audio.
			StartCoroutine(PlayAnimationAsync_UpdateProgressBar(currentPageIndex, false));

			recorder.Reset();

			chaseState = ChaseState.None;

			currentPageData = new GamePageData(mBook, currentPageIndex, wordlist, learningModel, preSenblanks);

			preSenblanks.Add(currentPageData.GetWords());

			if (preSenblanks.Count > RemoteSettingsHelper.instance.DONT_REPEAT_TILL_PAGES)
			{
				preSenblanks.RemoveAt(0);
			}            
		}
		else
		{
			DebugExtension.LogError("wordlist file not exist:" + bookcode);
			ResourceLoader.instance.ShowInformationPopup(StringExtensions.Localize("TEXT_INFO_CONTENT_NOT_AVAILABLE"), null);
			ExitGame();
		}
	}

	#region Chase code

	/// <summary>
	/// Builds page data for any index without adding to preSenblanks, so unlike InitializeChasing
	/// it leaves the repeat window unchanged.
	/// </summary>
	public override GamePageData GetCurrentPageData(int currentPageIndex)
	{
		var learningModel = GameInitManager.instance.stateManager.appStateController.GetLearningModel();
		return new GamePageData(mBook, currentPageIndex, wordlist, learningModel, preSenblanks);
	}


	/// <summary>
	/// Starts the game screen and the music, then moves the worm to the catch point over
	/// time_IntroDuration. Only when the worm arrives does the action run: it resets both indices
	/// to -1 so ChaseNextWord's increments start at 0, builds the sentence box, shows the pause and
	/// record buttons and chases the first word.
	/// </summary>
	public void ExecuteChasing()
	{
		ScreenManager.instance.currentScreen = Screens.GamePlay;

		GameSupportManagers.instance.pauseMenu.ToggleGameMode(true);
		GameSupportManagers.instance.scoreManager.ShowScoreDisplay();

		SetState_ProgressBar();

		relativeBackgroundMover.CanMove = true;

		worm.SetTrigger_Run();
		AudioManager.instance.PlayBGM_Chase();

		UnityEngine.Events.UnityAction action = delegate
		{
			wordListIndex = -1;
			uiWordIndex = -1;

			Initialize_SentenceBox(MiniGameType.Chase, currentPageData.GetSentence(), currentPageData.GetWords(), true);

			GameSupportManagers.instance.pauseMenu.ShowButton_Pause();
			recorder.ShowRecordButton(1);
			recorder.StartAnimation_WakeUp();

			ChaseNextWord("ExecuteChasing", false);
		};

		MoveWormTowardsCatchPoint(time_IntroDuration, action);
	}

	/// <summary>
	/// Starts the timed chase for currentUiword. multiplier is the integer result of length / 8 +
	/// 1, so 1 to 7 letters give 1, 8 to 15 give 2 and 16 give 3. With a chase time of 10 and a
	/// 9-letter word, the timer runs 20 seconds and the word audio replays at 6, 12 and 18 seconds.
	/// </summary>
	void StartChasingCurrentWord()
	{
		float chaseTime = time_WormRunBehindWordDuration;

		if (currentUiword.isBonusWord)
		{
		    // For a bonus word the state's chase time becomes the length of the worm's move to the
		    // centre, and the state value is zeroed. That hides the timer in the branch below
		    // until the centre move finishes.
		    currentState.SetStateForBonusWord();
		    chaseTime = currentState.chaseTime;
            currentState.chaseTime = 0;
		}
        
        hasAteWord = false;

		chaseState = ChaseState.Chase;

		worm.SetTrigger_Run();

		var currentWord = currentUiword.mWord.wordName;
		int wordLength = currentWord.Length;
		
		int multiplier = wordLength/8+1;
		
		 // A chase time of zero or less runs no visible timer for this word.
		 if (currentState.chaseTime > 0 )
		{
			time_WormRunBehindWordDuration = currentState.chaseTime*multiplier;
			timer.StartTimer(time_WormRunBehindWordDuration, GetTimerPos(), currentState.showTimer);
		}
		else
		{
			HideTimer ();
		} 
		
		if (currentUiword.isBonusWord)
		{
			// After the centre move, the tile is turned into a normal word and made clickable. The
			// timer then restarts with the state's chase time at that moment, without the length
			// multiplier, and both worm and word run to their move-to points.
			MoveWormTowardsCenterOfScreen(currentUiword,chaseTime, delegate
			{
				currentUiword.isBonusWord = false;				
				currentUiword.SetUI(currentUiword.mWord, this.bookcode,currentPageData.sentence );
				currentUiword.myButton.interactable = true;
				
				time_WormRunBehindWordDuration = currentState.chaseTime;
				timer.StartTimer(time_WormRunBehindWordDuration, GetTimerPos(), currentState.showTimer);

				MoveWormTowardsMoveToPoint(currentUiword, time_WormRunBehindWordDuration, delegate
				{
				});

				MoveWordTowardsMoveToPoint(currentUiword, time_WormRunBehindWordDuration, delegate
				{
				});
			});
		}
		else
		{
			MoveWormTowardsMoveToPoint(currentUiword, time_WormRunBehindWordDuration, delegate
			{
			});

			MoveWordTowardsMoveToPoint(currentUiword, time_WormRunBehindWordDuration, delegate
			{
			});
		}

		// Each tip replays the word's audio after its delay; WordSpokenProperly and Reset stop
		// them.
		coroutine_Tip1 = StartCoroutine(ExecuteAfterTime(3 * multiplier));
		coroutine_Tip2 = StartCoroutine(ExecuteAfterTime(6 * multiplier));
		coroutine_Tip3 = StartCoroutine(ExecuteAfterTime(9 * multiplier));
	}

    Vector2 GetTimerPos()
    {
        // Places the timer 200 units above the support manager's position.
        return new Vector2(GameSupportManagers.instance.transform.position.x, GameSupportManagers.instance.transform.position.y + 200);
    }

    /// <summary>
    /// Chooses and launches the next word. On a promo trial book without a valid subscription, page
    /// index 3 (the fourth page) and later show the subscription popup instead. If the state does
    /// not allow chasing yet, the worm moves to the centre and speaks the onboarding audio, which
    /// re-enters this method. The codepath and isBonusWord arguments are only passed along for
    /// logging into StartRecording.
    /// </summary>
    void ChaseNextWord(string codepath = "", bool isBonusWord = false)
	{
		bool isPromo = GameInitManager.instance.stateManager.appStateController.IsPromoBook (bookcode, GameState.Internal.SubscriptionState.Trial);
		bool isValid = GameInitManager.instance.stateManager.appStateController.HasValidSubscription (bookcode);

		if (!isValid && isPromo && currentPageIndex >= 3) 
		{
			CreateAndShowModalPopup_NotSubscribed ();
		} 
		else
		{
			SetState_TestButtons(Settings.instance.ShowTestButtons);

			hasDetectedCorrectWord = false;

			// Per-word speech results start empty so that earlier words do not count toward this
			// word's ratio.
			PhonemeMatchData = new Dictionary<string, bool>();
			NumberOfPhonemes = 0;

			if (currentState.chase)
			{
				SetState_ProgressBar ();

				SetState_FillInTheBlanks ();

				bool showStarforThisWord = CanShowStar ();

				UI_RunningWord uiWord;
				Word word;

				// The first two completed words come from the training list and always use tile 0,
				// and neither index advances for them.
				if (currentState.completedWords < 2)
				{
					word = RemoteSettingsHelper.instance.TrainingWords [currentState.completedWords];
					uiWord = words [0];
				}
				else
				{
					// The tile index wraps around the pool, for example 0, 1, 2, 0 with three
					// tiles. wordListIndex does not wrap; OnChaseComplete_Async only routes here
					// while wordListIndex + 1 is below the page's word count.
					uiWordIndex += 1;

					wordListIndex += 1;
					if (uiWordIndex >= words.Count)
					{
						uiWordIndex = 0;
					}

					word = currentPageData.GetWords () [wordListIndex];

					uiWord = words [uiWordIndex];
				}




				// The tile is placed at the exit point so that it slides in from there in
				// InitializeChasingNextWord.
				uiWord.SetUI (word, this.bookcode, currentPageData.sentence);

				uiWord.PlayRunAnimation ();
				uiWord.transform.localPosition = exitPointWord.transform.localPosition; //Need this line here to remove previously placed words outside chasepoint.

				InitializeChasingNextWord(uiWord, codepath, showStarforThisWord);

				chasedWordCount++;                
			}
			else
			{
				MoveWormTowardsCenterOfScreen(1f, delegate
				{
					StartCoroutine(WormShouldSpeakOnboardingAudio_Async());
				});
			}
		}
	}

	void SetState_ProgressBar()
	{
		if (currentState.showProgressBar)
			ShowProgressBar();
		else 
			HideProgressBar();
	}

	void SetState_FillInTheBlanks()
	{
		if (currentState.showFillInTheBlanks)
			ShowFillInTheBlanks();
		else 
			HideFillInTheBlanks();
	}

	/// <summary>
	/// Random.Range with int bounds returns 0 to 47, and 16 of those 48 values are divisible by 3,
	/// so a star appears on about one word in three once startShowingStar is set.
	/// </summary>
	bool CanShowStar ()
	{
		bool shouldPlayWithStar = false;

		if (currentState.startShowingStar && UnityEngine.Random.Range(0,48)%3 ==0)
			shouldPlayWithStar = true;

		return shouldPlayWithStar;
	}

    /// <summary>
    /// After the onboarding audio, fires PuzzleStarts and calls ChaseNextWord again, which re-reads
    /// currentState.chase.
    /// </summary>
    IEnumerator WormShouldSpeakOnboardingAudio_Async()
    {
        worm.SetTrigger_RunAndSpeak();
        yield return StartCoroutine(AudioManager.instance.PlayAudioAsync_Onboarding_Complete());
        worm.SetTrigger_StopSpeak();
        GameInitManager.instance.stateManager.HandleEvent(GameState.TriggerEvent.PuzzleStarts, new List<object>());
        ChaseNextWord();
    }



	/// <summary>
	/// Chains the word's entry. The worm first goes to the catch point. Then worm and word both go
	/// to their start points over time_WordEntry, and only the worm's arrival triggers the smile,
	/// the spoken prompt and the optional star. The word's move is not awaited; the prompt waits
	/// one second for it instead.
	/// </summary>
	void InitializeChasingNextWord(UI_RunningWord next_uiWord, string codepath, bool showStar)
	{
		chaseState = ChaseState.Reset;

		isSpokenCorrectly = false;

		currentUiword = next_uiWord;

		UnityEngine.Events.UnityAction action_SpeakWordName = delegate
		{
			WormStartSmilingAfterCrying();

			PlaySpeakThisWordAnimation(currentUiword, codepath);

			if (showStar)
			{
				starCollectionManager.ShowStar();
			}
		};

		UnityEngine.Events.UnityAction action_MoveToStartChasePoint_Word = delegate
		{
			MoveWormTowardsStartPoint(action_SpeakWordName, time_WordEntry);
			MoveWordTowardsStartPoint(currentUiword, time_WordEntry);
		};

		MoveWormTowardsCatchPoint(time_WormMoveTowardsStartPoint, action_MoveToStartChasePoint_Word);

		FSEventManager.Instance.AddEvent("Spoken Result", null);
	}



	#endregion

	#endregion

	#region Logic: Movements

	#region Worm

	/// <summary>
	/// Each worm move stops the previous move first, so only one SmoothMove writes the worm's
	/// position at a time. The wrapper clears the handle after the caller's action has run.
	/// </summary>
	void MoveWormTowardsCenterOfScreen(float time, UnityEngine.Events.UnityAction action)
	{
		Debug.Log("MoveWormTowardsCenterOfScreen");

		if (coroutine_Worm != null)
		{
			StopCoroutine(coroutine_Worm);
			coroutine_Worm = null;
		}

		UnityEngine.Events.UnityAction temp_Action = delegate
		{
		    action();
            coroutine_Worm = null;
		};

		coroutine_Worm = StartCoroutine(SmoothMove(worm.transform, worm.transform.localPosition, screenCenter, time, temp_Action));
	}

    void MoveWormTowardsCenterOfScreen(UI_RunningWord word, float time, UnityEngine.Events.UnityAction action)
    {
        Debug.Log("MoveWormTowardsCenterOfScreen");

        if (coroutine_Worm != null)
        {
            StopCoroutine(coroutine_Worm);
            coroutine_Worm = null;
        }

        UnityEngine.Events.UnityAction temp_Action = delegate
        {
            action();
            coroutine_Worm = null;
        };

        coroutine_Worm = StartCoroutine(SmoothMove(worm.transform, worm.transform.localPosition, screenCenter, time, temp_Action));
    }
// Back
	IEnumerator MoveWormTowardsExitPoint(float time)
	{
		// The caller can yield on this coroutine to wait for the worm to reach exitPointWorm.
		Debug.Log("MoveWormTowardsExitPoint");

		if (coroutine_Worm != null)
		{
			StopCoroutine(coroutine_Worm);
			coroutine_Worm = null;
		}				

		UnityEngine.Events.UnityAction onMoveComplete = delegate
		{
		    coroutine_Worm = null;
		};

		coroutine_Worm = StartCoroutine(SmoothMove(worm.transform, worm.transform.localPosition, exitPointWorm.localPosition, time, onMoveComplete));

		yield return coroutine_Worm;
	}

	/// <summary>
	/// Sends the worm to the catch point and the tile to 50 units past it, and runs the action when
	/// the worm arrives. The tile's own completion does nothing.
	/// </summary>
	void MoveWormTowardsWord(UI_RunningWord word, float time, UnityEngine.Events.UnityAction action)
	{
		Debug.Log("MoveWormTowardsWord");

		if (coroutine_Worm != null)
		{
			StopCoroutine(coroutine_Worm);
			coroutine_Worm = null;
		}

		UnityEngine.Events.UnityAction temp_Action = delegate
		{
		    action();
            coroutine_Worm = null;
		};

		MoveWormTowardsCatchPoint(time, temp_Action);
		MoveWordTowardsCatchPoint(word, time, delegate {});
	}

	void MoveWormTowardsMoveToPoint(UI_RunningWord word, float time, UnityEngine.Events.UnityAction action)
	{
		if (coroutine_Worm != null)
		{
			StopCoroutine(coroutine_Worm);
			coroutine_Worm = null;
		}

		UnityEngine.Events.UnityAction temp_Action = delegate
		{
		    action();
            coroutine_Worm = null;
		};

		// Destination of the worm's timed run behind the word.
		Vector3 midpoint = moveToPointWorm.localPosition;

		coroutine_Worm = StartCoroutine(SmoothMove(worm.transform, worm.transform.localPosition, midpoint, time, temp_Action));
	}

	void MoveWormTowardsCatchPoint(float time, UnityEngine.Events.UnityAction action)
	{
		if (coroutine_Worm != null)
		{
			StopCoroutine(coroutine_Worm);
			coroutine_Worm = null;
		}

        UnityEngine.Events.UnityAction temp_Action = delegate
        {
            action();
            coroutine_Worm = null;
        };

        coroutine_Worm = StartCoroutine(SmoothMove(worm.transform, worm.transform.localPosition, point_CatchWord.localPosition, time, temp_Action));
    }

    void MoveWormTowardsStartPoint(UnityEngine.Events.UnityAction action, float time)
	{
		if (coroutine_Worm != null)
		{
			StopCoroutine(coroutine_Worm);
			coroutine_Worm = null;
		}

		UnityEngine.Events.UnityAction temp_Action = delegate
		{
			action ();
            coroutine_Worm = null;
		};

		coroutine_Worm = StartCoroutine(SmoothMove(worm.transform, worm.transform.localPosition, startChasePointWorm.localPosition, time, temp_Action));
	}

    #endregion

	#region Word

	// Setoff
	void MoveWordTowardsStartPoint(UI_RunningWord word, float _time)
	{
		// Panning is switched on for the slide-in and off when the tile arrives.
		relativeBackgroundMover.IsPanning = true;

		if (coroutine_Word != null)
		{
			StopCoroutine(coroutine_Word);
			coroutine_Word = null;
		}

		UnityEngine.Events.UnityAction temp_Action = delegate
		{
			relativeBackgroundMover.IsPanning = false;
            coroutine_Word = null;
		};

		coroutine_Word = StartCoroutine(SmoothMove(word.transform, word.transform.localPosition, startChasePointWord.localPosition, _time, temp_Action));
	}
// Back
	IEnumerator MoveWordTowardsExitPoint(UI_RunningWord word, float time, UnityEngine.Events.UnityAction action = null)
	{
		Debug.Log("MoveWordTowardsExitPoint");

		if (coroutine_Word != null)
		{
			StopCoroutine(coroutine_Word);
			coroutine_Word = null;
		}
		// The tile can't be clicked while it escapes, and becomes clickable again on arrival. The
		// action is invoked without a null check, and callers pass a delegate.
		word.myButton.interactable = false;

		UnityEngine.Events.UnityAction temp_Action = delegate
		{
			action();

            coroutine_Word = null;

			word.myButton.interactable = true;
		};

		coroutine_Word = StartCoroutine(SmoothMove(word.transform, word.transform.localPosition, exitPointWord.localPosition, time, temp_Action));

		yield return coroutine_Word;
	}

	void MoveWordTowardsMoveToPoint(UI_RunningWord word, float time, UnityEngine.Events.UnityAction action)
	{
		if (coroutine_Word != null)
		{
			StopCoroutine(coroutine_Word);
			coroutine_Word = null;
		}

		UnityEngine.Events.UnityAction temp_Action = delegate
		{
			action();
			coroutine_Word = null;
		};

		Vector3 midpoint = moveToPointWord.localPosition;

		coroutine_Word = StartCoroutine(SmoothMove(word.transform, word.transform.localPosition, midpoint, time, temp_Action));
	}

    void MoveWordTowardsCenterOfScreen(UI_RunningWord word, float time)
    {
        if (coroutine_Word != null)
        {
            StopCoroutine(coroutine_Word);
            coroutine_Word = null;
        }

        UnityEngine.Events.UnityAction temp_Action = delegate
        {
            coroutine_Word = null;
        };

        coroutine_Word = StartCoroutine(SmoothMove(word.transform, word.transform.localPosition, screenCenter, time, temp_Action));
    }

	/// <summary>
	/// The tile's target is 50 units right of point_CatchWord, so the worm moving to the exact
	/// point stops just behind it.
	/// </summary>
	void MoveWordTowardsCatchPoint(UI_RunningWord word, float time, UnityEngine.Events.UnityAction action)
	{
		if (coroutine_Word != null)
		{
			StopCoroutine(coroutine_Word);
			coroutine_Word = null;
		}

		UnityEngine.Events.UnityAction temp_Action = delegate
		{
		    action();
            coroutine_Word = null;
		};

		Vector3 vectorDiff = new Vector3(50, 0, 0);
		Vector3 catchPointExclusive = point_CatchWord.localPosition + vectorDiff;

		coroutine_Word = StartCoroutine(SmoothMove(word.transform, word.transform.localPosition, catchPointExclusive, time, temp_Action));
	}

    #endregion

     #region SmoothMove

	#region SmoothMove

	/// <summary>
	/// Moves trans from startpos to endpos over the given seconds and then runs onMoveComplete.
	/// When both points lie within 0.2 on each axis, no frames pass: the callback runs inside
	/// StartCoroutine, before the caller stores the returned handle. Positions are Vector2, so z is
	/// set to 0.
	/// </summary>
	IEnumerator SmoothMove(Transform trans, Vector2 startpos, Vector2 endpos, float seconds, UnityEngine.Events.UnityAction onMoveComplete = null)
	{
        if(IsCloseVectors(startpos, endpos, 0.2f))
        {

        } else
        {
            float t = 0f;

            while (t <= 1.0f)
            {
                // Time.deltaTime is scaled, so a time scale of 0 (set while phonemes play) freezes
                // every move in place. With 0.5 seconds at 60 frames per second, t reaches 1 after
                // about 30 frames.
                t += Time.deltaTime / seconds; //Progress the timer, modified by requested speed.

                // Mathf.SmoothStep clamps t, so the final frame, where t is just above 1, lands
                // exactly on endpos.
                trans.localPosition = Vector2.Lerp(startpos, endpos, Mathf.SmoothStep(0f, 1f, t)); //SmoothStep gives nice curving so movement doesn't look so robotic.
                yield return new WaitForEndOfFrame();
            }
        }		

		if (onMoveComplete != null)
			onMoveComplete();
	}

	/// <summary>
	/// Compares each axis separately with an inclusive box rather than by Euclidean distance: (0,0)
	/// and (0.2,0.2) count as close with a delta of 0.2.
	/// </summary>
	bool IsCloseVectors(Vector2 vector1, Vector2 vector2, float distanceDelta)
	{
		if (
			(vector1.x - distanceDelta) <= vector2.x && (vector1.x + distanceDelta) >= vector2.x &&
			(vector1.y - distanceDelta) <= vector2.y && (vector1.y + distanceDelta) >= vector2.y
		)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

    #endregion

    #endregion


    #endregion

    #region Logic: Chase

    /// <summary>
    /// Plays the eat sound, stops the tile's run animation and moves the tile far off screen to
    /// (9999, 9999), as Start and Reset do.
    /// </summary>
    public void OnBeginBitingWord()
    {
        AudioManager.instance.Play_EatWord();
        currentUiword.PlayIdleAnimation();
        currentUiword.transform.localPosition = new Vector2(9999, 9999);
    }

    /// <summary>
    /// Releases the wait loop in PlayAnimation_WormEatWord.
    /// </summary>
    public void OnEndEatingWord()
    {
        hasAteWord = true;
    }

    #endregion

    #region Logic: Page End

    /// <summary>
    /// Decides what follows a finished word. With three words on a page and wordListIndex at 2, 2 +
    /// 1 &lt; 3 is false, so the page ends: a later page runs the sentence-end sequence and the
    /// last page runs the story end.
    /// </summary>
    IEnumerator OnChaseComplete_Async(ChaseSuccessState chaseSucessState)
	{
		Debug.Log("OnChaseComplete_Async: Is sucessful chase ?" + chaseSucessState);

		recorder.HideIcons_RightAndWrong();
		recorder.Reset();

		if (wordListIndex + 1 < currentPageData.GetWords().Count)
		{
			yield return StartCoroutine(OnWordEnd_Async(chaseSucessState));
		}
		else
		{
			if (currentPageIndex + 1 < mBook.pages.Count)
			{
				//Story Sentence End
				yield return StartCoroutine(OnSentenceEnd_Async(chaseSucessState));
			} else {
				yield return StartCoroutine(OnStoryEnd_Async(chaseSucessState));
			}
		}
	}

	IEnumerator OnWordEnd_Async(ChaseSuccessState chaseSucessState)
	{
		coroutine_OnWordEnd  = StartCoroutine(PlayAnimation_EndOfWord(chaseSucessState));
		yield return coroutine_OnWordEnd;
		coroutine_OnWordEnd = null;

		ChaseNextWord("OnChaseComplete 1", false);
	}

	/// <summary>
	/// Stops a leftover word-end coroutine, because PlayAnimation_EndOfSentence starts its own.
	/// After the sequence it advances the page, rebuilds the page data and the preSenblanks window
	/// and the sentence box, and chases the first word. wordListIndex returns to -1, while
	/// uiWordIndex keeps counting so tiles continue in turn.
	/// </summary>
	IEnumerator OnSentenceEnd_Async(ChaseSuccessState chaseSuccessState)
	{
		if (coroutine_OnWordEnd != null)
		{
			StopCoroutine(coroutine_OnWordEnd);
			coroutine_OnWordEnd = null;
		}

		coroutine_OnSentenceEnd = StartCoroutine(PlayAnimation_EndOfSentence(chaseSuccessState));

		yield return coroutine_OnSentenceEnd;
		coroutine_OnSentenceEnd = null;

		wordListIndex = -1;
		currentPageIndex++;

		///////////

		var learningModel = GameInitManager.instance.stateManager.appStateController.GetLearningModel();
		currentPageData = new GamePageData(mBook, currentPageIndex, wordlist, learningModel, preSenblanks);

		preSenblanks.Add(currentPageData.GetWords());

		if (preSenblanks.Count > RemoteSettingsHelper.instance.DONT_REPEAT_TILL_PAGES)
		{
			preSenblanks.RemoveAt(0);
		}

		///////////

		Initialize_SentenceBox(MiniGameType.Chase, currentPageData.GetSentence(), currentPageData.GetWords(), true);

		ChaseNextWord("OnChaseComplete 2", false);
	}

	IEnumerator OnStoryEnd_Async(ChaseSuccessState chaseSuccessState)
	{
		if (coroutine_OnSentenceEnd != null)
		{
			StopCoroutine(coroutine_OnSentenceEnd);
			coroutine_OnSentenceEnd = null;
		}

		// EndBook receives the book code, the number of chased words, the accumulated score and
		// the game type name in that order.
		GameInitManager.instance.stateManager.HandleEvent (GameState.TriggerEvent.EndBook, new List<object> (){ bookcode,chasedWordCount, GameSupportManagers.instance.scoreManager.GetAccumulatedScore(), GameSupportManagers.instance.currentGameType.ToString ()});

		FSEventManager.Instance.SendEvent("Game Completed");

		chaseState = ChaseState.Over;

		// The end of a story stops recording without the loading indicator.
		StopRecording(false);

		coroutine_OnStoryEnd = StartCoroutine(PlayAnimation_EndOfStory(chaseSuccessState));
		yield return coroutine_OnStoryEnd;
		coroutine_OnStoryEnd = null;

		wordListIndex = 0;

		currentUiword = null;
	}

    #endregion

    #region Logic: Show/Hide Screens

    /// <summary>
    /// Plays the word-end animation first. Success makes the sentence dance and the worm celebrate,
    /// partial success only moves the worm back, and failure stops the worm's run. The background
    /// stops and the music pauses while the illustration shows. Afterwards success stops the
    /// celebrations, and the other outcomes restart the worm's run.
    /// </summary>
    IEnumerator PlayAnimation_EndOfSentence(ChaseSuccessState chaseSuccessState)
	{
		Debug.Log(" ========== PlayAnimation_EndOfSentence ========== ");

		coroutine_OnWordEnd  = StartCoroutine(PlayAnimation_EndOfWord(chaseSuccessState));
		yield return coroutine_OnWordEnd;
		coroutine_OnWordEnd = null;

		if (chaseSuccessState == ChaseSuccessState.Success)
		{
			worm.Smile();
            yield return StartCoroutine(PlayAnimation_SentenceDances());
            StartCoroutine(PlayAnimation_Mic_Celebrate());
			AudioManager.instance.PlaySFX_Loop_WormDance ();
			StartCoroutine(PlayAnimation_WormMovesBackAndCelebrates(chaseSuccessState));
		}
		else if (chaseSuccessState == ChaseSuccessState.PartialSucess)
		{
			worm.Smile();

			StartCoroutine(PlayAnimation_WormMovesBackAndCelebrates(chaseSuccessState));
		}
		else if (chaseSuccessState == ChaseSuccessState.Failure ) 
		{
		    worm.SetTrigger_Run_End();
		}

		relativeBackgroundMover.CanMove = false;

		AudioManager.instance.PauseBGMusic();
		yield return StartCoroutine(PlayAnimation_IllustrationAppear(chaseSuccessState));
		AudioManager.instance.ResumeBGMusic();

		worm.Smile();

		AudioManager.instance.StopSFX_Loop ();

		if (chaseSuccessState == ChaseSuccessState.Success)
		{
			StartCoroutine(PlayAnimation_Worm_StopCelebrate());
			StartCoroutine(PlayAnimation_Mic_StopCelebrate());
		}
		else
		{
		    worm.SetTrigger_Run_Begin();
		} 

		relativeBackgroundMover.CanMove = true;
	}

    IEnumerator PlayAnimation_SentenceDances()
	{
        Debug.Log("PlayAnimation_SentenceDances");
		yield return StartCoroutine(sentenceBox.PlayAnimation_SentenceDances());
    }

    IEnumerator PlayAnimation_IllustrationAppear(ChaseSuccessState chaseSuccessState)
	{
		if (chaseSuccessState == ChaseSuccessState.Success)
		{
			// The fairy-dust particles appear only after a fully successful word.
			yield return StartCoroutine(PlayAnimationAsync_ShowFairyDustParticles());
		}

		yield return StartCoroutine(PlayAnimationAsync_ShowBillboardPage());
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Parents the particle prefab to the billboard. Only when it has an Animator does it play
    /// "Play", schedule its destruction at the clip length plus 0.5 seconds, and wait. The do-while
    /// waits at least one frame, then continues until isPlayingSentenceParticleAnimation is false.
    /// </summary>
    IEnumerator PlayAnimationAsync_ShowFairyDustParticles()
    {
        GameObject fxGo = ResourceLoader.instance.CreateParticles_PageEnd();
        fxGo.transform.SetParent(parent_ImageBillBoard, false);
        fxGo.transform.localPosition = new Vector3(0, 0, 0);

        Animator fxAnimator = fxGo.GetComponent<Animator>();
        if (fxAnimator != null)
        {
            fxAnimator.Play("Play");

            float destroyAfterTime = AnimatorUtils.GetAnimationClipLength(fxAnimator, "Play") + 0.5f;
            Destroy(fxGo, destroyAfterTime);

            do
            {
                yield return new WaitForEndOfFrame();
            }
            while (GameSupportManagers.instance.isPlayingSentenceParticleAnimation);          
        }
    }

	IEnumerator PlayAnimationAsync_ShowBillboardPage()
	{
		// PageStarts receives the page count, the 1-based page number and the accumulated score.
		GameInitManager.instance.stateManager.HandleEvent (GameState.TriggerEvent.PageStarts, new List<object> (){ mBook.pages.Count, (currentPageIndex+1), GameSupportManagers.instance.scoreManager.GetAccumulatedScore() });
		FSEventManager.Instance.OnPageShown(bookcode, currentPageIndex, wordListIndex);

		billboardImageGameobject = ResourceLoader.instance.CreatePopup_BillBoardImage_Chase();
        billboardImageGameobject.transform.SetParent(parent_ImageBillBoard, false);
		billboardImageGameobject.transform.localPosition = new Vector3(0, 0, 0);

        ShowProgressBar();

        Popup_BillBoardImage_Chase bookPage = billboardImageGameobject.GetComponent<Popup_BillBoardImage_Chase>();

		GameSupportManagers.instance.isShowingBillboard = true;
		Vector3 toPos = GetCurrentPageFromProgressBar ().transform.position;
		// The close callback of the page fills the progress bar up to the next page and runs
		// OnBillboardPageClose.
		bookPage.ShowPage (bookcode, currentPageIndex, toPos, delegate {}, delegate {}, delegate
		{
			StartCoroutine (PlayAnimationAsync_ProgressBarIncreases ());

			OnBillboardPageClose ();
		});

		// Blocks the sentence-end sequence until isShowingBillboard is cleared.
		while (GameSupportManagers.instance.isShowingBillboard)
		{
			yield return new WaitForEndOfFrame ();
		}
	}

    IEnumerator PlayAnimation_WormMovesBackAndCelebrates(ChaseSuccessState chaseSuccessState)
	{
		Debug.Log("PlayAnimation_WormMovesBackAndCelebrates :" + chaseSuccessState);

		if (chaseSuccessState == ChaseSuccessState.Success)
		{    
			worm.SetTrigger_Dance();
		}

		// Returns after one frame while the worm keeps moving under coroutine_Worm; a partially
		// successful worm stops running once it arrives.
		MoveWormTowardsMoveToPoint(currentUiword, 1, delegate
		{            
			if (chaseSuccessState == ChaseSuccessState.PartialSucess)
			{
			    worm.SetTrigger_Run_End();
			}
		});

		yield return null;

	}

    IEnumerator PlayAnimation_Worm_StopCelebrate()
	{
        Debug.Log("PlayAnimation_Worm_StopCelebrate");

        worm.SetTrigger_StopDance();
		yield return null;
	}

	IEnumerator PlayAnimationAsync_ProgressBarIncreases()
	{
		DebugExtension.Log ("PlayAnimationAsync_ProgressBarIncreases");

		// Fills the bar up to the next page, then removes the billboard popup.
		yield return StartCoroutine(PlayAnimationAsync_UpdateProgressBar(currentPageIndex + 1));

		if (billboardImageGameobject != null)
		{
			ResourceLoader.instance.DestroyPopup(billboardImageGameobject);
			billboardImageGameobject = null;
		}
	}

	IEnumerator PlayAnimationAsync_UpdateProgressBar(int pageIndex, bool playAudio = true)
	{
        // Indices from 0 up to and including the page count are accepted, because after the last
        // page the bar is filled to the count itself.
        if (pageIndex >= 0 && pageIndex <= mBook.pages.Count)
        {
            var resourcePath = Settings.instance.resourcePath_Book + mBook.bookcode;
            yield return StartCoroutine(progressBar.UpdateBarAR(pageIndex, mBook, resourcePath, mBook.aspect_ratio, playAudio));
        }
    }

	/// <summary>
	/// Runs the last page's sentence end, then the book-end celebration: confetti, hiding the
	/// fill-in-the-blanks, badge checks, closing the progress bar, the book animation and the
	/// worm's thank-you. It ends by showing the intro.
	/// </summary>
	IEnumerator PlayAnimation_EndOfStory(ChaseSuccessState chaseState)
	{
		DebugExtension.Log(" ========== PlayAnimation_EndOfStory ========== ");

		coroutine_OnSentenceEnd = StartCoroutine(PlayAnimation_EndOfSentence(chaseState));
		yield return coroutine_OnSentenceEnd;
		coroutine_OnSentenceEnd = null;

		relativeBackgroundMover.CanMove = false;

		worm.SetTrigger_Idle();

		AudioManager.instance.PlaySFX_Loop_BookAndWormDance();

		particles_BookEnd = CreateConfettiCrackers();

		yield return StartCoroutine(PlayAnimation_HideFillInTheBlanks());

		AudioManager.instance.PlaySFX_EndOfBook();
		yield return StartCoroutine(GameSupportManagers.instance.badgeManager.CheckForNewBadgesUnlockedAsync_Book());
		yield return StartCoroutine(progressBar.PlayAnimation_Shut());
		yield return StartCoroutine(PlayAnimation_BookBecomesAliveFromProgressBar());
		yield return StartCoroutine(worm.Speak_ThankYou());

		particles_BookEnd.Stop();

		AudioManager.instance.StopSFX_Loop ();
		Destroy(particles_BookEnd.gameObject);

		yield return StartCoroutine(PlayAnimation_ShowIntro(true, null));
	}    

    public override IEnumerator PlayAnimation_ShowIntro(bool showBookDetailsPopup, UnityEngine.Events.UnityAction action_ExecuteBeforeShowingIntro = null)
    {
        // ExitGame is handed to the base method in place of the caller's action argument.
        yield return StartCoroutine(base.PlayAnimation_ShowIntro(showBookDetailsPopup, delegate { ExitGame(); }));
    }

    /// <summary>
    /// Stops recording (with the loading indicator, the default) and any prompt, then plays the
    /// sequence for the outcome.
    /// </summary>
    IEnumerator PlayAnimation_EndOfWord(ChaseSuccessState chaseSucessState)
	{
		StopRecording();

		PromptManager.instance.StopPrompting();

		HideStartButtonAndMessagePopup();

		if (chaseSucessState == ChaseSuccessState.Success)
		{
			yield return StartCoroutine(PlayAnimation_EndOfWord_CatchSucessful(chaseSucessState));
		}
		else if (chaseSucessState == ChaseSuccessState.PartialSucess)
		{
			yield return StartCoroutine(PlayAnimation_EndOfWord_CatchPartiallySucessful(chaseSucessState));
		}
		else if  (chaseSucessState == ChaseSuccessState.Failure)        {
			yield return StartCoroutine(PlayAnimation_EndOfWord_CatchFailure());

		}
	}

	/// <summary>
	/// Order of a successful catch: confetti on the timer, the mic celebrates, the word speaks, one
	/// second passes, the worm eats the word, the word flies into its blank, the correct sound
	/// plays and the mic settles. Word badges are checked last.
	/// </summary>
	IEnumerator PlayAnimation_EndOfWord_CatchSucessful(ChaseSuccessState chaseSuccessState)
	{
        ShowTimerConfetti(chaseSuccessState);

        AudioManager.instance.PlaySFX_Loop_MicFlip ();
		yield return StartCoroutine(PlayAnimation_Mic_Celebrate());

		yield return StartCoroutine(currentUiword.Speak_Async());

		yield return new WaitForSeconds(1f);

		yield return StartCoroutine(PlayAnimation_WormEatWord(chaseSuccessState));

		yield return StartCoroutine(PlayAnimation_WordFillsInTheBlank(true));

		AudioManager.instance.PlaySFX_CorrectAnswer ();
		AudioManager.instance.StopSFX_Loop_MicFlip ();

		yield return StartCoroutine(PlayAnimation_Mic_StopCelebrate());

		yield return StartCoroutine(GameSupportManagers.instance.badgeManager.CheckForNewBadgesUnlockedAsync_Word());
    }

	/// <summary>
	/// Same as the successful catch except that the mic does not celebrate.
	/// </summary>
	IEnumerator PlayAnimation_EndOfWord_CatchPartiallySucessful(ChaseSuccessState chaseSuccessState)
	{
        ShowTimerConfetti(chaseSuccessState);

        yield return StartCoroutine(currentUiword.Speak_Async());

        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(PlayAnimation_WormEatWord(chaseSuccessState));

        yield return StartCoroutine(PlayAnimation_WordFillsInTheBlank(true));

        AudioManager.instance.PlaySFX_CorrectAnswer ();

        yield return StartCoroutine(GameSupportManagers.instance.badgeManager.CheckForNewBadgesUnlockedAsync_Word());
    }

	/// <summary>
	/// The timer's ran-out animation and the word's audio are awaited. The mic's sad animation runs
	/// alongside. WormStartCrying marks the word as escaped, and the tile runs back to the exit
	/// point before the blank is updated as missed.
	/// </summary>
	IEnumerator PlayAnimation_EndOfWord_CatchFailure()
	{
		recorder.HideIcons_RightAndWrong();

		yield return StartCoroutine(timer.PlayTimerRanOutAnimation_Async());

		yield return StartCoroutine(currentUiword.Speak_Async());

		StartCoroutine(PlayAnimation_Mic_Sad());

		WormStartCrying();
		yield return StartCoroutine(MoveWordTowardsExitPoint(currentUiword, time_MoveToCatchWord, delegate
		{
		}));

		yield return StartCoroutine(PlayAnimation_WordFillsInTheBlank(false));
	}

	IEnumerator PlayAnimation_Mic_Celebrate()
	{
		recorder.StartAnimation_Celebrate ();

		yield return null;
	}

    IEnumerator PlayAnimation_Mic_StopCelebrate()
    {
        recorder.StartAnimation_WakeUp();

        yield return null;
    }

    IEnumerator PlayAnimation_Mic_Sad()
	{
		recorder.StartAnimation_Lose ();

		yield return null;
	}

	IEnumerator PlayAnimation_Mic_ShowTick()
	{
		AudioManager.instance.PlaySFX_Tick ();
		recorder.ShowIcon_RightAnswer ();

		yield return null;
	}

	IEnumerator PlayAnimation_Mic_HideTick()
	{
		recorder.HideIcons_RightAndWrong ();

		yield return null;
	}


	/// <summary>
	/// Waits one frame. If the word has not been eaten yet, the worm lunges to the catch point
	/// (running fast only on full success) and starts eating on arrival. The loop ends only after
	/// OnEndEatingWord sets hasAteWord.
	/// </summary>
	IEnumerator PlayAnimation_WormEatWord(ChaseSuccessState chaseSuccessState)
	{
		yield return null;
		if (hasAteWord == false)
        {
            AudioManager.instance.Play_SpeedUpToCatchWord();

            if (chaseSuccessState == ChaseSuccessState.Success)
            {
			    worm.SetTrigger_Run_Fast ();
            }

			MoveWormTowardsWord(currentUiword, time_MoveToCatchWord, delegate
			{				
				WormStartEatingWord(currentUiword);
			});

            while (hasAteWord == false)
			{
				yield return new WaitForEndOfFrame();
			}
		}
	}

	/// <summary>
	/// Clones the word's label at posToClone_WordNameText and flies it over one second along a
	/// curve to its blank, with a middle point 150 units off the line, then destroys it.
	/// </summary>
	IEnumerator PlayAnimation_WordNameMovesTowardsBlankInSentenceBox()
	{
		GameObject wordNameGo = ResourceLoader.instance.CreateGameObject_WordName(currentUiword.mWord.wordName, StringUtil.HexToColor("4F7CFFFF"), false);

		Transform wordNameTrans = wordNameGo.transform;
		wordNameTrans.SetParent(transform, false);
		wordNameTrans.position = posToClone_WordNameText.position;

		Vector3 startPoint = wordNameTrans.position;
		Vector3 endPoint = GetEndPointForWordNameAnimation(currentUiword.mWord.wordName);
		Vector3 midPoint = GameSupportManagers.instance.bezierUtils.GetMidPointFromDistance(startPoint, endPoint, 150f);

		float moveTime = 1.0f;

		UnityEngine.Events.UnityAction moveCompleteAction = delegate
		{
			Destroy(wordNameGo);
		};

		yield return StartCoroutine(GameSupportManagers.instance.bezierUtils.SmoothMove_Bezier(wordNameTrans, startPoint, midPoint, endPoint, moveTime, false, moveCompleteAction));
	}

	Vector3 GetEndPointForWordNameAnimation(string wordName)
	{
		// Without a matching blank view the label flies to (0, 900, 0); with one, it lands 50
		// right and 60 up from the first match.
		Vector3 endPoint = new Vector3(0, 900, 0);              //If blank text view w.r.to word is not found

		List<UI_TextView_BlankWord> matchingUITextViews = GetTextViewFromBlankWordList(wordName);

		if (matchingUITextViews.Count > 0)
		{
			endPoint = matchingUITextViews[0].transform.position + new Vector3(50, 60, 0);
		}

		return endPoint;
	}

	IEnumerator PlayAnimation_WordFillsInTheBlank(bool isSucessfulChase)
	{
		// Nothing happens when the fill-in-the-blanks box is hidden; the label only flies on
		// success, but the blank is updated either way.
		if (IsShowingFillInTheBlanks())
		{
			if (isSucessfulChase)
			{
				yield return StartCoroutine(PlayAnimation_WordNameMovesTowardsBlankInSentenceBox());
			}

			yield return StartCoroutine(UpdateFillInTheBlanks_Async(currentUiword.mWord.wordName, isSucessfulChase));
		}
	}

    #endregion

    #region Actions

    public override void WormStartCrying()
	{
		Debug.Log("WormStartCrying");
        
        AudioManager.instance.Play_LoseWord();
        // Sets chaseState to Escaped and clears hasAteWord before the worm cries.
        hasAteWord = false;

		chaseState = ChaseState.Escaped;

		worm.Cry();
	}

	public override void WormStartSmilingAfterCrying()
	{
		Debug.Log("WormStartSmilingAfterCrying");
		worm.Smile();
	}

	public override void WormStartEatingWord(UI_RunningWord uiWord)
	{
		Debug.Log("WormStartEatingWord");
		chaseState = ChaseState.Eat;

		// Stops the tile's move so that it stays where the worm caught it; the handle itself is
		// left as it is.
		if (coroutine_Word != null)
		{
			StopCoroutine(coroutine_Word);
		}			

        worm.EatWord(uiWord);
	}

    #endregion

    #region Helpers

    /// <summary>
    /// Reads the state controller on every access; this manager changes chaseTime and repeatCount
    /// on that shared object directly.
    /// </summary>
    public GameState.AppStateController currentState { get { return GameInitManager.instance.stateManager.appStateController; } }

	#endregion

	#region Initialise

	void Awake()
	{
		// Only the most recently awoken instance is kept here.
		instance = this;

        language = Language.English;

		AssignVariables_SentenceBox();
	}

	void Start()
	{
        // Without a logged-in Parse user, an anonymous one is created in the background.
        if (Parse.ParseUser.CurrentUser == null) {
            StartCoroutine(Login_Signup_Manager.instance.CreateAndSaveAnonymousUser_Async());
        }

    	speechChecker = new SpeechRecognition.SpeechChecker();
		// Speech-to-text uses the target language from Settings, although the static language
		// field is English.
		SpeechToText.Init(Settings.instance.GetLanguageCode(Settings.instance.targetLanguage));

		screenCenter = new Vector2(0, startChasePointWord.localPosition.y);
		worm.transform.localPosition = initialPosWorm.localPosition;

		// Tiles start off screen until a word is chosen for them.
		foreach (UI_RunningWord word in words)
		{
			word.transform.localPosition = new Vector2(9999, 9999);
		}

		HideUIElements();

		GameSupportManagers.instance.SetActiveState_ClickBlocker(false);
	}

	void Show()
	{
		transform.localPosition = new Vector3(0, 0, 0);
	}

	/// <summary>
	/// Blocks clicks while the game screen is set up. With a fade, the optional action runs once
	/// the screen is black. The chase starts directly only when isShowing is set after
	/// InitializeGame; clicks are unblocked after the fade out.
	/// </summary>
	public IEnumerator Show_Async(string code, int pageIndex, bool showFade = false, UnityEngine.Events.UnityAction action_AfterFadeToBlack = null)
	{
		GameSupportManagers.instance.SetActiveState_ClickBlocker(true);

		if (showFade)
		{
			yield return StartCoroutine(ScreenManager.instance.FadeInToBlack_Async());
            if (action_AfterFadeToBlack != null) {
	            action_AfterFadeToBlack();
            }
		}

		Show();
        
		InitializeGame(code, pageIndex);
		if (isShowing)
			ExecuteChasing();

		if (showFade)
		{
			yield return StartCoroutine(ScreenManager.instance.FadeOutFromBlack_Async());
        }

		GameSupportManagers.instance.SetActiveState_ClickBlocker(false);
    }

	public override void InitializeGame(string code, int pageIndex)
	{
		// The game type is set before the base initialisation runs.
		GameSupportManagers.instance.currentGameType = MiniGameType.Chase;

		base.InitializeGame(code, pageIndex);
		CreateProgressBar();

		SetListeners_Buttons();

		hasDetectedCorrectWord = false;
        
		HideUIElements();

		recorder.Initialize();
        recorder.StartAnimation_Idle();

		InitializeChasing();
	}

    /// <summary>
    /// Also destroys the book-end confetti if it still exists.
    /// </summary>
    void HideUIElements()
	{
		HideProgressBar();
		HideButton_Start();
		GameSupportManagers.instance.scoreManager.HideScoreDisplay();
		GameSupportManagers.instance.pauseMenu.HideButton_Pause();
		GameSupportManagers.instance.pauseMenu.ToggleGameMode(false);
		recorder.HideIcons_RightAndWrong ();
		HideFillInTheBlanks();
		HideStartButtonAndMessagePopup();
		HideTimer();

		recorder.HideRecordButton(1);

		progressBar.HideAnimatorImage();

		SetState_TestButtons (false);

		if (particles_BookEnd != null)
		{
			Destroy(particles_BookEnd.gameObject);
		}
	}

	#endregion

	#region Utils

	public override void SetState_TestButtons (bool state)
	{
		parent_TestButtons.SetActive (state);
	}

	public override void ExitGame()
	{
		PromptManager.instance.StopPrompting();

		// Hide moves the screen away and runs Reset before the intro screen is shown.
		Hide();

		GameSupportManagers.instance.introManager.Show(false);
	}

	public void Hide()
	{
		// Moves the screen 1500 units below its shown position instead of deactivating it.
		transform.localPosition = new Vector3(0, -1500, 0);

		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		isShowing = false;

		if (GameSupportManagers.instance.pauseMenu.isShowingPauseMenu)
			GameSupportManagers.instance.pauseMenu.PlayAnim_HidePauseMenu();

		Reset();
	}

	public List<UI_RunningWord> GetRunningWordPlaceHolders()
	{
		return words;
	}

	//Any speech .. recorded even with blank string
	public void OnSpeechRecorded(string _data, string bestdata)
	{
		// Ignored once the word is detected. Otherwise the transcript is matched against the
		// current word and stored under the raw text in matchData. With no current word, only the
		// listening animation plays.
		if (!hasDetectedCorrectWord)
		{
			recorder.StartAnimation_StartListening();
			spokenString = _data.ToLower();

			if (currentUiword == null)
			{
				return;
			}
			
			List<object> matchedResult = speechChecker.MatchSpokenToExpected(currentUiword.mWord.wordName.ToLower(), spokenString.ToLower());
			this.matchData[_data] = matchedResult;
		}
	}

	public void ProcessBestMatch(List<object> matchResult)
	{
		// The match list holds: [0] a bool passed to the highlighter, [1] the matched string, [2]
		// the accuracy as a double, and [3] the word-index map of matches.
		phonemesWords = ((Dictionary<int, SpeechRecognition.WordMatchSet>)matchResult[3]);
		HighLightCorrectPhonemes((bool)matchResult[0], phonemesWords);

		speechAccuracy = (double)matchResult[2];

		// At or above the threshold, the detection flag is set before WordSpokenProperly starts,
		// so later transcripts for this word are ignored.
		if (speechAccuracy >= SpeechRecognition.SpeechChecker.Threshold)
		{
			matchedString = (string)matchResult[1];
			isSpokenCorrectly = true;
			hasDetectedCorrectWord = true;

			StartCoroutine(WordSpokenProperly(spokenString, true)); //true => spoken correctly
		}
		else
		{
			//Wrong Answer
			recorder.ShowIcon_WrongAnswer();
			recorder.txtResult.text = spokenString;
		}
	}

	/// <summary>
	/// Counts non-empty character groups and records the groups heard well enough. old_index is the
	/// 1-based position of each group's first letter: for groups "sh", "i" and "p" it is 1, then 3,
	/// then 4. Keys are rebuilt the same way on each result, so repeated results for one word
	/// overwrite rather than add entries.
	/// </summary>
	void HighLightCorrectPhonemes(bool correct, Dictionary<int, SpeechRecognition.WordMatchSet> max_best)
	{
		NumberOfPhonemes = 0;

		int old_index = 0;

		foreach (int word_index in (new List<int>(max_best.Keys)))
		{
			foreach (SpeechRecognition.CharacterMatchSet cms in max_best[word_index].charMatchSet)
			{
				if (!(cms.characters.Equals(string.Empty)))
				{
					NumberOfPhonemes++;
					old_index += 1;
					if (!cms.spokenPhonemes.Equals(string.Empty) && cms.accuracy >= SpeechRecognition.SpeechChecker.SmallWinThreshold)
					{
						PhonemeMatchData[cms.characters+NumberOfPhonemes.ToString()]=true;
						HighlightCharacter(cms.characters, old_index);
					}

					old_index = old_index + cms.characters.Length - 1;
				}
			}
		}
	}

	/// <summary>
	/// Walks the tile's rich text, skipping tags from '&lt;' to '&gt;' and counting visible
	/// non-space characters. The first place where c matches case-insensitively and the count
	/// equals index is wrapped in a colour tag.
	/// </summary>
	void HighlightCharacter(string c, int index)
	{
		int char_count = 0;
		c = c.ToLower();

		for (int sent_ind = 0; sent_ind < currentUiword.wordNameText.text.Length; sent_ind++)
		{
			if (currentUiword.wordNameText.text[sent_ind] == '<')
			{
				while ((sent_ind + 1) < currentUiword.wordNameText.text.Length && currentUiword.wordNameText.text[++sent_ind] != '>')
				{}
			}

			if (currentUiword.wordNameText.text[sent_ind] != ' ' && currentUiword.wordNameText.text[sent_ind] != '>')
			{
				char_count++;
			}

			if ((sent_ind + c.Length) <= currentUiword.wordNameText.text.Length)
			{
				if (currentUiword.wordNameText.text.Substring(sent_ind, c.Length).ToLower().Equals(c)
					&& char_count == index)
				{
					// A match whose next two characters are "</" is skipped, which stops an
					// already coloured single letter from being wrapped again. The length check
					// keeps Substring within the text near its end.
					if ((sent_ind >= currentUiword.wordNameText.text.Length - 2)
						|| ((currentUiword.wordNameText.text.Substring(sent_ind + 1, 2) != "</")))
					{
						//if its the first letter, make it uppercase
						if (!currentUiword.wordNameText.text.Substring(sent_ind, c.Length).Equals(c))
						{
							currentUiword.wordNameText.text = currentUiword.wordNameText.text.Remove(sent_ind, c.Length);
							currentUiword.wordNameText.text = currentUiword.wordNameText.text.Insert(sent_ind, "<color=#4F7CFFFF>" + StringUtil.UppercaseFirst(c) + "</color>");
						}
						else
						{
							currentUiword.wordNameText.text = currentUiword.wordNameText.text.Remove(sent_ind, c.Length);
							currentUiword.wordNameText.text = currentUiword.wordNameText.text.Insert(sent_ind, "<color=#4F7CFFFF>" + c + "</color>");
						}
						// Stops after one replacement, because inserting the tag shifts every
						// later position.
						break;
					}
				}
			}
		}
	}

	#region Show Phonemes

	public void OnPlayPhonemeButtonClick()
	{
		if (!isPhoneticPlaying)
		{
			PlayPhonemes();
		}
		else
		{
			StopPhonemes();
		}
	}

	void PlayPhonemes()
	{
		AudioManager.instance.PauseBGMusic ();

		currentUiword.button_PlayPhoneme.GetComponent<Image>().sprite = buttonImages_RunningWordPhoneme.sprite_Off;
		// A time scale of 0 freezes the chase moves and the scaled waits while the phonemes play.
		Time.timeScale = 0;
		isPhoneticPlaying = true;
		PlayAudioForPhonemes();
	}

	void StopPhonemes()
	{
		AudioManager.instance.ResumeBGMusic ();

		currentUiword.button_PlayPhoneme.GetComponent<Image>().sprite = buttonImages_RunningWordPhoneme.sprite_On;
		isPhoneticPlaying = false;
		currentUiword.wordNameText.text = wordNameTextBeforePhonemes;

		if (coroutine_PlayAudioForPhonemes != null)
		{
			StopCoroutine(coroutine_PlayAudioForPhonemes);
		}
			
		// The pause menu keeps the game frozen, so the time scale is restored only when it is not
		// showing.
		if (!GameSupportManagers.instance.pauseMenu.isShowingPauseMenu)
        {
			Time.timeScale = 1;
		}

	}

	public void PlayAudioForPhonemes()
	{
		if (coroutine_PlayAudioForPhonemes != null)
		{
			StopCoroutine(coroutine_PlayAudioForPhonemes);
		}

		coroutine_PlayAudioForPhonemes = StartCoroutine(PlayAudioForPhonemes_Async());
	}

	/// <summary>
	/// Highlights each character group in green on the saved text, then plays a clip for each
	/// space-separated phoneme of the group, with digits removed and "_Male" appended. The clips
	/// are loaded from the phoneme bundle under persistentDataPath. A missing bundle or clip skips
	/// that sound. charCnt follows the same 1-based group positions as HighLightCorrectPhonemes.
	/// </summary>
	public IEnumerator PlayAudioForPhonemes_Async()
	{
		wordNameTextBeforePhonemes = currentUiword.wordNameText.text;

		phonemesWords = speechChecker.GetPhonemesForSentence(currentUiword.mWord.wordName); //get words => phonemes
		int charCnt=0;

		foreach (int j in phonemesWords.Keys)
		{
			foreach (SpeechRecognition.CharacterMatchSet cms in phonemesWords[j].charMatchSet)
			{
				if (!cms.characters.Equals(string.Empty))
				{
					charCnt++;

					//Higlight phonetic characters with green using Str.characters variable
					if (cms.phonemes!=null && cms.phonemes != string.Empty)
					{
						HighlightCharacterAccordingtoAudio(wordNameTextBeforePhonemes, cms.characters,charCnt);
						foreach (string str in cms.phonemes.Split(' '))
						{
							bool isMaleVoice = true;

							string phonemeAudioFileName = string.Empty;
							string phoneme = RemoveNumbers(str);

							if (isMaleVoice)
							{
								phonemeAudioFileName = phoneme + "_Male";
							}
							else
							{
								phonemeAudioFileName = phoneme + "_Female";
							}
							
							string resourcePath = Application.persistentDataPath + "/appassets/";
							string bundleName = GameInitManager.instance.stateManager.appStateController.GetAppAssetsBundleName(GameState.Internal.AppAssetFeature.Phonemes.ToString());

							if (bundleName != null)
							{
								string audiopath = resourcePath + "/" + bundleName + "/" + phonemeAudioFileName;

								Debug.Log("audioPath: " + audiopath);
								AudioClip clip = (AudioClip)ILoadAssets.LoadBundle<AudioClip>(audiopath);

								if (clip != null)
								{
									yield return StartCoroutine(AudioManager.instance.PlayFromClip_Async(clip));
								}
							}							
						}
					}

					charCnt += cms.characters.Length - 1;
				}
			}
		}

		StopPhonemes();

		//Speak the word after phoneme

		yield return StartCoroutine(currentUiword.Speak_Async());

		coroutine_PlayAudioForPhonemes = null;
	}


	/// <summary>
	/// Resets the text to the saved version before colouring, so only the group being played is
	/// green.
	/// </summary>
	void HighlightCharacterAccordingtoAudio(string sent, string c, int index)
	{
		int char_count=0;
		c = c.ToLower();

		currentUiword.wordNameText.text = sent;

		for (int sent_ind = 0; sent_ind < currentUiword.wordNameText.text.Length; sent_ind++)
		{
			if (currentUiword.wordNameText.text[sent_ind] == '<')
			{
				while ((sent_ind + 1) < currentUiword.wordNameText.text.Length && currentUiword.wordNameText.text[++sent_ind] != '>') {}
			}

			if (currentUiword.wordNameText.text[sent_ind] != ' ' && currentUiword.wordNameText.text[sent_ind] != '>')
			{
				char_count++;
			}

			if ((sent_ind + c.Length) <= currentUiword.wordNameText.text.Length)
			{
				if (currentUiword.wordNameText.text.Substring(sent_ind, c.Length).ToLower().Equals(c)
					&& char_count == index)
				{
					//if its the first letter, make it uppercase

					if (!currentUiword.wordNameText.text.Substring(sent_ind, c.Length).Equals(c))
					{
						currentUiword.wordNameText.text = currentUiword.wordNameText.text.Remove(sent_ind, c.Length);
						currentUiword.wordNameText.text = currentUiword.wordNameText.text.Insert(sent_ind, "<color=#00CE24FF>" + StringUtil.UppercaseFirst(c) + "</color>");
					}
					else
					{
						currentUiword.wordNameText.text = currentUiword.wordNameText.text.Remove(sent_ind, c.Length);
						currentUiword.wordNameText.text = currentUiword.wordNameText.text.Insert(sent_ind, "<color=#00CE24FF>" + c + "</color>");
					}

					break;
				}
			}
		}
	}

	/// <summary>
	/// Keeps every character outside '0' to '9', so "EY1" becomes "EY".
	/// </summary>
	string RemoveNumbers(string text)
	{
		string str = string.Empty;
		string numstr = string.Empty;

		for (int i = 0; i < text.Length; i++)
		{
			if ((text[i] < '0') || (text[i] > '9'))
			{
				str += text[i];
			}
			else
			{
				numstr += text[i];
			}
		}

		return str;
	}

	#endregion




	public override void OnTimerRanOut()
	{
		// After the word is eaten or correctly spoken, expiry of the timer has no effect.
		if (hasAteWord || hasDetectedCorrectWord)
		{

		}
		else
		{
			WordSpokenWrong(currentUiword);
		}
	}

	#region Core Recording Logic

	public void StartRecording(string codepath)
	{
		// Starts only when the recorder is idle; a duplicate call is reported instead. The file
		// goes in persistentDataPath/Recordings/<bookcode>/Audio under the word name with spaces
		// replaced, so "ice cream" becomes "ice_cream".
		if (!recorder.isRecording) {

			if (currentCodePath != string.Empty) {
                FSEventManager.Instance.SendEvent ("bug found - started recording but current code path not null");
			}
			currentCodePath = codepath;
			string directoryPath = Application.persistentDataPath + "/Recordings/"+bookcode+"/" + "Audio";
			DirectoryInfo di = Directory.CreateDirectory(directoryPath);
			AudioManager.instance.PauseBGMusic();
			recorder.StartRecording(directoryPath + "/" + this.currentUiword.mWord.wordName.Replace(" ", "_") , true);	
			
		} else 
		{
            FSEventManager.Instance.SendEvent ("another bug found - duplicate startrecording called when codepath is" + currentCodePath + "from codepath" + codepath);
		}
	}

	public void StopRecording(bool showLoading = true)
	{
		// Clears the code path and resumes the music along with stopping the recorder.
		currentCodePath = string.Empty;
		AudioManager.instance.ResumeBGMusic();
        recorder.StopRecording(showLoading);
	}

	#endregion

	public IEnumerator WordSpokenProperly(string _data, bool byUser) 
	{
		// Runs only while the word is uneaten. Stopping the three tips keeps the word audio from
		// replaying during the catch, and popup type 1 shows the score before the success sequence
		// is awaited.
		if (hasAteWord == false)
		{
			if (coroutine_Tip1 != null)
			{
				StopCoroutine(coroutine_Tip1);
			}

			if (coroutine_Tip2 != null)
			{
				StopCoroutine(coroutine_Tip2);
			}

			if (coroutine_Tip3 != null)
			{
				StopCoroutine(coroutine_Tip3);
			}				

			Vector2 wordTextPos = currentUiword.wordNameText.transform.position;
			StartCoroutine(GameSupportManagers.instance.scoreManager.PlayAnimation_ScorePopup(wordTextPos, speechAccuracy, 1));
			yield return StartCoroutine(OnChaseComplete_Async(ChaseSuccessState.Success));
		}
	}

	void WordSpokenWrong(UI_RunningWord uiWord)
	{
		Debug.Log("OnWordSpokenWrong");

		chaseState = ChaseState.Escaped;

		var result = new GameState.Internal.PuzzleResult();
        result.wordName = MiniGameManager.instance.currentUiword.mWord.wordName.ToLower();

        GameInitManager.instance.stateManager.HandleEvent (GameState.TriggerEvent.PuzzleFailed, new List<object> (){result}); 

		// Ratio of well-heard groups to all groups, for example 3 of 4 gives 0.75. Above
		// SmallWinThreshold the word counts as partly read: popup type 2 and a PuzzleDone event.
		// Otherwise it is a failure. PuzzleFailed has already been sent in both cases.
		double phonemeMatchRatio = 0;

		if (NumberOfPhonemes > 0)
			phonemeMatchRatio = PhonemeMatchData.Count / (double)NumberOfPhonemes;

		if (phonemeMatchRatio > SpeechRecognition.SpeechChecker.SmallWinThreshold) 
		{
			Vector2 wordTextPos = currentUiword.wordNameText.transform.position;
			StartCoroutine(GameSupportManagers.instance.scoreManager.PlayAnimation_ScorePopup(wordTextPos, speechAccuracy, 2));

			UpdatePartialScore();
			StartCoroutine(OnChaseComplete_Async(ChaseSuccessState.PartialSucess));
		}
		else
		{
			StartCoroutine(OnChaseComplete_Async(ChaseSuccessState.Failure));   
		}

		// On Android the recording is converted to WAV, then saved and its local file deleted.
		if (Application.platform == RuntimePlatform.Android)
		{
			var path = recorder._audioPath_android;
			path = AzureUtils.ConvertToWav(path);
			recorder.SaveAndDeleteLocalfile(path);
		}
	}

    public void UpdatePartialScore()
	{
		var result = new GameState.Internal.PuzzleResult();

        result.wordName = MiniGameManager.instance.currentUiword.mWord.wordName.ToLower();
        // Accuracy is stored as a truncated percentage, so 0.876 becomes 87; the audio URL is
        // empty and the start and duration are 0.
        result.accuracy = (int)(MiniGameManager.instance.speechAccuracy*100);
        result.audioUrl = String.Empty;
        result.time = MiniGameManager.instance.timer.time;
        result.startTime = 0;
        result.duration = 0;

		GameInitManager.instance.stateManager.HandleEvent (GameState.TriggerEvent.PuzzleDone, new List<object> (){ result });
    }

	IEnumerator GameOver_Async()
	{
		yield return StartCoroutine(MoveWormTowardsExitPoint(3));
	}
	
	void PlaySpeakThisWordAnimation(UI_RunningWord uiWord, string codepath)
	{
		if (msgPopupCoroutine != null)
		{
		    StopCoroutine(msgPopupCoroutine);
		    msgPopupCoroutine = null;
		}

		msgPopupCoroutine = StartCoroutine(PromptToSpeakAndStartRecording(uiWord, codepath));
	}

	/// <summary>
	/// After a second for the tile to arrive, the label appears and the word speaks. In worm-speaks
	/// mode the worm says the word and its callback completes the word as not spoken by the user.
	/// Otherwise the first two words get a "you say" prompt and recording starts. The chase and
	/// timer start only after this prompt finishes.
	/// </summary>
	IEnumerator PromptToSpeakAndStartRecording(UI_RunningWord uiWord, string codepath)
	{
        // WAIT TIME FOR WORD TO REACH THE CHASEPOINT
        yield return new WaitForSeconds(1f);
        currentUiword.wordNameText.gameObject.SetActive(true);

        yield return StartCoroutine(currentUiword.Speak_Async(null, true));

        if (currentState.wormSpeaksAndAte) 
        {
            yield return StartCoroutine(worm.Speak(currentUiword.mWord, bookcode, delegate
            {
                StartCoroutine(WordSpokenProperly(currentUiword.mWord.wordName, false));
            }));
        }
        else
        {
            if (currentState.completedWords < 2)
            {
                yield return StartCoroutine(worm.Speak_YouSay());
            }

            StartRecording(codepath);
        }        

        StartChasingCurrentWord();
    }

	IEnumerator ShowMessagePopup(string msg, Action onFinished = null)
	{
        GameSupportManagers.instance.message.Show(msg);
		
		// The popup hides when text-to-speech reports completion, then onFinished runs.
		yield return StartCoroutine(AudioManager.instance.SpeakUsingTTS_Async(msg, Language.English, delegate {

            HideMessagePopup();

            if (onFinished != null)
                onFinished();
        }));
	}

    void HideMessagePopup()
    {
        GameSupportManagers.instance.message.Hide();
    }

    void HideStartButtonAndMessagePopup()
    {
        if (msgPopupCoroutine != null)
        {
            StopCoroutine(msgPopupCoroutine);
            msgPopupCoroutine = null;
        }

        HideMessagePopup();

        HideButton_Start();
    }

    /// <summary>
    /// Stops each tracked coroutine and then all coroutines on this behaviour, which also ends the
    /// untracked ones such as WordSpokenProperly and the end-of-story sequence. It returns worm and
    /// tiles to their start positions and clears the UI. The book's assets are released last, so a
    /// new game has to load them again.
    /// </summary>
    void Reset()
	{
		GameSupportManagers.instance.SetActiveState_ClickBlocker(false);

		if (coroutine_Word != null)
		{
			StopCoroutine(coroutine_Word);
			coroutine_Word = null;
		}

		if (coroutine_Worm != null)
		{
			StopCoroutine(coroutine_Worm);
			coroutine_Worm = null;
		}

		if (coroutine_OnWordEnd != null)
		{
			StopCoroutine(coroutine_OnWordEnd);
			coroutine_OnWordEnd = null;
		}

		if (coroutine_OnSentenceEnd != null)
		{
			StopCoroutine(coroutine_OnSentenceEnd);
			coroutine_OnSentenceEnd = null;
		}

		if (coroutine_OnStoryEnd != null)
		{
			StopCoroutine(coroutine_OnStoryEnd);
			coroutine_OnStoryEnd = null;
		}

		if (coroutine_Tip1 != null)
		{
			StopCoroutine(coroutine_Tip1);
			coroutine_Tip1 = null;
		}

		if (coroutine_Tip2 != null)
		{
			StopCoroutine(coroutine_Tip2);
			coroutine_Tip2 = null;
		}

		if (coroutine_Tip3 != null)
		{
			StopCoroutine(coroutine_Tip3);
			coroutine_Tip3 = null;
		}

		if (coroutine_SilentTimerTrigger != null)
		{
			StopCoroutine(coroutine_SilentTimerTrigger);
			coroutine_SilentTimerTrigger = null;
		}

		// Stop All Coroutines
		StopAllCoroutines();

		StopRecording(false);

		dancingBookAnimator.SetTrigger("Idle");

		relativeBackgroundMover.CanMove = false;
		relativeBackgroundMover.Reset();

		recorder.HideIcons_RightAndWrong ();

		ClearProgressBar();

		HideUIElements();

		worm.SetTrigger_Idle();
        
        worm.transform.localPosition = initialPosWorm.transform.localPosition;

		foreach (UI_RunningWord word in words)
		{
		    word.PlayRunAnimation();
			word.transform.localPosition = new Vector2(9999, 9999);
		}


		AudioManager.instance.StopSpeaking();
		AudioManager.instance.PauseBGMusic();

		if (billboardImageGameobject != null)
		{
			ResourceLoader.instance.DestroyPopup(billboardImageGameobject);
			billboardImageGameobject = null;
		}

        // Destroy assets
        ILoadAssets.RemoveBookAssets(bookcode);
	}

	/// <summary>
	/// True only on the first call while the flag is set, and only if the stored count is missing,
	/// unparsable or at most 3; a stored "4" gives false. The flag is cleared even when the result
	/// is false.
	/// </summary>
	public bool CanPlayHintAudios()
	{
		if (isShowingFirstTimeInBook)
		{
			isShowingFirstTimeInBook = false;
            
            if (PlayerPrefs.HasKey(RaceGameConstants.RACE_NUMBER_OF_TIMES_SHOWN))
            {
                int times = 1;
                int.TryParse(PlayerPrefs.GetString(RaceGameConstants.RACE_NUMBER_OF_TIMES_SHOWN), out times);
                if (times > 3) {
					return false;
				}
            }           
			return true;
		}
		else
		{
			return false;
		}
	}

	public void IncrementNumberOfTimesShown()
	{
	    // A missing or unparsable value counts as 0, so the first call stores "1"; the count is
	    // kept as a string.
	    int times = 0;

	    if (PlayerPrefs.HasKey(RaceGameConstants.RACE_NUMBER_OF_TIMES_SHOWN))
	    {
	        int.TryParse(PlayerPrefs.GetString(RaceGameConstants.RACE_NUMBER_OF_TIMES_SHOWN), out times);
	    }
	    times += 1;
	    PlayerPrefs.SetString(RaceGameConstants.RACE_NUMBER_OF_TIMES_SHOWN, times.ToString());
	}

	public IEnumerator OnUIWordClick(UI_RunningWord word)
	{
		PromptManager.instance.StopPrompting();
       
		word.PlayJumpAnimation();
		// The tile can't be clicked again until the jump clip's length plus 0.1 seconds has
		// passed.
		word.myButton.interactable = false;

		float waitTime = AnimatorUtils.GetAnimationClipLength(word.animator, "Jump");

		yield return new WaitForSeconds(waitTime+0.1f);

		if(word.mWord != null)
		{

			var param = new Dictionary<string, object>()
			{
				{"wordName", word.mWord.wordName}
				
			};
			//// Analytics
			FSEventManager.Instance.SendEvent("Tile Tapped", param);
			
		}

		word.myButton.interactable = true;

		yield return null;
	}

	public override void OnBillboardPageClose()
    {
        base.OnBillboardPageClose();
        
        // In worm-speaks mode, or while more than one repeat is left, a repeat is used up and both
        // indices step back by one, so the next ChaseNextWord increment lands on the same word and
        // tile again.
        if (currentState.wormSpeaksAndAte) {
            
            currentState.repeatCount -=1;
            wordListIndex --;
            uiWordIndex --;
        }
        else if (currentState.repeatCount > 1) {
            currentState.repeatCount -=1;
            wordListIndex --;
            uiWordIndex --;
        }
	}

	#endregion

	#region Test Buttons

	public void OnTestButtonClick_Eat()
	{
		// Builds a reply in the form "results;transcript;file name" with the current word and a
		// fixed score string, and feeds it to the recognizer as if it had been heard.
		string str = "{\"" + currentUiword.mWord.wordName + "\" : {\"" + currentUiword.mWord.wordName + "\": \"0.64-0.33\"}}";
		string replystr = str + ";" + currentUiword.mWord.wordName + ";Sound.aac";
		recorder.speech.onResults(replystr);
	}

	public void OnTestButtonClick_CreateBillboard()
	{
		string str = "{\"And then now Nana\" : {\"And then now Nana\": \"0.64-0.33\"}}";
		string replystr = str + ";And then now Nana;Sound.aac";
		recorder.speech.onResults(replystr);
	}

	public void OnHiddenButtonClick_SkipPuzzle()
	{
		OnTimerRanOut();
	}

	/// <summary>
	/// Jumps to the last page, builds its data, and sets wordListIndex to the last word so that the
	/// page counts as complete, then runs the successful story end.
	/// </summary>
	public void OnHiddenButtonClick_SkipStory()
	{
		currentPageIndex = mBook.pages.Count-1;

		var learningModel = GameInitManager.instance.stateManager.appStateController.GetLearningModel();
		currentPageData = new GamePageData(mBook, currentPageIndex, wordlist, learningModel, preSenblanks);
		preSenblanks.Add(currentPageData.GetWords());

		if (preSenblanks.Count > RemoteSettingsHelper.instance.DONT_REPEAT_TILL_PAGES)
		{
			preSenblanks.RemoveAt(0);
		}
			
		wordListIndex = currentPageData.GetWords().Count-1;
		StartCoroutine(OnStoryEnd_Async(ChaseSuccessState.Success));
	}

    #endregion

    #region Timer Overrides

    IEnumerator TriggerSilentTimerCall_Async()
    {
        Debug.Log("TriggerSilentTimerCall");
        // The mic sleeps while the worm plays the "you say" audio; after half a second the word
        // speaks and the handle is cleared.
        recorder.StartAnimation_Sleep();
        worm.SetTrigger_RunAndSpeak();
        yield return StartCoroutine(AudioManager.instance.PlayAudioAsync_YouSay());
        worm.SetTrigger_StopSpeak();

        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(currentUiword.Speak_Async());
        coroutine_SilentTimerTrigger = null;
    }

    #endregion

    #region Animation Events

    public void SetWormTrigger_LookAtBook(){
        worm.SetTrigger_LookAtBook();
    }

    #endregion

    IEnumerator ExecuteAfterTime(float time)
    {
        yield return new WaitForSeconds(time);

        // In states whose name begins with "TrainPuzzle", recording is paused while the word's
        // audio plays and resumed afterwards.
        var state = (string)GameInitManager.instance.stateManager.appStateController.GetCurrentState()["state"];
        if (state.StartsWith("TrainPuzzle")){
            recorder.speech.PauseRecording();
        }

        yield return StartCoroutine(currentUiword.Speak_Async());

        if (state.StartsWith("TrainPuzzle")){
            recorder.speech.ResumeRecording();
        }
    }
}
