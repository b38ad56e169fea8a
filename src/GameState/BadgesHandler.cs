/*
 * Derives badges from per-book counters and the books-read record in the shared game state, and
 * holds newly unlocked badges per type until callers clear them. Count badges for stars, words,
 * sentences and books compare a counter with fixed thresholds, taking either the highest threshold
 * reached or only an exact hit. Streak and high-score badges read stored values directly. Per-book
 * counters come from GetBookStateData, which falls back to a zeroed default for books with no
 * saved badge state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using GameState.Internal;

namespace GameState{
	public class BadgesHandler
	{
		/// <summary>
		/// Shared game state; this class only reads it, through GetState.
		/// </summary>
		GameState.Internal.GameState gameStateHandle;
		/// <summary>
		/// Thresholds per badge type, stored ascending; the count getters sort a descending copy,
		/// so these lists keep their order.
		/// </summary>
		Dictionary<BadgeType,List<int>> subStateMaps;
		/// <summary>
		/// Badges recorded through AddBadgeFor, grouped by type, kept until a caller clears them.
		/// </summary>
		Dictionary<BadgeType,List<Badge>> newlyUnlockedBadges;

		public BadgesHandler(GameState.Internal.GameState stateHandle)
		{
			this.gameStateHandle = stateHandle;
			subStateMaps = new Dictionary<BadgeType, List<int>> ();
			subStateMaps.Add (BadgeType.WordStreak, new List<int> () { 3, 5, 10 });
			subStateMaps.Add (BadgeType.WordsSpoken, new List<int> () { 1,3, 5, 10, 15, 25, 40, 50 });
			subStateMaps.Add (BadgeType.StarsCollected, new List<int> () { 1, 3, 5, 10, 15, 25, 40, 50 });
			subStateMaps.Add (BadgeType.SentencesSpoken, new List<int> () { 1, 3, 5, 10 });
			subStateMaps.Add (BadgeType.BooksUnlocked, new List<int> () { 1, 3, 5, 10, 15, 20, 25 });
			newlyUnlockedBadges = new Dictionary<BadgeType, List<Badge>> ();
		}

		/// <summary>
		/// Returns the live dictionary, so a caller's changes alter this handler's pending badges.
		/// </summary>
		public Dictionary<BadgeType,List<Badge>> GetAllNewlyUnlockedBadges(){
			return newlyUnlockedBadges;
		}

		public void ClearAllNewlyUnlockedBadges(){
			newlyUnlockedBadges.Clear ();
		}

		/// <summary>
		/// A stored list is returned live; an unknown type gets a fresh empty list that is not
		/// stored, so adding to it records nothing.
		/// </summary>
		public List<Badge> GetNewlyUnlockedBadgesFor(BadgeType badgeType){
			if (newlyUnlockedBadges.ContainsKey (badgeType)) {
				return newlyUnlockedBadges [badgeType];
			} else {
				return new List<Badge> ();
			}

		}

		/// <summary>
		/// Empties the list but keeps the key, so later lookups return that same empty list.
		/// </summary>
		public void ClearNewlyUnlockedBadgesFor(BadgeType badgeType){
			if (newlyUnlockedBadges.ContainsKey (badgeType)) {
				newlyUnlockedBadges [badgeType].Clear();
			} 
		}
		/// <summary>
		/// Appends to the existing list for the type or starts one; the write-back matters only for
		/// a new list. Duplicates are kept.
		/// </summary>
		public void AddBadgeFor(BadgeType badgeType,Badge badge){
			List<Badge> badges = new List<Badge> ();
			if (newlyUnlockedBadges.ContainsKey (badgeType)) {
				badges = newlyUnlockedBadges [badgeType];
			}
			badges.Add (badge);
			newlyUnlockedBadges [badgeType] = badges;
		}

		/// <summary>
		/// Returns the highest threshold the book's star count reaches, or with isExactMatch only a
		/// threshold equal to it, else null. Example: 12 stars checks 50, 40, 25 and 15, then hits
		/// 10, giving id StarsCollected_10 at level 1. With isExactMatch, 12 matches nothing and
		/// the result is null; 0 stars gives null either way.
		/// </summary>
		public Badge GetStarsCaughtBadge(string bookcode,bool isExactMatch){
			Badge badge = null;
			Dictionary<string, object> bookBadgeState = GetBookStateData (bookcode);
			List<int> submaps = subStateMaps [BadgeType.StarsCollected];
			int starCount = Convert.ToInt32 (bookBadgeState [BookBadgeState.starCount.ToString ()]);
			submaps = submaps.OrderByDescending(x=>x).ToList();
			foreach (int submap in submaps) {
				bool shouldAdd = false;
				if (isExactMatch) {
					shouldAdd = starCount == submap;
				} else {
					shouldAdd = starCount >= submap;
				}

				if (shouldAdd) {
					string id = BadgeType.StarsCollected.ToString () + "_" + submap;
					badge = new Badge (BadgeType.StarsCollected, id, 1);
					break;
				}
			}
			return badge;
		}

		/// <summary>
		/// Counts every key in the books-read state, whatever it holds, and applies the same
		/// threshold rule; 4 books gives BooksUnlocked_3 and 30 gives BooksUnlocked_25.
		/// </summary>
		public Badge GetBooksUnlockedBadge(bool isExactMatch){
			Badge badge = null;
			Dictionary<string, object> bookBadgeState = (Dictionary<string, object>)gameStateHandle.GetState (GameStateName.booksRead);
			List<int> submaps = subStateMaps [BadgeType.BooksUnlocked];
			int booksUnlocked = bookBadgeState.Keys.Count;
			submaps = submaps.OrderByDescending(x=>x).ToList();
			foreach (int submap in submaps) {
				bool shouldAdd = false;
				if (isExactMatch) {
					shouldAdd = booksUnlocked == submap;
				} else {
					shouldAdd = booksUnlocked >= submap;
				}

				if (shouldAdd) {
					string id = BadgeType.BooksUnlocked.ToString () + "_" + submap;
					badge = new Badge (BadgeType.BooksUnlocked, id, 1);
					break;
				}
			}
			return badge;
		}

		/// <summary>
		/// Same threshold rule on the book's spoken-word counter; 7 words gives WordsSpoken_5, or
		/// null with isExactMatch.
		/// </summary>
		public Badge GetWordSpokenCountBadge(string bookcode,bool isExactMatch){
			Badge badge = null;
			Dictionary<string, object> bookBadgeState = GetBookStateData (bookcode);
			List<int> submaps = subStateMaps [BadgeType.WordsSpoken];
			int spokenWordCount = Convert.ToInt32 (bookBadgeState [BookBadgeState.wordSpokenCount.ToString ()]);
			submaps = submaps.OrderByDescending(x=>x).ToList();
			foreach (int submap in submaps) {
				bool shouldAdd = false;
				if (isExactMatch) {
					shouldAdd = spokenWordCount == submap;
				} else {
					shouldAdd = spokenWordCount >= submap;
				}
					
				if (shouldAdd) {
					string id = BadgeType.WordsSpoken.ToString () + "_" + submap;
					badge = new Badge (BadgeType.WordsSpoken, id, 1);
					break;
				}
			}
			return badge;
		}

		/// <summary>
		/// Same threshold rule on the sentence counter; 11 sentences gives SentencesSpoken_10.
		/// </summary>
		public Badge GetSentenceSpokenCountBadge(string bookcode,bool isExactMatch){
			Badge badge = null;
			Dictionary<string, object> bookBadgeState = GetBookStateData (bookcode);
			List<int> submaps = subStateMaps [BadgeType.SentencesSpoken];
			int spokenSentenceCount = Convert.ToInt32 (bookBadgeState [BookBadgeState.sentencesSpokenCount.ToString ()]);
			submaps = submaps.OrderByDescending(x=>x).ToList();
			foreach (int submap in submaps) {
				bool shouldAdd = false;
				if (isExactMatch) {
					shouldAdd = spokenSentenceCount == submap;
				} else {
					shouldAdd = spokenSentenceCount >= submap;
				}

				if (shouldAdd) {
					string id = BadgeType.SentencesSpoken.ToString () + "_" + submap;
					badge = new Badge (BadgeType.SentencesSpoken, id, 1);
					break;
				}
			}
			return badge;
		}

		/// <summary>
		/// Builds a badge for each streak level whose count is above zero, so the result comes from
		/// the last positive level the loop visits. Its level is that count plus one. With every
		/// count at zero, as in the default state, it returns null.
		/// </summary>
		public Badge GetWordStreakBadge(string bookcode){
			Dictionary<string, object> bookBadgeState = GetBookStateData (bookcode);
			Dictionary<string, object> streaks = (Dictionary<string, object>)bookBadgeState [BookBadgeState.wordStreak.ToString ()];
			Badge badge = null;
			foreach (string streakLevel in streaks.Keys) {
				int streakCount = Convert.ToInt32 (streaks [streakLevel]);
				if (streakCount > 0) {
					string id = BadgeType.WordStreak.ToString () + "_" + streakLevel;
					badge = new Badge (BadgeType.WordStreak, id,(streakCount+1));
				}
			}
			return badge;
		}
	   
		/// <summary>
		/// Returns null when the book has no books-read entry. Otherwise the id is always
		/// HighScore_all and the level carries the stored score, which must exist under the score
		/// key.
		/// </summary>
		public Badge GetHighScoreBadge(string bookcode){
			Badge badge = null;
			Dictionary<string, object> booksRead = (Dictionary<string, object>)gameStateHandle.GetState (GameStateName.booksRead);
			if (booksRead.ContainsKey (bookcode)) {
				Dictionary<string, object> bookRead = (Dictionary<string, object>)booksRead [bookcode];
				int score = Convert.ToInt32 (bookRead ["score"]);
				string id = BadgeType.HighScore.ToString () + "_all";
				badge = new Badge (BadgeType.HighScore, id, score);
			}
			return badge;
		}

		/// <summary>
		/// Gives the raw value behind a badge as text. For stars, words and sentences this is the
		/// counter; for high score it is the stored score; for word streak it is the last positive
		/// level key. Returns null for other types, for high score without a books-read entry, and
		/// for a streak with no positive count.
		/// </summary>
		public string GetBadgeValue(string bookcode,BadgeType bType){
			string subKey = null;
			Dictionary<string, object> bookBadgeState = GetBookStateData (bookcode);
			if (bType == BadgeType.StarsCollected) {
				subKey = string.Empty + Convert.ToInt32 (bookBadgeState [BookBadgeState.starCount.ToString ()]);
			} else if (bType == BadgeType.WordsSpoken) {
				subKey = string.Empty + Convert.ToInt32 (bookBadgeState [BookBadgeState.wordSpokenCount.ToString ()]);
			} else if (bType == BadgeType.SentencesSpoken) {
				subKey = string.Empty + Convert.ToInt32 (bookBadgeState [BookBadgeState.sentencesSpokenCount.ToString ()]);
			} else if (bType == BadgeType.HighScore) {
				Dictionary<string, object> booksRead = (Dictionary<string, object>)gameStateHandle.GetState (GameStateName.booksRead);
				if (booksRead.ContainsKey (bookcode)) {
					Dictionary<string, object> bookRead = (Dictionary<string, object>)booksRead [bookcode];
					subKey = string.Empty + Convert.ToInt32 (bookRead["score"]);
				}
			} else if (bType == BadgeType.WordStreak) {
				Dictionary<string, object> streaks = (Dictionary<string, object>)bookBadgeState [BookBadgeState.wordStreak.ToString ()];
				foreach (string streakLevel in streaks.Keys) {
					int streakCount = Convert.ToInt32 (streaks [streakLevel]);
					if (streakCount > 0) {
						subKey = string.Empty + streakLevel;
					}
				}
			}
			return subKey;
		}

		/// <summary>
		/// Returns the stored per-book badge dictionary. Otherwise it returns a new one with zero
		/// counters and streak levels 3, 5, 10 and all. That default is not added to the game
		/// state, so the getters just read zeros for it.
		/// </summary>
		public Dictionary<string,object> GetBookStateData(string bookcode){
			Dictionary<string, object> retVal = null;
			Dictionary<string, object> bookBadges = (Dictionary<string, object>)gameStateHandle.GetState (GameStateName.bookBadges);
			if(bookBadges.ContainsKey(bookcode)){
				retVal = (Dictionary<string, object>)bookBadges [bookcode];
			}else{
				retVal = new Dictionary<string, object> (){
					{BookBadgeState.wordStreak.ToString (),new Dictionary<string,object>(){
							{"3",0},
							{"5",0},
							{"10",0},{"all",0}
						}},
					{BookBadgeState.wordSpokenCount.ToString(),0},
					{BookBadgeState.sentencesSpokenCount.ToString(),0},
					{BookBadgeState.starCount.ToString(),0}
				};
				}
			return retVal;
		}


	}
}
