/*
 * Persistent singleton that chooses onboarding or hinting for the current mini-game and forwards
 * prompt calls to the Onboard or Hint component. The mode depends on whether a per-game
 * PlayerPrefs key exists; its value is never read. It also holds the hide-and-seek flags that
 * Prompt reads and writes. These are plain fields and are not saved to PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PromptManager : MonoBehaviour {

	#region SINGLETON PATTERN
	public static PromptManager instance = null;
	#endregion

	[SerializeField] PromptMode promptMode;
	[SerializeField] Hint hint;
	[SerializeField] Onboard onboard;

	public bool hasShownPrompt_ShakeDevice_FirstTime;
	public bool hasStoppedPrompt_ShakeDevice_FirstTime;
	public bool hasShownPrompt_TapOnWordToChangeForm;
	public bool hasShownPrompt_DragAndDropWord;
	public bool hasShownPrompt_ShakeDevice_SecondTime;

	const string DONE_ONBOARDING_GAME_CHASE = "DONE_ONBOARDING_GAME_CHASE";
	const string DONE_ONBOARDING_GAME_HIDEnSEEK= "DONE_ONBOARDING_GAME_HIDEnSEEK";

	void Awake () {
		MakeSingleton();
	}

	void MakeSingleton()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		} else {
			// A later duplicate removes only this component, so its GameObject stays.
			Destroy(this);
		}
	}

	void Start()
	{
		CheckForPromptMode ();
	}

	//==========PUBLIC METHODS==========
	public void CheckForPromptMode()
	{
		// Game types other than Chase and HideAndSeek leave promptMode at its inspector value.
		if (GameSupportManagers.instance.currentGameType == MiniGameType.Chase) {
			if (!PlayerPrefs.HasKey(DONE_ONBOARDING_GAME_CHASE))
			{
				SetPromptMode (PromptMode.onboarding);
				onboard.Initialize ();
			}else
			{
				SetPromptMode (PromptMode.hinting);
				hint.Initialize ();
			}
		} else if (GameSupportManagers.instance.currentGameType == MiniGameType.HideAndSeek) {
			if (!PlayerPrefs.HasKey(DONE_ONBOARDING_GAME_HIDEnSEEK))
			{
				SetPromptMode (PromptMode.onboarding);
				onboard.Initialize ();
			}else
			{
				SetPromptMode (PromptMode.hinting);
				hint.Initialize ();
			}
		}
	}

	public void SetPromptMode(PromptMode mode)
	{
		promptMode = mode;
	}

	/// <summary>
	/// Acts only while the key for the current game is missing: it writes the key, stops the
	/// onboarding timer and switches to hinting for good.
	/// </summary>
	public void SetOnboardingAsDone()
	{
		Debug.Log ("SetOnboardingAsDone");
		if (GameSupportManagers.instance.currentGameType == MiniGameType.Chase) {
			if (!PlayerPrefs.HasKey(DONE_ONBOARDING_GAME_CHASE)) {
				PlayerPrefs.SetString (DONE_ONBOARDING_GAME_CHASE, "true");
				onboard.StopTimer ();
				SetPromptMode (PromptMode.hinting);
				hint.Initialize ();
			}
		} else if (GameSupportManagers.instance.currentGameType == MiniGameType.HideAndSeek) {
			if (!PlayerPrefs.HasKey (DONE_ONBOARDING_GAME_HIDEnSEEK)) {
				PlayerPrefs.SetString (DONE_ONBOARDING_GAME_HIDEnSEEK, "true");
				onboard.StopTimer ();
				SetPromptMode (PromptMode.hinting);
				hint.Initialize ();
			}
		} 
	}

	public bool IsInOnboardingMode()
	{
		if (promptMode == PromptMode.onboarding) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Clears the active mode's prompt first. With useTimer, that mode's timer restarts and the
	/// prompt appears when it fires; otherwise the check runs at once. Example: in onboarding, with
	/// Onboard's 0.1 s timer, a call shows the prompt about 100 ms later.
	/// </summary>
	public void CheckToShowPrompt (bool useTimer = true)
	{
		StopPrompting ();

		Debug.Log ("CHECK TO SHOW PROMPT");
		if (promptMode == PromptMode.onboarding) 
		{
			if(useTimer){
				onboard.ResetTimer ();
			}else {
				onboard.CheckToShowPrompt ();
			}
		} else if (promptMode == PromptMode.hinting)
		{
			if(useTimer){
				hint.ResetTimer ();
			} else {
				hint.CheckToShowPrompt ();
			}
		}	
	}
		
	public void SetHasPrompted_TapOnPlaceholder(bool state)
	{
		if (promptMode == PromptMode.onboarding) {
			onboard.hasPromptedForTapOnPlaceholder = state;
		} else if (promptMode == PromptMode.hinting) {
			hint.hasPromptedForTapOnPlaceholder = state;
		}
	}

	// ESCAPE METHODS //

	public void HideHand()
	{
		if (promptMode == PromptMode.onboarding) 
		{
			onboard.HideHand ();
		} else if (promptMode == PromptMode.hinting)
		{
			hint.HideHand ();
		}	
	}
	public void StopPrompting () 
	{
		if (promptMode == PromptMode.onboarding) 
		{
			onboard.StopPrompting ();
		} else if (promptMode == PromptMode.hinting)
		{
			hint.StopPrompting ();
		}	
	}
		
	/// <summary>
	/// Only hinting restarts its timer here; in onboarding the timer is left as it is.
	/// </summary>
	public void ResetTimerIfInHintingMode()
	{
		if (promptMode == PromptMode.hinting) {
			hint.ResetTimer ();
		}
	}
}
