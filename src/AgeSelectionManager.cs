/*
 * Lets the player pick an age from a set of buttons, then stores it and moves on to book
 * selection. Start gives every button the same click handler. The first click removes all the
 * handlers so only one age is taken. It then saves the age to PlayerPrefs, passes it to the game
 * state machine, loads the next scene and reports a birth year to analytics.
 */
using System;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

public class AgeSelectionManager : MonoBehaviour 
{
#region Inspector Variables
	[SerializeField] UI_Worm worm;
	[SerializeField] UIButton_Age[] ageButtons;
#endregion Inspector Variables

#region Unity Methods
	void Start() 
	{
		Show();
	}
#endregion Unity Methods

#region Custom Methods
	void Show()
	{
		foreach(UIButton_Age btn in ageButtons)
		{
			// Each loop pass captures its own btn, so every listener reports the button that was
			// actually pressed.
			btn.SetListener(()=>
			{ 
				OnButtonClick_Age(btn); 
			});
		}
	}
#endregion Custom Methods

#region Event Methods
    void OnDestroy()
    {
		foreach(UIButton_Age btn in ageButtons)
		{
			btn.RemoveAllListeners();
		}
	}

    void OnButtonClick_Age(UIButton_Age ageButton)
    {
		// Listeners are removed before anything else so a second tap during the scene load cannot
		// record another age or start a second load.
		foreach(UIButton_Age btn in ageButtons)
		{
			btn.RemoveAllListeners();
		}
		PlayerPrefs.SetString("AGE", ageButton.age.ToString());

        GameInitManager.instance.stateManager.HandleEvent(GameState.TriggerEvent.AgeSelection, new System.Collections.Generic.List<object> { ageButton.age });
		ScreenManager.instance.ShowLoadingPopup();
		GameSceneManager.instance.LoadScene(GameScenes.Scene.BookSelection.ToString());

		// This is only an estimate from the current year: an age of 6 chosen in year Y gives Y −
		// 6.
		int birthYear = System.DateTime.Now.Year - ageButton.age;
		Analytics.SetUserBirthYear(birthYear);
    }
#endregion Event Methods
}
