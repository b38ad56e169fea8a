/*
 * Runs the library (bookshelf) screen and the cutscene that leads from it into a mini game. The
 * screen is shown and hidden by moving its transform rather than deactivating it. The cutscene
 * runs in a fixed order: book fall, word tiles running out of the book (not awaited), worm
 * exclaiming and speaking, words and worm leaving, word cleanup, then a fade to the Quick Chase or
 * Hide and Seek screen. The word coroutines fill mWords or words_RunningOutFromBook_HnS before
 * their first yield, so the intro coroutine can read those lists straight away, and
 * DestroyRunningWords empties both at the end. The class also runs a timer that makes the Next
 * button blink, resumes the last game, handles invites and subscription popups, and makes a
 * one-time Cloud Code call that stores the user's groups.
 */
using UnityEngine;
using UnityEngine.UI;
using Parse;
using System.Collections;
using System.Collections.Generic;
using System;
using SmartLocalization;
using GameState.Internal;

/// <summary>
/// Start wires the library buttons and may launch user distribution, and Update ticks the hint
/// timer every frame.
/// </summary>
public class IntroManager : MonoBehaviour
{
	/// ///////
	/// START: Animation Related Objects
	/// ///////
	[Header("For Animations")]
	[SerializeField] private UI_Worm worm;
	[SerializeField] private UI_FallingBook fallingBook;
	[SerializeField] private UI_JumpingBook jumpingBook;
	[SerializeField] private Transform trans_BookFallToFloor;
	[SerializeField] private Transform trans_BookStandingOnFloor;
	/// <summary>
	/// Units per second along the fall path, turned into a duration. A path of about 2000 units at
	/// 1000 gives a 2 second fall.
	/// </summary>
	[SerializeField] private float speed_BookFall = 1000f;
    [SerializeField] private Transform initialPosWord;
    [SerializeField] private Transform exitPointWord;
    [SerializeField] private float time_WormExitScreen = 2f;
	[SerializeField] private float time_WordRunOutOfBook = 2f;
    [SerializeField] private Transform initialPosWorm;
	[SerializeField] private Transform exitPointWorm;
	/// <summary>
	/// Tiles indexed in step with mWords, so the list needs at least as many entries as words are
	/// picked, which is at most three.
	/// </summary>
	[SerializeField] private List<UI_RunningWord> words = new List<UI_RunningWord>();
	/// <summary>
	/// Each running word's target is the previous target minus this offset, starting from the
	/// midpoint. With (200,0,0) and a midpoint x of 500, the targets are 300, 100 and -100.
	/// </summary>
	[SerializeField] private Vector3 distBwWords = new Vector3(200, 0, 0);
	[SerializeField] private Transform trans_Parent_Words;
	/// <summary>
	/// Hide and Seek word objects fetched through GameSupportManagers during the intro;
	/// DestroyRunningWords destroys them and empties the list.
	/// </summary>
	private List<UI_HidingWord> words_RunningOutFromBook_HnS = new List<UI_HidingWord>();
	/// <summary>
	/// Chase game words picked for the intro. The list is cleared in DestroyRunningWords, so the
	/// next intro picks again.
	/// </summary>
	private List<Word> mWords = new List<Word>();
	/// ///////
	/// END: Animation Related Objects
	/// ///////

	// Hint System
	public static string DISTRIBUTE_USERS = "DISTRIBUTE_USERS";
	/// <summary>
	/// Seconds counted toward waitTime_Hint while the library is shown and the Next button has not
	/// been clicked.
	/// </summary>
	private float hintTimer = 0;
	private float waitTime_Hint = 5;
	private bool isShowingHint = false;
	/// <summary>
	/// Loaded from PlayerPrefs in StartCall_Hint; while true, the hint timer never counts.
	/// </summary>
	private bool _hasClickedNextButton = false;
	public const string PLAYER_PREFS_HAS_CLICKED_NEXT_BUTTON = "HAS_CLICKED_NEXT_BUTTON";

	public List<UI_BookCover> unreadBooks = new List<UI_BookCover>();
	public List<UI_BookCover> readBooks = new List<UI_BookCover>();
	public Animator anim_TileJumpOutOfBook;
	public UIButton button_Resume;
	public SubscriptionStatusBoard subscriptionStatusBoard;
	/// <summary>
	/// Set by Show_Async and cleared by Hide. It gates the hint timer and is passed to the
	/// subscription board.
	/// </summary>
	public bool isShowing = false;
	public UIButton button_Next;
	public UIButton button_Previous;
	public UIButton button_Share;
	public UIButton button_ScoreBoard;
	public UIButton button_RedPack;

	/// <summary>
	/// Set when an invite starts and read and reset by OnShareCompleted, so the sent-invitation
	/// popup only follows a share begun here.
	/// </summary>
	public bool invitedUser = false;

    static System.Action<string ,string> rp;

	/// <summary>
	/// Blocks clicks until the bookshelf intro animation finishes, then unblocks them.
	/// </summary>
	public IEnumerator PlayAnimation_ShowMap_Async()
	{
		GameSupportManagers.instance.SetActiveState_ClickBlocker (true);
		yield return StartCoroutine(BookShelfScreenManager.instance.ShowIntroAnimation_Async());
		GameSupportManagers.instance.SetActiveState_ClickBlocker (false);
	}

