/*
 * Drives account flows end to end through a PlayerHost and StartTests script commands:
 * SMS-verified registration, anonymous users, restoring a subscription by phone on a second data
 * folder, and redeeming promo codes. Each test that needs a fresh store makes its own temp data
 * folder. Parse store JSON files under that folder are seeded before the app starts and read back
 * in asserts. SMS codes come from the gateway's outbox file through LastCode, so a code can only
 * be read after the step that requested it has run. State resolves the app state controller
 * through GameInitManager's singleton on every access rather than caching it, so each assert sees
 * the singleton of that moment.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GameState;
using GameState.Internal;
using Newtonsoft.Json.Linq;
using Parse;
using UnityEngine;
using Xunit;

public class AccountsTests
{
	/// <summary>
	/// National number without the country prefix. The username is stored bare, while the user's
	/// Mobile field and the outbox key carry +86, as the registration test asserts.
	/// </summary>
	const string Mobile = "13800138000";
	static AppStateController State { get { return GameInitManager.instance.stateManager.appStateController; } }

	/// <summary>The code in the last SMS the gateway replacement took for the number.</summary>
	static string LastCode(string number)
	{
		// Outbox lines are the number, a tab, then the message. Last picks the newest line for the
		// number, so a re-sent code supersedes an earlier one, and it throws when no SMS went to
		// that number.
		string line = File.ReadAllLines(SmsGateway.Outbox.FilePath).Last(l => l.StartsWith(number + "\t"));
		// The first run of 4 to 6 digits in the message text is taken as the code.
		return Regex.Match(line.Split('\t')[1], @"\d{4,6}").Value;
	}

	/// <summary>From the library: paywall, More Info, REGISTER, the number and its SMS code; the paywall is closed after.</summary>
	static void Register(PlayerHost host)
	{
		// The request and the entry are two separate Run calls because LastCode is evaluated while
		// the second call's arguments are built, which must come after the OTP request has
		// executed and the wait has passed.
		StartTests.Run(host, "tap button_Subscribe", "tap button_MoreInfo", "tap button02", "type mobileNumberInput " + Mobile, "tap button_OTP", "wait 1");
		StartTests.Run(host, "type otpInput " + LastCode("+86" + Mobile), "tap button_SignUp", "wait 1", "tap button_Cancel");
	}

	/// <summary>
	/// Writes the rows as the whole Promocode class file of the Parse store under data, replacing
	/// any file already there. Callers run it before starting the app on that folder.
	/// </summary>
	static void SeedPromocodes(string data, params JObject[] codes)
	{
		Directory.CreateDirectory(data + "/ParseStore");
		File.WriteAllText(data + "/ParseStore/Promocode.json", new JArray(codes).ToString());
	}

	/// <summary>
	/// Builds a Promocode row whose objectId is its code. An unused row holds only the code, a 30d
	/// duration and Used false. A used row also gets the owning mobile, a start 40 days ago and an
	/// end endInDays from now, both as Parse Date objects with round-trip ISO strings. Example:
	/// endInDays -1 puts the end at yesterday, which the used-code test expects to be reported as
	/// expired.
	/// </summary>
	static JObject Code(string code, bool used = false, string mobile = null, int endInDays = 0)
	{
		var row = new JObject { ["objectId"] = code, ["Code"] = code, ["Duration"] = "30d", ["Used"] = used };
		if (used)
		{
			row["Mobile"] = mobile;
			row["SubscriptionStartDate"] = new JObject { ["__type"] = "Date", ["iso"] = DateTime.UtcNow.AddDays(-40).ToString("o") };
			row["SubscriptionEndDate"] = new JObject { ["__type"] = "Date", ["iso"] = DateTime.UtcNow.AddDays(endInDays).ToString("o") };
		}
		return row;
	}

	[Fact]
	public void RegisteringANumberNeedsItsSmsCodeAndMakesTheUserCurrent()
	{
		PlayerHost host = StartTests.NewUserInLibrary();
		// These are the same steps as Register's first call, kept inline so the wrong-input checks
		// below run before any sign-up succeeds.
		StartTests.Run(host, "tap button_Subscribe", "tap button_MoreInfo", "tap button02", "type mobileNumberInput " + Mobile, "tap button_OTP", "wait 1");
		string code = LastCode("+86" + Mobile);
		// The outbox holds the full message, so this checks that the code went out inside the
		// expected wording and not just as bare digits.
		Assert.Contains("您的验证码是" + code, File.ReadAllText(SmsGateway.Outbox.FilePath));

		StartTests.Run(host, "tap button_PrivacyPolicy");
		// The privacy popup is shown by moving it to y 0 and hidden by moving it to y 3000, so its
		// y position is what tells whether it is visible.
		Assert.Equal(0f, GameObject.Find("popup_PrivacyPolicyGO").transform.localPosition.y);
		StartTests.Run(host, "tap button_AcceptPrivacy");
		Assert.Equal(3000f, GameObject.Find("popup_PrivacyPolicyGO").transform.localPosition.y);

		// Each alert is looked for only in the text Logged returns for that step's commands.
		string wrong = SubscriptionsTests.Logged(host, "type otpInput 0000", "tap button_SignUp");
		Assert.Contains("[Alert] " + "TEXT_HEADER_INCORRECT_OTP".Localize(), wrong);
		// With a malformed number, the invalid-number alert appears rather than the wrong-code
		// one.
		string fixedNumber = SubscriptionsTests.Logged(host, "type mobileNumberInput 0000", "tap button_SignUp", "wait 1");
		Assert.Contains("[Alert] " + "TEXT_HEADER_INVALID_MOBILE_NUMBER".Localize(), fixedNumber);
		// A well-formed number other than the one the code was sent to is refused even with the
		// right code, so a code is tied to its number.
		string otherNumber = SubscriptionsTests.Logged(host, "type mobileNumberInput 13900000000", "type otpInput " + code, "tap button_SignUp");
		Assert.Contains("[Alert] " + "TEXT_HEADER_INVALID_MOBILE_NUMBER".Localize(), otherNumber);
		Assert.False(FSUserUtility.IsRegisteredUser(ParseUser.CurrentUser));

		// The code field still holds the correct code typed earlier, so putting the right number
		// back is enough to sign up.
		StartTests.Run(host, "type mobileNumberInput " + Mobile, "tap button_SignUp", "wait 1");
		Assert.Equal(Mobile, ParseUser.CurrentUser.Username);
		Assert.Equal("+86" + Mobile, ParseUser.CurrentUser["Mobile"]);
		// The user row reached the file-backed Parse store on disk.
		Assert.Contains(Mobile, File.ReadAllText(Application.persistentDataPath + "/ParseStore/_User.json"));
		Assert.DoesNotContain("Popup_Login_Signup", PlayerHost.Screen());
	}

	[Fact]
	public void TheChaseGamesStartMakesAnAnonymousUser()
	{
		// Just reaching the library creates the game manager and an anonymous user that is
		// persisted to the store.
		StartTests.NewUserInLibrary();
		Assert.NotNull(MiniGameManager.instance);
		Assert.NotNull(ParseUser.CurrentUser);
		Assert.False(FSUserUtility.IsRegisteredUser(ParseUser.CurrentUser));
		Assert.Contains(ParseUser.CurrentUser.ObjectId, File.ReadAllText(Application.persistentDataPath + "/ParseStore/_User.json"));
	}

	[Fact]
	public void SkippingRegistrationMakesAnotherAnonymousUser()
	{
		PlayerHost host = StartTests.NewUserInLibrary();
		string before = ParseUser.CurrentUser.ObjectId;
		StartTests.Run(host, "tap button_Subscribe", "tap button_MoreInfo", "tap button02");
		// Skip replaces the current anonymous user with a new one, as the changed ObjectId shows.
		UnityEngine.Object.FindObjectOfType<Popup_Login_Signup>().OnButtonClick_Skip();
		StartTests.Run(host, "wait 1");
		Assert.NotEqual(before, ParseUser.CurrentUser.ObjectId);
		Assert.False(FSUserUtility.IsRegisteredUser(ParseUser.CurrentUser));
		Assert.DoesNotContain("Popup_Login_Signup", PlayerHost.Screen());
	}

	[Fact]
	public void ASubscriptionSavedOnARegisteredUserIsRestoredByPhoneOnAnotherDevice()
	{
		string first = SubscriptionsTests.DataWithPlans();
		PlayerHost host = StartTests.NewUserInLibrary(first);
		Register(host);
		SubscriptionsTests.BuyYearPaid(host);
		DateTime end = State.GetSubscriptionEndDate();
		// The end date is saved on the user as a string to the second, so the comparison formats
		// it the same way.
		Assert.Equal(end.ToString("yyyy-MM-dd HH:mm:ss"), ParseUser.CurrentUser["SubscriptionEndDate"]);

		// A second folder stands for another device. Only the user table is copied, so the
		// subscription can come back only through the phone restore.
		string second = Directory.CreateTempSubdirectory("test-").FullName;
		Directory.CreateDirectory(second + "/ParseStore");
		File.Copy(first + "/ParseStore/_User.json", second + "/ParseStore/_User.json");
		host = StartTests.NewUserInLibrary(second);
		StartTests.Run(host, "tap button_Subscribe", "tap button_RestorePurchase", "wait 1");
		// A number with no user row is rejected as soon as a code is requested for it.
		string unknown = SubscriptionsTests.Logged(host, "type input_MobileNumber 13900000001", "tap button_RequestOTP", "wait 1");
		Assert.Contains("TEXT_POPUP_MSG_INVALID_MOBILE_NUMBER".Localize(), unknown);

		StartTests.Run(host, "type input_MobileNumber " + Mobile, "tap button_RequestOTP", "wait 1");
		// LastCode runs while this argument is built, after the preceding Run has requested the
		// code.
		string restored = SubscriptionsTests.Logged(host, "type input_OTP " + LastCode("+86" + Mobile), "tap button_Restore", "wait 1");
		Assert.Equal(Mobile, ParseUser.CurrentUser.Username);
		Assert.Equal(SubscriptionState.Subscribed, State.GetSubscriptionState());
		Assert.Equal(end, State.GetSubscriptionEndDate());
		// The renewal message shows the restored end date as day, month name, year.
		Assert.Contains(string.Format("TEXT_SUBSCRIPTION_STATE_RENEWAL".Localize(), end.ToString("dd MMMM yyyy")), restored);
	}

	[Fact]
	public void APromoCodeIsRedeemedOnceForItsDurationAndClosesThePaywall()
	{
		string data = Directory.CreateTempSubdirectory("test-").FullName;
		// Only WELCOME30 exists, and it is unused; NOSUCHCODE has no row at all.
		SeedPromocodes(data, Code("WELCOME30"));
		PlayerHost host = StartTests.NewUserInLibrary(data);
		StartTests.Run(host, "tap button_Subscribe", "tap button_PromoCode", "type input_MobileNumber " + Mobile);
		string unknown = SubscriptionsTests.Logged(host, "type input_PromoCode NOSUCHCODE", "tap button_Okay", "wait 1");
		Assert.Contains("Your special code is Invalid".Localize(), unknown);

		StartTests.Run(host, "type input_PromoCode WELCOME30", "tap button_Okay", "wait 1");
		Assert.Equal(SubscriptionState.Subscribed, State.GetSubscriptionState());
		// The 30d duration counts from redemption, so the end should be now plus 30 days; one
		// minute of tolerance absorbs the time the test takes.
		Assert.Equal(DateTime.UtcNow.AddDays(30), State.GetSubscriptionEndDate(), TimeSpan.FromMinutes(1));
		string screen = PlayerHost.Screen();
		Assert.DoesNotContain("InappManager", screen);
		Assert.DoesNotContain("Popup_PromoCode_Entry", screen);
		// The row is read back through a Parse query to check that redemption marked it used and
		// bound it to the prefixed number.
		Promocode saved = new ParseQuery<Promocode>().WhereEqualTo("Code", "WELCOME30").FindAsync().Result.Single();
		Assert.True(saved.Used);
		Assert.Equal("+86" + Mobile, saved.Mobile);
	}

	[Fact]
	public void AUsedCodeWorksOnlyForItsOwnNumberUntilItEndsAndIsReReadAtTheStart()
	{
		string data = Directory.CreateTempSubdirectory("test-").FullName;
		// MINE belongs to the test number and ends in 10 days. THEIRS belongs to another number.
		// OLD belongs to the test number but ended yesterday.
		SeedPromocodes(data, Code("MINE", true, "+86" + Mobile, 10), Code("THEIRS", true, "+8613900000000", 10), Code("OLD", true, "+86" + Mobile, -1));
		PlayerHost host = StartTests.NewUserInLibrary(data);
		StartTests.Run(host, "tap button_Subscribe", "tap button_PromoCode", "type input_MobileNumber " + Mobile);
		// Another number's code reads as invalid and the test number's ended code as expired, each
		// checked in its own step's log.
		Assert.Contains("Your special code is Invalid".Localize(), SubscriptionsTests.Logged(host, "type input_PromoCode THEIRS", "tap button_Okay", "wait 1"));
		Assert.Contains("Your special code is Expired".Localize(), SubscriptionsTests.Logged(host, "type input_PromoCode OLD", "tap button_Okay", "wait 1"));
		StartTests.Run(host, "type input_PromoCode MINE", "tap button_Okay", "wait 1");
		Promocode mine = new ParseQuery<Promocode>().WhereEqualTo("Code", "MINE").FindAsync().Result.Single();
		Assert.Equal(SubscriptionState.Subscribed, State.GetSubscriptionState());
		// Redeeming an already-used code of one's own grants its stored end date, not a fresh 30
		// days.
		Assert.Equal(mine.SubscriptionEndDate, State.GetSubscriptionEndDate(), TimeSpan.FromSeconds(1));

		// The stored end moves 30 days later, then the app starts afresh on the same folder.
		// Matching the new date shows the promo end is re-read at start.
		mine.SubscriptionEndDate = mine.SubscriptionEndDate.AddDays(30);
		mine.SaveAsync().Wait();
		StartTests.Run(StartTests.Start(data), "wait 1");
		Assert.Equal(mine.SubscriptionEndDate, State.GetSubscriptionEndDate(), TimeSpan.FromSeconds(1));
	}

	[Fact]
	public void WithoutTheCloudFunctionTheLibraryCarriesOnWithoutGroups()
	{
		string data = Directory.CreateTempSubdirectory("test-").FullName;
		StartTests.NewUserInLibrary(data);
		// A fresh anonymous user is logged in before the app restarts on the same folder.
		ParseAnonymousUtils.LogInAsync().Wait();
		PlayerHost host = StartTests.Start(data);
		// Twelve seconds let the start reach the DistributeUsers call. Its failure is logged, no
		// DISTRIBUTE_USERS preference is stored, the group stays default, and the library still
		// shows Subscribe.
		string log = SubscriptionsTests.Logged(host, "wait 12");
		Assert.Contains("Cloud function DistributeUsers failed", log);
		Assert.False(PlayerPrefs.HasKey(IntroManager.DISTRIBUTE_USERS));
		Assert.Equal("default", State.GetUserGroup());
		Assert.Contains("\"" + "SUBSCRIBE".Localize() + "\"", PlayerHost.Screen());
	}
}
