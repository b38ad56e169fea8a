/*
 * Queues named, timed analytics events and sends them with their properties. An event can be
 * started with AddEvent and later finished by one of the SendEvent overloads, which take it out of
 * the queue. Each send also pushes progress figures to the user's profile. The On… helpers build
 * one property dictionary per app action and send it at once.
 */
using UnityEngine;
using System.Collections.Generic;
using GameState;

public class FSEventManager
{

	/// <summary>
	/// Created on first access through Instance; the constructor is private, so every caller shares
	/// one queue.
	/// </summary>
	static FSEventManager instance;

	/// <summary>
	/// Pending events keyed by name; a name holds at most one event, so queuing a name twice reuses
	/// the same object.
	/// </summary>
	public Dictionary<string, MXPEvent> events;

	private FSEventManager ()
	{
		events = new Dictionary<string, MXPEvent> ();
	}

	public static FSEventManager Instance {
		get
		{
			if(instance == null)
			{
				instance = new FSEventManager ();
			}

			return instance;
		}
	}


	public void UpdateProfile(Dictionary<string, object> _properties)
	{
		Analytics.instance.updateProfile (_properties);

	}

	/// <summary>
	/// Copies the dictionary returned by GetCurrentState and overwrites or adds the book count,
	/// time in app and the subscription-page feature on it before pushing the profile update.
	/// </summary>
	private void UpdateProfileWithStates()
	{
		Dictionary<string, object> statesPropeties = GameInitManager.instance.stateManager.appStateController.GetCurrentState();
		statesPropeties["books_completed"] = GameInitManager.instance.stateManager.appStateController.GetNumberOfCompletedBooks();
		statesPropeties["total_time_in_app"] = Referral.instance.timeTaken;
		statesPropeties["appFeatures"] = GameInitManager.instance.stateManager.appStateController.GetAppFeature("subscriptionPage");
        UpdateProfile(statesPropeties);
	}

	/// <summary>
	/// Returns the existing queued event when the name is already present, merging the new
	/// properties into it. Otherwise it makes a fresh event and stores it under the name.
	/// </summary>
	public MXPEvent AddEvent(string name, Dictionary<string,object> _properties = null)
	{
		MXPEvent mxpEvent;
		if (events.ContainsKey (name)) {
			mxpEvent = events [name];
		} else 
		{
			mxpEvent = new MXPEvent (name);
		}
		if (_properties != null) 
		{
			foreach (var Key in _properties.Keys) 
			{
				mxpEvent.AddProperty (Key,_properties[Key]);
			}
		}
		events [name] = mxpEvent;

		return mxpEvent;
	}

	/// <summary>
	/// Takes the queued event out of the map, or makes a new one when none is queued. The timer is
	/// stopped before the elapsed time is read. The time is in whole seconds, so 1 h 2 min 5.7 s
	/// gives "3725". Analytics receives only the name and the caller's dictionary, which
	/// may be null. The returned event holds the merged properties and the time.
	/// </summary>
	public MXPEvent SendEvent(string name, Dictionary<string,object> _properties = null)
	{
		MXPEvent mxpEvent;
		if (events.ContainsKey (name)) {
			mxpEvent = events [name];
			events.Remove (name);

		} else {
			mxpEvent = new MXPEvent (name);
		}
	
		mxpEvent.timer.Stop ();

		if (_properties != null)
		{
			foreach (var Key in _properties.Keys) 
			{
				mxpEvent.AddProperty (Key,_properties[Key]);
			}
		}

		System.TimeSpan elapsed = mxpEvent.timer.Elapsed;
		mxpEvent.AddProperty ("Total time taken", "" + (int)elapsed.TotalSeconds);
        UpdateProfileWithStates();
        Analytics.instance.SendEvent (name, _properties);
        return mxpEvent;
	}
    /// <summary>
    /// Sends nothing unless the name is already queued, so an event is never created just to be
    /// sent.
    /// </summary>
    public void SendEventIfExistInqueue(string name, Dictionary<string, object> _properties = null)
    {
        if (events.ContainsKey(name))
        {
            SendEvent(name, _properties);
        }
    }
    //Name to be updated After events is completed
    public MXPEvent SendEvent(string tempName, string name, Dictionary<string,object> _properties = null)
	{
		MXPEvent mxpEvent;
		if (events.ContainsKey (tempName)) {
			mxpEvent = events [tempName];
			events.Remove (tempName);

		} else {
			mxpEvent = new MXPEvent (name);
		}
		mxpEvent.eventName = name;
		mxpEvent.timer.Stop ();

		if (_properties != null)
		{
			foreach (var Key in _properties.Keys) 
			{
				mxpEvent.AddProperty (Key,_properties[Key]);
			}
		}
		System.TimeSpan elapsed = mxpEvent.timer.Elapsed;
		mxpEvent.AddProperty ("Total time taken", "" + (int)elapsed.TotalSeconds);

		UpdateProfileWithStates ();
		Analytics.instance.SendEvent (name, _properties);

		return mxpEvent;
	}

