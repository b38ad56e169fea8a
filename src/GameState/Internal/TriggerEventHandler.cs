/*
 * Turns game trigger events into updates of the persisted game state and into badge awards.
 * InvokeEventHandler looks up a public method whose name equals the event's name and calls it with
 * the supplied arguments plus the event itself, so each handler takes the TriggerEvent as its last
 * parameter. OpenBook loads the per-book badge counters into currentBookState; the star, word and
 * sentence handlers then change that dictionary and write it back under bookBadges for
 * currentBook, so they depend on OpenBook having run. Badge awards follow one pattern: clear the
 * newly unlocked badges of a type, then add the new badge if there is one.
 */
using UnityEngine;
using System.Collections.Generic;
using GameState.LearningModel;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection;

namespace GameState.Internal
{
	public class TriggerEventHandler
	{
		private GameState gameStateHandle;
		private BadgesHandler badgesHandler;
		private LearningElementsData leData;
		private string currentBook = string.Empty;
		private string currentGameType = string.Empty;

		/// <summary>
		/// Badge counters of the open book, loaded by OpenBook through GetBookStateData; null until
		/// then, so the counter handlers need a book opened first.
		/// </summary>
		private Dictionary<string, object> currentBookState;

		public TriggerEventHandler(GameState gameStatehandle, BadgesHandler badgesHandle, LearningElementsData leData)
		{
			gameStateHandle = gameStatehandle;
			badgesHandler = badgesHandle;
			this.leData = leData;
		}

		public void AppStart(TriggerEvent evt)
		{

		}

		public void Restart(TriggerEvent evt)
		{

		}

		/// <summary>
		/// In Read mode only the badge reset and book state load happen; other modes record the
		/// story, page, score and game, and starting at page zero also resets the word streak to 0.
		/// </summary>
		public void OpenBook(string bookcode, int pageIndex, int score, string mode, TriggerEvent evt)
		{
			currentBook = bookcode;
			currentGameType = mode;

			if (!mode.Equals("Read"))
			{
				if (pageIndex == 0)
				{
					gameStateHandle.SetState(GameStateName.wordStreak, 0);
				}

				gameStateHandle.UpdateState(GameStateName.currentStory, bookcode);
				gameStateHandle.SetState(GameStateName.currentPage, pageIndex);
				gameStateHandle.SetState(GameStateName.currentStoryScore, score);
				gameStateHandle.SetState(GameStateName.currentGame, mode);
			}

			badgesHandler.ClearAllNewlyUnlockedBadges();

			currentBookState = GetBookStateData(bookcode);
		}

		/// <summary>
		/// Chase results go to booksRead with a score, every other non-Read mode to HSBooksRead.
		/// The returned flag tells whether the book already had an entry, so the books-unlocked
		/// badge is considered only on the first finish in that mode. The current story fields are
		/// then cleared, the whole-book streak is checked and the book moves to the front of the
		/// recent list.
		/// </summary>
		public void EndBook(string bookcode, int allWordsCount, int score, string mode, TriggerEvent evt)
		{
			if (!mode.Equals("Read"))
			{
				bool isbookRead = false;
				if (mode.Equals(MiniGameType.Chase.ToString()))
				{
					isbookRead = UpdateBookDataForChase(bookcode, score);
				}
				else
				{
					isbookRead = UpdateBookDataForHS(bookcode);

				}
				gameStateHandle.UpdateState(GameStateName.numStories, null);

				gameStateHandle.SetState(GameStateName.currentStory, string.Empty);
				gameStateHandle.SetState(GameStateName.currentPage, 0);
				gameStateHandle.SetState(GameStateName.currentStoryScore, 0);
				gameStateHandle.SetState(GameStateName.currentGame, string.Empty);

				UpdateWordStreakAllIfNeeded(bookcode, allWordsCount);

				badgesHandler.ClearNewlyUnlockedBadgesFor(BadgeType.BooksUnlocked);

				if (!isbookRead)
				{
					Badge badge = badgesHandler.GetBooksUnlockedBadge(true);

					if (badge != null)
					{
						badgesHandler.AddBadgeFor(BadgeType.BooksUnlocked, badge);
					}
				}

				UpdateRecentlyReadBooks(bookcode);
			}
		}

