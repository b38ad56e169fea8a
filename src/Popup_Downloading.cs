/*
 * Shows download progress as a filled image. Showing and hiding both reset the fill to zero, so
 * each download starts with an empty bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class Popup_Downloading : MonoBehaviour
{
	[SerializeField]	private Image fillImage;

	public void UpdateProgressBar(float normalisedValue)
	{
		fillImage.fillAmount = normalisedValue;
	}

	public virtual void ShowPopup()
	{
		Debug.Log ("ShowDownloadingPopup");
		UpdateProgressBar (0f);
		this.gameObject.SetActive (true);
	}

	public virtual void HidePopup()
	{
		Debug.Log ("HideDownloadingPopup");
		this.gameObject.SetActive (false);
		UpdateProgressBar (0f);
	}
}
