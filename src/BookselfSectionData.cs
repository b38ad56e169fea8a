/*
 * Groups book codes by shelf page in sets keyed "page" plus the index, so a code appears at most
 * once per page.
 */
using System.Collections.Generic;
using System.Linq;

public class BookselfSectionData{
	public Dictionary<string, HashSet<string>> pagedata;

	public BookselfSectionData(){
		pagedata = new Dictionary<string, HashSet<string>> ();
	}

	public int GetTotalPageCount(){
		return pagedata.Keys.Count;
	}

	/// <summary>
	/// A missing page gives a new empty list, and an existing page gives a copy, so editing the
	/// result leaves the set untouched.
	/// </summary>
	public List<string> GetBookCodes(int page){
		string pageName = "page"+page;
		if (pagedata.ContainsKey (pageName)) {
			return pagedata [pageName].ToList ();
		}
		return new List<string>();
	}

	public void AddBookcode(int pageindex, string bookcode){
		string pageName = "page"+pageindex;
		HashSet<string> pageBookcodes = new HashSet<string>();
		if (pagedata.ContainsKey (pageName)) {
			pageBookcodes = pagedata [pageName];
		}
		pageBookcodes.Add (bookcode);
		pagedata [pageName] = pageBookcodes;
	}

	/// <summary>
	/// On an unknown page this still stores an empty set, so GetTotalPageCount, which counts keys,
	/// goes up.
	/// </summary>
	public void RemoveBookcode(int pageindex, string bookcode){
		string pageName = "page"+pageindex;
		HashSet<string> pageBookcodes = new HashSet<string>();
		if (pagedata.ContainsKey (pageName)) {
			pageBookcodes = pagedata [pageName];
		}
		pageBookcodes.Remove (bookcode);
		pagedata [pageName] = pageBookcodes;
	}
}