	/// <summary>
	/// Hides the library UI and stops navigation for the whole cutscene. CanNavigate is left false
	/// here and only Show_Async sets it back to true.
	/// </summary>
	public IEnumerator PlayAnimation_CutSceneBeforeGameStarts_Async(MiniGameType gameType, UI_BookCover myBookCover)
	{
		Debug.Log("PlayAnimation_CutSceneBeforeGameStarts_Async");
		BookShelfScreenManager.instance.HideUI ();
		GameSupportManagers.instance.SetActiveState_ClickBlocker (true);
		BookShelfScreenManager.instance.CanNavigate = false;
		yield return StartCoroutine(PlayAnimation_GameIntro_Async (myBookCover, gameType));
		GameSupportManagers.instance.SetActiveState_ClickBlocker (false);
	}

	private IEnumerator PlayAnimation_GameIntro_Async(UI_BookCover myBookCover, MiniGameType miniGameType)
	{
		// Waits for the Hide and Seek bundle to load before the book starts falling, so the load
		// does not interrupt the animation later.
		if (miniGameType == MiniGameType.HideAndSeek)
		{
			yield return StartCoroutine (GameODRHandler.instance.LoadODRBundle (MiniGameType.HideAndSeek));
		}
		yield return StartCoroutine(PlayAnimation_BookFall_Async(myBookCover));

		Vector3 fromPos = initialPosWord.position;
		Vector3 toPos = exitPointWord.position;
		// Words run first toward the halfway point between their start and exit, each stepped left
		// by distBwWords.
		Vector3 midPos = ((fromPos + toPos) / 2);

		// Started without yield so the words run while the worm exclaims and speaks. Both word
		// coroutines fill their lists before their first yield, so the lists are populated when
		// read below.
		if (miniGameType == MiniGameType.QuickChase) {
			StartCoroutine(PlayAnimationAsync_MoveWordsOutOfScreen_RunningGame(midPos));
		}
		else if(miniGameType == MiniGameType.HideAndSeek)
		{
			StartCoroutine(PlayAnimationAsync_MoveWordsOutOfScreen_HideAndSeekGame(midPos));
		}
	
		float _startTime = Time.time;

		worm.SetTrigger_Exclaim();

		yield return StartCoroutine(AudioManager.instance.Play_WordRunnigOutOfBook_Async());

		yield return StartCoroutine(PlayAnimationAsync_WormAsksUserToHelpHim());

		// Second phase: after the worm has spoken, every word still on screen is sent to the exit
		// point over 3 seconds, at the same time as the worm runs off.
		if (miniGameType == MiniGameType.QuickChase) {
			if(mWords.Count>0)
			{
				// Chase tiles are taken from words by the same index as mWords, matching how they
				// were set up.
				for (int i = mWords.Count-1; i >=0 ; i--)
				{
					Word w = mWords[i];
					UI_RunningWord runningWord = words[i];
					StartCoroutine(GameSupportManagers.instance.bezierUtils.SmoothMove(runningWord.transform, runningWord.transform.position, toPos, 3.0f));
				}

			}
		}
		else if(miniGameType == MiniGameType.HideAndSeek)
		{
			if (words_RunningOutFromBook_HnS.Count > 0)
			{
				foreach (UI_HidingWord w in words_RunningOutFromBook_HnS)
				{
					StartCoroutine(GameSupportManagers.instance.bezierUtils.SmoothMove(w.transform, w.transform.position, toPos, 3.0f)); 
				}
			}
		}

		// Short pause so the words start moving before the worm begins its exit.
		yield return new WaitForSeconds (0.1f);
		yield return StartCoroutine(PlayAnimationAsync_MoveWormOutOfScreen(time_WormExitScreen));

		// Runs only after the worm has left. Hide and Seek word objects are destroyed, while chase
		// tiles stay in words for reuse and only mWords is cleared.
		DestroyRunningWords();

		if (miniGameType == MiniGameType.QuickChase) {
			yield return StartCoroutine (PlayAnimationAsync_FadeOutAndShowChaseScreen (myBookCover.mBookMetaData.bookcode));
		}
		else if(miniGameType == MiniGameType.HideAndSeek)
		{
			yield return StartCoroutine (PlayAnimationAsync_FadeOutAndShowHideAndSeekScreen (myBookCover.mBookMetaData.bookcode));
		}
	}

	IEnumerator PlayAnimation_BookFall_Async(UI_BookCover myBookCover)
	{
		myBookCover.gameObject.SetActive (false);
		BookShelfScreenManager.instance.ZoomInToSection (BookShelfScreenManager.instance.DefaultSection);

		Color coverColor = StringUtil.HexToColor(myBookCover.mBookMetaData.bgColor);
		fallingBook.SetUI (coverColor);

		BezierUtils bezierUtils = GameSupportManagers.instance.bezierUtils;
		Vector3 startPoint = myBookCover.transform.position;
		Vector3 endPoint = trans_BookFallToFloor.position;
		Vector3 midPoint = bezierUtils.GetMidPointFromDistance (startPoint, endPoint, 150f);

		// The path length is approximated by the two straight legs through the midpoint. Legs of
		// 800 and 1200 at speed 1000 give 2 seconds, and CameraMoveTime receives the same value.
		float distance = Vector3.Distance (startPoint, midPoint) + Vector3.Distance (midPoint, endPoint);
		float moveTime = distance / speed_BookFall;
		BookShelfScreenManager.instance.CameraMoveTime = moveTime;

		button_Resume.gameObject.SetActive (false);
		fallingBook.SetTrigger_FallBegin ();
		AudioManager.instance.Play_BookFalling ();
		yield return StartCoroutine(bezierUtils.SmoothMove_Bezier (fallingBook.transform, startPoint, midPoint, endPoint, moveTime));
		fallingBook.SetTrigger_FallEnd ();
		AudioManager.instance.Play_BookThud();
		// One second of rest after the thud before the words appear.
		yield return new WaitForSeconds (1);
	}
		
