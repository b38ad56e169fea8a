/*
 * Indexes book metadata both by book code and by level. The two dictionaries must stay in step,
 * and AddBookMetaData and RemoveBookMeta update them together.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class MLibrary 
{
	public Dictionary<string, MBookMetaData> metaDict;
	public Dictionary<string, List<MBookMetaData>> metaDictbyLevel;

	public MLibrary()
	{
		metaDict = new Dictionary<string, MBookMetaData>();
		metaDictbyLevel = new Dictionary<string, List<MBookMetaData>>();

	}

	public void AddBookMetaData(MBookMetaData meta){

		// Removing first takes any older entry for the same code out of its level list, even when
		// the level has changed.
		RemoveBookMeta (meta.bookcode);
		metaDict[meta.bookcode] = meta;

		if (!metaDictbyLevel.ContainsKey (meta.level)) {
			metaDictbyLevel [meta.level] = new List<MBookMetaData>();
		}
		metaDictbyLevel [meta.level].Add (meta);
	}

	public MBookMetaData GetMetaData(string bookcode){
		if (metaDict.ContainsKey (bookcode)) {
			return metaDict [bookcode];
		} else {
			return null;
		}
	}

	public void RemoveBookMeta(string bookcode){
		if (metaDict.ContainsKey (bookcode)) {
			// A level list that becomes empty is kept as a key.
			metaDictbyLevel [metaDict [bookcode].level].Remove (metaDict [bookcode]);
			metaDict.Remove(bookcode);
		}
	}
}
