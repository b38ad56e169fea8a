/*
 * Exercises settings persistence, the hidden developer panel and its password gate, the web view
 * popup, modal and loading popups, screen fades, and the upgrade of saved state from older app
 * versions. Several tests start a player on a fresh temp folder and then start a second player on
 * the same folder, to check what survived the restart. Static values a test changes, such as the
 * speech checker's threshold, are put back in a finally block, because later tests in the same
 * process read them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Settings, the hidden developer panel, the web view, dialogs and the app upgrade.</summary>
public class SettingsTests
{
	/// <summary>
	/// Each call makes a new, uniquely named folder under the system temp directory, so tests never
	/// share data unless they pass a folder on.
	/// </summary>
	static string NewData() { return Directory.CreateTempSubdirectory("test-").FullName; }

	/// <summary>
	/// Five taps on the special button show the password gate. The given password is typed and
	/// submitted, and the screen dump taken after Enter is returned.
	/// </summary>
	static string OpenPanel(PlayerHost host, string password)
	{
		StartTests.Run(host, "tap UIButton_Special", "tap UIButton_Special", "tap UIButton_Special", "tap UIButton_Special", "tap UIButton_Special");
		return StartTests.Run(host, "type inputField_Password " + password, "tap PasswordGate/button_Enter", "screen");
	}

	[Fact]
	public void SettingsAreKeptAcrossAStartAndReadByTheSpeechCheckerAndWordLists()
	{
		string data = NewData();
		// The first player gets one second to load before its settings are changed and saved. The
		// second Start on the same folder must read them back.
		StartTests.Run(StartTests.Start(data), "wait 1");
		Settings.instance.targetLanguage = Language.Spanish;
		Settings.instance.BigWinThreshold = 0.8f;
		Settings.instance.PlayUserAudio = true;
		Settings.instance.SaveSettings();

		StartTests.Run(StartTests.Start(data), "wait 1");
		Assert.Equal(Language.Spanish, Settings.instance.targetLanguage);
		Assert.True(Settings.instance.PlayUserAudio);
		Assert.Equal("wordlist_es.json", Settings.GetWordList());
		try
		{
			// The assertion expects that constructing a SpeechChecker sets the static Threshold
			// from BigWinThreshold (0.8 here). The finally block restores 0.6 for the tests that
			// score speech afterwards.
			new SpeechRecognition.SpeechChecker();
			Assert.Equal(0.8f, SpeechRecognition.SpeechChecker.Threshold);
		}
		finally { SpeechRecognition.SpeechChecker.Threshold = 0.6f; }
	}

	[Fact]
	public void TheHiddenPanelOpensOnFiveTapsAndTheRightPasswordAndItsChoicesAreKept()
	{
		string data = NewData();
		PlayerHost host = StartTests.NewUserInLibrary(data);
		Assert.DoesNotContain("inputField_Password", PlayerHost.Screen());

		// A wrong password shows an error and no panel, and it leaves the gate open. That is why
		// the next line can type again without repeating the five taps.
		string wrong = OpenPanel(host, "abcd");
		Assert.Contains("Wrong Password...", wrong);
		Assert.DoesNotContain("TargetLanguage", wrong);
		StartTests.Run(host, "type inputField_Password ccew", "tap PasswordGate/button_Enter");
		string panel = PlayerHost.Screen();
		Assert.Contains("TargetLanguage", panel);
		Assert.DoesNotContain("inputField_Password", panel);
		// Each of the four choices made here is checked after the restart below: Spanish as the
		// language, a 0.7 small-win threshold, debug mode on, and the pre-story intro off.
		StartTests.Run(host, "tap TargetLanguage/Spanish", "type SmallWinThreshold 0.7", "tap DebugMode/On", "tap ShowPreStoryIntro/Off", "tap HiddenSettings/button_Close");
		Assert.DoesNotContain("TargetLanguage", PlayerHost.Screen());

		// The new player on the same folder shows whether the panel's choices were saved.
		host = StartTests.Start(data);
		string library = StartTests.Run(host, "wait 3", "screen");
		// no pre-story intro: the library opens at once with its arrows, and a cover opens its book
		Assert.DoesNotContain("IntroCutScene", library);
		Assert.Contains("button_Nav_Right", library);
		Assert.Contains("Popup_BookDetails", StartTests.Run(host, "tap Book1", "wait 2", "screen"));
		Assert.Equal(Language.Spanish, Settings.instance.targetLanguage);
		Assert.Equal(0.7f, Settings.instance.SmallWinThreshold);
		Assert.True(Settings.instance.DebugModeEnabled);
		// the debug switch reaches the subscription check, which does not open a book that is not free
		Assert.False(GameInitManager.instance.stateManager.appStateController.HasValidSubscription("at_the_store"));
		Assert.True(GameInitManager.instance.stateManager.appStateController.HasValidSubscription("daddy_and_me"));
	}

	[Fact]
	public void AnEightSecondHoldOpensThePasswordGate()
	{
		PlayerHost host = StartTests.Start();
		StartTests.Run(host, "wait 1");
		var button = HiddenSettingsHandler.instance.hiddenSettingsButton;
		// The hold is started by calling OnPointerDown directly with a blank event, and no
		// pointer-up is ever sent. The gate therefore depends only on elapsed time: it is still
		// hidden after 7 seconds and shows after 8.1.
		button.OnPointerDown(new UnityEngine.EventSystems.PointerEventData());
		StartTests.Run(host, "wait 7");
		Assert.DoesNotContain("inputField_Password", PlayerHost.Screen());
		StartTests.Run(host, "wait 1.1");
		Assert.Contains("inputField_Password", PlayerHost.Screen());
	}

	[Fact]
	public void ThePanelOpensAUrlInTheWebViewWithItsPaddingAndCloseShutsIt()
	{
		PlayerHost host = StartTests.Start();
		StartTests.Run(host, "wait 1");
		// Opens the panel directly, skipping the taps and the password.
		HiddenSettingsHandler.instance.ShowHiddenSettings();
		// The typed URL and the top padding of 40 must reach the UniWebView's url and insets.top.
		// Opening the web view also hides the panel.
		StartTests.Run(host, "type WebView/Url https://example.com/help", "type WebView/PaddingTop 40", "tap button_OpenWebView");

		UniWebView web = Object.FindObjectOfType<UniWebView>();
		Assert.Equal("https://example.com/help", web.url);
		Assert.Equal(40, web.insets.top);
		Assert.DoesNotContain("TargetLanguage", PlayerHost.Screen());
		StartTests.Run(host, "tap Popup_WebView(Clone)/button_Close");
		Assert.DoesNotContain("Popup_WebView", PlayerHost.Screen());
	}

	[Fact]
	public void AModalPanelShowsThreeButtonsEachRunningItsActionAndClosing()
	{
		PlayerHost host = StartTests.Start();
		StartTests.Run(host, "wait 1");
		var ran = new List<string>();
		// The third button has no action, but its title must still show. Only the second button is
		// tapped.
		ModalPanelDetails details = new ModalPanelDetails { question = "Really?" };
		details.button1Details = new EventButtonDetails { buttonTitle = "Yes", action = () => ran.Add("yes") };
		details.button2Details = new EventButtonDetails { buttonTitle = "No", action = () => ran.Add("no") };
		details.button3Details = new EventButtonDetails { buttonTitle = "Later" };
		ResourceLoader.instance.CreateModalPopup().GetComponent<ModalPanel>().SetUIAndShow(details, ScreenManager.instance.transform);
		string screen = StartTests.Run(host, "wait 0.1", "screen");
		Assert.Contains("\"Really?\"", screen);
		Assert.Contains("\"Later\"", screen);

		// button02 is the second button. Tapping it runs only its own action, so the list holds
		// just "no", and the panel closes.
		StartTests.Run(host, "tap button02");
		Assert.Equal(new[] { "no" }, ran);
		Assert.DoesNotContain("Really?", PlayerHost.Screen());
	}

	[Fact]
	public void TheLoadingPopupAndTheFadesShowAndGo()
	{
		PlayerHost host = StartTests.Start();
		StartTests.Run(host, "wait 1");
		// The popup is looked up with no wait in between, so it must exist as soon as
		// ShowLoadingPopup returns. Its removal is checked 0.1 seconds after HideLoadingPopup.
		ScreenManager.instance.ShowLoadingPopup();
		Assert.NotNull(GameObject.Find("PopUp_Loading(Clone)"));
		ScreenManager.instance.HideLoadingPopup();
		StartTests.Run(host, "wait 0.1");
		Assert.Null(GameObject.Find("PopUp_Loading(Clone)"));

		Image fade = ScreenManager.instance.transform.Find("image_Fade").GetComponent<Image>();
		// A 0.5-second fade is started. At 0.25 seconds the alpha must lie strictly between 0.1
		// and 0.9, and after 0.75 seconds in total it must be exactly 1.
		ScreenManager.instance.StartCoroutine(ScreenManager.instance.FadeInToBlack_Async(0.5f));
		StartTests.Run(host, "wait 0.25");
		Assert.InRange(fade.color.a, 0.1f, 0.9f);
		StartTests.Run(host, "wait 0.5");
		Assert.Equal(1f, fade.color.a);
	}

	[Fact]
	public void AStartOnAStateOfAnOlderVersionUpgradesItKeepingBooksAndState()
	{
		string data = NewData();
		StartTests.NewUserInLibrary(data);
		PlayerPrefs.DeleteKey(Settings.APP_VERSION);  // 1.0 saved no version, only the age
		// The state file is stored encoded. It is decoded with ReadContent(..., true), edited as
		// JSON, and written back encoded with WriteContent(..., true).
		string statePath = data + "/gamestate.json";
		JObject state = JObject.Parse(FileUtils.ReadContent(statePath, true));
		state["booksRead"] = new JObject { ["daddy_and_me"] = 2 };
		state["numStories"] = 3;
		state["oldKey"] = "gone";
		foreach (string key in new[] { "Promocode", "SubscriptionConfig", "SubscriptionState", "SubscriptionStartDate", "SubscriptionEndDate", "UseServerDate", "UsedPreview" })
			state.Remove(key);  // added by later versions
		FileUtils.WriteContent(state.ToString(), statePath, true);

		// The next start must detect the upgrade, record version 2.5, and still reach the library
		// with its covers.
		PlayerHost host = StartTests.Start(data);
		string screen = StartTests.Run(host, "wait 2", "screen");
		Assert.True(UpgradeHandler.instance.isUpgrade);
		Assert.Equal("2.5", PlayerPrefs.GetString(Settings.APP_VERSION));
		Assert.Contains("<at_the_store_meta/cover>", screen);
		state = JObject.Parse(FileUtils.ReadContent(statePath, true));
		// The old number form, daddy_and_me = 2, comes back as an object whose count is 2.
		// numStories keeps 3, oldKey is dropped, and each removed key returns with a default
		// value.
		Assert.Equal(2, (int)state["booksRead"]["daddy_and_me"]["count"]);
		Assert.Equal(3, (int)state["numStories"]);
		Assert.Null(state["oldKey"]);
		Assert.False((bool)state["UsedPreview"]);
		Assert.Equal("", (string)state["Promocode"]);
		Assert.Equal("Trial", (string)state["SubscriptionState"]);
		Assert.NotEqual("", (string)state["SubscriptionEndDate"]);
		Assert.Equal(5, (int)state["age"]);
		Assert.True(File.Exists(data + "/similarity.csv"));
		Assert.True(File.Exists(data + "/appassets/features"));

		// A saved version of 2.4.1, which is below 2.5, still ends at 2.5 with the library shown
		// after the next start.
		PlayerPrefs.SetString(Settings.APP_VERSION, "2.4.1");  // a release the upgrade does not list
		screen = StartTests.Run(StartTests.Start(data), "wait 2", "screen");
		Assert.Equal("2.5", PlayerPrefs.GetString(Settings.APP_VERSION));
		Assert.Contains("<at_the_store_meta/cover>", screen);
	}

	[Fact]
	public void AFreshInstallNeedsNoUpgradeAndAnOlderSavedVersionDoes()
	{
		StartTests.Run(StartTests.Start(), "wait 1");
		Assert.False(UpgradeHandler.instance.NeedAppUpgrade());
		PlayerPrefs.DeleteKey(Settings.APP_VERSION);
		// With no saved version and no age, the install counts as fresh. Once the AGE preference
		// exists, a missing version reads as 1.0, and a saved 2.2 calls for an upgrade.
		Assert.False(UpgradeHandler.instance.NeedAppUpgrade());
		PlayerPrefs.SetString("AGE", "5");
		Assert.Equal("1.0", Settings.GetAppVersion(Application.version));
		Settings.SetAppVersion("2.2");
		Assert.True(UpgradeHandler.instance.NeedAppUpgrade());
	}

	[Fact]
	public void VersionsCompareAsNumbersPartByPart()
	{
		// Parts compare as numbers, not text. For "1.10" against "1.9", 10 > 9 gives a positive
		// result even though string order would put "1.10" first. "2" equals "2.0", so a missing
		// part compares as 0.
		Assert.True(StringUtil.CompareVersion("2.5", "2.2") > 0);
		Assert.True(StringUtil.CompareVersion("1.10", "1.9") > 0);
		Assert.True(StringUtil.CompareVersion("1.0", "2.5") < 0);
		Assert.Equal(0, StringUtil.CompareVersion("2", "2.0"));
	}

	[Fact]
	public void TheMergeDropsUnknownKeysAddsNewOnesAndKeepsTheUsersValues()
	{
		StartTests.Run(StartTests.Start(), "wait 1");
		var bundle = new Dictionary<string, object>
		{
			["age"] = 0, ["newKey"] = true, ["list"] = new List<object> { "a", "b" },
			["config"] = new Dictionary<string, object> { ["period"] = 7, ["added"] = 1 },
		};
		var saved = new Dictionary<string, object>
		{
			["age"] = 5, ["oldKey"] = 1, ["list"] = new List<object> { "c" },
			["config"] = new Dictionary<string, object> { ["period"] = 14 },
		};
		// The bundle's dictionary decides which keys exist, and the saved dictionary supplies the
		// values. In this case age keeps 5 rather than 0, newKey comes in from the bundle, and
		// oldKey is dropped. The list is taken whole from saved ("c" only, not merged with "a" and
		// "b"). The nested config is merged key by key: period 14 from saved and added 1 from the
		// bundle.
		var merged = UpgradeHandler.instance.CleanAndMergeValues(bundle, saved);
		Assert.Equal(5, merged["age"]);
		Assert.True((bool)merged["newKey"]);
		Assert.False(merged.ContainsKey("oldKey"));
		Assert.Equal(new List<object> { "c" }, merged["list"]);
		var config = (Dictionary<string, object>)merged["config"];
		Assert.Equal(14, config["period"]);
		Assert.Equal(1, config["added"]);
	}
}
