/*
 * Plays the Chase game through a PlayerHost. A new user opens Book1 (daddy_and_me) from the
 * library; after the cut scene, words run across the screen and are answered with say commands.
 * Score reads the accumulated score through the support managers' singleton on each access.
 * FirstBadgeScore is added on top when the first word or star earns a badge. SayWhenListening
 * polls in half-second waits until the recorder is recording, up to 200 polls or 100 seconds of
 * waits, so words are said once the game listens. Tests that check saved state restart on the same
 * temp folder.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The Chase game, played from the library's details popup.</summary>
public class ChaseTests
{
	static MiniGameManager Game { get { return MiniGameManager.instance; } }
	static int Score { get { return GameSupportManagers.instance.scoreManager.GetAccumulatedScore(); } }
	/// <summary>What a first badge (the first word spoken, the first star) adds.</summary>
	const int FirstBadgeScore = 100;
	static GameState.AppStateController State { get { return GameInitManager.instance.stateManager.appStateController; } }

	/// <summary>A new user taps Play on daddy_and_me: after the cut scene the first (training) word runs.</summary>
	static PlayerHost AtFirstWord(string data = null)
	{
		PlayerHost host = StartTests.NewUserInLibrary(data);
		// The 25 seconds after Play cover the cut scene before the training word runs.
		StartTests.Run(host, "tap Book1", "wait 2", "tap button_Play", "wait 25");
		return host;
	}

	/// <summary>Once the recorder listens, says text (the running word when none is given).</summary>
	static void SayWhenListening(PlayerHost host, string text = null)
	{
		for (int i = 0; i < 200 && !Game.recorder.isRecording; i++)
			host.Execute("wait 0.5");
		// The default text is the running word's name, read after the wait so it is the word on
		// screen at that moment.
		host.Execute("say " + (text ?? Game.currentUiword.mWord.wordName));
	}

	static void SayRunningWords(PlayerHost host, int words)
	{
		// Says each word in turn, waiting before each one until the recorder listens again.
		for (int i = 0; i < words; i++)
			SayWhenListening(host);
	}

	[Fact]
	public void SayingTheRunningWordScoresItAndFillsTheBlank()
	{
		PlayerHost host = StartTests.NewUserInLibrary();
		StartTests.Run(host, "tap Book1", "wait 2", "tap button_Play", "wait 1");
		// no word runs yet, so the first chase's once-only hint on the running word waits for one
		Assert.Null(Game.currentUiword);
		StartTests.Run(host, "wait 24");
		// After 24 more seconds, the training word hello is running.
		Assert.Contains("wordNameText  \"hello\"", PlayerHost.Screen());
		// Two words carry the game past the training words to the page whose blank, shown as
		// underscores, waits for Daddy.
		SayRunningWords(host, 2);
		StartTests.Run(host, "wait 10");
		string page = PlayerHost.Screen();
		Assert.Contains("nameText  \"_____\"", page);
		Assert.Contains("wordNameText  \"Daddy\"", page);

		int before = Score;
		// Saying the word raises the score and fills the blank with it.
		StartTests.Run(host, "say daddy", "wait 8");
		Assert.True(Score > before);
		Assert.Contains("nameText  \"Daddy\"", PlayerHost.Screen());
	}

	[Fact]
	public void PartialSoundsScoreHalfOnTimeoutAndAMissLetsTheWordEscape()
	{
		PlayerHost host = AtFirstWord();
		// Two partial sounds score nothing at first. When the word's time runs out they count for
		// half the per-word score (integer division) plus the first badge.
		StartTests.Run(host, "say low", "say hen", "wait 1");
		Assert.Equal(0, Score);
		StartTests.Run(host, "wait 20");
		Assert.Equal(ScoreManager.ScorePerWord / 2 + FirstBadgeScore, Score);

		Assert.DoesNotContain("trigger Cry", Game.worm.animator.Record);
		// A wrong word lets the running word escape: the worm's Cry trigger fires and the score
		// stays where it was.
		SayWhenListening(host, "banana");
		StartTests.Run(host, "wait 25");
		Assert.Equal(ScoreManager.ScorePerWord / 2 + FirstBadgeScore, Score);
		Assert.Contains("trigger Cry", Game.worm.animator.Record);
	}

	[Fact]
	public void TheLastPageEndsTheBookSavesItsScoreAndReturnsToTheLibrary()
	{
		string data = Directory.CreateTempSubdirectory("test-").FullName;
		PlayerHost host = AtFirstWord(data);
		// Two training words plus five book words, then 60 seconds for the last page to finish and
		// the game to close.
		SayRunningWords(host, 2 + 5);
		StartTests.Run(host, "wait 60");
		Assert.False(Game.isShowing);
		Assert.Equal(MiniGameType.None, GameSupportManagers.instance.currentGameType);
		int score = Score;

		// A restart on the same folder shows that the completed book's saved score equals the
		// score at the end.
		host = StartTests.Start(data);
		StartTests.Run(host, "wait 1");
		var book = (Dictionary<string, object>)State.GetCompletedBooks()["daddy_and_me"];
		// Convert.ToInt32 accepts whichever numeric type the loaded score has.
		Assert.Equal(score, System.Convert.ToInt32(book["score"]));
	}

	[Fact]
	public void AWordSaidJustAfterTheTimersWarningLeavesNoWarningSoundPlaying()
	{
		PlayerHost host = AtFirstWord();
		// Two training words and one book word bring the game to a later word with its timer
		// running.
		SayRunningWords(host, 2 + 1);
		UI_Canvas_Timer timer = Game.timer;
		// Steps 0.1 s at a time until the recorder listens and the timer has passed 60% of its
		// limit, rounded up. Example: a 10 s limit waits for time above 6. The word said then must
		// not leave the timer's audio playing.
		for (int i = 0; i < 600 && !(Game.recorder.isRecording && timer.time > Mathf.Ceil(timer.timeLimit * 0.6f)); i++)
			host.Execute("wait 0.1");
		StartTests.Run(host, "say " + Game.currentUiword.mWord.wordName, "wait 3");
		Assert.False(timer.audioSource.isPlaying);
	}

	[Fact]
	public void ResumingABookWithoutItsWordListSaysTheContentIsNotAvailable()
	{
		string data = Directory.CreateTempSubdirectory("test-").FullName;
		StartTests.NewUserInLibrary(data);
		// Opens mommy_and_i at page 2 so a Chase game is left to resume, then deletes that book's
		// word list before the restart.
		GameInitManager.instance.stateManager.HandleEvent(GameState.TriggerEvent.OpenBook,
			new List<object> { "mommy_and_i", 2, 0, MiniGameType.Chase.ToString() });
		File.Delete(Application.persistentDataPath + "/Books/mommy_and_i/wordlist.json");

		PlayerHost host = StartTests.Start(data);
		// Resume must report content not available and leave the game closed.
		string screen = StartTests.Run(host, "wait 12", "tap button_Resume", "wait 30", "screen");
		Assert.Contains("TEXT_INFO_CONTENT_NOT_AVAILABLE".Localize(), screen);
		Assert.False(Game.isShowing);
	}

	[Fact]
	public void ThePhonemeButtonFreezesTheGameWhileItsSoundsPlayAndASecondTapStopsIt()
	{
		PlayerHost host = AtFirstWord();
		// The first tap sets timeScale to 0 and adds a color tag to the word's text while its
		// sounds play. The second tap restores timeScale 1 and the plain text.
		StartTests.Run(host, "tap MiniGameManager/words/RunningWord1/button_PlayPhoneme", "wait 0.5");
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("<color=#00CE24FF>", Game.currentUiword.wordNameText.text);

		StartTests.Run(host, "tap MiniGameManager/words/RunningWord1/button_PlayPhoneme");
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("hello", Game.currentUiword.wordNameText.text);
	}

	[Fact]
	public void TheRunningWordCatchesTheDriftingStar()
	{
		PlayerHost host = AtFirstWord();
		Assert.Equal((int)GameType.RUNNING, (int)GameSupportManagers.instance.currentGameType);
		// The star is shown directly. Within 12 seconds the running word collects it, adding the
		// star score and the first-badge score.
		Game.starCollectionManager.ShowStar();
		StartTests.Run(host, "wait 12");
		Assert.Equal(ScoreManager.StarScore + FirstBadgeScore, Score);
	}

	[Fact]
	public void APromoBookWithoutSubscriptionStopsAtPageThree()
	{
		string data = Directory.CreateTempSubdirectory("test-").FullName;
		File.WriteAllText(data + "/remotesettings.json",
			"{\"PromoBooks\": \"at_the_store\", \"PromoBookSubscription\": \"function PromoBookSubscription() return true end\"}");
		PlayerHost host = StartTests.NewUserInLibrary(data);
		StartTests.Run(host, "tap Book3", "wait 2", "tap button_Play", "wait 25");
		string notSubscribed = "TEXT_POPUP_MSG_SUBSCRIPTION_INFO".Localize();
		// Up to 400 steps: says the running word whenever the recorder listens and otherwise
		// waits, until the not-subscribed message appears. The game must then stand at page index
		// 3 with the recorder stopped.
		for (int i = 0; i < 400 && !PlayerHost.Screen().Contains(notSubscribed); i++)
			host.Execute(Game.recorder.isRecording ? "say " + Game.currentUiword.mWord.wordName : "wait 0.5");
		Assert.Equal(3, Game.currentPageIndex);
		Assert.False(Game.recorder.isRecording);
		// The message's button01 leads to the in-app purchase screen.
		StartTests.Run(host, "tap button01", "wait 3");
		Assert.Contains("InappManager", PlayerHost.Screen());
	}
}