		public void PuzzleDone(PuzzleResult pr, TriggerEvent evt)
		{
			// The streak state is updated before UpdateWordStreakAndBadges reads it back.
			// Sentences feed only the sentence counter; single words feed the streak and word
			// counters. Accuracy is truncated to an int before it is compared with the stored best
			// score.
			gameStateHandle.UpdateState(GameStateName.wordStreak, null);

			if (pr.isSentence)
			{
				UpdateSentenceSpokenCountAndBadge();
			}
			else
			{
				UpdateWordStreakAndBadges();
				UpdateWordSpokenCountAndBadge();
			}

			UpdateLEState(pr.wordName, (int)pr.accuracy, true, pr.audioUrl, pr.startTime, pr.duration);
		}

		public void HSPuzzleDone(HSPuzzleResult pr, TriggerEvent evt)
		{


			UpdateHSLEState(pr.wordName, true);
		}

		public void PuzzleFailed(PuzzleResult pr, TriggerEvent evt)
		{
			// A failure resets the streak and still counts as an attempt, with accuracy 0 so the
			// stored best recording is kept.
			gameStateHandle.SetState(GameStateName.wordStreak, 0);

			UpdateLEState(pr.wordName, 0, false, string.Empty, 0f, 0f);
		}

		public void HSPuzzleFailed(HSPuzzleResult pr, TriggerEvent evt)
		{
			UpdateHSLEState(pr.wordName, false);
		}

		public void N_OneWordPuzzlesDone(TriggerEvent evt)
		{

		}

		public void MultiWordPuzzleStarts(TriggerEvent evt)
		{

		}

		public void PageStarts(int totalPages, int pageIndex, int score, TriggerEvent evt)
		{
			gameStateHandle.SetState(GameStateName.currentPage, pageIndex);
			gameStateHandle.SetState(GameStateName.currentStoryScore, score);
		}

		public void PageDone(int totalPages, int pageIndex, int score, TriggerEvent evt)
		{
			// Progress is a truncated percentage: page 3 of 8 gives 3/8 = 0.375, stored as 37.
			int progress = (int)(((float)pageIndex / (float)totalPages) * 100);

			gameStateHandle.SetState(GameStateName.currentStoryProgress, progress);

			gameStateHandle.SetState(GameStateName.currentStoryScore, score);
		}

		public void FifthPageDone(int totalPages, int pageIndex, int score, TriggerEvent evt)
		{
			// Same percentage as PageDone, e.g. page 5 of 10 gives 50.
			int progress = (int)(((float)pageIndex / (float)totalPages) * 100);

			gameStateHandle.SetState(GameStateName.currentStoryProgress, progress);

			gameStateHandle.SetState(GameStateName.currentStoryScore, score);
		}

		public void ReStartAfterDelay(TriggerEvent evt)
		{

		}

		public void PuzzleStarts(TriggerEvent evt)
		{

		}

		public void AppUpgrade(TriggerEvent evt)
		{

		}

		public void AgeSelection(int age, TriggerEvent evt)
		{
			gameStateHandle.SetState(GameStateName.age, age);
		}

		public void ScoreUpdated(string bookcode, int score, TriggerEvent evt)
		{
			Dictionary<string, object> bookdata = new Dictionary<string, object>();
			Dictionary<string, object> state = (Dictionary<string, object>)gameStateHandle.GetState(GameStateName.booksRead);
			// Only a book already in booksRead with a stored score is touched, and only when the
			// new score is higher; the book's dictionary is changed in place and written back.
			if (state.ContainsKey(bookcode))
			{
				bookdata = (Dictionary<string, object>)state[bookcode];
				if (bookdata.ContainsKey("score"))
				{
					int old_score = Convert.ToInt32(bookdata["score"]);
					if (score > old_score)
					{
						bookdata["score"]=score;
						gameStateHandle.UpdateState(GameStateName.booksRead, bookcode, bookdata);
					}
				}

			}
		}
		public void CaughtStar(TriggerEvent evt)
		{
			// The star count defaults to 0 when the key is absent, so the first star stores 1.
			int caughtCount = 0;
			if (currentBookState.ContainsKey(BookBadgeState.starCount.ToString()))
			{
				caughtCount = Convert.ToInt32(currentBookState[BookBadgeState.starCount.ToString()]);
			}

			currentBookState[BookBadgeState.starCount.ToString()] = caughtCount + 1;

			gameStateHandle.UpdateState(GameStateName.bookBadges, currentBook, currentBookState);

			badgesHandler.ClearNewlyUnlockedBadgesFor(BadgeType.StarsCollected);

			Badge starBadge = badgesHandler.GetStarsCaughtBadge(currentBook, true);

			if (starBadge != null)
			{
				badgesHandler.AddBadgeFor(BadgeType.StarsCollected, starBadge);
			}
		}