    /// <summary>
    /// Picks up to three single-word entries from the book's chase list and runs a tile out of the
    /// book for each one. If no book is set or no word qualifies, it only logs.
    /// </summary>
    private IEnumerator PlayAnimationAsync_MoveWordsOutOfScreen_RunningGame(Vector3 toPosition)
	{
		Debug.Log("PlayAnimationAsync_MoveWordsOutOfScreen_RunningGame");

		MBook mBook = GameSupportManagers.instance.Mbook;
		if (mBook != null) {

			// _counter starts at 1 and rises once per accepted word, and the loop breaks once it
			// passes 3, so at most three words are kept. Phrases containing a space and duplicates
			// are skipped.
			int _counter = 1;
			foreach (Word w in AppUtils.GetWordList_ChaseGame(mBook.bookcode)) {
				//do not consider phrases
				if(w.wordName.Split(' ').Length == 1 && !mWords.Contains(w))
				{
					mWords.Add(w);
					_counter++;
				}		

				if (_counter > 3) {
					break;
				}
			}
			if (mWords.Count > 0) {
				//Running words were getting overlapped when using forward loop
				for (int i = mWords.Count-1; i >=0 ; i--) {
					if (i >= mWords.Count) {
						UI_RunningWord runningWord_unusedword = words [i];
						runningWord_unusedword.transform.position = exitPointWord.position;
					} else {
						Word word = mWords [i];
						UI_RunningWord uiWord = words [i];
						// The tile's label is hidden while it runs; only the tile itself is shown.
						uiWord.SetUI (word, GameSupportManagers.instance.Mbook.bookcode, string.Empty);
						uiWord.wordNameText.gameObject.SetActive (false);
						PlayAnim_Tile_JumpOutOfBook ();

						// Waits for the full jump-out clip before placing the word at the book, so
						// the word appears as the clip ends.
						float waitTime = GetAnimClipLength_JumpOutOfBook ();
						yield return new WaitForSeconds (waitTime);

						uiWord.transform.position = initialPosWord.position;
						// toPosition is overwritten so the next word lands one more offset to the
						// left. With three words, index 2 lands at mid minus one offset, index 1
						// at minus two, and index 0 at minus three.
						Vector3 toPos = toPosition - distBwWords;
						toPosition = toPos;

						Debug.Log ("MOVE TO >>>>>>>>> " + toPos);
						PlayAnimation_TileJumpOutOfBook_Hide ();
						uiWord.PlayRunAnimation ();
						StartCoroutine (GameSupportManagers.instance.bezierUtils.SmoothMove (uiWord.transform, uiWord.transform.position, toPos, time_WordRunOutOfBook));
						// Staggers the starts by 0.1 seconds so the words do not begin moving
						// together.
						yield return new WaitForSeconds (0.10f);
					}

					// After the last word, the coroutine waits out the run time so it ends when
					// the final move is done.
					if (i == 0) {
						yield return new WaitForSeconds(time_WordRunOutOfBook);
					}
				}
			} else {
				Debug.Log ("<color=red>ERROR: mWords is empty</color>");
			}
		} else {
			Debug.Log ("<color=red>ERROR: mBook is null</color>");
		}
    }

