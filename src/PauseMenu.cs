/*
 * Runs the in-game pause menu: the pause button toggles the menu, whose Animator plays Show or
 * Hide, and the show and hide callbacks freeze or restore Time.timeScale, the AudioListener and
 * the background music. isShowingPauseMenu and isInGameMode are the shared state that decide the
 * pause button's sprite and whether time is stopped. SetListeners_PauseMenu must run before the
 * buttons reach the handlers here, and the game hears of exit, pause and close through the three
 * listener setters. The music and SFX buttons flip the matching Settings flag, save it and send a
 * "Sound Setting Changed" event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// A sprite pair for a two-state button; the pause and music/SFX handlers pick sprite_On or
/// sprite_Off from the saved setting.
/// </summary>
[System.Serializable]
public class Sprites_OnOff{
	public Sprite sprite_On;
	public Sprite sprite_Off;
}

public class PauseMenu : MonoBehaviour
{
	[Header ("Pause Menu Buttons")]
	public Animator animator_PauseMenu;
	public UIButton button_Pause;
	[SerializeField] private Sprite buttonImage_Pause;
	[SerializeField] private Sprite buttonImage_Continue;
	[SerializeField] private Sprite buttonImage_Settings;
	public Button button_ClosePauseMenu;
	public UIButton button_Music;
	[SerializeField] private Sprites_OnOff buttonImages_Music;
	public UIButton button_SFX;
	[SerializeField] private Sprites_OnOff buttonImages_SFX;
	public UIButton button_ExitGame;

	/// <summary>
	/// Set true by PlayAnim_ShowPauseMenu and false by PlayAnim_HidePauseMenu; the show callbacks
	/// check it, so a menu hidden in the meantime does not stop time.
	/// </summary>
	public bool isShowingPauseMenu = false;
	/// <summary>
	/// False outside a game, which hides the exit button and gives the pause button the settings
	/// sprite instead of the pause sprite.
	/// </summary>
	public bool isInGameMode = true;


	public delegate void Listener_OnButtonClick_Exit(bool _isShowingPauseMenu);
	public Listener_OnButtonClick_Exit listener_OnButtonClick_Exit;

	public void SetListener_OnButtonClick_Exit(Listener_OnButtonClick_Exit listener)
	{
		this.listener_OnButtonClick_Exit = listener;
	}


	public delegate void Listener_OnButtonClick_Pause(bool _isShowingPauseMenu);
	public Listener_OnButtonClick_Pause listener_OnButtonClick_Pause;

	public void SetListener_OnButtonClick_Pause(Listener_OnButtonClick_Pause listener)
	{
		this.listener_OnButtonClick_Pause = listener;
	}


	public delegate void Listener_OnButtonClick_ClosePause();
	public Listener_OnButtonClick_ClosePause listener_OnButtonClick_ClosePause;

	public void SetListener_OnButtonClick_ClosePause(Listener_OnButtonClick_ClosePause listener)
	{
		this.listener_OnButtonClick_ClosePause = listener;
	}
		
	/// <summary>
	/// Must run before the menu's buttons reach the handlers below; the close button's earlier
	/// listeners are removed first.
	/// </summary>
	public void SetListeners_PauseMenu()
	{
		button_Pause.SetListener (() => {OnButtonClick_Pause ();});
		button_ClosePauseMenu.onClick.RemoveAllListeners ();
		button_ClosePauseMenu.onClick.AddListener(() => {OnButtonClick_ClosePause();});
		button_Music.SetListener(()=>{OnButtonClick_Music();});
		button_SFX.SetListener(()=>{OnButtonClick_SFX();});
		button_ExitGame.SetListener (() => {OnButtonClick_Exit ();});
	}

	public void ShowButton_Pause()
	{
	}

	public void HideButton_Pause()
	{
	}

	public void ToggleGameMode(bool state)
	{
		isInGameMode = state;
		button_ExitGame.gameObject.SetActive (state);
		TogglePauseButtonImage (state);
	}

	private void TogglePauseButtonImage(bool _isInGameMode)
	{
		if (_isInGameMode)
		{
			button_Pause.myImage.sprite = buttonImage_Pause;
		} else
		{
			button_Pause.myImage.sprite = buttonImage_Settings;
		}
	}

	public void PlayAnim_ShowPauseMenu()
	{
		if (isInGameMode)
		{
			button_Pause.myImage.sprite = buttonImage_Continue;
		} else
		{
			button_Pause.myImage.sprite = buttonImage_Settings;
		}
		isShowingPauseMenu = true;
		animator_PauseMenu.Play ("Show");
	}

	public void PlayAnim_HidePauseMenu()
	{
		// Time is restored here, before Hide plays, so the Hide animation can advance if the
		// Animator runs on scaled time.
		Time.timeScale = 1f;
		TogglePauseButtonImage (isInGameMode);
		isShowingPauseMenu = false;
		animator_PauseMenu.Play ("Hide");
	}

	public void OnShowPauseMenu_Begin()
	{
		if (isShowingPauseMenu)
		{
			button_ExitGame.Enable ();
		}
	}

	public void OnShowPauseMenu_End()
	{
		Debug.Log ("OnShowPauseMenu_End");

		if (isShowingPauseMenu)
		{
			// Time stops only if the menu is still meant to show, for example not after a hide
			// that came during the Show animation.
			Time.timeScale = 0f;
			AudioListener.pause = true;
		}

		// The background music is paused whether or not the menu is still showing.
		AudioManager.instance.PauseBGMusic ();

	}

	public void OnHidePauseMenu_Begin()
	{
		Debug.Log ("OnHidePauseMenu_Begin");

		Time.timeScale = 1f;
		AudioListener.pause = false;

		AudioManager.instance.ResumeBGMusic ();
	}

	public void OnHidePauseMenu_End()
	{
	}

	/// <summary>
	/// Called by ExitButton
	/// </summary>
	public void OnButtonClick_Exit()
	{
		// Hiding first sets isShowingPauseMenu to false, so the exit listener always receives
		// false.
		PlayAnim_HidePauseMenu ();

		if (listener_OnButtonClick_Exit != null) {
			listener_OnButtonClick_Exit (isShowingPauseMenu);
		}

	}

	/// <summary>
	/// Called by ShowButton
	/// </summary>
	private void OnButtonClick_Pause()
	{
		if (isShowingPauseMenu)
		{
			PlayAnim_HidePauseMenu ();
		} else
		{
			// The sprites are refreshed from Settings before the menu shows, so they match the
			// saved values.
			button_Music.myImage.sprite = Settings.instance.playMusic ? buttonImages_Music.sprite_On : buttonImages_Music.sprite_Off;
			button_SFX.myImage.sprite = Settings.instance.playSFX ? buttonImages_SFX.sprite_On : buttonImages_SFX.sprite_Off;
			PlayAnim_ShowPauseMenu ();
		}

		// The listener gets the state after the toggle, which is true when the menu was just
		// shown.
		if (listener_OnButtonClick_Pause != null)
		{
			listener_OnButtonClick_Pause (isShowingPauseMenu);
		}

	}

	/// <summary>
	/// Called by ClosePause button in pausemenu
	/// </summary>
	private void OnButtonClick_ClosePause()
	{
		PlayAnim_HidePauseMenu ();

		if (listener_OnButtonClick_ClosePause != null){
			listener_OnButtonClick_ClosePause ();
		}
	}

	private void OnButtonClick_Music()
	{
		if (Settings.instance.playMusic)
		{
			Settings.instance.playMusic = false;
			button_Music.myImage.sprite = buttonImages_Music.sprite_Off;
			AudioManager.instance.PauseBGMusic ();

		} else
		{
			Settings.instance.playMusic = true;
			button_Music.myImage.sprite = buttonImages_Music.sprite_On;
			AudioManager.instance.ResumeBGMusic ();
		}

		Settings.instance.SaveSettings ();
		var eventParams = new Dictionary<string,object> ();
		// bool.ToString gives "True" or "False" here.
		eventParams ["Status"] = Settings.instance.playMusic.ToString();
		eventParams ["type"] = "background";
		FSEventManager.Instance.SendEvent ("Sound Setting Changed", eventParams);
	}

	private void OnButtonClick_SFX()
	{
		// Unlike music, the SFX switch only changes the setting and its sprite; no sound is paused
		// or resumed here.
		if (Settings.instance.playSFX)
		{
			Settings.instance.playSFX = false;
			button_SFX.myImage.sprite = buttonImages_SFX.sprite_Off;

		} else
		{
			Settings.instance.playSFX = true;
			button_SFX.myImage.sprite = buttonImages_SFX.sprite_On;
		}

		Settings.instance.SaveSettings ();
		var eventParams = new Dictionary<string,object> ();
		eventParams ["Status"] = Settings.instance.playSFX.ToString();
		eventParams ["type"] = "sound effect";
		FSEventManager.Instance.SendEvent ("Sound Setting Changed", eventParams);
	}


}
