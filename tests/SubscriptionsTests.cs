/*
 * Covers the paywall and purchase flow end to end. Plans are seeded as JSON rows in the local
 * Parse store folder. Purchases are made paid or unpaid through static test switches on the WeChat
 * Pay and Unity Purchasing modules. Outcomes are checked through logged lines, the screen, and the
 * subscription state and dates. Some tests restart on the same folder, including as an iPhone
 * player for the Apple store path. One test builds a zipped paywall bundle, served by file URL,
 * and follows it across two starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using GameState;
using GameState.Internal;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class SubscriptionsTests
{
	/// <summary>
	/// A property rather than a field, so each use reads the controller of whichever player is
	/// current at that moment.
	/// </summary>
	static AppStateController State { get { return GameInitManager.instance.stateManager.appStateController; } }

	/// <summary>A data folder (new when not given) whose Parse store holds the plans of the groups "default" and "other".</summary>
	public static string DataWithPlans(string data = null)
	{
		// Four rows are written: three plans for the group "default" and one monthly plan for
		// "other". objectId joins id and group so the two monthly rows stay distinct.
		data = data ?? Directory.CreateTempSubdirectory("test-").FullName;
		Directory.CreateDirectory(data + "/ParseStore");
		var plans = new JArray();
		foreach (var (id, period, price, group) in new[] { ("autorenewable_onemonth", "1m", "30 RMB", "default"), ("autorenewable_sixmonth", "6m", "150 RMB", "default"),
			("autorenewable_oneyear", "1y", "240 RMB", "default"), ("autorenewable_onemonth", "1m", "99 RMB", "other") })
			plans.Add(new JObject { ["objectId"] = id + group, ["UserGroup"] = group, ["ID"] = id, ["StoreSpecificID"] = id, ["ProductType"] = "subscription",
				["SubscriptionPeriod"] = period, ["Details"] = id, ["Price"] = price });
		File.WriteAllText(data + "/ParseStore/SubscriptionDetailsAndroid.json", plans.ToString());
		return data;
	}

	/// <summary>Runs commands and returns what was logged meanwhile.</summary>
	public static string Logged(PlayerHost host, params string[] commands)
	{
		var log = new List<string>();
		// The handler is kept in a variable so the same delegate can be removed. The finally block
		// removes it even if a command throws.
		Action<LogType, string> keep = (t, m) => log.Add(m);
		Debug.Logged += keep;
		try { StartTests.Run(host, commands); }
		finally { Debug.Logged -= keep; }
		return string.Join("\n", log);
	}

	/// <summary>The library user buys the yearly plan with WeChat Pay set to paid (by this test code only).</summary>
	public static string BuyYearPaid(PlayerHost host)
	{
		// The finally block puts the switch back to false, so later purchases stay unpaid unless a
		// test sets it again.
		AndroidPlugins.WechatPaymentUtils.TestPaid = true;
		try { return Logged(host, "tap button_Subscribe", "tap button_BuySubscription_Yearly", "wait 1"); }
		finally { AndroidPlugins.WechatPaymentUtils.TestPaid = false; }
	}

	[Fact]
	public void ThePaywallShowsTheGroupsPlansAndClosingRestoresTheLibrary()
	{
		PlayerHost host = StartTests.NewUserInLibrary(DataWithPlans());
		string paywall = StartTests.Run(host, "tap button_Subscribe", "wait 1", "screen");
		Assert.Contains("InappManager", paywall);
		Assert.Contains("\"240 RMB\"", paywall);
		// "360 RMB" appears in no row. It equals twelve times the 30 RMB monthly price, and the
		// paywall must show it. The "other" group's 99 RMB must not appear.
		Assert.Contains("\"360 RMB\"", paywall);
		Assert.DoesNotContain("99 RMB", paywall);
		Assert.DoesNotContain("button_PurchaseTrial", paywall);
		Assert.Contains(string.Format("TEXT_SUBSCRIPTION_RENEWAL_REQUEST".Localize(), 7), paywall);
		Assert.False(BookShelfScreenManager.instance.CanNavigate);

		string library = StartTests.Run(host, "tap button_Cancel", "wait 1", "screen");
		Assert.DoesNotContain("InappManager", library);
		Assert.Contains("\"" + "SUBSCRIBE".Localize() + "\"", library);
		Assert.True(BookShelfScreenManager.instance.CanNavigate);
	}

	[Fact]
	public void PlansPublishedAfterTheStartAreFetchedOnTapAndAnUnpaidPurchaseFails()
	{
		PlayerHost host = StartTests.NewUserInLibrary();
		// The plans are written only after the player has started, into its own data folder. The
		// tap must fetch them, place a WeChat Pay order with total_fee 30, and fail because
		// payment is off. The state and end date stay unchanged.
		DataWithPlans(Application.persistentDataPath);
		DateTime end = State.GetSubscriptionEndDate();
		string log = Logged(host, "tap button_Subscribe", "tap button_BuySubscription_Monthly", "wait 1");
		Assert.Contains("PurchaseProduct product not found", log);
		Assert.Contains("[WeChatPay] order {\"total_fee\":30,", log);
		Assert.Contains("[Alert] " + "TEXT_HEADER_PURCHASE_ERROR".Localize() + ": " + "TEXT_POPUP_MSG_PURCHASE_FAILED".Localize(), log);
		Assert.Equal(SubscriptionState.Trial, State.GetSubscriptionState());
		Assert.Equal(end, State.GetSubscriptionEndDate());
	}

	[Fact]
	public void APaidPurchaseExtendsTheEndDateAndAsksAnUnregisteredUserToRegister()
	{
		PlayerHost host = StartTests.NewUserInLibrary(DataWithPlans());
		DateTime trialEnd = State.GetSubscriptionEndDate();
		BuyYearPaid(host);
		Assert.Equal(SubscriptionState.Subscribed, State.GetSubscriptionState());
		// The year is added to the trial's end, not to now. A trial ending in 7 days therefore
		// moves to one year and 7 days out, with 5 seconds of tolerance.
		Assert.Equal(trialEnd.AddYears(1), State.GetSubscriptionEndDate(), TimeSpan.FromSeconds(5));
		Assert.Contains("Popup_Login_Signup", PlayerHost.Screen());
	}

	[Fact]
	public void OnTheAppleStoreAnUnpaidPurchaseIsDeclined()
	{
		string data = DataWithPlans();
		StartTests.NewUserInLibrary(data);
		// A second player on the same data as an iPhone player. An unpaid purchase there fails
		// with the payment-failed message, not the purchase-failed one seen on Android.
		var host = new PlayerHost(data, RuntimePlatform.IPhonePlayer);
		string log = Logged(host, "wait 12", "tap button_Subscribe", "tap button_BuySubscription_Monthly", "wait 1");
		Assert.Contains("IAP OnPurchaseFailed", log);
		Assert.Contains("[Alert] " + "TEXT_HEADER_PURCHASE_ERROR".Localize() + ": " + "TEXT_POPUP_MSG_PAYMENT_FAILED".Localize(), log);
		Assert.Equal(SubscriptionState.Trial, State.GetSubscriptionState());
	}

	[Fact]
	public void APaidAppleReceiptThatCannotBeVerifiedIsRefused()
	{
		string data = DataWithPlans();
		StartTests.NewUserInLibrary(data);
		var host = new PlayerHost(data, RuntimePlatform.IPhonePlayer);
		// The delegate makes the store report every product as paid. The receipt cannot be
		// verified, so OnPurchased is followed by a refusal, and the state stays Trial.
		StandardPurchasingModule.TestPaid = p => true;
		string log;
		try { log = Logged(host, "wait 12", "tap button_Subscribe", "tap button_BuySubscription_Yearly", "wait 1"); }
		finally { StandardPurchasingModule.TestPaid = null; }
		Assert.Contains("IAP OnPurchased", log);
		Assert.Contains("Invalid product receipt", log);
		Assert.Contains("[Alert] " + "TEXT_HEADER_PURCHASE_ERROR".Localize() + ": " + "TEXT_POPUP_MSG_PURCHASE_FAILED".Localize(), log);
		Assert.Equal(SubscriptionState.Trial, State.GetSubscriptionState());
	}

	[Fact]
	public void APreviewOpensEveryBookUntilItEndsThenTheTrialIsBack()
	{
		string data = DataWithPlans();
		// The remote setting is written before the first start. The trial purchase then gives
		// Preview, ending 14 days after the original trial start.
		File.WriteAllText(data + "/remotesettings.json", "{\"EnablePreview\": true}");
		PlayerHost host = StartTests.NewUserInLibrary(data);
		DateTime start = State.GetSubscriptionStartDate();
		Assert.Contains("Popup_BookDetails_Subscribe", StartTests.Run(host, "tap Book3", "wait 1", "screen"));

		StartTests.Run(host, "tap button_Subscribe", "wait 1", "tap button_PurchaseTrial", "wait 1");
		Assert.Equal(SubscriptionState.Preview, State.GetSubscriptionState());
		Assert.Equal(start.AddDays(14), State.GetSubscriptionEndDate());
		Assert.Contains("Popup_BookDetails(Clone)", StartTests.Run(host, "tap Book3", "wait 1", "screen"));

		// With the end date moved a minute into the past, the update drops Preview back to Trial.
		// at_the_store closes, and the preview is not offered again.
		State.SetSubscriptionEndDate(DateTime.UtcNow.AddMinutes(-1), true);
		State.UpdateSubscriptionStateIfNeed();
		Assert.Equal(SubscriptionState.Trial, State.GetSubscriptionState());
		Assert.False(State.HasValidSubscription("at_the_store"));
		Assert.False(State.ShowAppPreview());
	}

	[Fact]
	public void ASubscriptionPastItsEndDateExpiresOnTheNextStart()
	{
		string data = DataWithPlans();
		BuyYearPaid(StartTests.NewUserInLibrary(data));
		// The end date is set a day in the past after a paid yearly purchase. The next start must
		// mark it Expired, show SUBSCRIBE again, and show the subscribe popup for Book3 while the
		// free book still opens.
		State.SetSubscriptionEndDate(DateTime.UtcNow.AddDays(-1), true);

		PlayerHost host = StartTests.Start(data);
		string library = StartTests.Run(host, "wait 12", "screen");
		Assert.Equal(SubscriptionState.Expired, State.GetSubscriptionState());
		Assert.Contains("\"" + "SUBSCRIBE".Localize() + "\"", library);
		Assert.True(State.HasValidSubscription("daddy_and_me"));
		Assert.Contains("Popup_BookDetails_Subscribe", StartTests.Run(host, "tap Book3", "wait 1", "screen"));
	}

	[Fact]
	public void TheStatusBoardOfASubscribedUserOpensTheSubscriptionManager()
	{
		PlayerHost host = StartTests.NewUserInLibrary(DataWithPlans());
		BuyYearPaid(host);
		Assert.Contains("\"" + "MANAGE SUBSCRIPTION".Localize() + "\"", PlayerHost.Screen());

		string manager = StartTests.Run(host, "tap subscriptionStatusBoard/button_Subscribe", "screen");
		// The end date is formatted as day, full month name and year, as it appears in the renewal
		// text. The three buttons log a store URL and a mail URL, and Close hides the manager and
		// restores navigation.
		string endDate = State.GetSubscriptionEndDate().ToString("dd MMMM yyyy");
		Assert.Contains(string.Format("TEXT_SUBSCRIPTION_STATE_RENEWAL".Localize(), endDate), manager);
		string log = Logged(host, "tap button_GoToAppStore", "tap button_ContactUs", "tap button_Close");
		Assert.Contains("[OpenURL] https://play.google.com/store/apps/details?id=", log);
		Assert.Contains("[OpenURL] mailto:support@storyapp.example?subject=", log);
		Assert.DoesNotContain("SubscriptionManager", PlayerHost.Screen());
		Assert.True(BookShelfScreenManager.instance.CanNavigate);
	}

	[Fact]
	public void ANewerPaywallBundleIsDownloadedCheckedAndInstalledOnTheNextStart()
	{
		string data = Directory.CreateTempSubdirectory("test-").FullName;
		StartTests.NewUserInLibrary(data);
		File.WriteAllText(Path.Combine(data, "remotesettings.json"), "{\"SubscriptionKeyName\": \"spring\"}");

		// The bundle folder holds InappManager.json, which describes the popup with a new button.
		// The folder is zipped, and the zip file then replaces the folder under the same name.
		// That file becomes the entry "subscription" inside subscription.zip, so the upload is a
		// zip inside a zip.
		string bundle = Path.Combine(data, "bundle"), upload = Path.Combine(data, "ParseStore", "files", "subscription.zip");
		Directory.CreateDirectory(bundle);
		Directory.CreateDirectory(Path.GetDirectoryName(upload));
		File.WriteAllText(Path.Combine(bundle, "InappManager.json"), "{\"components\": [\"UI_Popup_Inapp\"], \"children\": [{\"name\": \"button_NewOffer\", \"components\": [\"Button\"]}]}");
		ZipFile.CreateFromDirectory(bundle, bundle + ".zip");
		Directory.Delete(bundle, true);
		File.Move(bundle + ".zip", bundle);
		using (var zip = ZipFile.Open(upload, ZipArchiveMode.Create))
			zip.CreateEntryFromFile(bundle, "subscription");
		// The row's checksum is the MD5 of the upload. Its AppAsset URL is the upload's file URI,
		// and "spring" matches the key named in the remote settings.
		var row = new JObject { ["objectId"] = "a1", ["FeatureName"] = "Subscription", ["KeyName"] = "spring", ["BundleName"] = "subscription",
			["SupportedVersions"] = new JArray("all"), ["Checksum"] = FileUtils.checkMD5(upload),
			["AppAsset"] = new JObject { ["__type"] = "File", ["name"] = "subscription.zip", ["url"] = new Uri(upload).AbsoluteUri } };
		File.WriteAllText(Path.Combine(data, "ParseStore", "AppAssetsAndroid.json"), new JArray(row).ToString());

		// The first start only downloads the bundle into temp_appassets and keeps the key
		// "default". The second start installs it, switches the key to "spring", and the paywall
		// shows button_NewOffer.
		StartTests.Run(StartTests.Start(data), "wait 2");
		Assert.True(File.Exists(Path.Combine(data, "temp_appassets", "subscription")));
		Assert.Equal("default", State.GetAppAssetsKeyName("Subscription"));

		PlayerHost host = StartTests.Start(data);
		StartTests.Run(host, "wait 12");
		Assert.Equal("spring", State.GetAppAssetsKeyName("Subscription"));
		Assert.Contains("button_NewOffer", StartTests.Run(host, "tap button_Subscribe", "screen"));
	}

	[Fact]
	public void TrialDatesAndPurchaseAndPromoDatesOnlyExtend()
	{
		StartTests.Run(StartTests.Start(), "wait 1");
		// The trial starts at the present time (within a minute) and ends exactly 7 days later.
		DateTime start = State.GetSubscriptionStartDate(), end = State.GetSubscriptionEndDate();
		Assert.Equal(DateTime.UtcNow, start, TimeSpan.FromMinutes(1));
		Assert.Equal(start.AddDays(7), end);

		var plan = new IAPDetails { SubscriptionPeriod = "6m" };
		// A six-month plan counts from the given end when that end is still ahead. When the end is
		// a year in the past, it counts six months from now instead.
		Assert.Equal(end.AddMonths(6), plan.GetDurationDate(end));
		Assert.Equal(DateTime.UtcNow.AddMonths(6), plan.GetDurationDate(end.AddYears(-1)), TimeSpan.FromMinutes(1));

		// A promo ending a day before the current end changes nothing. One ending 30 days later
		// makes the state Subscribed.
		State.SetSubscriptionDateFromPromocode(new Promocode { Code = "EARLY", SubscriptionStartDate = start, SubscriptionEndDate = end.AddDays(-1) });
		Assert.Equal(SubscriptionState.Trial, State.GetSubscriptionState());
		Assert.Equal(end, State.GetSubscriptionEndDate());
		State.SetSubscriptionDateFromPromocode(new Promocode { Code = "LATE", SubscriptionStartDate = start, SubscriptionEndDate = end.AddDays(30) });
		Assert.Equal(SubscriptionState.Subscribed, State.GetSubscriptionState());

		// A receipt whose start and end both lie in the past leaves the state Expired.
		State.SetSubscriptionDateFromReceipt(start.AddYears(-1), start.AddDays(-1));
		Assert.Equal(SubscriptionState.Expired, State.GetSubscriptionState());
	}
}
