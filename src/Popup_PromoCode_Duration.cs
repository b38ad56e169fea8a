/*
 * Shows the subscription-expired popup with the end date and a contact option. Start wires the
 * buttons and fills the title, and Show recentres the popup and refreshes the title. Contact opens
 * a mail draft, and closing destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class Popup_PromoCode_Duration : MonoBehaviour
{
	public UIButton button_GoToAppStore;
	public UIButton button_ContactUs;
	public UIButton	button_Close;
	public UIButton button_MoreInfo;

	public Text		text_SubcriptionManagerTitle;
	public Text		text_Info_GoToAppStore;

	// Use this for initialization
	void Start ()
	{
		button_GoToAppStore.SetListener(OnButtonClick_GoToAppStore);
		button_ContactUs.SetListener(OnButtonClick_ContactUs);
		button_Close.SetListener(() => { OnButtonClick_CloseSubscription(); });
		button_MoreInfo.SetListener(() => { OnButtonClick_MoreInfo(); });

		SetTextSubscriptionTitle();
	}

	public void OnButtonClick_GoToAppStore()
	{
	}

	public void OnButtonClick_ContactUs()
	{
		// Report Event.
		FSEventManager.Instance.SendEvent("Clicked On ContactUs");

		string Supportemail = "support@helpdesk.example";
		// The localized subject is URL-escaped so spaces and symbols survive inside the mailto
		// query; the body is left empty.
		string Subject = StringExtensions.Localize("TEXT_ASSISTANCE_NEEDED").MyEscapeURL();
		string Body = string.Empty;
		Application.OpenURL("mailto:" + Supportemail + "?subject=" + Subject + "&body=" + Body);
	}
   
	public void SetTextSubscriptionTitle()
	{
		var subcribedState = GameInitManager.instance.stateManager.appStateController.GetSubscriptionState();
		var subscriptionEndDate  =GameInitManager.instance.stateManager.appStateController.GetSubscriptionEndDate();
		// The format gives a two-digit day, the full month name and a four-digit year, which then
		// fills placeholder {0} of the localized expired text.
		string endDate = subscriptionEndDate.ToString("dd MMMM yyyy");
		text_SubcriptionManagerTitle.text =string.Format(StringExtensions.Localize("TEXT_SUBSCRIPTION_STATE_EXPIRED"),endDate);
	}

	public void OnButtonClick_MoreInfo()
	{
	}

	public void SetTextAppStoreInfo(string info)
	{
		text_Info_GoToAppStore.text = info;
	}

	public void Show()
	{
		// Places the popup at its parent's origin.
		transform.localPosition = new Vector2(0, 0);
		SetTextSubscriptionTitle();
	}
    
	public void Hide()
	{
		Destroy(gameObject);
	}

	public void OnButtonClick_CloseSubscription()
	{
		Hide();
	}
}