	/// <summary>
	/// Builds page 0 data for the current book with the Hide and Seek learning model and takes the
	/// words it would test. It applies the same filter of at most three single words, then runs
	/// each word out of the book.
	/// </summary>
	private IEnumerator PlayAnimationAsync_MoveWordsOutOfScreen_HideAndSeekGame(Vector3 toPosition)
	{
		Debug.Log("PlayAnimationAsync_MoveWordsOutOfScreen_HideAndSeekGame");
		MBook mBook = GameSupportManagers.instance.Mbook;
		var learningModel = GameInitManager.instance.stateManager.appStateController.GetHSLearningModel();
		if (mBook != null)
		{
			GamePageData currentPageData = new GamePageData(mBook,
				0,
				AppUtils.GetWordList_HideAndSeekGame(mBook.bookcode),
				learningModel);

			List<HideAndSeekWord> hsWordsToShowInGame = currentPageData.GetHSWordsToTest();
			List<HideAndSeekWord> hsWords = new List<HideAndSeekWord>();

			int _counter = 1;
			foreach (HideAndSeekWord hsWord in hsWordsToShowInGame)
			{
				//do not consider phrases
				if (hsWord.wordName.Split(' ').Length == 1 && !hsWords.Contains(hsWord))
				{
					hsWords.Add(hsWord);
					_counter++;
				}

				if (_counter > 3)
				{
					break;
				}
			}

			if (hsWords != null)
			{
				// Walking backwards adds the last chosen word to words_RunningOutFromBook_HnS
				// first, so that word runs first.
				for (int i = hsWords.Count - 1; i >= 0; i--)
				{
					// Running words were getting overlapped when using forward loop
					// Switching the words so that the last words go first
						if (i >= hsWords.Count)
						{
							continue;
						}
						else
						{
							HideAndSeekWord word = hsWords[i];
							// Each word object comes from GameSupportManagers based on the word.
							// It is parented under trans_Parent_Words and parked at the exit point
							// until its turn.
							GameObject parent = GameSupportManagers.instance.GetWordFromPartOfSpeech(hsWords[i]);
							UI_HidingWord uiWord = parent.GetComponent<UI_HidingWord>();
							words_RunningOutFromBook_HnS.Add(uiWord);

							uiWord.transform.SetParent(trans_Parent_Words, false);
							uiWord.transform.position = exitPointWord.position;
							uiWord.SetUI(word, GameSupportManagers.instance.Mbook.bookcode, string.Empty);
							uiWord.DisableSpeechBubble();
						}
				}
			
			}
			else
			{
				Debug.Log("<color=red>ERROR: mWords is null</color>");
			}


			// Animates the words one by one in list order: jump clip, then a start 20 right and
			// 100 up from the book, then a move to the next stepped-left target.
			if (words_RunningOutFromBook_HnS.Count > 0)
			{
				foreach (UI_HidingWord uiWord in words_RunningOutFromBook_HnS)
				{
					PlayAnim_Tile_JumpOutOfBook();

					float waitTime = GetAnimClipLength_JumpOutOfBook();
					yield return new WaitForSeconds(waitTime);

					PlayAnimation_TileJumpOutOfBook_Hide();
					uiWord.SetTrigger_MoveLeft();
					uiWord.transform.position = initialPosWord.position + new Vector3(20, 100, 0);
					Vector3 toPos = toPosition - distBwWords;
					toPosition = toPos;

					Debug.Log("MOVE TO >>>>>>>>> " + toPos);
					StartCoroutine(GameSupportManagers.instance.bezierUtils.SmoothMove(uiWord.transform, uiWord.transform.position, toPos, time_WordRunOutOfBook));
					yield return new WaitForSeconds(0.1f);
				}
				// Waits out the run time after the last start so the coroutine ends with the final
				// move.
				yield return new WaitForSeconds(time_WordRunOutOfBook);
			}
		}
		else
		{
			Debug.Log("<color=red>ERROR: MBook is null</color>");
		}
	}

	/// <summary>
	/// The worm keeps its speaking animation until the help-me audio coroutine returns.
	/// </summary>
	private IEnumerator PlayAnimationAsync_WormAsksUserToHelpHim()
	{
		worm.SetTrigger_IdleAndSpeak ();
		yield return StartCoroutine(AudioManager.instance.PlayAudioAsync_HelpMeCatchTheWords ());
		worm.SetTrigger_StopSpeak();
	}

	/// <summary>
	/// Zooms out to the map and runs the worm from its start position to its exit point over
	/// moveTime, then sets it idle.
	/// </summary>
	private IEnumerator PlayAnimationAsync_MoveWormOutOfScreen(float moveTime)
	{
		BookShelfScreenManager.instance.ZoomOutToMap ();
		worm.SetTrigger_Run();
		yield return StartCoroutine(GameSupportManagers.instance.bezierUtils.SmoothMove(worm.transform, initialPosWorm.position, exitPointWorm.position, moveTime));
		worm.SetTrigger_Idle();
	}

	/// <summary>
	/// Sets the current book before fading to black, swaps screens while the screen is black, then
	/// fades back. The intro passes page 0, while resume passes the saved page.
	/// </summary>
	private IEnumerator PlayAnimationAsync_FadeOutAndShowChaseScreen(string _bookcode, int _pageIndex = 0)
	{
		GameSupportManagers.instance.SetMBook(_bookcode);
		yield return StartCoroutine(ScreenManager.instance.FadeInToBlack_Async());
		Hide();
		yield return StartCoroutine(MiniGameManager.instance.Show_Async(_bookcode, _pageIndex, false, null));
		yield return StartCoroutine(ScreenManager.instance.FadeOutFromBlack_Async());
	}

	/// <summary>
	/// Unlike the chase path, the fade from black finishes before ShowIntro_Async, so the Hide and
	/// Seek intro plays on a visible screen.
	/// </summary>
	private IEnumerator PlayAnimationAsync_FadeOutAndShowHideAndSeekScreen(string _bookcode, int _pageIndex = 0)
	{
		GameSupportManagers.instance.SetMBook(_bookcode);
		yield return StartCoroutine(ScreenManager.instance.FadeInToBlack_Async());
		Hide();
		GameObject hideAndSeekGo = ResourceLoader.instance.CreateGameObject_HideAndSeekManager();
		hideAndSeekGo.transform.SetParent(GameSupportManagers.instance.parent_InstantiatedObjects, false);
		HideAndSeekManager hideAndSeekManager = hideAndSeekGo.GetComponent<HideAndSeekManager>();
		yield return StartCoroutine(ScreenManager.instance.FadeOutFromBlack_Async());
		yield return StartCoroutine(hideAndSeekManager.ShowIntro_Async(_bookcode, _pageIndex));
	}

	public IEnumerator JumpBackToCompletedPosition(UI_BookCover bookPlaceholder)
	{
		yield return StartCoroutine(PlayAnimation_BookJumpsBackToCompletedPosition (bookPlaceholder));
	}

