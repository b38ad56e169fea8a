/*
 * Collects a mobile number and a promo code, looks the code up in Parse, decides whether it can be
 * redeemed, saves the claim and applies the subscription dates locally. Okay validates the fields,
 * builds the full number and calls GetPromocodeDetails, whose Parse callback is moved to the main
 * thread with Loom before OnPromoQueryCompletion runs. A redeemable code is saved by the
 * UpdatePromocodeIntoServer coroutine, which ends in OnSuccess or OnError, and each of those sends
 * an analytics event. ShowScreen must run before a success, because OnSuccess invokes the callback
 * it stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;
using SceneLoom;
using UnityEngine;
using UnityEngine.UI;

public class Popup_PromoCode_Entry : MonoBehaviour
{
	private string mobileNumber;

	[SerializeField]
	private InputField input_CountryCode;

	[SerializeField]
	private InputField input_MobileNumber;

	[SerializeField]
	private InputField input_PromoCode;

	private string promocode;
	private System.Action onPromoActivated;

	[SerializeField]
	private UIButton button_Okay;
	[SerializeField]
	private UIButton button_Cancel;
	private System.Action onCancelled;

	private string duration = string.Empty;

	void Start()
	{
		Initialize();
	}

	private void Initialize()
	{
		// The country code is prefilled but can be edited; it is trimmed and prefixed to the
		// number on Okay.
		input_CountryCode.text = "+86";
		input_MobileNumber.placeholder.GetComponent<Text>().text = StringExtensions.Localize("TEXT_PLACEHOLDER_ENTER_MOBILE_NUMBER");
		input_PromoCode.placeholder.GetComponent<Text>().text = StringExtensions.Localize("TEXT_PLACEHOLDER_ENTER_OTP");
		Initialize_ButtonClickEvents();
	}

	private void Initialize_ButtonClickEvents()
	{
		button_Okay.SetListener(OnButtonClick_Okay);
		button_Cancel.SetListener(OnButtonClick_Cancel);
	}

	public void OnButtonClick_Okay()
	{

		// An empty field gets no dialog; instead its placeholder turns red, which shows only while
		// the field is empty.
		if (input_MobileNumber.text.Length <= 0)
		{
			input_MobileNumber.placeholder.GetComponent<Text>().text = "<color=red>" + StringExtensions.Localize("Enter mobile with country code") + "</color>";
			return;
		}

        

		if (input_PromoCode.text.Length <= 0)
		{
			input_PromoCode.placeholder.GetComponent<Text>().text = "<color=red>Enter Promo Code</color>";
			return;

		}
		// For example, "+86" and " 12345 " give "+8612345", and this exact string is later
		// compared with promo.Mobile.
		mobileNumber = input_CountryCode.text.Trim() + input_MobileNumber.text.Trim();
		promocode = input_PromoCode.text.Trim();

		GetPromocodeDetails(OnPromoQueryCompletion);
	}

	public void GetPromocodeDetails(Action<Promocode, string> onComplete)
	{
		// Matches the Code column exactly against the trimmed input.
		ParseQuery<Promocode> query = new ParseQuery<Promocode>().WhereEqualTo("Code", promocode);

		query.FindAsync().ContinueWith(t =>
		{
			// ContinueWith runs off Unity's main thread, so the result is queued back to it before
			// any UI or callback code runs.
			Loom.QueueOnMainThread(() =>
			{
				if (t.IsCompleted && t.Exception == null)
				{
					IEnumerable<Promocode> iEnumerable = t.Result;
					List<Promocode> list = new List<Promocode>(iEnumerable);
					if (list.Count > 0)
					{
						// If several records share the code, only the first returned is used.
						onComplete(list[0], null);
					}
					else
					{
						onComplete(null, StringExtensions.Localize("Your special code is Invalid"));
					}

				}
				else
				{
					// Any faulted task is reported as a connectivity problem.
					onComplete(null, StringExtensions.Localize("Oops! Cannot connect to the internet. Please check your internet connection and try again."));
				}

			});

		});
	}

	public void OnPromoQueryCompletion(Promocode promo, string error)
	{
		if (error != null)
		{
			OnError(error);
		}
		else
		{
			Debug.Log("OnPromoQueryCompletion Success:" + promo.SubscriptionEndDate);
			bool canRedeem = false;
			bool expired = false;

			// An unused code is redeemable. A used code whose end date is still ahead is
			// redeemable only for the same mobile. A used code that has ended is expired, and
			// anything else is invalid.
			if (promo.Used)
			{
				if (DateTime.Compare(promo.SubscriptionEndDate, DateTime.UtcNow) > 0)
				{
					if (promo.Mobile.Equals(mobileNumber))
						canRedeem = true;
				}
				else
				{
					expired = true;
				}
			}
			else
			{
				canRedeem = true;
			}

			if (canRedeem)
			{
				this.duration = promo.Duration;

				DateTime subscriptionDateStart, subscriptionDateEnd;
				// Re-entering a used code keeps its stored dates; a new code starts now and ends
				// at GetDurationDate.
				if (promo.Used)
				{
					// Extend existing code
					subscriptionDateStart = promo.SubscriptionStartDate;
					subscriptionDateEnd = promo.SubscriptionEndDate;
				}
				else
				{
					// New promo code
					subscriptionDateStart = DateTime.UtcNow;
					subscriptionDateEnd = promo.GetDurationDate();
				}
				promo.Used = true;
				promo.SubscriptionStartDate = subscriptionDateStart;
				promo.SubscriptionEndDate = subscriptionDateEnd;

				// Link the code and the mobile number to the current user within Parse
				if (Parse.ParseUser.CurrentUser != null)
				{
					promo.UserName = Parse.ParseUser.CurrentUser.Username;
					Parse.ParseUser.CurrentUser["Mobile"] = mobileNumber;
					// The user save is not awaited, and its result has no effect on the promo save
					// that follows.
					Parse.ParseUser.CurrentUser.SaveAsync();
				}

				promo.Mobile = mobileNumber;
				StartCoroutine(UpdatePromocodeIntoServer(promo));
			}
			else if (expired)
			{
				this.OnError(StringExtensions.Localize("Your special code is Expired"));
			}
			else
			{
				this.OnError(StringExtensions.Localize("Your special code is Invalid"));
			}

		}
	}

	private IEnumerator UpdatePromocodeIntoServer(Promocode promo)
	{
		Task task = promo.SaveAsync();

		// Polls the task once per frame, so the result is handled on the main thread without Loom.
		while (!task.IsCompleted)
		{
			yield return null;
		}

		if (task.Exception == null)
		{
			OnSuccess(promo);
		}
		else
		{
			OnError(StringExtensions.Localize("Oops! Cannot connect to the internet. Please check your internet connection and try again."));
		}
	}

	public void OnError(string error)
	{
		Debug.Log("Promocode error:" + error);
		// Shows a native alert titled with the localized "Error" and the message.
		new MobileNativeMessage(StringExtensions.Localize("Error"), error, StringExtensions.Localize("OK"));

		FSEventManager.Instance.SendEvent("Promocode Activated", new Dictionary<string, object>
		{
			 { "Status", "Failure"},
			 { "mobile", mobileNumber},
			 { "promocode", promocode},
			 { "Error", error}
		});
	}
   
    
	public void OnSuccess(Promocode promo)
	{
        GameInitManager.instance.stateManager.appStateController.SetSubscriptionDateFromPromocode(promo);
		// Invokes the callback stored by ShowScreen, then hides the screen before showing the
		// success message and sending the event.
		onPromoActivated();
		HideScreen();

		new MobileNativeMessage(string.Empty, StringExtensions.Localize("Your special code is Successful"), StringExtensions.Localize("OK"));

		// Send event.
		FSEventManager.Instance.SendEvent("Promocode Activated", new Dictionary<string, object>
		{
			{ "Status", "success"},
			{ "mobile", mobileNumber},
			{ "promocode", promocode},
			{ "duration", duration}
		});
	}

	public void OnButtonClick_Cancel()
	{
		HideScreen();
	}

	public void ShowScreen(bool showSkip, Action _onPromoActivated, Action _onCancelled)
	{
		onPromoActivated = _onPromoActivated;
		onCancelled = _onCancelled;
		transform.localPosition = new Vector2(0, 0);
		FSEventManager.Instance.SendEvent("Promocode Screen Shown");
	}

	public void HideScreen()
	{
		FSEventManager.Instance.SendEvent("Promocode Screen Dismissed");
		ResourceLoader.instance.DestroyPopup(gameObject);
			
		// The intro manager's subscription status is refreshed only when a MiniGameManager
		// instance exists.
		if (MiniGameManager.instance != null)
			GameSupportManagers.instance.introManager.UpdateSubscriptionStatus("Library");
	}
}