		public void AppAssetUpdated(string featureName, string bundleName, string keyName, TriggerEvent evt)
		{
			Dictionary<string, object> state = (Dictionary<string, object>)gameStateHandle.GetState(GameStateName.AppAssetBundles);
			// An unknown feature name leaves the entries unchanged, though the state is still
			// written back.
			if (state.ContainsKey(featureName))
			{
				Dictionary<string, object> item = (Dictionary<string, object>)state[featureName];
				item["KeyName"]=keyName;
				item["BundleName"]=bundleName;
			}

			gameStateHandle.SetState(GameStateName.AppAssetBundles, state);
		}

		/////END OF FUNCTIONS CALLED BY TRIGGERS

		public void UpdateRecentlyReadBooks(string bookcode)
		{
			// Moves bookcode to the front, removing its earlier entry: [b, a, c] with a becomes
			// [a, b, c], and a new book is simply prepended. The stored list is cleared and
			// refilled rather than replaced, and its items are read as strings.
			List<string> list = new List<string>();
			List<object> state = (List<object>)gameStateHandle.GetState(GameStateName.RecentlyReadBooks);
			if (state != null)
			{
				
				foreach (var item in state)
				{
					list.Add((string)item);
				}
			}
			else
			{
				state = new List<object>();
			}
			

			if (list.Contains(bookcode))
			{
				list.Remove(bookcode);
			}

			list.Insert(0, bookcode);
			state.Clear();
			foreach(var item in list)
			{
				state.Add(item);
			}
			gameStateHandle.SetState(GameStateName.RecentlyReadBooks, state);
		}

		public bool UpdateBookDataForChase(string bookcode, int score)
		{
			// Returns whether the book already had an entry. The read count rises by one and the
			// stored score is the larger of old and new: with 40 stored, 55 stores 55 and awards a
			// high-score badge, while 30 keeps 40. A first finish stores its score without a
			// badge. An existing entry is expected to hold a count key.
			int readCount = 0;
			bool isbookRead = false;

			Dictionary<string, object> bookdata = new Dictionary<string, object>();

			Dictionary<string, object> state = (Dictionary<string, object>)gameStateHandle.GetState(GameStateName.booksRead);
			if (state.ContainsKey(bookcode))
			{
				isbookRead = true;
				bookdata = (Dictionary<string, object>)state[bookcode];
				readCount = Convert.ToInt32(bookdata["count"]);

				if (bookdata.ContainsKey("score"))
				{
					int old_score = Convert.ToInt32(bookdata["score"]);
					if (score <= old_score)
					{
						score = old_score;
					}
					else
					{
						AddHighScoreBadge(score);
					}
				}
			}

			bookdata["count"] = readCount + 1;
			bookdata["score"]=score;

			gameStateHandle.UpdateState(GameStateName.booksRead, bookcode, bookdata);

			return isbookRead;
		}

		public bool UpdateBookDataForHS(string bookcode)
		{
			// Same read count logic as the Chase version, against HSBooksRead and without a score.
			int readCount = 0;
			bool isbookRead = false;

			Dictionary<string, object> bookdata = new Dictionary<string, object>();

			Dictionary<string, object> state = (Dictionary<string, object>)gameStateHandle.GetState(GameStateName.HSBooksRead);
			if (state.ContainsKey(bookcode))
			{
				isbookRead = true;
				bookdata = (Dictionary<string, object>)state[bookcode];
				readCount = Convert.ToInt32(bookdata["count"]);
			}

			bookdata["count"] = readCount + 1;

			gameStateHandle.UpdateState(GameStateName.HSBooksRead, bookcode, bookdata);

			return isbookRead;
		}

