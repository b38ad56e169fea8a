/*
 * Drives the on-screen tutorial hand and the hint popups. CheckToShowPrompt reads game state from
 * the shared managers and picks at most one prompt, which plays hint audio, opens a popup or
 * starts a hand coroutine. One-time prompts are tracked in two places: PlayerPrefs keys for the
 * chase game and the first book, and flags on PromptManager.instance for hide-and-seek. The
 * running tap or drag loop is kept in handEnumerator, so StopHandCoroutine, HideHand and
 * StopPrompting can end it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Prompt : MonoBehaviour {

	/// <summary>
	/// These names are also PlayerPrefs keys whose stored string is read as a bool; a missing key
	/// counts as true, so the hint may still show.
	/// </summary>
	public const string ShowHint_TapOnNewBook = "ShowHint_TapOnNewBook";
	const string ShowHint_SwipeOnNewBook = "ShowHint_SwipeOnNewBook";
	const string ShowHint_TapOnRunningWordTile = "ShowHint_TapOnRunningWordTile";

	[Header("Assign in inspector")]
	[SerializeField] Transform parent_Hand;
	[SerializeField] Animator hintingHand;
	[SerializeField] Transform handImageTrans;

	public const float HAND_MOVE_TIME = 2f;

	private Vector3 initialHandScale = new Vector3 (1, 1, 1);

	[Header("Runtime assignment")]
	public bool hasPromptedForTapOnPlaceholder;

	/// <summary>
	/// Holds the latest step of the hand loop. Each loop replaces it when it restarts itself, so
	/// StopHandCoroutine stops the step that is running now.
	/// </summary>
	IEnumerator handEnumerator;
	GameObject go_Popup_Prompt_ShakeDevice;
	/// <summary>
	/// isShowingHand gates Update and SmoothMove. isHandState_Drag tells Update to leave the hand's
	/// position to SmoothMove.
	/// </summary>
	bool isShowingHand;
	bool isHandState_Drag;
	GameObject go_HandPosition_From;
	GameObject go_HandPosition_To;

	#region Promot IF CONDITIONS
	/// <summary>
	/// Checked in priority order, so only the first matching screen gets a prompt: intro page,
	/// chase game, hide-and-seek, then a fallback that only plays audio. In chase, the tile hint
	/// wins once a word is running. Before that, the start button is pointed at only while it is
	/// active.
	/// </summary>
	public virtual void CheckToShowPrompt()
	{
		if (IsInIntroPage ()) {
			ShowPrompt_InteractWithFirstBook ();
		} else if (IsShowingGame_Chase ()) {
			if (HasStartedChasing ()) {
				if (CanShowHint_TapOnRunningWordTile ()) {
					ShowPrompt_TapOnRunningWordTile ();
				}
			} else {
				if (IsShowingStartButton()) {
					ShowPrompt_StartChaseButton ();
				}
			}
		} else if (IsShowingGame_HideAndSeek()) {
			// The steps come in sequence because each check fails once its PromptManager flag is
			// set. First the shake prompt (all words hidden), then tap, then drag; tap and drag
			// both need all words on the ground, and tap is tested first. A second shake follows
			// only after the first popup was stopped.
			if (CanShownPrompt_ShakeDevice_FirstTime ()){
				ShowPrompt_ShakeDevice ();
			} else if (CanShownPrompt_TapOnWordToChangeForm()){
				ShowPrompt_TapOnWordToChangeForm ();
			} else if (CanShownPrompt_DragAndDropWord()){
				ShowPrompt_DragAndDropWord ();
			} else if (CanShownPrompt_ShakeDevice_SecondTime()){
				ShowPrompt_ShakeDevice ();
			}
		} else if(IsInTitlePage()) {
			ShowPrompt_TapOnNextButton ();
		} else {
			ShowPrompt_TapOnNextButton ();
		}
	}

	/// <summary>
	/// True only when the games manager is a HideAndSeekManager, every word is hidden and the first
	/// shake prompt has not been shown. A null manager or any other manager type gives false.
	/// </summary>
	public bool CanShownPrompt_ShakeDevice_FirstTime()
	{
		if (GameSupportManagers.instance.currentGamesManager != null) {
			HideAndSeekManager currentGamesManager = GameSupportManagers.instance.currentGamesManager as HideAndSeekManager;
			if (currentGamesManager != null) {
				if (currentGamesManager.IsAllWordsHidden ()) {
					if (PromptManager.instance.hasShownPrompt_ShakeDevice_FirstTime) {
						return false;
					}
					return true;
				}
			}
		}
		return false;
	}
		
	public bool CanShownPrompt_ShakeDevice_SecondTime()
	{
		if (GameSupportManagers.instance.currentGamesManager != null) {
			HideAndSeekManager currentGamesManager = GameSupportManagers.instance.currentGamesManager as HideAndSeekManager;
			if (currentGamesManager != null) {
				if (currentGamesManager.IsAllWordsHidden ()) {
					// Needs the first popup to have been closed through StopPrompting, which sets
					// hasStoppedPrompt_ShakeDevice_FirstTime, and is offered only once.
					if (!PromptManager.instance.hasStoppedPrompt_ShakeDevice_FirstTime || PromptManager.instance.hasShownPrompt_ShakeDevice_SecondTime) {
						return false;
					}
					return true;
				}
			}
		}
		return false;
	}

	public bool CanShownPrompt_DragAndDropWord()
	{
		if (GameSupportManagers.instance.currentGamesManager != null) {
			HideAndSeekManager currentGamesManager = GameSupportManagers.instance.currentGamesManager as HideAndSeekManager;
			if (currentGamesManager != null) {
				if (currentGamesManager.IsAllWordsOnGround()) {
					if (PromptManager.instance.hasShownPrompt_DragAndDropWord) {
						return false;
					}
					return true;
				}
			}
		}
		return false;
	}

	public bool CanShownPrompt_TapOnWordToChangeForm()
	{
		if (GameSupportManagers.instance.currentGamesManager != null) {
			HideAndSeekManager currentGamesManager = GameSupportManagers.instance.currentGamesManager as HideAndSeekManager;
			if (currentGamesManager != null) {
				if (currentGamesManager.IsAllWordsOnGround()) {
					if (PromptManager.instance.hasShownPrompt_TapOnWordToChangeForm) {
						return false;
					}
					return true;
				}
			}
		}
		return false;
	}

	public bool IsInIntroPage()
	{
		return GameSupportManagers.instance.introManager.isShowing;
	}

	public bool IsShowingGame_Chase()
	{
		return MiniGameManager.instance.isShowing;
	}

	public bool IsShowingGame_HideAndSeek()
	{
		return GameSupportManagers.instance.currentGameType == MiniGameType.HideAndSeek;
	}

	public bool HasStartedChasing()
	{
		if (MiniGameManager.instance.currentUiword != null) {
			return true;
		}
		return false;
	}

	public bool CanShownHint_SwipeOnNewBook()
	{
		bool shouldShowHint = true;
		return shouldShowHint;
	}

	/// <summary>
	/// A missing key gives true. A stored "false" gives false and "True" gives true. Text that
	/// cannot be parsed, such as "no", also gives false, because bool.TryParse writes false when it
	/// fails.
	/// </summary>
	public bool CanShowHint_TapOnRunningWordTile()
	{
		bool shouldShowHint = true;

		if (PlayerPrefs.HasKey (ShowHint_TapOnRunningWordTile)) {
			bool.TryParse(PlayerPrefs.GetString (ShowHint_TapOnRunningWordTile), out shouldShowHint);
			return shouldShowHint;
		} 
		return shouldShowHint;
	}

	public bool IsShowingStartButton(){
		if (MiniGameManager.instance.button_StartGame.IsActive()) {
			return true;
		}
		return false;
	}

	public bool IsInTitlePage()
	{
		bool _isInTitlePage = false;
		return _isInTitlePage;
	}

	public bool HasEmptyPlaceholder()
	{
		bool hasEmptyPlaceholder = false;
		return hasEmptyPlaceholder;
	}

	public bool IsInteractivePage()
	{
		bool isInteractivePage = false;
		return isInteractivePage;
	}

	public bool IsShowingPuzzleButton()
	{
		bool canShowPuzzleButton = false;
		return canShowPuzzleButton;
	}

	public bool IsShowingPuzzle()
	{
		bool isShowingPuzzle = false;
		return isShowingPuzzle;
	}

	public bool IsPuzzleCompleted()
	{
		bool isCompleted = false;
		return isCompleted;
	}

	public bool IsPuzzleMode_Freespeech()
	{
		bool isFreespeech = false;
		return isFreespeech;
	}
	#endregion

	#region CHECK TO SHOW PROMPT
	/// <summary>
	/// Needs an intro manager, a TapOnNewBook flag not set to false, and a free book; if any is
	/// missing, nothing plays. This method only reads the flag and never writes it.
	/// </summary>
	public void ShowPrompt_InteractWithFirstBook()
	{
		IntroManager introManager = GameSupportManagers.instance.introManager;
		if (introManager != null) {
			if(CanShowHint_TapOnNewBook()){
				GameObject _go = BookShelfScreenManager.instance.GetFirstFreeBook ();
				if (_go != null) {
					AudioManager.instance.PlayAudio_Hint ();
					ShowHand_Tap (_go, HandPointDirection.upwardLeft);
				} 
			}
		}
	}

	private bool CanShowHint_TapOnNewBook()
	{
		if (PlayerPrefs.HasKey (ShowHint_TapOnNewBook)) {
			bool shouldShowHint = true;
			bool.TryParse(PlayerPrefs.GetString (ShowHint_TapOnNewBook), out shouldShowHint);
			return shouldShowHint;
		} 
		return true;
	}

	public void ShowPrompt_StartChaseButton()
	{
		AudioManager.instance.PlayAudio_Hint ();
		ShowHand_Tap (MiniGameManager.instance.button_StartGame.gameObject, HandPointDirection.downwardLeft);
	}

	public void ShowPrompt_TapOnRunningWordTile()
	{
		AudioManager.instance.PlayAudio_Hint ();
		ShowHand_Tap (MiniGameManager.instance.currentUiword.wordImage.gameObject , HandPointDirection.upwardLeft);
		// Storing "false" makes CanShowHint_TapOnRunningWordTile return false from now on, across
		// sessions, until PlayerPrefs is cleared.
		PlayerPrefs.SetString (ShowHint_TapOnRunningWordTile, "false");
	}

	/// <summary>
	/// Sets the first-time flag, or the second-time flag if the first is already set, which is what
	/// keeps each shake check from repeating. This popup plays no hint audio.
	/// </summary>
	void ShowPrompt_ShakeDevice()
	{
		Debug.Log ("PROMPT >> ShowPrompt_ShakeDevice");
		if (!PromptManager.instance.hasShownPrompt_ShakeDevice_FirstTime) {
			PromptManager.instance.hasShownPrompt_ShakeDevice_FirstTime = true;
		} else if(!PromptManager.instance.hasShownPrompt_ShakeDevice_SecondTime){
			PromptManager.instance.hasShownPrompt_ShakeDevice_SecondTime = true;
		}

		if (go_Popup_Prompt_ShakeDevice != null) {
			ResourceLoader.instance.DestroyPopup (go_Popup_Prompt_ShakeDevice);
		}
		go_Popup_Prompt_ShakeDevice = ResourceLoader.instance.CreatePopup_Prompt_ShakeDevice ();
		// worldPositionStays false keeps the popup's local layout under this object.
		go_Popup_Prompt_ShakeDevice.transform.SetParent (transform, false);
	}

	void ShowPrompt_DragAndDropWord()
	{
		Debug.Log ("PROMPT >> ShowPrompt_DragAndDropWord");
		if (GameSupportManagers.instance.currentGamesManager != null) {
			Debug.Log ("PROMPT >> currentGamesManager exists");
			HideAndSeekManager currentGamesManager = GameSupportManagers.instance.currentGamesManager as HideAndSeekManager;
			if (currentGamesManager != null) {
				Debug.Log (" >>> PROMPT >> HideAndSeekManager Exists");
				UI_HidingWord hidingWord = currentGamesManager.GetHidingWordForPrompting ();
				UI_TextView_BlankWord blankTextView = currentGamesManager.GetBlankTextViewForPrompting ();
				// The flag is set only when both targets exist, so a missing word or blank leaves
				// the prompt open for the next check.
				if (hidingWord != null && blankTextView != null) {
					Debug.Log ("  >>>>>> PROMPT >> Hiding word and Text view exists");
					PromptManager.instance.hasShownPrompt_DragAndDropWord = true;
					ShowHand_Drag (hidingWord.gameObject, blankTextView.gameObject, 2.0f, HandPointDirection.upwardLeft);
				}
			}
		}
	}

	void ShowPrompt_TapOnWordToChangeForm()
	{
		Debug.Log ("PROMPT >> ShowPrompt_TapOnWordToChangeForm");
		if (GameSupportManagers.instance.currentGamesManager != null) {
			Debug.Log ("PROMPT >> currentGamesManager exists");
			HideAndSeekManager currentGamesManager = GameSupportManagers.instance.currentGamesManager as HideAndSeekManager;
			if (currentGamesManager != null) {
				Debug.Log (" >>> PROMPT >> HideAndSeekManager Exists");
				UI_HidingWord hidingWord = currentGamesManager.GetHidingWordForPrompting ();
				if (hidingWord != null) {
					Debug.Log ("  >>>>>> PROMPT >> Hiding word exists");
					PromptManager.instance.hasShownPrompt_TapOnWordToChangeForm = true;
					ShowHand_Tap (hidingWord.gameObject, HandPointDirection.upwardLeft);
				}
			}
		}
	}

	public void ShowPrompt_TapOnReadButton()
	{
		AudioManager.instance.PlayAudio_Hint ();	
	}

	public void ShowPrompt_TapOnPlayButton()
	{
		AudioManager.instance.PlayAudio_Hint ();
	}

	public void ShowPrompt_TapOnNextButton()
	{
		AudioManager.instance.PlayAudio_Hint ();
	}

	public void ShowPrompt_TapOnShowPuzzleButton()
	{
		AudioManager.instance.PlayAudio_Hint ();
	}

	public void ShowPrompt_TapOnPlaceholder()
	{
	}

	public void ShowPrompt_DragWordToPlaceholder()
	{
	}
	#endregion

	#region SHOW HAND
	/// <summary>
	/// In tap mode the hand is snapped to its target every frame, so it keeps up with a target that
	/// moves. Drags are left out because SmoothMove controls the position then.
	/// </summary>
	void Update()
	{
		if (isShowingHand && !isHandState_Drag) {
			if (go_HandPosition_From != null) {
				if (parent_Hand.position != go_HandPosition_From.transform.position) {
					parent_Hand.position = go_HandPosition_From.transform.position;
				}
			}
		}
	}

	/// <summary>
	/// The sign of the image's y scale sets up or down, and a z rotation of ±25 degrees sets left
	/// or right. The rotation signs swap for the downward cases because the y flip mirrors the
	/// turn. Example: downwardLeft gives scale (1, -1, 1) and z of -25. Only handImageTrans is
	/// turned.
	/// </summary>
	void SetHandPointDirection(HandPointDirection pointDirection)
	{
		Quaternion rotation = parent_Hand.localRotation;
		switch (pointDirection) {
		case HandPointDirection.upwardLeft:
			handImageTrans.localScale = new Vector3 (initialHandScale.x, initialHandScale.y, 1);
			rotation.eulerAngles = new Vector3 (0, 0, 25);
			break;
		case HandPointDirection.upwardRight:
			handImageTrans.localScale = new Vector3 (initialHandScale.x, initialHandScale.y, 1);
			rotation.eulerAngles = new Vector3 (0, 0, -25);
			break;
		case HandPointDirection.downwardLeft:
			handImageTrans.localScale = new Vector3 (initialHandScale.x, -initialHandScale.y, 1);
			rotation.eulerAngles = new Vector3 (0, 0, -25);
			break;
		case HandPointDirection.downwardRight:
			handImageTrans.localScale = new Vector3 (initialHandScale.x, -initialHandScale.y, 1);
			rotation.eulerAngles = new Vector3 (0, 0, 25);
			break;
		}
		handImageTrans.localRotation = rotation;
	}

	/// <summary>
	/// Stops any running hand loop first so two loops never overlap. Then it sets tap state, which
	/// lets Update follow the target.
	/// </summary>
	void ShowHand_Tap(GameObject posGameObject , HandPointDirection pointDirection = HandPointDirection.upwardLeft)
	{
		Debug.Log("===== SHOW HAND TAP =====");
		StopHandCoroutine ();
		isShowingHand = true;
		isHandState_Drag = false;
		SetHandPointDirection (pointDirection);
		go_HandPosition_From = posGameObject;
		handEnumerator = ShowHand_Tap_Async (posGameObject);
		StartCoroutine (handEnumerator);
	}

	/// <summary>
	/// One tap cycle: play "Tap", place the hand, wait one clip length, then start a fresh copy of
	/// itself and store it in handEnumerator. With a 1.2-second clip the hand taps every 1.2
	/// seconds until it is stopped.
	/// </summary>
	IEnumerator ShowHand_Tap_Async(GameObject posGameObject)
	{
		Debug.Log("ShowHand_Tap_Async >> postTrans " + posGameObject.name + ", pos =" + posGameObject.transform.position);
		hintingHand.Play ("Tap");
		parent_Hand.position = posGameObject.transform.position;
		float waitTime = AnimatorUtils.GetAnimationClipLength (hintingHand, "Tap");

		yield return new WaitForSeconds(waitTime);
		handEnumerator = ShowHand_Tap_Async (posGameObject);
		StartCoroutine (handEnumerator);
	}

	/// <summary>
	/// The wrapper coroutine started here is not kept. handEnumerator holds the SmoothMove that the
	/// wrapper starts.
	/// </summary>
	void ShowHand_Drag(GameObject fromGameObject, GameObject toGameObject, float time, HandPointDirection pointDirection = HandPointDirection.upwardLeft)
	{
		SetHandPointDirection (pointDirection);
		StartCoroutine (ShowHand_Drag_Async (fromGameObject, toGameObject, time));
	}

	/// <summary>
	/// Drag state is set before SmoothMove starts so that Update stops pinning the hand. Positions
	/// are read from the targets each pass, so a restarted drag follows targets that have moved.
	/// </summary>
	IEnumerator ShowHand_Drag_Async(GameObject fromGameObject, GameObject toGameObject, float time)
	{
		Debug.Log("===== SHOW HAND DRAG =====");
		isShowingHand = true;
		isHandState_Drag = true;
		go_HandPosition_From = fromGameObject;
		go_HandPosition_To = toGameObject;

		hintingHand.Play ("Idle");
		parent_Hand.position = go_HandPosition_From.transform.position;
		handEnumerator = SmoothMove (parent_Hand, go_HandPosition_From.transform.position, go_HandPosition_To.transform.position, time);
		StartCoroutine (handEnumerator);
		yield return new WaitForSeconds (1f);
	}

	/// <summary>
	/// Sets neither the drag state nor the targets, so when either target is null SmoothMove
	/// repeats between the same two points.
	/// </summary>
	void ShowHand_Drag(Vector2 fromPos, Vector2 toPos, float time, HandPointDirection pointDirection = HandPointDirection.upwardLeft)
	{
		SetHandPointDirection (pointDirection);
		StartCoroutine (ShowHand_Drag_Async (fromPos, toPos, time));
	}

	IEnumerator ShowHand_Drag_Async(Vector2 fromPos, Vector2 toPos, float time)
	{
		isShowingHand = true;

		hintingHand.Play ("Idle");
		parent_Hand.position = fromPos;
		handEnumerator = SmoothMove (parent_Hand, fromPos, toPos, time);
		StartCoroutine (handEnumerator);
		yield return new WaitForSeconds (1f);
	}

	/// <summary>
	/// Clearing both targets stops SmoothMove and Update from pulling the hand back after it is
	/// parked far away.
	/// </summary>
	public void HideHand()
	{
		if (isShowingHand) {
			DebugExtension.Log ("===== HIDE HAND =====");
			StopHandCoroutine ();
			isShowingHand = false;
			hintingHand.Play ("Idle");
			parent_Hand.position = new Vector2 (9999, 9999);
			go_HandPosition_From = null;
			go_HandPosition_To = null;
		}
	}

	/// <summary>
	/// t grows by deltaTime / seconds each frame and is eased by SmoothStep. With seconds = 2 at 60
	/// fps, t rises by about 0.0083 per frame, so one pass takes about 120 frames. Hiding the hand
	/// ends the loop early.
	/// </summary>
	IEnumerator SmoothMove (Transform moveTrans , Vector3 startpos, Vector3 endpos, float seconds) 
	{
		if (isShowingHand) {
			float t = 0f;
			while (isShowingHand && t <= 1.0) {
				t += Time.deltaTime / seconds;
				moveTrans.position = Vector3.Lerp (startpos, endpos, Mathf.SmoothStep (0f, 1f, t)); 
				yield return new WaitForEndOfFrame();
			}

			// With both targets set, the drag is replayed from their current positions; otherwise
			// the same points repeat. The nested yield keeps this coroutine alive while the next
			// pass runs.
			if (go_HandPosition_From != null && go_HandPosition_To != null) {
				handEnumerator = ShowHand_Drag_Async (go_HandPosition_From, go_HandPosition_To, seconds);
			} else {
				handEnumerator = SmoothMove(moveTrans, startpos, endpos, seconds);
			}
			yield return StartCoroutine (handEnumerator);
		} else {
			HideHand ();
			StopHandCoroutine ();
			handEnumerator = null;
		}
	}
	#endregion

	#region STOP PROMPT
	/// <summary>
	/// Closing an open shake popup sets hasStoppedPrompt_ShakeDevice_FirstTime, which the second
	/// shake prompt needs. If no popup is open, that flag is left unchanged, but the hint audio is
	/// still stopped.
	/// </summary>
	public virtual void StopPrompting()
	{
		StopHandCoroutine ();
		HideHand ();
		if (go_Popup_Prompt_ShakeDevice != null) {
			ResourceLoader.instance.DestroyPopup (go_Popup_Prompt_ShakeDevice);
			go_Popup_Prompt_ShakeDevice = null;
			PromptManager.instance.hasStoppedPrompt_ShakeDevice_FirstTime = true;
		}

		AudioManager.instance.StopAudio_Hint ();
	}

	public void StopHandCoroutine()
	{
		if (handEnumerator != null) {
			StopCoroutine (handEnumerator);
			handEnumerator = null;
		}
	}
	#endregion
}
