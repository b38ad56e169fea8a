/*
 * Drives the reading view of a finished book through the test player and checks page turning, page
 * audio, speech matching with its saved recording, and the listen score card. Each UI test marks
 * daddy_and_me as opened and ended through the state manager, then opens the book from the
 * library. The last test skips the UI and calls the speech checker directly, reading the score
 * from its result list.
 */
using System.Collections.Generic;
using System.IO;
using GameState;
using SpeechRecognition;
using UnityEngine;
using Xunit;

public class ReadModeTests
{
	/// <summary>
	/// The first page's sentence. The tests look for it quoted on screen and say it into the
	/// recognizer. Its learning-element key is the lower-case form without the period.
	/// </summary>
	const string Sentence = "Daddy and I go to the park.";

	/// <summary>A new user in the library who has finished daddy_and_me (Chase), reading it from its details popup.</summary>
	static PlayerHost InCompletedBook()
	{
		PlayerHost host = StartTests.NewUserInLibrary();
		var stateManager = GameInitManager.instance.stateManager;
		// OpenBook followed by EndBook, with the same book code, two zeros and the game name,
		// records a completed read before the helper taps button_Read on the details popup.
		stateManager.HandleEvent(TriggerEvent.OpenBook, new List<object> { "daddy_and_me", 0, 0, "Chase" });
		stateManager.HandleEvent(TriggerEvent.EndBook, new List<object> { "daddy_and_me", 0, 0, "Chase" });
		StartTests.Run(host, "tap Book1", "wait 2", "tap button_Read", "wait 1");
		return host;
	}

	static string NextPages(PlayerHost host, int count)
	{
		// Each Next tap is followed by half a second of waiting before the next tap, and the
		// screen dump is taken only after the last one.
		for (int i = 0; i < count; i++) StartTests.Run(host, "tap button_Next", "wait 0.5");
		return PlayerHost.Screen();
	}

	[Fact]
	public void ACompletedBookTurnsItsPagesToTheEndPageAndClosesToItsDetails()
	{
		PlayerHost host = InCompletedBook();
		Assert.Contains("\"" + Sentence + "\"", PlayerHost.Screen());
		// From the first page, four turns reach the last sentence page. One more turn reaches the
		// END page, whose screen carries the replay button.
		Assert.Contains("\"I hug my daddy.\"", NextPages(host, 4));
		string end = NextPages(host, 1);
		Assert.Contains("button_ReplayBook", end);
		Assert.Equal(UIBookPageType.END, ReadModeManager.instance.UI_Book.CurrentPage.pageType);

		// Closing the curl view goes back to the book's details popup, not to the library.
		string details = StartTests.Run(host, "tap UIBook_Curl(Clone)/button_Close", "wait 2", "screen");
		Assert.DoesNotContain("UIBook_Curl", details);
		Assert.Contains("Popup_BookDetails", details);
	}

	[Fact]
	public void TappingTheSentencePlaysThePageAudio()
	{
		PlayerHost host = InCompletedBook();
		StartTests.Run(host, "tap en_text", "wait 0.1");
		Assert.True(AudioManager.instance.audioSource_Speak.isPlaying);
		Assert.Equal("p1", AudioManager.instance.audioSource_Speak.clip.name);
	}

	[Fact]
	public void AWrongReadingKeepsListeningAndARightOneShowsTheRightIconAndKeepsTheRecording()
	{
		PlayerHost host = InCompletedBook();
		Assert.DoesNotContain("<Right>", StartTests.Run(host, "say hello", "wait 0.5", "screen"));
		Assert.True(ReadModeManager.instance.recorder.isRecording);

		Assert.Contains("<Right>", StartTests.Run(host, "say " + Sentence, "wait 0.5", "screen"));
		Assert.False(ReadModeManager.instance.recorder.isRecording);
		var learnt = GameInitManager.instance.stateManager.appStateController.GetLearningElementDict("daddy and i go to the park");
		string recording = ((string)learnt["AudioPath"]).Replace("file://", "");
		Assert.StartsWith(Application.persistentDataPath + "/Recordings/daddy_and_me/Audio/Daddy_and_I_go_to_the_park", recording);
		Assert.True(File.Exists(recording));
	}

	[Fact]
	public void ListenMarksTheReadSentenceAndPlaysItsRecording()
	{
		PlayerHost host = InCompletedBook();
		// The sentence is read, the book is closed, and Listen is tapped on the details popup. The
		// sentence that was read then appears coloured blue.
		string listen = StartTests.Run(host, "say " + Sentence, "wait 0.5", "tap UIBook_Curl(Clone)/button_Close", "wait 2", "tap button_Listen", "wait 1", "screen");
		Assert.Contains("\"<color=blue>Daddy and I go to the park</color>\"", listen);
		StartTests.Run(host, "tap ScoreCard_WordInSentence(Clone)", "wait 0.1");
		Assert.True(AudioManager.instance.audioSource_Sentence.isPlaying);
	}

	[Fact]
	public void SpeechScoringPassesARightReadingFailsAWrongOneAndScoresAPartialOneBetween()
	{
		StartTests.NewUserInLibrary();
		SpeechChecker checker = MiniGameManager.instance.speechChecker;
		string expected = "daddy and i go to the park.";
		// Element 2 of the result is the score. A full match, a word that does not match, and the
		// first four of the seven words must order as wrong < partial < right, with the threshold
		// lying between wrong and right.
		double right = (double)checker.MatchSpokenToExpected(expected, "daddy and i go to the park")[2];
		double wrong = (double)checker.MatchSpokenToExpected(expected, "hello")[2];
		double partial = (double)checker.MatchSpokenToExpected(expected, "daddy and i")[2];
		Assert.True(right >= SpeechChecker.Threshold);
		Assert.True(wrong < SpeechChecker.Threshold);
		Assert.True(wrong < partial && partial < right);
	}
}