		public void AddHighScoreBadge(int score)
		{
			// The badge ID is the type name plus "_all", and the score is its value.
			badgesHandler.ClearNewlyUnlockedBadgesFor(BadgeType.HighScore);
			string type = BadgeType.HighScore.ToString();
			Badge highScoreBadge = new Badge(BadgeType.HighScore, type + "_all", score);
			badgesHandler.AddBadgeFor(BadgeType.HighScore, highScoreBadge);
		}

		public void UpdateWordStreakAllIfNeeded(string bookcode, int allWordsCount)
		{
			// When the streak reaches the book's word count, for example a streak of 12 in a
			// 12-word book, the whole-book streak counter is raised.
			int wordStreakValue = Convert.ToInt32(gameStateHandle.GetState(GameStateName.wordStreak));

			if (wordStreakValue >= allWordsCount)
			{
				UpdateWordStreakAll();
			}
		}

		public void UpdateLEState(string wordName, int accuracy, bool isSuccess, string audioUrl = "", float startTimeNew = 0f, float durationNew = 0f)
		{
			// Entries are keyed by the lowercased, trimmed word, and an existing entry must hold
			// all six fields read below.
			Dictionary<string, object> learningElementProgress = (Dictionary<string, object>)gameStateHandle.GetState(GameStateName.LearningModel);
			
			Dictionary<string, object> elementData;

			int attemptCount = 0;
			int highScore = 0;
			int successCount = 0;
			string audioPath = string.Empty;
			float startTime = 0f;
			float duration = 0f;

			if (learningElementProgress.ContainsKey(wordName.ToLower().Trim()))
			{
				elementData = (Dictionary<string, object>)learningElementProgress[wordName.ToLower().Trim()];
				attemptCount = Convert.ToInt32(elementData[LearningElementState.Attempts.ToString()]);
				highScore = Convert.ToInt32(elementData[LearningElementState.BestScore.ToString()]);
				successCount = Convert.ToInt32(elementData[LearningElementState.Status.ToString()]);
				audioPath = (string)elementData[LearningElementState.AudioPath.ToString()];
				startTime = Convert.ToSingle(elementData[LearningElementState.StartTime.ToString()]);
				duration = Convert.ToSingle(elementData[LearningElementState.Duration.ToString()]);
			}
			else
			{
				elementData = new Dictionary<string, object>();
			}

			if (isSuccess)
			{
				successCount = successCount + 1;
			}

			// The success count, stored under Status, is capped at the remote MAX_SUCCESS_COUNT;
			// attempts rise on every call.
			if (successCount > RemoteSettingsHelper.instance.MAX_SUCCESS_COUNT)
			{
				successCount = RemoteSettingsHelper.instance.MAX_SUCCESS_COUNT;
			}

			attemptCount = attemptCount + 1;

			// Only a strictly higher accuracy replaces the recording: with a best of 70, an
			// accuracy of 85 deletes the old audio file and stores the new URL, start time and
			// duration, while a tie keeps the old one.
			if (accuracy > highScore)
			{
				highScore = accuracy;
				if(File.Exists(audioPath))
				{
					File.Delete(audioPath);
				}
				audioPath = audioUrl;
				startTime = startTimeNew;
				duration = durationNew;
			}
				
			elementData[LearningElementState.AudioPath.ToString()] = audioPath;
			elementData[LearningElementState.StartTime.ToString()] = startTime;
			elementData[LearningElementState.Duration.ToString()] = duration;
			elementData[LearningElementState.Status.ToString()] = successCount;
			elementData[LearningElementState.Attempts.ToString()] = attemptCount;
			elementData[LearningElementState.BestScore.ToString()] = highScore;

			Debug.Log("UpdateLEState:"+ JsonConvert.SerializeObject(elementData));

			// The entry is written both to the game state and to the learning elements data.
			gameStateHandle.UpdateState(GameStateName.LearningModel, wordName.ToLower().Trim(), elementData);
			leData.UpdateLearningElement(wordName.ToLower().Trim(), elementData);
		}