	/// <summary>
	/// Forwards the event's own name and properties, so properties gathered through AddEvent reach
	/// Analytics this way.
	/// </summary>
	public void SendEvent(MXPEvent evnt)
	{
		SendEvent (evnt.eventName, evnt.properties);
	}

	public void RemoveEvent(string name)
	{
		events.Remove (name);
	}

	public void ClearAllEvents()
	{
		events.Clear ();
	}

	public void OnWordSpoken(string textToSpeak,string textSpoken, string wordDetected,string bestTextSpoken, bool isSuccess, int wordIndex, string sentence,int sentIndex, float time)
	{
		Dictionary<string,object> parameters = new Dictionary<string, object> ();
		parameters ["textToSpeak"] = textToSpeak;
		parameters ["textSpoken"] = textSpoken;
		parameters ["wordDetected"] = wordDetected;
		parameters ["bestTextSpoken"] = bestTextSpoken;
		parameters ["Status"] = isSuccess;
		parameters ["wordIndex"] = wordIndex;
		parameters ["sentenceIndex"] = sentIndex;
		parameters ["sentence"] = sentence;
		parameters ["Time taken"] = time;
		parameters ["speechAccuracy"] = MiniGameManager.instance.speechAccuracy;
		SendEvent ("Spoken Result",parameters);
	}

	public void OnSpeechRecorded(string textToSpeak,string textSpoken, string bestTextSpoken, int wordIndex, string sentence,int sentIndex, AppStateController state)
	{
		Dictionary<string,object> parameters = new Dictionary<string, object> ();
		parameters ["textToSpeak"] = textToSpeak;
		parameters ["textSpoken"] = textSpoken;
		parameters ["bestTextSpoken"] = bestTextSpoken;
		parameters ["wordIndex"] = wordIndex;
		parameters ["sentenceIndex"] = sentIndex;
		parameters ["sentence"] = sentence;
		parameters ["speechAccuracy"] = MiniGameManager.instance.speechAccuracy;
		// Fewer than two completed words, that is 0 or 1, counts as onboarding; anything else is a
		// story word.
		if (state.completedWords < 2)
			parameters ["wordType"] = "onboarding";
		else
			parameters ["wordType"] = "story";
		SendEvent ("Spoken Attempt",parameters);
	}

	public void OnModeSelected(string bookcode,string mode)
	{
		Dictionary<string,object> parameters = new Dictionary<string, object> ();
		parameters ["mode"] = mode;
		parameters ["bookName"] = bookcode;
		SendEvent ("Mode Selected",parameters);
	}

	public void OnGameStarted(string bookcode, string source)
	{
		Dictionary<string,object> parameters = new Dictionary<string, object> ();
		parameters ["source"] = source;
		parameters ["bookName"] = bookcode;
		parameters ["sentenceIndex"] = MiniGameManager.instance.currentPageIndex;
		parameters ["wordIndex"] = MiniGameManager.instance.wordListIndex;
		SendEvent ("Game Started",parameters);
	}

	public void OnPageChanged(MBook mBook,MPage previous,MPage current)
	{
		Dictionary<string,object> parameters = new Dictionary<string, object> ();
		parameters ["bookName"] = mBook.bookcode;
		parameters ["pageNumber"] = current.page_id;   
		parameters ["sentence"] = current.GetText();   

		// Compares page ids to pick the direction; equal ids send no event.
		if (previous.page_id < current.page_id) 
		{
			SendEvent ("Navigated To Next Page",parameters);
		} 
		else if (previous.page_id > current.page_id) 
		{
			SendEvent ("Navigated To Previous Page",parameters);
		}


	}

	public void OnBookClosed(UIBook uiBook)
	{
		Dictionary<string,object> parameters = new Dictionary<string, object> ();
		parameters ["bookName"] = uiBook.mBook.bookcode;
		// Reads the current page id at exit time, so this must run before the book's page state is
		// torn down.
		parameters ["currentPage"] = uiBook.GetCurrentPage().page_id;  
		SendEvent ("Book Reading Exited",parameters);
	}

	public void OnPageShown(string bookcode, int sentenceIndex, int wordIndex)
	{
		Dictionary<string,object> parameters = new Dictionary<string, object> ();
		parameters ["bookName"] = bookcode;
		parameters ["sentenceIndex"] = sentenceIndex;  
		parameters ["wordIndex"] = wordIndex;  
		SendEvent ("Story Page Shown",parameters);
	}

    public void OnWordSelectedForHS(List<HideAndSeekWord> words)
    {
        var wordList = new List<string>();
        foreach(var word in words)
        {
            wordList.Add(word.wordName);
        }
        string eventName = "Selected Words For HideAndSeek";
        Dictionary<string, object> param = new Dictionary<string, object>();
        // Only the word names are sent, joined into one string by StringUtil.
        param.Add("words",StringUtil.ConvetToString(wordList));
        SendEvent(eventName,param);
    }
}