	private IEnumerator PlayAnimation_BookJumpsBackToCompletedPosition(UI_BookCover targetBookCover)
	{
		GameSupportManagers.instance.SetActiveState_ClickBlocker (true);
		targetBookCover.gameObject.SetActive (false);

		Color coverColor = StringUtil.HexToColor(targetBookCover.mBookMetaData.bgColor);
		jumpingBook.SetUI (coverColor);

		jumpingBook.transform.position = trans_BookStandingOnFloor.position;
		jumpingBook.SetTrigger_Idle ();
		yield return new WaitForSeconds (1);

		targetBookCover.gameObject.SetActive (false);
		jumpingBook.SetTrigger_JumpBegin ();
		AudioManager.instance.Play_BookFalling ();
		BezierUtils bezierUtils = GameSupportManagers.instance.bezierUtils;
		Vector3 startPoint = trans_BookStandingOnFloor.position;
		// Lands 15 units below the cover's position, where the real cover is then re-enabled.
		Vector3 endPoint = targetBookCover.transform.position + new Vector3 (0, -15, 0);

		float moveTime = 0.8f;

		yield return StartCoroutine (bezierUtils.SmoothMove (jumpingBook.transform, startPoint, endPoint, moveTime));

		jumpingBook.SetTrigger_JumpEnd ();
		AudioManager.instance.Play_BookThud();

		float waitTime = jumpingBook.GetClipLength_JumpEnd();
		yield return new WaitForSeconds(waitTime);

		yield return new WaitForEndOfFrame ();
		jumpingBook.transform.position = new Vector2 (9999, 9999);
		targetBookCover.gameObject.SetActive (true);
		// Clicks stay blocked for two more seconds after the cover reappears.
		yield return new WaitForSeconds(2f);
		GameSupportManagers.instance.SetActiveState_ClickBlocker (false);
	}

	/// <summary>
	/// Gives the length of the "JumpOutOfBook" clip on the tile animator; the word coroutines wait
	/// this long.
	/// </summary>
	private float GetAnimClipLength_JumpOutOfBook()
	{
		return AnimatorUtils.GetAnimationClipLength (anim_TileJumpOutOfBook, "JumpOutOfBook");
	}

	/// <summary>
	/// Removes each Hide and Seek word from the front of the list and destroys its GameObject, then
	/// clears the chase word list.
	/// </summary>
	private void DestroyRunningWords()
	{
		while (words_RunningOutFromBook_HnS.Count > 0)
		{
			UI_HidingWord uiWord = words_RunningOutFromBook_HnS [0];
			words_RunningOutFromBook_HnS.RemoveAt (0);
			Destroy (uiWord.gameObject);
		}
		words_RunningOutFromBook_HnS.Clear ();
		mWords.Clear ();
	}

	// Hint System 
	void StartCall_Hint()
	{
		_hasClickedNextButton = false;
		if (PlayerPrefs.HasKey (PLAYER_PREFS_HAS_CLICKED_NEXT_BUTTON)) {
			bool.TryParse (PlayerPrefs.GetString (PLAYER_PREFS_HAS_CLICKED_NEXT_BUTTON, "false"), out _hasClickedNextButton);
		}
	}

	/// <summary>
	/// Counts only while shown, unclicked and not already blinking. After more than 5 seconds it
	/// triggers the blink, and isShowingHint then stops the count until StopHint.
	/// </summary>
	void UpdateCall_Hint()
	{
		if (isShowing) {
			if (!_hasClickedNextButton && !isShowingHint) {
				hintTimer += Time.deltaTime;
				if (hintTimer > waitTime_Hint) {
					ShowHint ();
				}
			}
		}
	}

	void ShowHint()
	{
		hintTimer = 0;
		isShowingHint = true;
		button_Next.animator.SetTrigger ("Blink");
	}

	void StopHint()
	{
		hintTimer = 0;
		isShowingHint = false;
		button_Next.animator.SetTrigger ("DontBlink");
	}

	/// <summary>
	/// The hint is stopped only if the flag was false before the call. The new state is then cached
	/// and persisted as a string.
	/// </summary>
	void SetPlayerPrefs_HasClickedNextButton(bool state)
	{
		if (!_hasClickedNextButton) {
			StopHint ();
		}
		_hasClickedNextButton = state;
		PlayerPrefs.SetString(PLAYER_PREFS_HAS_CLICKED_NEXT_BUTTON, state.ToString());
	}
		
	void Awake ()
	{
		
	}


	/// <summary>
	/// Listeners are attached once here, and the scoreboard button also sends an analytics event
	/// with source library.
	/// </summary>
	void Start ()
	{
		button_Share.SetListener(OnButtonClick_Invite);
		button_ScoreBoard.SetListener(()=>{OnButtonClick_ScoreBoard();FSEventManager.Instance.SendEvent("Scorecard Shown", new Dictionary<string, object>() { { "source", "library" } });});
		button_RedPack.SetListener(()=>{OnButtonClick_RedPacket();});

		if (GameInitManager.instance.DisableIAPModule) {
			subscriptionStatusBoard.gameObject.SetActive (false);
		}


		StartCall_Hint ();


		// Distribution runs only for a logged-in user on a device without the key. The key is
		// written only after a successful call, so a failed call is retried on the next Start.
		if (ParseUser.CurrentUser != null && !PlayerPrefs.HasKey (DISTRIBUTE_USERS)) {
			StartCoroutine (DistributeUsers ());
		}
	}

	void Update ()
	{
		UpdateCall_Hint ();
	}