		public void UpdateWordStreakAndBadges()
		{
			// Each numeric key of the streak data is a threshold whose counter rises when the
			// current streak is a positive multiple of it. With thresholds 3, 5 and 10, a streak
			// of 10 raises the 5 and 10 counters and awards a badge for 10, the largest threshold
			// hit, while a streak of 6 raises only 3. The "all" counter is copied unchanged.
			int wordStreakValue = Convert.ToInt32(gameStateHandle.GetState(GameStateName.wordStreak));

			Dictionary<string, object> wordStreakData = (Dictionary<string, object>)currentBookState[BookBadgeState.wordStreak.ToString()];

			// Results go into a new dictionary because assigning to wordStreakData while
			// enumerating its keys would throw.
			Dictionary<string, object> updatedwordStreakData = new Dictionary<string, object>();

			// Newly unlocked streak badges are cleared on every call, even when no badge is
			// earned.
			badgesHandler.ClearNewlyUnlockedBadgesFor(BadgeType.WordStreak);

			int highestWordStreakCount = 0;
			Badge wordStreakBadge = null;

			foreach (string wordStreakKey in wordStreakData.Keys)
			{
				int oldValue = Convert.ToInt32(wordStreakData[wordStreakKey]);
				
				if (wordStreakKey.Equals("all"))
				{
					updatedwordStreakData[wordStreakKey] = oldValue;
				}
				else
				{
					int wordStreakKeyCount = Convert.ToInt32(wordStreakKey);
					if (wordStreakValue > 0 && wordStreakValue % wordStreakKeyCount == 0)
					{
						updatedwordStreakData[wordStreakKey] = oldValue + 1;

						if (wordStreakKeyCount > highestWordStreakCount)
						{
							string type = BadgeType.WordStreak.ToString();
							wordStreakBadge = new Badge(BadgeType.WordStreak, type + "_" + wordStreakKey, oldValue + 1);
							highestWordStreakCount = wordStreakKeyCount;
						}
					}
					else
					{
						updatedwordStreakData[wordStreakKey] = oldValue;
					}
				}
			}

			currentBookState[BookBadgeState.wordStreak.ToString()] = updatedwordStreakData;

			if (wordStreakBadge != null)
			{
				badgesHandler.AddBadgeFor(BadgeType.WordStreak, wordStreakBadge);
			}

			gameStateHandle.UpdateState(GameStateName.bookBadges, currentBook, currentBookState);
		}

		public void UpdateWordStreakAll()
		{
			// Raises the whole-book counter and always awards a badge carrying the new count, with
			// the type name plus "_all" as its ID.
			Dictionary<string, object> wordStreakData = (Dictionary<string, object>)currentBookState[BookBadgeState.wordStreak.ToString()];

			int oldValue = Convert.ToInt32(wordStreakData["all"]);
			wordStreakData["all"] = oldValue + 1;
			currentBookState[BookBadgeState.wordStreak.ToString()] = wordStreakData;

			gameStateHandle.UpdateState(GameStateName.bookBadges, currentBook, currentBookState);

			badgesHandler.ClearNewlyUnlockedBadgesFor(BadgeType.WordStreak);
			string type = BadgeType.WordStreak.ToString();
			Badge wordStreakBadge = new Badge(BadgeType.WordStreak, type + "_all", oldValue + 1);

			badgesHandler.AddBadgeFor(BadgeType.WordStreak, wordStreakBadge);
		}

		public void UpdateWordSpokenCountAndBadge()
		{
			// A missing counter starts at 0; the badge from GetWordSpokenCountBadge is added only
			// when it is not null.
			int oldValue = 0;
			if (currentBookState.ContainsKey(BookBadgeState.wordSpokenCount.ToString()))
			{
				oldValue = Convert.ToInt32(currentBookState[BookBadgeState.wordSpokenCount.ToString()]);
			}

			currentBookState[BookBadgeState.wordSpokenCount.ToString()] = oldValue + 1;

			gameStateHandle.UpdateState(GameStateName.bookBadges, currentBook, currentBookState);

			badgesHandler.ClearNewlyUnlockedBadgesFor(BadgeType.WordsSpoken);

			Badge spokenWordCountBadge = badgesHandler.GetWordSpokenCountBadge(currentBook, true);

			if (spokenWordCountBadge != null)
			{
				badgesHandler.AddBadgeFor(BadgeType.WordsSpoken, spokenWordCountBadge);
			}
		}

