/*
 * Checks the sharing and growth features through what the player logs and writes: share links for
 * books and invites, the red packet with its stored Parse row, the gift popup driven by a referral
 * file, analytics lines in mixpanel.log, the per-minute time counter, and the push registration
 * condition. Most tests subscribe to the log just before the action and search the captured lines
 * afterwards. Each test starts from a new user already in the library.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Parse;
using UnityEngine;
using Xunit;

/// <summary>Sharing, invites, red packets, gifted books, analytics, time in app and push registration.</summary>
public class SharingTests
{
	/// <summary>The lines logged from now on.</summary>
	static List<string> Logged()
	{
		var lines = new List<string>();
		// Only lines logged after this subscription are captured, so each test calls the helper
		// right before the step it checks.
		Debug.Logged += (type, text) => lines.Add(text);
		return lines;
	}

	[Fact]
	public void ShareOnWeChatWritesTheThumbnailAndSharesTheStoryLink()
	{
		PlayerHost host = StartTests.NewUserInLibrary();
		var stateManager = GameInitManager.instance.stateManager;
		stateManager.HandleEvent(GameState.TriggerEvent.OpenBook, new List<object> { "daddy_and_me", 0, 0, "Chase" });
		stateManager.HandleEvent(GameState.TriggerEvent.EndBook, new List<object> { "daddy_and_me", 0, 0, "Chase" });
		StartTests.Run(host, "tap Book1", "wait 2", "tap button_Read", "wait 1");
		// Five Next taps from the first page reach the END page, where the share button sits.
		for (int i = 0; i < 5; i++) StartTests.Run(host, "tap button_Next", "wait 0.5");
		List<string> log = Logged();
		StartTests.Run(host, "tap button_Share", "wait 0.5", "tap button_WeChatMoments", "wait 1");

		// The thumbnail is written under temp and named after the book code. The logged share line
		// must carry both the story link with that code and the thumbnail's path.
		Assert.True(File.Exists(Application.persistentDataPath + "/temp/daddy_and_me.png"));
		Assert.Contains(log, l => l.StartsWith("[WeChat] share SHARETYPE_LINK to Moments") && l.Contains("link=https://link.example.org/story?bookcode=daddy_and_me")
			&& l.Contains("thumb=" + Application.persistentDataPath + "/temp/daddy_and_me.png"));
		Assert.DoesNotContain("Popup_Share_WeChat", StartTests.Run(host, "screen"));
	}

	[Fact]
	public void TheRedPacketSavesARedPackVIPAndSharesTheInviteLinkWithItsKey()
	{
		PlayerHost host = StartTests.NewUserInLibrary();
		List<string> log = Logged();
		StartTests.Run(host, "tap button_RedPack", "wait 1", "tap button_WeChat", "wait 2");

		// Single both reads the only RedPackVIP row and fails if the tap saved none or more than
		// one. The expected user name falls back to "None" when no user is logged in.
		RedPackVIP row = new ParseQuery<RedPackVIP>().FindAsync().Result.Single();
		Assert.Equal(ParseUser.CurrentUser?.Username ?? "None", row.UserName);
		Assert.Equal(RemoteSettingsHelper.instance.NumberOfInviteTokens, row.NoOfTokens);
		// The link is pulled from the one logged share line. Its ID query value must equal the
		// row's VIPKey, which ties the shared link to the stored row.
		string link = log.Select(l => Regex.Match(l, @"^\[WeChat\] share .* link=(\S+)")).Single(m => m.Success).Groups[1].Value;
		Assert.Equal(row.VIPKey, HttpUtility.ParseQueryString(new System.Uri(link).Query)["ID"]);
		Assert.EndsWith("&mode=live", link);
		Assert.DoesNotContain("Popup_RedPacket", StartTests.Run(host, "screen"));
	}

	[Fact]
	public void InvitingAFriendSharesTheInviteLinkAndSaysInvitationSentOnce()
	{
		PlayerHost host = StartTests.NewUserInLibrary();
		List<string> log = Logged();
		GameSupportManagers.instance.introManager.OnButtonClick_Invite();
		StartTests.Run(host, "wait 1");
		Assert.Contains(log, l => l.StartsWith("[Share] text=") && l.Contains("link=https://link.example.org/invite?"));
		Assert.Contains("Popup_InvitationSent", StartTests.Run(host, "screen"));

		// A second invite must not stack another popup: exactly one ModalPanel named with the
		// InvitationSent prefix may exist.
		GameSupportManagers.instance.introManager.OnButtonClick_Invite();
		StartTests.Run(host, "wait 1");
		Assert.Single(Object.FindObjectsOfType<ModalPanel>(), p => p.name.StartsWith("Popup_InvitationSent"));
	}

	[Fact]
	public void ShareBookSharesTheStoryLink()
	{
		PlayerHost host = StartTests.NewUserInLibrary();
		List<string> log = Logged();
		// A blank 1024x768 texture stands in for the page image. The log and the file are checked
		// with no wait, so the share must happen within this call.
		ShareBook.Initialise_ShareBook(AppUtils.GetMBook("mommy_and_i"), new Texture2D(1024, 768));
		Assert.Contains(log, l => l.StartsWith("[Share] text=") && l.Contains("link=https://link.example.org/story?bookcode=mommy_and_i"));
		Assert.True(File.Exists(Application.persistentDataPath + "/temp/mommy_and_i.png"));
	}

	[Fact]
	public void AGiftShowsOnceAndTheGiftedBookJoinsTheFreeBooks()
	{
		string data = Directory.CreateTempSubdirectory("test-").FullName;
		// The referral file is written before the first start. It marks the user as a receiver
		// with at_the_store unlocked, so that book counts as free.
		File.WriteAllText(data + "/branch_referral.json", "{ \"isReceiver\": true, \"unlockedBooks\": [ \"at_the_store\" ] }");
		PlayerHost host = StartTests.NewUserInLibrary(data);
		Assert.Contains("Popup_BookGifted", StartTests.Run(host, "screen"));
		Assert.True(GameInitManager.instance.stateManager.appStateController.IsFreeBook("at_the_store"));
		Assert.DoesNotContain("Popup_BookGifted", StartTests.Run(host, "tap Popup_BookGifted(Clone)/button_Close", "wait 1", "screen"));
		Assert.Contains("Popup_BookDetails(Clone)", StartTests.Run(host, "tap Book3", "wait 2", "screen"));

		host = StartTests.Start(data);
		// The restart on the same folder goes through Skip and a four-second wait, and the gift
		// popup must not return.
		Assert.DoesNotContain("Popup_BookGifted", StartTests.Run(host, "wait 1", "tap button_Skip", "wait 4", "screen"));
	}

	[Fact]
	public void TappingABookLogsBookSelectedWithItsCode()
	{
		PlayerHost host = StartTests.NewUserInLibrary();
		StartTests.Run(host, "tap Book1", "wait 1");
		// Analytics calls are appended as lines to mixpanel.log in the data folder. The match
		// fixes the key order (bookName, then source) and the book code as the first value.
		Assert.Contains(File.ReadAllLines(Application.persistentDataPath + "/mixpanel.log"),
			l => l.Contains("track Book Selected keys=[\"bookName\",\"source\"] values=[\"daddy_and_me\""));
	}

	[Fact]
	public void EachMinuteInTheAppIsCountedAndSentInTheProfile()
	{
		PlayerHost host = StartTests.NewUserInLibrary();
		int before = PlayerPrefs.GetInt(Referral.APP_CUMULATIVE_TIME, 0);
		// The timer handler is called directly with null sender and arguments, and it adds one
		// minute. For example, a count of 0 becomes 1.
		Referral.instance.MyTimeEvent(null, null);
		StartTests.Run(host, "wait 0.1");
		Assert.Equal(before + 1, PlayerPrefs.GetInt(Referral.APP_CUMULATIVE_TIME));
		FSEventManager.Instance.SendEvent("Minute Counted", null);
		// After Minute Counted is sent, the last profile line must name total_time_in_app and
		// carry the new count between commas.
		Assert.Contains("\"total_time_in_app\"", File.ReadLines(Application.persistentDataPath + "/mixpanel.log").Last(l => l.Contains(" profile ")));
		Assert.Contains("," + (before + 1) + ",", File.ReadLines(Application.persistentDataPath + "/mixpanel.log").Last(l => l.Contains(" profile ")));
	}

	[Fact]
	public void PushRegistrationIsAskedOnceABookIsDone()
	{
		PlayerHost host = StartTests.NewUserInLibrary();
		List<string> log = Logged();
		GameSupportManagers.instance.introManager.RegisterForPushNotification();
		// Before any book is done, the call logs nothing about push. Setting the user state to
		// OneBookDone is what lets the second call request registration.
		Assert.DoesNotContain(log, l => l.Contains("Push notifications"));
		GameInitManager.instance.stateManager.appStateController.SetStateForUserState("OneBookDone");
		GameSupportManagers.instance.introManager.RegisterForPushNotification();
		Assert.Contains(log, l => l.Contains("Push notifications: registration requested"));
	}
}