	/// <summary>
	/// Calls the DistributeUsers cloud function with the username as userId. Anything other than a
	/// "Success" error code leaves nothing stored.
	/// </summary>
	public IEnumerator DistributeUsers()
	{
		string userId = ParseUser.CurrentUser.Username;

		IDictionary<string,object> param = new Dictionary<string,object> { { "userId", userId } };

		yield return StartCoroutine (ParseCloudManager.CloudCode ("DistributeUsers", param));

		if (ParseCloudManager.errorCode.Equals ("Success")) {
			object userGroup;
			// If "userGroup" is absent, TryGetValue leaves userGroup null, and that null is passed
			// on to SetUserGroups.
			ParseCloudManager.Result.TryGetValue ("userGroup", out userGroup);

			GameInitManager.instance.stateManager.appStateController.SetUserGroups (userGroup);
			string pattern3Grps = GameInitManager.instance.stateManager.appStateController.GetUserGroups ("userPatternThreeGrps");
			string pattern2Grps = GameInitManager.instance.stateManager.appStateController.GetUserGroups ("userPatternTwoGrps");
			// Saved as the three-group pattern, a semicolon, then the two-group pattern.
			PlayerPrefs.SetString (DISTRIBUTE_USERS, pattern3Grps + ";" + pattern2Grps);

			FSEventManager.Instance.SendEvent ("User Group Distributed", new Dictionary<string, object>() { 
				{ "userPatternThreeGrps", pattern3Grps },
				{ "userPatternTwoGrps", pattern2Grps }
			});
		}
	}

	public void Show (bool showAnimation)
	{
		StartCoroutine (Show_Async (showAnimation));
	}

	/// <summary>
	/// Resets the game type and screen, restores navigation and music, and shows the UI. isShowing
	/// is set before SetUI so the subscription board is told the screen is visible.
	/// </summary>
	private IEnumerator Show_Async (bool showAnimation)
	{
		GameSupportManagers.instance.currentGameType = MiniGameType.None;
		BookShelfScreenManager.instance.CanNavigate = true;
		ScreenManager.instance.currentScreen = Screens.BookShelf;

		AudioManager.instance.PlayBGM_BookShelf ();
		BookShelfScreenManager.instance.ShowUI ();
		RegisterForPushNotification ();

		isShowing = true;
		// Puts back the position that Hide moves the screen away from.
		transform.localPosition = new Vector2 (0, 0);

		SetUI();
		BookShelfScreenManager.instance.SetState_AllBookCovers (true);
		BookShelfScreenManager.instance.ExecuteAction_OnBookClosed ();

		// Without the animation, the mini map is closed directly.
		if (showAnimation) {
			yield return StartCoroutine (PlayAnimation_ShowMap_Async ());
		} else {
			BookShelfScreenManager.instance.MiniMapManager.OnButtonClick_HideMinMap ();
		}

		// A gifted-book popup appears on show whenever enough credits are available to unlock a
		// book.
		if (BranchIOManager.instance.IsEnoughCreditsAvailToUnlockBook ()) {
			ResourceLoader.instance.CreatePopup_BookGifted(BranchIOManager.instance.IsReceiver(),BranchIOManager.instance.GetUnlockedBooks());
		}
	}

	public void Hide()
	{
		isShowing = false;

		// have used this because OnDisable cannot run couritnes. 
		// The way deactivating anm happens, it is better to use position to hide / show library instead of active status
		transform.position = new Vector2 (0, 1000f);

		fallingBook.transform.localPosition = new Vector2 (9999, 9999);
		jumpingBook.transform.position = new Vector2 (9999, 9999);
		subscriptionStatusBoard.gameObject.SetActive (false);
		HideButtons ();

		BookShelfScreenManager.instance.CanNavigate = false;
		BookShelfScreenManager.instance.HideUI();
		BookShelfScreenManager.instance.SetCamera_ForGamePlay();
	}

	/// <summary>
	/// Resets the worm, books and tile animator to their idle starting state for a fresh visit.
	/// </summary>
	void SetUI()
	{
		UpdateSubscriptionStatus ("IntroScene");
		worm.transform.position = initialPosWorm.position;
		worm.SetTrigger_Idle ();
		fallingBook.transform.localPosition = new Vector2 (9999, 9999);
		jumpingBook.transform.position = new Vector2 (9999, 9999);
		PlayAnimation_TileJumpOutOfBook_Hide ();
		ShowButtons ();
	}

	/// <summary>
	/// The resume button gets its listener only when a resumable game exists, and loses it
	/// otherwise. The share button is always hidden here, and the red packet button follows a
	/// remote setting.
	/// </summary>
	public void ShowButtons()
	{
		HiddenSettingsHandler.instance.SetActive_HiddenButton (true);
		button_ScoreBoard.Show (1f);
		if (!GameInitManager.instance.stateManager.appStateController.ShouldShowResumeButton ()) {
			button_Resume.Hide ();
			button_Resume.onClick.RemoveAllListeners ();
		} else {
			button_Resume.Show (1f);
			button_Resume.SetListener(OnButtonClick_Resume);
		}
		button_Share.Hide ();
		if (RemoteSettingsHelper.instance.ShowRedPacketIcon) {
			button_RedPack.Show (1f);
		} else {
			button_RedPack.Hide ();
		}
	}

	public void HideButtons()
	{
		HiddenSettingsHandler.instance.SetActive_HiddenButton (false);
		button_Resume.Hide ();
		button_ScoreBoard.Hide ();
		button_Share.Hide ();
		button_RedPack.Hide ();
	}

	/// <summary>
	/// Does nothing when the board is missing or the in-app purchase module is disabled.
	/// </summary>
	public void UpdateSubscriptionStatus(string source)
	{
		if (subscriptionStatusBoard != null && !GameInitManager.instance.DisableIAPModule) {
			subscriptionStatusBoard.GetAndDisplaySubscriptionStatus (source, isShowing);
		}
	}