		public void UpdateSentenceSpokenCountAndBadge()
		{
			// Same flow as the word counter, for sentences.
			int oldValue = 0;
			if (currentBookState.ContainsKey(BookBadgeState.sentencesSpokenCount.ToString()))
			{
				oldValue = Convert.ToInt32(currentBookState[BookBadgeState.sentencesSpokenCount.ToString()]);
			}

			currentBookState[BookBadgeState.sentencesSpokenCount.ToString()] = oldValue + 1;

			gameStateHandle.UpdateState(GameStateName.bookBadges, currentBook, currentBookState);

			badgesHandler.ClearNewlyUnlockedBadgesFor(BadgeType.SentencesSpoken);

			Badge spokenSentenceCountBadge = badgesHandler.GetSentenceSpokenCountBadge(currentBook, true);

			if (spokenSentenceCountBadge != null)
			{
				badgesHandler.AddBadgeFor(BadgeType.SentencesSpoken, spokenSentenceCountBadge);
			}
		}

		public Dictionary<string, object> GetBookStateData(string bookcode)
		{
			// Returns the stored entry for the book, or a new default with streak thresholds 3, 5
			// and 10, an all counter and three other counters at 0; the default is saved only when
			// a handler later writes bookBadges.
			Dictionary<string, object> bookStateData = null;

			Dictionary<string, object> state = (Dictionary<string, object>)gameStateHandle.GetState(GameStateName.bookBadges);

			if (state.ContainsKey(bookcode))
			{
				bookStateData = (Dictionary<string, object>)state[bookcode];

			}
			else
			{
				bookStateData = new Dictionary<string, object>()
				{
					{ BookBadgeState.wordStreak.ToString(), new Dictionary<string, object>() { { "3", 0 }, { "5", 0 }, { "10", 0 }, { "all", 0 } } },
					{ BookBadgeState.wordSpokenCount.ToString(), 0 },
					{ BookBadgeState.sentencesSpokenCount.ToString(), 0 },
					{ BookBadgeState.starCount.ToString(), 0 }
				};
			}

			return bookStateData;
		}
		public void InvokeEventHandler(TriggerEvent evt, List<object> args)
		{
			// The event's name must match a public instance method of this class, and the
			// arguments in order must fit its parameters, with the event appended last; the
			// caller's list is modified by that append. Without a match only an error is logged.
			string methodName = evt.ToString();
			args.Add(evt);

			MethodInfo info = this.GetType().GetMethod(methodName);

			if (info != null)
			{
				info.Invoke(this, args.ToArray());
			}
			else
			{
				Debug.LogError(methodName + "missing");
			}
		}
		public void UpdateHSLEState(string wordName, bool isSuccess)
		{
			// Hide-and-seek results only count correct and wrong attempts per normalized word;
			// unlike UpdateLEState nothing goes to the learning elements data.
			Dictionary<string, object> learningElementProgress = (Dictionary<string, object>)gameStateHandle.GetState(GameStateName.HideAndSeekLearningModel);

			Dictionary<string, object> elementData;

			int correctAttempts = 0;
			int wrongAttempts = 0;

			if (learningElementProgress.ContainsKey(wordName.ToLower().Trim()))
			{
				elementData = (Dictionary<string, object>)learningElementProgress[wordName.ToLower().Trim()];
				correctAttempts = Convert.ToInt32(elementData[HSLearningElementState.CorrectAttempts.ToString()]);
				wrongAttempts = Convert.ToInt32(elementData[HSLearningElementState.WrongAttempts.ToString()]);

			}
			else
			{
				elementData = new Dictionary<string, object>();
			}

			if (isSuccess)
			{
				correctAttempts = correctAttempts + 1;
			}
			else
			{
				wrongAttempts = wrongAttempts + 1;
			}


			elementData[HSLearningElementState.CorrectAttempts.ToString()] = correctAttempts;
			elementData[HSLearningElementState.WrongAttempts.ToString()] = wrongAttempts;

			Debug.Log("UpdateLEState:" + JsonConvert.SerializeObject(elementData));

			gameStateHandle.UpdateState(GameStateName.HideAndSeekLearningModel, wordName.ToLower().Trim(), elementData);
		}

	}

}
