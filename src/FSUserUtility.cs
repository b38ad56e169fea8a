/*
 * Static helpers that turn the loosely typed dictionaries stored on a Parse user into typed ones
 * and check whether a user has a mobile number. They also write book codes or a receipt back to
 * the user and start a save in the background.
 */
using Parse;
using UnityEngine;
using System;
using System.Collections.Generic;

public class FSUserUtility
{
	public FSUserUtility ()
	{
	}
	
	/// <summary>
	/// Flattens every group into one lookup keyed and valued by book code, so {freeBooks: [A, B],
	/// other: [B]} gives {A: A, B: B}.
	/// </summary>
	public static Dictionary<string,string> UserBooksAsDict(Dictionary<string,object> userBookDict)
	{
		
		Dictionary<string,string> bookDict = new Dictionary<string,string>();
		
		foreach (string key in userBookDict.Keys) {
			List<object> bookList = userBookDict[key] as List<object>;
			foreach (object bb in bookList) {
				
				string bk = bb as string;
				bookDict[bk] = bk;
			}
		}
		return bookDict;
	}
	
	/// <summary>
	/// Keeps the grouping and turns each group's object list into a list of strings.
	/// </summary>
	public static Dictionary<string,List<string>> UserBooksAsFPDict(Dictionary<string,object> userBookDict)
	{
		
		Dictionary<string,List<string>> bookDict = new Dictionary<string,List<string>>();
		
		foreach(string key in userBookDict.Keys)
		{
			List<object> bookList = userBookDict[key] as List<object>;
			List<string> bookCodeList = new List<string>();
			foreach (object bb in bookList) {
				
				string bk = bb as string;
				bookCodeList.Add(bk);
			}
			bookDict[key] = bookCodeList;
		}
		return bookDict;
	}
	
	public static bool IsRegisteredUser(ParseUser fsUser)
	{
		// A user counts as registered only when Mobile is present, not null and not blank after
		// trimming.
		if(fsUser != null && fsUser.ContainsKey("Mobile") && fsUser["Mobile"] != null && !((string)fsUser["Mobile"]).Trim().Equals(string.Empty))
		{
			Debug.Log("IsRegisteredUser" + (string)fsUser["Mobile"]);
			return true;
		}
		Debug.Log("IsRegisteredUser" + false);
		return false;
	}
	
	public static Dictionary<string,int> PuzzleFactorsAsDict(Dictionary<string,object> puzzleFactors)
	{
		Dictionary<string,int> pFactors = new Dictionary<string, int>();
		foreach(string bc in puzzleFactors.Keys)
		{
			// Convert.ToInt32 accepts any numeric type. A double such as 2.5 rounds to even,
			// giving 2, and a value outside the int range throws.
			int pf = Convert.ToInt32(puzzleFactors[bc]);
			pFactors[bc] = pf;
		}
		return pFactors;
	}
	
	
	public static Dictionary<string,int> PuzzleLevelAsDict(Dictionary<string,object> puzzleLevel)
	{
		Dictionary<string,int> pLevel = new Dictionary<string, int>();
		foreach(string bc in puzzleLevel.Keys)
		{
			int pl = Convert.ToInt32(puzzleLevel[bc]);
			pLevel[bc] = pl;
		}
		return pLevel;
	}
	
	
	
	
	
	public static void AddBookCodeToUserBooks(string bookCode,ParseUser fsUser)
	{
		if(fsUser != null)
		{
			
			Dictionary<string,object> updatedUserBookDict = new Dictionary<string, object>();
			if(fsUser.ContainsKey("UserBooks"))
			{
				fsUser.TryGetValue("UserBooks", out updatedUserBookDict);
			}
			List<object> updatedBooks = new List<object>();
			if(updatedUserBookDict.ContainsKey("freeBooks"))
			{
				updatedBooks = updatedUserBookDict["freeBooks"] as List<object>;
			}
			// The code is appended with no duplicate check, and the save that follows starts
			// without being awaited.
			updatedBooks.Add(bookCode);
			updatedUserBookDict["freeBooks"] = updatedBooks;
			
			fsUser["UserBooks"] = updatedUserBookDict;
			fsUser.SaveAsync();
		}	
	}

	
	public static void SaveReceiptToParse(string receipt)
	{
		if(ParseUser.CurrentUser != null)
		{
			ParseUser.CurrentUser["AppReceipt"] = receipt;
			ParseUser.CurrentUser.SaveAsync();
		}
	}


}
