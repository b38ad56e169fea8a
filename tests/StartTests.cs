/*
 * Provides the helpers that every test class uses to start a player on a data folder, run its text
 * commands, and walk a new user into the library. It also checks the first-run and returning-user
 * paths. Parallel runs are switched off for the whole assembly, because tests read state through
 * static instances that every player shares.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	/// <summary>A fresh player on a data folder (a new one when not given), as the Player starts it.</summary>
	public static PlayerHost Start(string data = null)
	{
		// When no folder is given, each call gets its own temp folder. Passing a folder that was
		// used before makes the new player a restart that keeps its data.
		return new PlayerHost(data ?? Directory.CreateTempSubdirectory("test-").FullName);
	}

	/// <summary>Runs the Player's commands, one a line.</summary>
	public static string Run(PlayerHost host, params string[] commands)
	{
		// The outputs of the commands are joined with newlines, so the text of a "screen" command
		// anywhere in the list can be searched with Contains.
		return string.Join("\n", commands.Select(host.Execute));
	}

	/// <summary>A new user's first run, from the feature slides to the library, with age 5.</summary>
	public static PlayerHost NewUserInLibrary(string data = null)
	{
		PlayerHost host = Start(data);
		// This is the same command sequence the first-run test walks step by step, ending with a
		// 12-second wait after the age is chosen.
		Run(host, "wait 1", "tap button_Next", "tap button_Next", "tap button_Start", "wait 1",
			"tap button_GrantPermission", "wait 1", "tap Age5", "wait 12");
		return host;
	}

	[Fact]
	public void ANewUserGoesThroughSlidesPermissionsAndAgeToTheLibrary()
	{
		PlayerHost host = Start();
		string first = Run(host, "wait 1", "screen");
		Assert.Contains("Popup_Features", first);
		Run(host, "tap button_Next", "tap button_Next", "tap button_Start", "wait 1");
		Assert.Contains("button_GrantPermission", Run(host, "screen"));
		Run(host, "tap button_GrantPermission", "wait 1", "tap button_GrantPermission");
		string ages = Run(host, "screen");
		Assert.Contains("Age5", ages);
		// Tapping grant permission a second time must not open a second age popup. Exactly one
		// screen line may name UIAgeSelection.
		Assert.Single(ages.Split('\n'), l => l.Contains("UIAgeSelection"));  // a second press makes no second popup
		Run(host, "tap Age5", "wait 12");

		Assert.Equal("BookSelection", SceneManager.GetActiveScene().name);
		string library = PlayerHost.Screen();
		Assert.Contains("<daddy_and_me_meta/cover>", library);
		Assert.Contains("<at_the_store_meta/cover>", library);
		// A new user sees exactly two covers marked Free.
		Assert.Equal(2, library.Split('\n').Count(l => l.Contains("<Free>")));
		Assert.DoesNotContain("button_Resume", library);
		var saved = Newtonsoft.Json.Linq.JObject.Parse(FileUtils.ReadContent(Application.persistentDataPath + "/gamestate.json", true));
		Assert.Equal(5, (int)saved["age"]);
	}

	[Fact]
	public void AReturningUserGoesStraightToTheLibrary()
	{
		string data = Directory.CreateTempSubdirectory("test-").FullName;
		NewUserInLibrary(data);
		PlayerHost host = Start(data);
		string screen = Run(host, "wait 1", "screen");
		Assert.Equal("BookSelection", SceneManager.GetActiveScene().name);
		Assert.DoesNotContain("Popup_Features", screen);
		Assert.DoesNotContain("Age5", screen);
		Assert.Contains("<mommy_and_i_meta/cover>", screen);
	}
}
