/*
 * Configures and shows a popup with a message and up to three optional buttons, driven by a
 * ModalPanelDetails object. SetUIAndShow starts a coroutine that reparents the panel, centres it
 * and applies the details. Each button is hidden first and shown again only when both its details
 * and its UI reference exist. Pressing a shown button runs its optional action and then destroys
 * the popup through ResourceLoader.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

public class EventButtonDetails
{
	public string buttonTitle;
	public UnityAction action;
}

public class ModalPanelDetails{
	public string question;
	public EventButtonDetails button1Details;
	public EventButtonDetails button2Details;
	public EventButtonDetails button3Details;
	/// <summary>
	/// A preferred width of 490 and centred text are used unless the caller sets other values.
	/// </summary>
	public float preferredWidth = 490;
	public TextAnchor textAnchor = TextAnchor.MiddleCenter;
}

public class ModalPanel : MonoBehaviour
{
	public Text titleHeader;
	[Header("Button01 should always be positive button")]
	public UIButton button01;
	public Text button01Text;
	public UIButton button02;
	public Text button02Text;
	public UIButton button03;
	public Text button03Text;
	[SerializeField] private LayoutElement layoutElement;

	/// <summary>
	/// Reinitializes <see cref="ModalPanel"/>
	/// </summary>
	/// <param name="details">Details.</param>
	/// <param name="parent">Parent.</param>
	public void SetUIAndShow(ModalPanelDetails details, Transform parent)
	{
		StartCoroutine (SetUIAndShow_Async(details,parent));
	}
	
	/// <summary>
	/// Creates the <see cref="ModalPanel"/> and initializes it
	/// </summary>
	/// <returns>The and initialize async.</returns>
	/// <param name="details">Details.</param>
	/// <param name="parent">Parent.</param>
	IEnumerator SetUIAndShow_Async(ModalPanelDetails details, Transform parent)
	{	
		// Passing false keeps the panel's local layout values relative to the new parent instead
		// of preserving its world position.
		transform.SetParent (parent, false);
		transform.localPosition = new Vector3 (0, 0, 0);
		SetUI (details);
		yield return new WaitForEndOfFrame ();
	}
	
	/// <summary>
	/// Reintiializes / setups UI.
	/// </summary>
	/// <param name="details">Details.</param>
	private void SetUI(ModalPanelDetails details){
		// hide buttons
		if (button01 != null) {
			button01.gameObject.SetActive(false);
		}
		if (button02 != null) {
			button02.gameObject.SetActive(false);
		}
		if (button03 != null) {
			button03.gameObject.SetActive(false);
		}

		// button01
		if (details.button1Details != null && button01 != null) {
			button01.gameObject.SetActive (true);
			button01.SetListener (() => {
				if (details.button1Details.action != null) {
					details.button1Details.action();
				}
				// The action runs before the panel is destroyed, and the panel closes even when no
				// action is set.
				ClosePanel();
			});
			// A null title keeps the label's current text.
			button01Text.text = details.button1Details.buttonTitle!=null? details.button1Details.buttonTitle : button01Text.text;
		}
		// button 02
		if (details.button2Details != null && button02 != null) {
			button02.gameObject.SetActive (true);
			button02.SetListener (() => {
				if (details.button2Details.action != null) {
					details.button2Details.action();
				}
				ClosePanel();
			});
			button02Text.text = details.button2Details.buttonTitle!=null? details.button2Details.buttonTitle : button02Text.text;
		}
		// button 03
		if (details.button3Details != null && button03 != null) {
			button03.gameObject.SetActive (true);
			button03.SetListener (() => {
				if (details.button3Details.action != null) {
					details.button3Details.action();
				}
				ClosePanel();
			});
			button03Text.text = details.button3Details.buttonTitle!=null? details.button3Details.buttonTitle : button03Text.text;
		}
		if (titleHeader != null) {
			titleHeader.text = details.question;
			titleHeader.alignment = details.textAnchor;
		}
		if (layoutElement != null) {
			layoutElement.preferredWidth = details.preferredWidth;
		}
		transform.localPosition = new Vector3 (0, 0, 0);
	}
	
	public void ClosePanel()
	{
		ResourceLoader.instance.DestroyPopup (this.gameObject);
	}   
}