	public bool HasDownloadedMeta(string bookcode)
	{
		return StoryResourceHandler.instance.HasBookMeta (bookcode);
	}

	public void OnButtonClick_Invite()
	{
		InviteUser ("library");
	}

	/// <summary>
	/// An empty bookcode is what the library scoreboard button passes by default.
	/// </summary>
	public void OnButtonClick_ScoreBoard(string bookcode = "")
	{
		AudioManager.instance.PauseBGMusic ();
		GameObject scoreBoardGO = ResourceLoader.instance.CreatePopup_ScoreBoard ();
		scoreBoardGO.GetComponent<UI_ScoreBoard>().Initialize(bookcode);
	}

	/// <summary>
	/// Marks an invite in progress and builds an invite link, with an empty username when nobody is
	/// logged in. The analytics event is sent at once, whatever the link callback later reports.
	/// </summary>
	public void InviteUser(string source)
	{
		invitedUser = true;
		string username = string.Empty;
		if (ParseUser.CurrentUser != null) {
			username = ParseUser.CurrentUser.Username;

		}

		string title = "ChongChong Eats Words".Localize ();
		string textToDisplay = "Install from this link and both of us get a free book!".Localize ();

		BranchIOManager.instance.CreateBranchInviteLink (username, title, textToDisplay, (string branchurl, string error) =>
		{
			// A link error shows a localized connection message; otherwise the link is shared.
			if (error != null)
			{
				DebugExtension.LogError("OnShareStoryButtonClick Error:"+error);
				new MobileNativeMessage("Error".Localize(), "Oops! Cannot connect to the internet. Please check your internet connection and try again.".Localize(), "OK".Localize());
			}
			else
			{
				DebugExtension.Log("OnShareStoryButtonClick url:"+branchurl);
				InviteUsers(branchurl, "INVITE_USERS_DESCRIPTION".Localize());	
			}
		});
		FSEventManager.Instance.SendEvent( "Invite Button Tapped", new Dictionary<string, object>() { { "source", source} });
	}

	public bool IsWordlistFileExist(string bookcode)
	{
		// Looks for the word list file under persistentDataPath/Books/bookcode/.
		string filePath = Application.persistentDataPath + "/Books/" + bookcode + "/" + Settings.GetWordList ();
		return System.IO.File.Exists (filePath);
	}

	public void PlayAnim_Tile_JumpOutOfBook()
	{
		anim_TileJumpOutOfBook.Play ("JumpOutOfBook");
	}

	public void PlayAnimation_TileJumpOutOfBook_Hide()
	{
		anim_TileJumpOutOfBook.Play ("Idle");
	}

	/// <summary>
	/// Resumes the last visited book on its saved page. The book must exist, and the user needs a
	/// valid subscription or a trial promo book; otherwise the subscription screen opens.
	/// </summary>
	public void OnButtonClick_Resume()
	{
		string lastVisitedBook = GameInitManager.instance.stateManager.appStateController.GetCurrentStory ();
		bool isLastVisitedBookCompleted = GameInitManager.instance.stateManager.appStateController.IsCompletedBook (lastVisitedBook);
		BookShelfScreenManager.instance.CurrentlyOpenedBookCode = lastVisitedBook;

		// The unread-book code is set only when the last visited book is not completed.
		BookShelfScreenManager.instance.CurrentlyOpenedUnreadBookCode = isLastVisitedBookCompleted ? string.Empty : lastVisitedBook;
		MiniGameType lastPlayedGameType = GameInitManager.instance.stateManager.appStateController.GetCurrentGameType ();


		bool isPromoBook = GameInitManager.instance.stateManager.appStateController.IsPromoBook (lastVisitedBook, SubscriptionState.Trial);
		if (AppUtils.GetMBook (lastVisitedBook) != null) {
			
			if (GameInitManager.instance.stateManager.appStateController.HasValidSubscription (lastVisitedBook) || isPromoBook)
			{
				int currentPageIndex = GameInitManager.instance.stateManager.appStateController.GetCurrentPage ();
				// Any game type other than QuickChase, None included, resumes as Hide and Seek.
				if (lastPlayedGameType == MiniGameType.QuickChase) {
					StartCoroutine (PlayAnimationAsync_FadeOutAndShowChaseScreen (lastVisitedBook, currentPageIndex));
				} else {
					StartCoroutine (ResumeHideAndSeekGame (lastVisitedBook, currentPageIndex));
				}

				FSEventManager.Instance.OnGameStarted(lastVisitedBook, "resume");
				string gameMode = lastPlayedGameType == MiniGameType.QuickChase ? "Play" : "HideAndSeek";
				FSEventManager.Instance.OnModeSelected(lastVisitedBook, gameMode);
			}
			else
			{
				ShowSubscriptionScreen("resume");
			}
		} else {
			ResourceLoader.instance.ShowInformationPopup (StringExtensions.Localize ("TEXT_BOOK_NOT_AVAILABLE"), null);
		}
	}

	/// <summary>
	/// Loads the Hide and Seek bundle first, as the intro does, before fading into the game.
	/// </summary>
	IEnumerator ResumeHideAndSeekGame(string bookCode, int pageIndex)
	{
		yield return StartCoroutine (GameODRHandler.instance.LoadODRBundle (MiniGameType.HideAndSeek));
		yield return StartCoroutine (PlayAnimationAsync_FadeOutAndShowHideAndSeekScreen (bookCode, pageIndex));
	}

