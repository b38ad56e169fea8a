/*
 * Shows the badges the game state has newly unlocked, one UIBadgePopup after another, and clears
 * them so none shows twice: the word badges after a word, every badge at the end of a book, and one
 * kind on request (a star caught).
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIBadgeManager : MonoBehaviour
{
	static readonly BadgeType[] WordBadges = { BadgeType.WordStreak, BadgeType.WordsSpoken, BadgeType.SentencesSpoken };

	public IEnumerator CheckForNewBadgesUnlockedAsync_Word()
	{
		yield return StartCoroutine(ShowNewBadges_Async(WordBadges));
	}

	public IEnumerator CheckForNewBadgesUnlockedAsync_Book()
	{
		BadgeType[] allBadges = GameInitManager.instance.stateManager.badgesHandler.GetAllNewlyUnlockedBadges().Keys.ToArray();
		yield return StartCoroutine(ShowNewBadges_Async(allBadges));
	}

	public void CheckForBadgeCollection(BadgeType badgeType)
	{
		StartCoroutine(ShowNewBadges_Async(badgeType));
	}

	IEnumerator ShowNewBadges_Async(params BadgeType[] badgeTypes)
	{
		GameState.BadgesHandler badgesHandler = GameInitManager.instance.stateManager.badgesHandler;
		foreach (BadgeType badgeType in badgeTypes)
		{
			List<Badge> badges = new List<Badge>(badgesHandler.GetNewlyUnlockedBadgesFor(badgeType));
			badgesHandler.ClearNewlyUnlockedBadgesFor(badgeType);

			foreach (Badge badge in badges)
			{
				GameObject go_Popup = ResourceLoader.instance.CreatePopup_Badge();
				go_Popup.transform.SetParent(transform, false);
				yield return StartCoroutine(go_Popup.GetComponent<UIBadgePopup>().Show_Async(badge, go_Popup.transform));
			}
		}
	}
}
