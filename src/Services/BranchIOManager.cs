/*
 * Share and invite links, and the books a referral gifted. The link service is outside the game and
 * not reached: a link is made here as a plain URL carrying its parameters, and the referral the
 * service would report is read from branch_referral.json in the data folder, e.g.
 *   { "isReceiver": true, "unlockedBooks": [ "daddy_and_me" ] }
 * Reading the gifted books takes them out of the file, so the gift is announced once, and adds them
 * to the free books lists (AppStateController.AddBooksToFreeBooksList).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class BranchIOManager
{
	public static readonly BranchIOManager instance = new BranchIOManager();

	private const string LINK_ROOT = "https://link.example.org/";
	private const string REFERRAL_FILE = "branch_referral.json";

	private class ReferralData
	{
		public bool isReceiver;
		public List<string> unlockedBooks = new List<string>();
	}

	#region Links

	/// <summary>Calls onComplete with the link to the book and no error.</summary>
	public void CreateBranchShareStoryLink(string bookcode, string sender, string title, string message, Action<string, string> onComplete)
	{
		onComplete(MakeLink("story", "bookcode", bookcode, "sender", sender, "title", title, "message", message), null);
	}

	/// <summary>Calls onComplete with the invite link and no error.</summary>
	public void CreateBranchInviteLink(string sender, string title, string message, Action<string, string> onComplete)
	{
		onComplete(MakeLink("invite", "sender", sender, "title", title, "message", message), null);
	}

	/// <summary>LINK_ROOT + feature + "?" + the escaped name=value pairs.</summary>
	private static string MakeLink(string feature, params string[] namesAndValues)
	{
		IEnumerable<string> pairs = Enumerable.Range(0, namesAndValues.Length / 2)
			.Select(i => namesAndValues[2 * i] + "=" + Uri.EscapeDataString(namesAndValues[2 * i + 1] ?? string.Empty));
		string link = LINK_ROOT + feature + "?" + string.Join("&", pairs.ToArray());
		Debug.Log("Link made: " + link);
		return link;
	}

	#endregion

	#region Referral

	public bool IsEnoughCreditsAvailToUnlockBook()
	{
		return ReadReferral().unlockedBooks.Count > 0;
	}

	public bool IsReceiver()
	{
		return ReadReferral().isReceiver;
	}

	/// <summary>The gifted books; they are taken out of the referral file and join the free books lists.</summary>
	public List<string> GetUnlockedBooks()
	{
		ReferralData referral = ReadReferral();
		List<string> books = referral.unlockedBooks;
		if (books.Count > 0)
		{
			referral.unlockedBooks = new List<string>();
			File.WriteAllText(ReferralPath, JsonConvert.SerializeObject(referral));
			GameInitManager.instance.stateManager.appStateController.AddBooksToFreeBooksList(books);
		}
		return books;
	}

	#endregion

	private static string ReferralPath
	{
		get { return Path.Combine(Application.persistentDataPath, REFERRAL_FILE); }
	}

	private static ReferralData ReadReferral()
	{
		string path = ReferralPath;
		ReferralData referral = File.Exists(path) ? JsonConvert.DeserializeObject<ReferralData>(File.ReadAllText(path)) : null;
		return referral ?? new ReferralData();
	}
}