	public void OnButtonClick_Subscribe(string bookStatus,GameObject descriptionPopupGO)
	{
		ResourceLoader.instance.DestroyPopup(descriptionPopupGO);
		ShowSubscriptionScreen (bookStatus);
	}

	public void OnButtonClick_RedPacket()
	{
		ResourceLoader.instance.CreatePopup_RedPacket();
		FSEventManager.Instance.SendEvent("Redpacket Button Tapped", new Dictionary<string, object>() { { "source", "library" } });
	}

	/// <summary>
	/// True only when an unread slot exists and the first one is active.
	/// </summary>
	public bool IsFirstBookUnread()
	{
		if (unreadBooks.Count > 0) {
			return unreadBooks [0].gameObject.activeSelf;
		} 
		return false;
	}

	/// <summary>
	/// Subscribed users get the subscription manager popup, and everyone else gets the purchase
	/// popup tagged with source.
	/// </summary>
	public void ShowSubscriptionScreen(string source)
	{
		GameState.Internal.SubscriptionState subState = GameInitManager.instance.stateManager.appStateController.GetSubscriptionState ();
		if (subState == GameState.Internal.SubscriptionState.Subscribed) {
			ShowSubscriptionManagerScreen ();
		} else {
			ShowSubscriptionPurchaseScreen (source);
		}
	}

	private void ShowSubscriptionManagerScreen(){
		ResourceLoader.instance.CreatePopup_SubscriptionManager ();
	}

	private void ShowSubscriptionPurchaseScreen(string source){
		ResourceLoader.instance.CreatePopup_InappManager (source);
	}

	/// <summary>
	/// Registers for push notifications when the remote flag is set, and again for the listed app
	/// states, so both conditions can trigger two calls.
	/// </summary>
	public void RegisterForPushNotification()
	{
		if (RemoteSettingsHelper.instance.triggerNotificationPermissionAtFirst) {
			GameInitManager.instance.RegisterForPushNotificaiton ();
		}

		string appState = GameInitManager.instance.stateManager.appStateController.GetCurrentAppState ();

		switch(appState)
		{
		case "OneBookDone":
		case "SecondBookStarted":
		case "TwoOrMoreBooksDone":
			GameInitManager.instance.RegisterForPushNotificaiton ();
			break;
		}

	}

	private UI_BookCover GetNextUnoccupiedBookPlaceHolder_Unread(string bookCode)
	{
		return GetNextUnoccupiedBookPlaceHolder (unreadBooks, bookCode);
	}

	private UI_BookCover GetNextUnoccupiedBookPlaceHolder_Read(string bookCode)
	{
		return GetNextUnoccupiedBookPlaceHolder (readBooks, bookCode);
	}

	/// <summary>
	/// Returns the slot that already holds bookCode, or else the first empty slot, or null. For
	/// slots [A, empty, B], code B returns B's slot and code C returns the empty one.
	/// </summary>
	private UI_BookCover GetNextUnoccupiedBookPlaceHolder(List<UI_BookCover> books, string bookCode)
	{
		UI_BookCover emptyBookCoverFound = null;

		for(int i = 0; i < books.Count; i++)
		{
			UI_BookCover item = books [i];
			if (emptyBookCoverFound == null && item.mBookMetaData == null)
			{
				emptyBookCoverFound = item;
			}
			else if (item.mBookMetaData != null && item.mBookMetaData.bookcode.Equals(bookCode))
			{
				emptyBookCoverFound = item;
				break;
			}
		}

		return emptyBookCoverFound;
	}

	/// <summary>
	/// The popup appears only on the first completed share ever that began from InviteUser.
	/// invitedUser is reset after every share.
	/// </summary>
	public void OnShareCompleted(string data)
	{
		Debug.Log("OnShareCompleted :"+ data);
		if (PlayerPrefs.GetInt ("ALREADY_INVITED_USERS", 0) == 0 && invitedUser) {
			ResourceLoader.instance.CreatePopup_InvitationSentToUser ("IntroManager");
			PlayerPrefs.SetInt ("ALREADY_INVITED_USERS", 1);
		}
		invitedUser = false;
	}


		
	/// <summary>
	/// Pages hold as many books as there are unread slots. With 6 slots, book index 13 gives page
	/// 2; a book not found gives -1.
	/// </summary>
	public int GetPageIndex(string bookcode)
	{
		List<string> bookCodesList = StoryResourceHandler.instance.GetAllBookCodes ();

		int bookIndex = bookCodesList.IndexOf (bookcode);

		if (bookIndex >= 0) {
			int booksPerPage = unreadBooks.Count;
			int pageIndex = (int)Math.Floor((float)bookIndex / (float)booksPerPage);
			return pageIndex;
		}
			
		return -1;
	}


	/// <summary>
	/// Writes the app icon as a PNG under persistentDataPath/temp, then hands the message and link
	/// to AndroidUtils for sharing.
	/// </summary>
	private static void InviteUsers (string branchurl,string shareMessage)
	{
		Texture2D appIcon = Resources.Load("AppIcon") as Texture2D;
		byte[] bytes = ShareBook.ConvertTextureToBytes(appIcon);

		System.IO.File.WriteAllBytes(Application.persistentDataPath + "/temp/AppIcon.png", bytes);
		DebugExtension.Log("OnShareStoryButtonClick UNITY_ANDROID:");
		AndroidUtils.shareTextWithLink(shareMessage, branchurl);

	}

}
