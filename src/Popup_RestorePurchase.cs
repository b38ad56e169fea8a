/*
 * Restores a subscription by checking a mobile number with a one-time code and then creating or
 * signing in the matching Parse user. Requesting a code stores the number and a random code in
 * fields, checks that the username exists, and sends the code by SMS through a sender chosen by
 * the app language. Restore compares the typed values with those fields, or accepts the fixed
 * Apple test pair, before RestorePurchase calls Login_Signup_Manager and passes the user to the
 * callback stored by ShowScreen. ShowScreen must run first, as it wires all the buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Parse;
using SceneLoom;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Events;

public class Popup_RestorePurchase : MonoBehaviour
{
    [SerializeField]
	private InputField input_CountryCode;

	[SerializeField]
	private InputField input_MobileNumber;

	[SerializeField]
	private InputField input_OTP;

	[SerializeField]
	private UIButton button_RequestOTP;
	[SerializeField]
	private UIButton button_Restore;
	[SerializeField]
	private UIButton button_Cancel;

	private Action<ParseUser> onPurchaseRestored;

	/// <summary>
	/// Both stay empty until a code is requested, so until then Restore rejects every pair except
	/// the Apple test pair.
	/// </summary>
	private string verifyMobile = string.Empty;
	private string verificationCode = string.Empty;

	public void ShowScreen(Action<ParseUser> _onPurchaseRestored)
	{
		onPurchaseRestored = _onPurchaseRestored;

		input_CountryCode.text = "+86";
		input_MobileNumber.placeholder.GetComponent<Text>().text = StringExtensions.Localize("TEXT_PLACEHOLDER_ENTER_MOBILE_NUMBER");
		input_OTP.placeholder.GetComponent<Text>().text = StringExtensions.Localize("TEXT_PLACEHOLDER_ENTER_OTP");
		Initialize_ButtonClickEvents();

		FSEventManager.Instance.SendEvent("Restore Screen Shown");
	}

	private void Initialize_ButtonClickEvents()
	{
		button_Restore.SetListener(OnButtonClick_Restore);
		button_RequestOTP.SetListener(OnButtonClick_OTP);
		
		button_Cancel.SetListener(OnButtonClick_Cancel);
	}

	public void OnButtonClick_Restore()
	{
		if (input_MobileNumber.text.Length <= 0)
		{
			input_MobileNumber.placeholder.GetComponent<Text>().text = "<color=red>" + StringExtensions.Localize("Enter mobile with country code") + "</color>";
			return;
		}

		if (input_OTP.text.Length <= 0)
		{
			string errorMessage = StringExtensions.Localize("TEXT_PLACEHOLDER_ENTER_OTP");
			input_OTP.placeholder.GetComponent<Text>().text = "<color=red>" + errorMessage + "</color>";
			return;

		}
		else
		{
			// The fixed test number and code pass without any code having been sent.
			if(input_MobileNumber.text.Equals(Login_Signup_Manager.APPLE_DUMMY_ID) &&
			   input_OTP.text.Equals(Login_Signup_Manager.APPLE_DUMMY_OTP))
			{
				//Allow Apple dummy accounts
			}
			else if(!verificationCode.Equals(input_OTP.text) || !verifyMobile.Equals(input_MobileNumber.text))
			{
				string heading = StringExtensions.Localize("TEXT_HEADER_INCORRECT_OTP");
				string errorMessage = StringExtensions.Localize("TEXT_POPUP_MSG_INVALID_OTP");
				new MobileNativeMessage(heading, errorMessage, StringExtensions.Localize("OK"));

				return;
			}
		}
		RestorePurchase();
	}

	public void RestorePurchase()
	{
		ScreenManager.instance.ShowLoadingPopup();

		string mobileNo = input_MobileNumber.text.Trim();
		string countryCode = input_CountryCode.text.Trim();

		// The username is the bare number, Mobile adds the country code, and every account uses
		// the shared USER_PASSWORD constant.
		IDictionary<string, object> inputuserobject = new Dictionary<string, object>()
		{
			{"username",  mobileNo},
			{"password", Login_Signup_Manager.USER_PASSWORD},
			{"Mobile",countryCode + mobileNo }
		};

		StartCoroutine(Login_Signup_Manager.instance.CreateAndSaveUser_Async(inputuserobject, (errorMessage, user) =>
		{
			ScreenManager.instance.HideLoadingPopup();
			// The screen closes before the outcome is checked, so it is gone on failure as well as
			// success.
			HideScreen();
			if (errorMessage != null)
			{
				OnError(StringExtensions.Localize("TEXT_POPUP_MSG_SUBSCRIPTION_RESTORE_FAILED"));
			}
			else
			{
				// A null callback is allowed and simply skipped.
				if(onPurchaseRestored != null)
					onPurchaseRestored(user);
			}
		}, false));	
		FSEventManager.Instance.SendEvent("Purchase Restore Tapped");
	}
    
	public void OnError(string error)
	{
		new MobileNativeMessage(StringExtensions.Localize(StringExtensions.Localize("TEXT_HEADER_ERROR")), error, StringExtensions.Localize("OK"));
	}

	private static int GenerateVerificationCode(int min, int max)
	{
		byte[] bytes = new byte[4];
		using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
		{
			rng.GetBytes(bytes);
		}
		uint value = BitConverter.ToUInt32(bytes, 0);
		// The result lies between min and max - 1; for example, raw value 2000000 % 998999 = 2002,
		// plus 1000 gives 3002.
		return (int)(min + (value % (uint)(max - min)));
	}

	private void OnButtonClick_OTP()
	{
		if (input_MobileNumber.text.Length > 0)
		{
			verifyMobile = input_MobileNumber.text;
			// A new code replaces the stored one even if the user turns out not to exist, so an
			// earlier code stops working.
			verificationCode = GenerateVerificationCode(1000, 999999).ToString();
			// The SMS goes to the untrimmed country code joined with the number.
			string mobileNo = input_CountryCode.text + input_MobileNumber.text;

			ScreenManager.instance.ShowLoadingPopup();

			// Existence is checked against the bare number, matching the username format used in
			// RestorePurchase.
			StartCoroutine(IsUserExist(input_MobileNumber.text, (error, exist) =>
			{
				ScreenManager.instance.HideLoadingPopup();
				if (error == null)
				{
					if (exist)
					{
						if (Settings.instance.language == Language.Chinese)
						{
							string text = string.Format("【虫虫吃单词】您的验证码是{0}。如非本人操作，请忽略本短信", verificationCode);
							YunPian.instance.SendSMS(mobileNo, text);
						}
						else
						{
							string text = "Thank you for registering with ChongChong. Your OTP is " + verificationCode;
							TextLocal.instance.SendSMS(mobileNo, text);
						}
                       
					}
					else
					{
						OnError(StringExtensions.Localize("TEXT_POPUP_MSG_INVALID_MOBILE_NUMBER"));
					}
				}
				else
				{
					OnError(error);
				}
			}));
		}
		else
		{
			input_MobileNumber.placeholder.GetComponent<Text>().text = "<color=red>" + StringExtensions.Localize("Enter mobile with country code") + "</color>";
		}
	}

	private IEnumerator IsUserExist(string userName, Action<string, bool> OnComplete)
	{
		// A count above zero for that username means the account exists.
		ParseUser.Query.WhereEqualTo("username", userName).CountAsync().ContinueWith(t =>
		{
			Loom.QueueOnMainThread(() =>
			{
				if (t.IsCompleted && t.Exception == null)
				{
					OnComplete(null, t.Result > 0);
				}
				else
				{
					OnComplete(StringExtensions.Localize("Oops! Cannot connect to the internet. Please check your internet connection and try again."), false);
				}

			});

		});
		// The coroutine ends after one frame; the answer arrives later through OnComplete, not
		// when the coroutine finishes.
		yield return null;
	}

	public void OnButtonClick_Cancel()
	{
		HideScreen();
	}

	public void HideScreen()
	{
		FSEventManager.Instance.SendEvent("Restore Screen Dismissed");
		ResourceLoader.instance.DestroyPopup(gameObject);
	}
}
