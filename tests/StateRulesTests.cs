/*
 * Pins down the saved-state rules that other tests rely on. The game state file is stored encoded
 * and read back on restart. The subscription state decides which books open. Word names with
 * spaces around them count toward one trimmed learning entry. Each test starts a player for one
 * second and then works through the controller that the state manager exposes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameState;
using GameState.Internal;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on: saved state and the subscription checks.</summary>
public class StateRulesTests
{
	static AppStateController StartedState()
	{
		// The fresh player gets one second before its state controller is read, and no UI steps
		// are taken.
		StartTests.Run(StartTests.Start(), "wait 1");
		return GameInitManager.instance.stateManager.appStateController;
	}

	[Fact]
	public void StateFilesAreEncodedAndComeBackOnTheNextStart()
	{
		string data = Directory.CreateTempSubdirectory("test-").FullName;
		StartTests.Run(StartTests.Start(data), "wait 1");
		// An age selection of 7 saves the state file, which must then be encoded. After the
		// restart the age page is no longer due, and the decoded file still holds 7.
		GameInitManager.instance.stateManager.HandleEvent(GameState.TriggerEvent.AgeSelection, new System.Collections.Generic.List<object> { 7 });
		string path = data + "/gamestate.json";
		Assert.True(FileUtils.IsEncryptedJsonFile(path));

		StartTests.Run(StartTests.Start(data), "wait 1");
		Assert.False(GameInitManager.instance.stateManager.appStateController.ShouldShowAgeSelectionPage());
		Assert.Equal(7, (int)Newtonsoft.Json.Linq.JObject.Parse(FileUtils.ReadContent(path, true))["age"]);
	}

	[Fact]
	public void TrialAndExpiredOpenOnlyFreeBooksAndSubscribedOpensAll()
	{
		AppStateController state = StartedState();
		Assert.Equal(SubscriptionState.Trial, state.GetSubscriptionState());
		Assert.True(state.HasValidSubscription("daddy_and_me"));
		Assert.False(state.HasValidSubscription("at_the_store"));

		// Dates that span the present give Subscribed. An end date 30 days in the past gives
		// Expired, which, like Trial, still opens the free book mommy_and_i but not at_the_store.
		state.SetSubscriptionStartDateEndDate(DateTime.UtcNow, DateTime.UtcNow.AddDays(30));
		Assert.Equal(SubscriptionState.Subscribed, state.GetSubscriptionState());
		Assert.True(state.HasValidSubscription("at_the_store"));

		state.SetSubscriptionStartDateEndDate(DateTime.UtcNow.AddDays(-60), DateTime.UtcNow.AddDays(-30));
		Assert.Equal(SubscriptionState.Expired, state.GetSubscriptionState());
		Assert.True(state.HasValidSubscription("mommy_and_i"));
		Assert.False(state.HasValidSubscription("at_the_store"));
	}

	[Fact]
	public void AWordWithSpacesAroundItKeepsCountingItsChaseAndHideAndSeekResults()
	{
		AppStateController state = StartedState();
		GameStateManager events = GameInitManager.instance.stateManager;
		events.HandleEvent(TriggerEvent.OpenBook, new List<object> { "daddy_and_me", 0, 0, MiniGameType.Chase.ToString() });
		for (int i = 0; i < 2; i++)
		{
			// Two rounds each report " cake " to both puzzle kinds. Both counts reach 2 under the
			// key "cake", so the spaces are dropped before the word is counted.
			events.HandleEvent(TriggerEvent.PuzzleDone, new List<object> { new PuzzleResult { wordName = " cake ", accuracy = 80 } });
			events.HandleEvent(TriggerEvent.HSPuzzleDone, new List<object> { new HSPuzzleResult { wordName = " cake " } });
		}
		Assert.Equal(2, Convert.ToInt32(state.GetLearningElementDict("cake")["Attempts"]));
		Assert.Equal(2, Convert.ToInt32(((Dictionary<string, object>)state.GetHSLearningModel()["cake"])["CorrectAttempts"]));
	}
}
