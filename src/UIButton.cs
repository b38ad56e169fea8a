using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The game's button: one click listener at a time (SetListener replaces the last one), the click
/// sound, and Show/Hide/Interactable helpers. Its image, canvas group and animator are the ones on
/// the button's own object.
/// </summary>
public class UIButton : Button
{
	#region Components
	public Image myImage { get { return image; } }

	public CanvasGroup myCanvasGroup
	{
		get
		{
			CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
			return canvasGroup != null ? canvasGroup : gameObject.AddComponent<CanvasGroup>();
		}
	}

	public Animator animator { get { return GetComponent<Animator>(); } }

	public bool Interactable
	{
		get { return interactable; }
		set
		{
			interactable = value;
			myCanvasGroup.interactable = value;
		}
	}
	#endregion Components

	#region Listeners
	public void SetListener(UnityAction action)
	{
		onClick.RemoveAllListeners();
		onClick.AddListener(() =>
		{
			if (AudioManager.instance != null)
			{
				AudioManager.instance.Play_ButtonClick();
			}
			action();
		});
	}

	public void RemoveAllListeners()
	{
		onClick.RemoveAllListeners();
	}
	#endregion Listeners

	#region Show and Hide
	public void Show(float alpha = 1f)
	{
		gameObject.SetActive(true);
		myCanvasGroup.alpha = alpha;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Enable()
	{
		enabled = true;
		Interactable = true;
	}

	public bool IsActive()
	{
		return isActiveAndEnabled;
	}
	#endregion Show and Hide
}
