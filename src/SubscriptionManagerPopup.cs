/*
 * Runs the subscription popup. Start blocks bookshelf navigation, wires the four buttons and fills
 * the title from the plan state and end date. The store and contact buttons log an event and then
 * open a URL, and the more-info button opens a further popup. Only Hide, reached through the close
 * button, turns navigation back on and destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using GameState.Internal;
using System;

public class SubscriptionManagerPopup : MonoBehaviour
{
	public UIButton button_GoToAppStore;	
	public UIButton button_ContactUs;	
	public UIButton button_Close;
	public UIButton button_MoreInfo;	
	public Text text_SubcriptionManagerTitle;
	public Text text_Info_GoToAppStore;

	// Use this for initialization
	void Start () 
	{
		BookShelfScreenManager.instance.CanNavigate = false;

		button_GoToAppStore.SetListener(OnButtonClick_GoToAppStore);
		button_ContactUs.SetListener(OnButtonClick_ContactUs);
		button_Close.SetListener(()=>
		                         { OnButtonClick_CloseSubscription(); });
		button_MoreInfo.SetListener(()=>
		                            {  OnButtonClick_MoreInfo(); });

		SetTextSubscriptionTitle();
	}

	public void OnButtonClick_GoToAppStore()
	{
		Debug.Log("OnButtonClick_GoToAppStore");
		FSEventManager.Instance.SendEvent("Clicked On Rate Us", null);
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.storyapp");
	}

	public void OnButtonClick_ContactUs()
	{
		FSEventManager.Instance.SendEvent("Clicked On ContactUs", null);

		string email = "support@storyapp.example";
		// The localized subject is escaped because spaces or reserved characters would otherwise
		// break the mailto query string.
		string subject = StringUtil.MyEscapeURL("TEXT_ASSISTANCE_NEEDED".Localize());
		string body =  string.Empty; 
		Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
	}

	public void SetTextSubscriptionTitle()
	{		
		SubscriptionState sub = GameInitManager.instance.stateManager.appStateController.GetSubscriptionState();					
		DateTime subDateTime = GameInitManager.instance.stateManager.appStateController.GetSubscriptionEndDate();
		

		// The format writes the month out in full, using the current culture's month names.
		string dateString = subDateTime.ToString("dd MMMM yyyy");

		// Each state's localized text receives the date as argument {0}, while any state outside
		// these three shows text with no date.
		if (sub == SubscriptionState.Trial)
		{
			text_SubcriptionManagerTitle.text = 
				string.Format("TEXT_SUBSCRIPTION_STATE_TRIAL".Localize(),dateString);			
		}
		else if (sub == SubscriptionState.Subscribed)
		{
			text_SubcriptionManagerTitle.text = 
				string.Format("TEXT_SUBSCRIPTION_STATE_RENEWAL".Localize(),dateString);			
		}
		else if (sub == SubscriptionState.Expired)
		{
			text_SubcriptionManagerTitle.text = 
				string.Format("TEXT_SUBSCRIPTION_STATE_EXPIRED".Localize(),dateString);			
		}
		else
		{
			text_SubcriptionManagerTitle.text = 
				"TEXT_SUBSCRIPTION_STATE_UNKNOWN".Localize();			
		}
	}
	




	public void OnButtonClick_MoreInfo()
	{
		ResourceLoader.instance.CreateAndShowPopup_MoreInfo();
	}

	public void SetTextAppStoreInfo(string info)
	{
		text_Info_GoToAppStore.text = info;
	}




	/// <summary>
	/// Puts the popup at its parent's origin and rereads the state, so the title matches the
	/// current values each time it is shown.
	/// </summary>
	public  void Show()
	{
		transform.localPosition = new Vector2(0,0);

		SetTextSubscriptionTitle();
	}

	public void Hide()
	{
		BookShelfScreenManager.instance.CanNavigate = true;
		// Destroying the object ends the popup, so it must be created again to be shown.
		Destroy(gameObject);
	}

	public void OnButtonClick_CloseSubscription()
	{
		Hide();
	}
}
