/*
 * Makes the Parse user the game saves its state to. A registered user is named by the mobile number
 * and signs up with the shared password (the OTP sent to the number is what proves it); signing up a
 * number that already has an account logs that account in instead. Either way the user becomes
 * ParseUser.CurrentUser and the game state's online user.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;
using UnityEngine;

public class Login_Signup_Manager
{
	public static readonly Login_Signup_Manager instance = new Login_Signup_Manager();

	public const string USER_PASSWORD = "mobile-otp-user";

	/// <summary>No store-review account is kept: the empty id and code never match what a user can submit.</summary>
	public const string APPLE_DUMMY_ID = "";
	public const string APPLE_DUMMY_OTP = "";

	/// <summary>
	/// Signs up a user with the fields of userInfo (username, password, Mobile). An existing username
	/// is logged in with the given password, unless mustBeNew. onComplete (may be null) gets the error
	/// message and no user, or no message and the current user.
	/// </summary>
	public IEnumerator CreateAndSaveUser_Async(IDictionary<string, object> userInfo, Action<string, ParseUser> onComplete, bool mustBeNew)
	{
		ParseUser user = new ParseUser();
		foreach (KeyValuePair<string, object> field in userInfo)
		{
			user[field.Key] = field.Value;
		}
		Task signUp = user.SignUpAsync();
		yield return new WaitUntil(() => signUp.IsCompleted);

		Exception error = signUp.Exception;
		ParseException parseError = error == null ? null : error.GetBaseException() as ParseException;
		if (!mustBeNew && parseError != null && parseError.Code == ParseException.ErrorCode.UsernameTaken)
		{
			object password;
			userInfo.TryGetValue("password", out password);
			Task<ParseUser> logIn = ParseUser.LogInAsync(user.Username, password as string);
			yield return new WaitUntil(() => logIn.IsCompleted);
			error = logIn.Exception;
		}

		if (error != null)
		{
			string message = error.GetBaseException().Message;
			DebugExtension.LogError("CreateAndSaveUser_Async: " + message);
			if (onComplete != null)
				onComplete(message, null);
			yield break;
		}

		UseCurrentUser();
		if (onComplete != null)
			onComplete(null, ParseUser.CurrentUser);
	}

	/// <summary>Logs in a new anonymous user, so the game has an online user before registration.</summary>
	public IEnumerator CreateAndSaveAnonymousUser_Async()
	{
		Task<ParseUser> logIn = ParseAnonymousUtils.LogInAsync();
		yield return new WaitUntil(() => logIn.IsCompleted);

		if (logIn.Exception != null)
		{
			DebugExtension.LogError("CreateAndSaveAnonymousUser_Async: " + logIn.Exception.GetBaseException().Message);
			yield break;
		}
		UseCurrentUser();
	}

	private void UseCurrentUser()
	{
		if (GameInitManager.instance != null)
		{
			GameInitManager.instance.stateManager.appStateController.SetParseCurrentUser(ParseUser.CurrentUser);
		}
	}
}
