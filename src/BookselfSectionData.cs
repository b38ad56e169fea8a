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

	public List<string> GetBookCodes(int page){
		string pageName = "page"+page;
		if (pagedata.ContainsKey (pageName)) {
			return pagedata [pageName].ToList ();
		}
		return new List<string>();
	}

	public void AddBookcode(int pageindex, string bookcode){
		string pageName = "page"+pageindex;
		HashSet<string> setDate = new HashSet<string>();
		if (pagedata.ContainsKey (pageName)) {
			setDate = pagedata [pageName];
		}
		setDate.Add (bookcode);
		pagedata [pageName] = setDate;
	}

	public void RemoveBookcode(int pageindex, string bookcode){
		string pageName = "page"+pageindex;
		HashSet<string> setDate = new HashSet<string>();
		if (pagedata.ContainsKey (pageName)) {
			setDate = pagedata [pageName];
		}
		setDate.Remove (bookcode);
		pagedata [pageName] = setDate;
	}
}
