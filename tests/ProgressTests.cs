/*
 * Tests progress records and the screens that show them: the score board, word badges, resume, the
 * pause menu, the first-book hand prompt and the story intro. PlayWords sends the state manager
 * the OpenBook and PuzzleDone events a Chase game sends, so progress is set up without playing.
 * Tests that restart reuse one temp folder, so saved state carries across StartTests.Start.
 * HandTapped mixes real sleeps with engine steps because the prompt's timer runs in real time.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GameState;
using GameState.Internal;
using GameState.LearningModel;
using UnityEngine;
using Xunit;

public class ProgressTests
{
	static GameStateManager State { get { return GameInitManager.instance.stateManager; } }

	/// <summary>The game's own state events for a chase game: the book opens at a page and each word is read with that accuracy.</summary>
	static void PlayWords(string bookcode, int pageIndex, int accuracy, params string[] words)
	{
		// OpenBook records the page, which a later start offers to resume. Each PuzzleDone then
		// records one word at the given accuracy.
		State.HandleEvent(TriggerEvent.OpenBook, new List<object> { bookcode, pageIndex, 0, MiniGameType.Chase.ToString() });
		foreach (string word in words)
			State.HandleEvent(TriggerEvent.PuzzleDone, new List<object> { new PuzzleResult { wordName = word, accuracy = accuracy } });
	}

	static string Data() { return Directory.CreateTempSubdirectory("test-").FullName; }

	[Fact]
	public void TheScoreBoardListsAPlayedBookFirstWithItsScoresAndWords()
	{
		PlayerHost host = StartTests.NewUserInLibrary();
		PlayWords("mommy_and_i", 0, 80, "mommy", "cake");
		// EndBook closes mommy_and_i with a score of 200.
		State.HandleEvent(TriggerEvent.EndBook, new List<object> { "mommy_and_i", 2, 200, MiniGameType.Chase.ToString() });

		string stories = StartTests.Run(host, "tap button_ScoreBoard", "wait 0.1", "screen");
		// The played book's toggle is on and it is listed before daddy_and_me, with its title and
		// word scores.
		Assert.True(stories.IndexOf("OfStory_mommy_and_i  [toggle on]") < stories.IndexOf("OfStory_daddy_and_me"));
		Assert.Contains("text_Title  \"Mommy and I\"", stories);
		Assert.Contains("\"cake 80%\"", stories);

		// The words view lists only words that were played, each with its percentage.
		string words = StartTests.Run(host, "tap button_ShowWords", "wait 0.1", "screen");
		Assert.Contains("Cell_mommy  \"mommy 80%\"", words);
		Assert.DoesNotContain("Cell_daddy", words);

		// Opening the score from daddy_and_me's details selects that book instead.
		string fromBook = StartTests.Run(host, "tap button_Close", "tap Book1", "wait 0.5", "tap button_Score", "wait 0.1", "screen");
		Assert.Contains("OfStory_daddy_and_me  [toggle on]", fromBook);
		Assert.Contains("text_Title  \"Daddy and Me\"", fromBook);
	}

	[Fact]
	public void AWordTakesTheBestScoreAndTheExposuresOfTheElementsHoldingIt()
	{
		var word = new LearningElementWord { Name = "cake" };
		// The word takes the highest BestScore of its elements (60 and 90 give 90) and the sum of
		// their exposures (2 + 1 gives 3).
		word.AddRelatedLElements(new List<LearningElement> { new LearningElement { Name = "cake", BestScore = 60, Exposures = 2 }, new LearningElement { Name = "a cake", BestScore = 90, Exposures = 1 } });
		Assert.Equal(90, word.BestScore);
		Assert.Equal(3, word.Exposures);
	}

	[Fact]
	public void AWordBadgeShowsItsPopupThatClosesAndTheBookListsItFirst()
	{
		PlayerHost host = StartTests.NewUserInLibrary();
		PlayWords("daddy_and_me", 0, 90, "daddy");
		// After one word at 90%, the badge check is started by hand as a coroutine.
		GameSupportManagers.instance.StartCoroutine(GameSupportManagers.instance.badgeManager.CheckForNewBadgesUnlockedAsync_Word());

		// The badge popup appears within half a second showing 100 and is gone 4 seconds later.
		string during = StartTests.Run(host, "wait 0.5", "screen");
		Assert.Contains("Popup_Badge(Clone)", during);
		Assert.Contains("<Badge_WordsSpoken>", during);
		Assert.Contains("text_Score  \"100\"", during);
		Assert.DoesNotContain("Popup_Badge(Clone)", StartTests.Run(host, "wait 4", "screen"));

		string badges = StartTests.Run(host, "tap Book1", "wait 0.5", "tap button_ShowBadges", "screen");
		// WordsSpoken must be found and listed before WordStreak.
		int spoken = badges.IndexOf("UIBadge_WordsSpoken"), streak = badges.IndexOf("UIBadge_WordStreak");
		Assert.True(spoken > 0 && spoken < streak);
	}

	[Fact]
	public void ResumeReturnsToTheSavedPageOfAGameLeftMidBookOnly()
	{
		string data = Data();
		StartTests.NewUserInLibrary(data);
		// Page 2 of mommy_and_i is left open, so the restart offers Resume into that page.
		PlayWords("mommy_and_i", 2, 80, "cake");

		PlayerHost host = StartTests.Start(data);
		Assert.Contains("button_Resume", StartTests.Run(host, "wait 12", "screen"));
		StartTests.Run(host, "tap button_Resume", "wait 3");
		Assert.True(MiniGameManager.instance.isShowing);
		Assert.Equal("mommy_and_i", GameSupportManagers.instance.Bookcode);
		Assert.Equal(2, MiniGameManager.instance.currentPageIndex);

		// Exiting through the pause menu returns to the library, which still offers Resume.
		Assert.Contains("button_Resume", StartTests.Run(host, "tap button_Pause", "wait 1", "tap button_ExitGame", "wait 8", "screen"));
		Assert.True(GameSupportManagers.instance.introManager.isShowing);

		PlayWords("mommy_and_i", 2, 80, "mommy");
		// Once the book has ended, a restart no longer offers Resume.
		State.HandleEvent(TriggerEvent.EndBook, new List<object> { "mommy_and_i", 2, 200, MiniGameType.Chase.ToString() });
		Assert.DoesNotContain("button_Resume", StartTests.Run(StartTests.Start(data), "wait 12", "screen"));
	}

	[Fact]
	public void ThePauseMenuStopsTimeAndSoundAndKeepsTheMusicSwitch()
	{
		string data = Data();
		PlayerHost host = StartTests.NewUserInLibrary(data);
		StartTests.Run(host, "tap button_Pause", "wait 1");
		Assert.Equal(0f, Time.timeScale);
		Assert.True(AudioListener.pause);

		// Music is switched off and the menu closed, so time and sound resume. The restart then
		// keeps music off and effects on.
		StartTests.Run(host, "tap button_Music", "tap button_ClosePauseMenu", "wait 0.1");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(AudioListener.pause);

		StartTests.Run(StartTests.Start(data), "wait 1");
		Assert.False(Settings.instance.playMusic);
		Assert.True(Settings.instance.playSFX);
	}

	static bool HandTapped()
	{
		// Up to ten rounds of a 200 ms real sleep followed by 0.1 s of engine time, returning as
		// soon as any prompt animator has recorded a Tap.
		for (int i = 0; i < 10; i++)
		{
			Thread.Sleep(200); // the prompt's timer runs in real time (late on a busy machine); its answer comes on the next frame
			Engine.Run(0.1f);
			if (PromptManager.instance.GetComponentsInChildren<Animator>().Any(a => a.Record.Contains("play Tap")))
				return true;
		}
		return false;
	}

	[Fact]
	public void ANewUserIsShownTheFirstBookByTheHandOnce()
	{
		string data = Data();
		PlayerHost host = StartTests.NewUserInLibrary(data);
		Assert.True(HandTapped());
		// the hand taps again after each tap's clip
		Engine.Run(0.1f);
		Animator hand = PromptManager.instance.GetComponentsInChildren<Animator>().First(a => a.Record.Contains("play Tap"));
		// Counts the taps so far, then expects at least three more within 3.5 seconds.
		int taps = hand.Record.Count(r => r == "play Tap");
		Engine.Run(3.5f);
		Assert.True(hand.Record.Count(r => r == "play Tap") >= taps + 3);
		// Tapping the book ends the prompt for good: a restart on the same folder shows no hand.
		StartTests.Run(host, "tap Book1");

		StartTests.Run(StartTests.Start(data), "wait 12");
		Assert.False(HandTapped());
	}

	[Fact]
	public void TheStoryIntroPlaysBothNarrationsThenOpensTheLibrary()
	{
		string data = Data();
		StartTests.NewUserInLibrary(data);
		var played = new List<string>();
		// Played is a static event, so the handler is removed in finally to keep it from recording
		// clips in later tests.
		System.Action<AudioSource, AudioClip> onPlay = (source, clip) => played.Add(clip.name);
		AudioSource.Played += onPlay;
		try
		{
			PlayerHost host = StartTests.Start(data);
			StartTests.Run(host, "wait 2");
			// Two seconds in, the cut scene is showing; after ten more, both narrations have
			// played and the library is open.
			Assert.True(GameSupportManagers.instance.isShowingIntroCutScene);
			string after = StartTests.Run(host, "wait 10", "screen");
			Assert.Contains("Audio_Story_FirstPara", played);
			Assert.Contains("Audio_Story_SecondPara", played);
			Assert.DoesNotContain("IntroCutScene", after);
			Assert.True(GameSupportManagers.instance.introManager.isShowing);
		}
		finally { AudioSource.Played -= onPlay; }
	}

	[Fact]
	public void SkippingTheStoryIntroOpensTheLibraryAtOnce()
	{
		string data = Data();
		StartTests.NewUserInLibrary(data);
		PlayerHost host = StartTests.Start(data);
		// Skip removes the cut scene within 0.1 s and opens the library.
		string skipped = StartTests.Run(host, "wait 1", "tap button_Skip", "wait 0.1", "screen");
		Assert.DoesNotContain("IntroCutScene", skipped);
		Assert.True(GameSupportManagers.instance.introManager.isShowing);
	}
}
