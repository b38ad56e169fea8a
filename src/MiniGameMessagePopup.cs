/*
 * Shows a message by activating its object and setting the text. Hiding deactivates the object and
 * clears the text.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniGameMessagePopup : MonoBehaviour
{
	[SerializeField]private Text messageText;

	public void Show(string str)
	{
		this.gameObject.SetActive (true);
		messageText.text = str;
	}

	public void Hide()
	{
		this.gameObject.SetActive (false);
		messageText.text = string.Empty;
	}
}
