/*
 * The settings the game lets a remote config tune, with the values it ships with. The asset bundle key
 * names (FeaturesKeyName, PhonemesKeyName, RedpacketKeyName, SubscriptionKeyName), EnablePreview, PromoBooks
 * and PromoBookSubscription are read from the remote config (UnityEngine.RemoteSettings), the shipped
 * values as defaults; the others are the values the game runs on.
 *
 * The subscription checks are Lua sources that callers run with MoonSharp (AppStateController's
 * HasValidSubscription, BookShelfScreenManager's promo books). The subscription state reaches Lua as
 * the number of GameState.Internal.SubscriptionState: Trial 0, Subscribed 1, Expired 2, Preview 3.
 * - FirstCheck(state, isFreeBook): Subscribed and Preview open every book; Trial opens a book of the
 *   Trial free list (isFreeBook); anything else goes on to the second check.
 * - SecondCheck(isValidBook, debugModeEnabled): the book must be on the current state's own list
 *   (for Expired, the Expired free list); the debug flag opens nothing.
 * - PromoBookSubscription(): runs only for a book on PromoBooks, which is empty unless the remote config names some.
 */
using System.Collections.Generic;

public class RemoteSettingsHelper
{
	public static readonly RemoteSettingsHelper instance = new RemoteSettingsHelper();

	#region Chase game

	/// <summary>Seconds the worm chases a word (MiniGameManager's own default is 12).</summary>
	public readonly float PuzzleChaseTime = 12f;

	/// <summary>Seconds for the two training words of the first chase, which show no timer.</summary>
	public readonly float TraningWordsChaseTime = 20f;

	/// <summary>The two words the first chase trains with (indexed by completedWords 0 and 1).</summary>
	public readonly List<Word> TrainingWords = new List<Word>
	{
		new Word { wordName = "hello" },
		new Word { wordName = "apple" }
	};

	/// <summary>Successes after which a word counts as learnt; its count stops there.</summary>
	public readonly int MAX_SUCCESS_COUNT = 3;

	/// <summary>A word tested on one of the last this-many pages is not tested again.</summary>
	public readonly int DONT_REPEAT_TILL_PAGES = 2;

	#endregion

	#region App asset bundles

	public string FeaturesKeyName { get { return UnityEngine.RemoteSettings.GetString("FeaturesKeyName", "default"); } }
	public string PhonemesKeyName { get { return UnityEngine.RemoteSettings.GetString("PhonemesKeyName", "default"); } }
	public string RedpacketKeyName { get { return UnityEngine.RemoteSettings.GetString("RedpacketKeyName", "default"); } }

	/// <summary>The paywall variant: "default"; "page_A" and "page_B" are the variants with their own prefabs.</summary>
	public string GetSubscriptionKeyName()
	{
		return UnityEngine.RemoteSettings.GetString("SubscriptionKeyName", "default");
	}

	#endregion

	#region Features

	public bool EnablePreview { get { return UnityEngine.RemoteSettings.GetBool("EnablePreview", false); } }
	public readonly bool EnablePromocode = true;
	public readonly bool triggerNotificationPermissionAtFirst = false;

	#endregion

	#region Red packet and invites

	public readonly bool ShowRedPacketIcon = true;
	public readonly int NumberOfInviteTokens = 5;
	/// <summary>Callers append "?ID=…&amp;mode=…".</summary>
	public readonly string InviteLink = "https://link.example.org/redpacket";
	public readonly string RedPacketTitle = "A red packet for you!";
	public readonly string RedPacketText = "Open it and read stories with me.";

	#endregion

	#region Subscription checks (Lua)

	public readonly string HasValidSubscriptionFirstCheck = @"
function FirstCheck(state, isFreeBook)
	if state == 1 or state == 3 then
		return true
	end
	if state == 0 then
		return isFreeBook == true
	end
	return false
end";

	public readonly string HasValidSubscriptionSecondCheck = @"
function SecondCheck(isValidBook, debugModeEnabled)
	return isValidBook == true
end";

	/// <summary>Comma-separated book codes of a promotion: none by default.</summary>
	public string PromoBooks { get { return UnityEngine.RemoteSettings.GetString("PromoBooks", string.Empty); } }

	public string PromoBookSubscription { get { return UnityEngine.RemoteSettings.GetString("PromoBookSubscription", @"
function PromoBookSubscription()
	return false
end"); } }

	#endregion
}
