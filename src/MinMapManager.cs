using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;


/// <summary>
/// Min map manager.
/// </summary>
public class MinMapManager : MonoBehaviour
{
	public bool isShowingMiniMap;

	[SerializeField]
	private UIButton button_ShowMinMap;
	[SerializeField]
	private UIButton button_HideMinMap;

	public GameObject parentNavButtons;
	public List<Button_ShelfNavigation> shelfNaviationButtons = new List<Button_ShelfNavigation> ();

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public void Initialize ()
	{
		SetButtonClickEvents ();
		ClearNavigationButtons ();
	}

	void ClearNavigationButtons ()
	{
		while (shelfNaviationButtons.Count > 0) {
			Button_ShelfNavigation shelfNavButton = shelfNaviationButtons [0];
			shelfNaviationButtons.RemoveAt (0);
			if (shelfNavButton != null) {
				Destroy (shelfNavButton.gameObject);
			}
		}
		shelfNaviationButtons.Clear ();
	}

	/// <summary>
	/// Shows the map buttons.
	/// </summary>
	public void ShowMapButtons ()
	{
		parentNavButtons.SetActive (true);
		if (isShowingMiniMap) {
			button_HideMinMap.Show (1.0f);
		} else {
			button_ShowMinMap.Show (1.0f);
		}
	}

	/// <summary>
	/// Hides the map buttons.
	/// </summary>
	public void HideMapButtons ()
	{
		button_HideMinMap.Hide ();
		button_ShowMinMap.Hide ();
		parentNavButtons.SetActive (false);
	}

	void SetButtonClickEvents ()
	{
		Debug.Log ("SetButtonClickEvents");
		button_ShowMinMap.SetListener (OnButtonClick_ShowMinMap);
		button_HideMinMap.SetListener (OnButtonClick_HideMinMap);
	}

	/// <summary>
	/// Raises the button click section navigation event.
	/// </summary>
	/// <param name="section">Section.</param>
	public void OnButtonClick_SectionNavigation (BookShelfSection section)
	{
		StartCoroutine (OnButtonClick_SectionNavigation_Async (section));
	}

	/// <summary>
	/// Raises the button click section navigation event async.
	/// </summary>
	/// <param name="section">Section.</param>
	IEnumerator OnButtonClick_SectionNavigation_Async (BookShelfSection section)
	{
		
		yield return new WaitForEndOfFrame ();

		yield return new WaitForEndOfFrame ();

		yield return new WaitForEndOfFrame ();

		if (BookShelfScreenManager.instance.HasDraggedCamera == false) {
			BookShelfScreenManager.instance.ZoomInToSection (section);
			BookShelfScreenManager.instance.LastUsedScreenSection = section;
			OnButtonClick_HideMinMap ();
		}
	}


	/// <summary>
	/// Raises the button click show minimum map event.
	/// </summary>
	public void OnButtonClick_ShowMinMap ()
	{
		isShowingMiniMap = true;

		button_HideMinMap.Show (1.0f);
		button_ShowMinMap.Hide ();


		GameSupportManagers.instance.introManager.HideButtons ();
		BookShelfScreenManager.instance.ZoomOutToMap ();

		PromptManager.instance.StopPrompting ();

	}

	/// <summary>
	/// Raises the button click hide minimum map event.
	/// </summary>
	public void OnButtonClick_HideMinMap ()
	{
		isShowingMiniMap = false;

		button_HideMinMap.Hide ();
		button_ShowMinMap.Show (1.0f);


		GameSupportManagers.instance.introManager.ShowButtons ();
		BookShelfScreenManager.instance.ZoomInToLastUsedSection();

		PromptManager.instance.StopPrompting ();
	}

}
