/*
 * Tests Hide & Seek, which a book unlocks once its Chase game is completed. CompletedBookInLibrary
 * fakes that completion by sending the state manager an OpenBook event and then an EndBook event.
 * OpenHideAndSeek then skips the cut scene and starts the game from the details popup. Progress is
 * checked through the learning model's per-word attempt counts, the score manager and the screen
 * dump. One test builds the objects directly to call HasCorrectForm without a running game.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using Xunit;

public class HideAndSeekTests
{
	/// <summary>A new user in the library whose daddy_and_me is completed, as the Chase game's end of book records it.</summary>
	public static PlayerHost CompletedBookInLibrary(string data = null)
	{
		PlayerHost host = StartTests.NewUserInLibrary(data);
		// The events follow the Chase game's order: the book opens at page 0, then ends with page
		// -1 and score 300.
		GameInitManager.instance.stateManager.HandleEvent(GameState.TriggerEvent.OpenBook,
			new List<object> { "daddy_and_me", 0, 0, MiniGameType.Chase.ToString() });
		GameInitManager.instance.stateManager.HandleEvent(GameState.TriggerEvent.EndBook,
			new List<object> { "daddy_and_me", -1, 300, MiniGameType.Chase.ToString() });
		return host;
	}

	/// <summary>Hide & Seek from daddy_and_me's details popup: the cut scene, the intro and the first page's blank.</summary>
	static string OpenHideAndSeek(PlayerHost host)
	{
		// The 40 seconds cover the intro and reach the first page's blank; the final screen
		// command returns the dump.
		return StartTests.Run(host, "tap button_Skip", "wait 2", "tap Book1", "wait 3", "tap button_Play_hideNseek", "wait 40", "screen");
	}

	static int Attempts(string word, string kind)
	{
		var model = GameInitManager.instance.stateManager.appStateController.GetHSLearningModel();
		// A word with no model entry counts as zero. The count under kind is converted from
		// whatever numeric type it holds.
		return model.ContainsKey(word) ? System.Convert.ToInt32(((Dictionary<string, object>)model[word])[kind]) : 0;
	}

	[Fact]
	public void AWrongThenARightDropIsSpatOutThenEatenForHalfTheScore()
	{
		PlayerHost host = CompletedBookInLibrary();
		string game = OpenHideAndSeek(host);
		// every hiding word of the cut scene jumped out of the book before the game started
		Assert.Equal(3, GameSupportManagers.instance.introManager.anim_TileJumpOutOfBook.Record.Count(r => r == "play JumpOutOfBook"));
		// The first page offers the verb runs against a blank whose hint shape is the cat.
		Assert.Contains("UI_HidingWord_Verb(Clone)", game);
		Assert.Contains("\"runs\"", game);
		Assert.Contains("\"_____\"", game);
		Assert.Contains("<HintShape_Cat_01>", game);

		// Dropping the verb on the blank is wrong: runs gains a wrong attempt and daddy gains
		// nothing.
		StartTests.Run(host, "drag UI_HidingWord_Verb(Clone) HintShape_Cat_01(Clone)", "wait 10");
		Assert.Equal(1, Attempts("runs", "WrongAttempts"));
		Assert.Equal(0, Attempts("daddy", "CorrectAttempts"));

		// The noun is right. Daddy's correct attempt is recorded, the score is 50 (half, after the
		// wrong try), and the next page with 'with' appears.
		StartTests.Run(host, "drag UI_HidingWord_Noun(Clone) HintShape_Cat_01(Clone)", "wait 20");
		Assert.Equal(1, Attempts("daddy", "CorrectAttempts"));
		Assert.Equal(50, GameSupportManagers.instance.scoreManager.GetAccumulatedScore());
		Assert.Contains("\"with\"", PlayerHost.Screen());
	}

	[Fact]
	public void AShakeKnocksTheCreaturesOutAndTheyWalkHomeAndATapChangesTheForm()
	{
		PlayerHost host = CompletedBookInLibrary();
		OpenHideAndSeek(host);
		// Only words bound to a game manager are tracked. away measures each word's distance from
		// its hiding spot.
		var words = Object.FindObjectsOfType<UI_HidingWord>().Where(w => w.hideAndSeekManager != null).ToList();
		System.Func<UI_HidingWord, float> away = w => Vector3.Distance(w.transform.position, w.HideAndRevealSpots.hidingSpot.position);
		Assert.All(words, w => Assert.True(away(w) < 1));

		// A shake throws every word more than 10 units from its spot within 0.3 s. Within 10 s all
		// of them are back within 1 unit.
		StartTests.Run(host, "shake", "wait 0.3");
		Assert.All(words, w => Assert.True(away(w) > 10));
		StartTests.Run(host, "wait 10");
		Assert.All(words, w => Assert.True(away(w) < 1));

		UI_HidingWord verb = words.First(w => w is UI_HidingWord_Verb);
		// Tapping the verb switches its form from runs to run and its background to the PRS
		// sprite.
		StartTests.Run(host, "tap UI_HidingWord_Verb(Clone)");
		Assert.Equal("run", verb.wordNameText.text);
		Assert.Equal("Sprite_Verb_PRS", verb.bgImage.sprite.name);
	}

	[Fact]
	public void TheLastPageEndsTheBookSavesTheResultAndReturnsToTheLibrary()
	{
		PlayerHost host = CompletedBookInLibrary();
		OpenHideAndSeek(host);
		// 75 seconds bring the 'with' page. 330 more let the book finish, after which the
		// completion flag, the completed-book entry, the removed manager and the details popup all
		// mark the end.
		Assert.Contains("\"with\"", StartTests.Run(host, "wait 75", "screen"));

		StartTests.Run(host, "wait 330");
		Assert.Equal(1, PlayerPrefs.GetInt("COMPLETED_ONE_HIDEnSEEK", 0));
		Assert.True(GameInitManager.instance.stateManager.appStateController.GetHSCompletedBooks().ContainsKey("daddy_and_me"));
		Assert.Null(Object.FindObjectOfType<HideAndSeekManager>());
		Assert.Contains("Popup_BookDetails", PlayerHost.Screen());
	}

	[Fact]
	public void WithoutACompletedBookTheDetailsPopupSaysHideAndSeekIsLocked()
	{
		PlayerHost host = StartTests.NewUserInLibrary();
		// Without a completed Chase game, the tap shows the locked message and no game manager is
		// created.
		string screen = StartTests.Run(host, "tap button_Skip", "wait 2", "tap Book1", "wait 3", "tap button_Play_hideNseek", "wait 1", "screen");
		Assert.Contains(LanguageManager.Instance.GetTextValue("TEXT_INFO_HIDE_AND_SEEK_GAME_LOCKED"), screen);
		Assert.Null(Object.FindObjectOfType<HideAndSeekManager>());
	}

	[Fact]
	public void ABookWithoutChallengesSaysTheContentIsNotAvailable()
	{
		PlayerHost host = CompletedBookInLibrary();
		// With the book's challenge file deleted, starting the game shows content not available.
		File.Delete(Application.persistentDataPath + "/Books/daddy_and_me/hs_challenges.json");
		string screen = StartTests.Run(host, "tap button_Skip", "wait 2", "tap Book1", "wait 3", "tap button_Play_hideNseek", "wait 1", "screen");
		Assert.Contains(LanguageManager.Instance.GetTextValue("TEXT_INFO_CONTENT_NOT_AVAILABLE"), screen);
	}

	[Fact]
	public void ACreatureHasTheRightFormWhenOneOfItsFormsIsTheBlanksWord()
	{
		var word = new GameObject("word").AddComponent<UI_HidingWord_Pronoun>();
		word.hsWord = new HideAndSeekWord { wordName = "I", wordset = new List<WordSet> {
			new WordSet { pos = "pronoun", forms = new Dictionary<string, string> { { "SUB", "I" }, { "OBJ", "me" } } } } };
		var blank = new GameObject("blank").AddComponent<UI_TextView_DropListener>();
		var manager = new GameObject("game").AddComponent<HideAndSeekManager>();

		// The blank's text me. still matches the OBJ form despite the trailing period, so the
		// check passes; Daddy matches neither form, so it fails.
		blank.textView = new TextView("me.", false);
		Assert.True(manager.HasCorrectForm(word, blank));
		blank.textView = new TextView("Daddy", false);
		Assert.False(manager.HasCorrectForm(word, blank));
	}
}
