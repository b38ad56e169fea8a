/*
 * Wraps a shared game-state store with typed accessors and the subscription rules for the app.
 * Every read and write goes through the GameState handle passed to the constructor, and values
 * come back as boxed objects or nested string-keyed dictionaries that are cast here.
 * SetStateForUserState turns a named onboarding stage into a set of public UI flags. The
 * subscription members keep start and end dates as formatted strings, move the subscription state
 * between Trial, Preview, Subscribed and Expired, and let remotely supplied Lua scripts decide
 * book access. A promocode lookup on Parse finishes on a background task and is queued back to the
 * main thread before it changes any state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameState;
using GameState.Internal;
using Parse;

namespace GameState {
/// <summary>
/// Holds no game data of its own apart from the public flags and the last stage name; everything
/// else is read from or written to gameStateHandle on each call.
/// </summary>
public class AppStateController  {


	/// <summary>
	/// The public flags below are written together by SetStateForUserState and read by callers as
	/// one configuration for the current stage.
	/// </summary>
	public bool	showTimer;
	public float chaseTime;
	public int repeatCount;
	public bool	wormSpeaksAndAte;
	public int	completedWords;
	public bool startShowingStar;
	public bool showProgressBar;
	public bool showFillInTheBlanks;
	public bool chase;


	/// <summary>
	/// Store that every getter and setter in this class delegates to; it is set once by the
	/// constructor and never replaced.
	/// </summary>
	GameState.Internal.GameState gameStateHandle;

	/// <summary>
	/// Last name passed to SetStateForUserState, returned by GetCurrentAppState; it starts as
	/// "Initial" before any call.
	/// </summary>
	string currentAppState = "Initial";

	public AppStateController(GameState.Internal.GameState stateHandle){
		gameStateHandle = stateHandle;
	}

	public void SetStateForBonusWord () {
    }

	/// <summary>
	/// The name is stored before the switch, so GetCurrentAppState echoes even an unknown name.
	/// Every case except "Initial" assigns all nine flags, so a call fully replaces the previous
	/// configuration; "Initial" leaves the flags as they were, which on a fresh instance means
	/// false and zero.
	/// </summary>
	public void SetStateForUserState(string state){
		
		currentAppState = state;

		switch (state) {
		// No flags are touched here, so values from an earlier stage stay in effect.
		case "Initial":
			
			break;

		// The two training stages use TraningWordsChaseTime from remote settings; every other
		// stage uses PuzzleChaseTime.
		case "TrainPuzzle":
		
			showTimer = false;
			chaseTime =  RemoteSettingsHelper.instance.TraningWordsChaseTime;			
			wormSpeaksAndAte = false;
			repeatCount = 1;
			completedWords = 0;
			showProgressBar = false;
			startShowingStar = false;
			showFillInTheBlanks = false;
			chase = true;		
			break;

		// Same as TrainPuzzle except completedWords starts at 1 instead of 0.
		case "TrainPuzzleAgain":
			
			showTimer = false;
			chaseTime = RemoteSettingsHelper.instance.TraningWordsChaseTime;		
			wormSpeaksAndAte = false;
			repeatCount = 1;
			completedWords = 1;
			showProgressBar = false;
			startShowingStar = false;
			showFillInTheBlanks = false;
			chase = true;		
			break;

		// The only stage that sets chase to false.
		case "OnBoardingDone":
			showTimer = false;
			chaseTime = RemoteSettingsHelper.instance.PuzzleChaseTime;	
			wormSpeaksAndAte = false;
			repeatCount = 1;
			completedWords = 1;
			showProgressBar = false;
			startShowingStar = false;
			showFillInTheBlanks = false;
			chase = false;		
			break;

		case "FirstPage":
			showTimer = true;
			chaseTime = RemoteSettingsHelper.instance.PuzzleChaseTime;	
			wormSpeaksAndAte = false;
			repeatCount = 1;
			completedWords = 2;
			showProgressBar = false;
			startShowingStar = false;
			showFillInTheBlanks = true;
			chase = true;		
			break;
		
		// Identical to FirstPage except that the timer stays hidden.
		case "FirstStoryPage":
			showTimer = false;
			chaseTime = RemoteSettingsHelper.instance.PuzzleChaseTime;	
			wormSpeaksAndAte = false;
			repeatCount = 1;
			completedWords = 2;
			showProgressBar = false;
			startShowingStar = false;
			showFillInTheBlanks = true;
			chase = true;		
			break;

		case "ProgressBarShown":
			showTimer = true;
			chaseTime = RemoteSettingsHelper.instance.PuzzleChaseTime;
			wormSpeaksAndAte = false;
			repeatCount = 1;
			completedWords = 2;
			showProgressBar = true;
			startShowingStar = false;
			showFillInTheBlanks = true;
			chase = true;		
			break;

		// Both names share one configuration; it adds the star on top of the ProgressBarShown
		// settings.
		case "StarShown":
		case "HookDone":
			showTimer = true;
			chaseTime = RemoteSettingsHelper.instance.PuzzleChaseTime;	
			wormSpeaksAndAte = false;
			repeatCount = 1;
			completedWords = 2;
			showProgressBar = true;
			startShowingStar = true;
			showFillInTheBlanks = true;
			chase = true;		
			break;

		// These three book stages get the same flags as StarShown and HookDone.
		case "OneBookDone":
		case "SecondBookStarted":
		case "TwoOrMoreBooksDone":

			showTimer = true;
			chaseTime = RemoteSettingsHelper.instance.PuzzleChaseTime;	
			wormSpeaksAndAte = false;
			repeatCount = 1;
			completedWords = 2;
			showProgressBar = true;
			startShowingStar = true;
			showFillInTheBlanks = true;
			chase = true;		
			break;

		// Unknown names log "Error" and fall back to a timer-on setup with the progress bar, star
		// and fill-in-the-blanks turned off.
		default:
			Debug.Log ("Error");
			showTimer = true;
			chaseTime =  RemoteSettingsHelper.instance.PuzzleChaseTime;	
			wormSpeaksAndAte = false;
			repeatCount = 1;
			completedWords = 2;
			showProgressBar = false;
			startShowingStar = false;
			showFillInTheBlanks = false;
			chase = true;		
			break;
		}

	}

	/// <summary>
	/// Calls Equals on bookCode, so bookCode must not be null; a null stored story just gives
	/// false.
	/// </summary>
	public bool IsCurrentStory (string bookCode) {
		if (bookCode.Equals (gameStateHandle.GetState (GameStateName.currentStory))) {
			return true;
		}
		return false;
    }

    public bool ShouldShowAgeSelectionPage () {
		// The unboxing cast needs the stored age to be a boxed int; a stored age of 0 is what
		// makes the age page show.
		if ((int)gameStateHandle.GetState (GameStateName.age) == 0) {
			return true;
		} 
		return false;
    }

    public bool ShouldShowResumeButton () {
		// A stored empty story string hides the resume button; any other value shows it.
		if (((string)gameStateHandle.GetState (GameStateName.currentStory)).Equals (string.Empty)) {
			return false;
		}
		return true;
    }

	public Dictionary<string,object> GetCompletedBooks (){
		return  (Dictionary<string,object>) gameStateHandle.GetState (GameStateName.booksRead);
	}

	/// <summary>
	/// Checks the normal reading list first and only looks at the hide-and-seek list when the book
	/// is not found there.
	/// </summary>
	public bool IsCompletedBook (string bookcode){
		bool isDone = IsReadBook (bookcode);

		if (!isDone) {
			isDone = IsHideAndSeekDone (bookcode);
		}
		return isDone;
	}

	/// <summary>
	/// Only the keys of the booksRead dictionary are compared with bookcode; the values are
	/// ignored.
	/// </summary>
	public bool IsReadBook (string bookcode){

		Dictionary<string,object> completedBooks = GetCompletedBooks ();
		var enumerator = completedBooks.GetEnumerator();

		while(enumerator.MoveNext()){
			var kvp = enumerator.Current;
			if (kvp.Key.Equals (bookcode)) {
				return true;
			}
		}
		return false;
	}

	public Dictionary<string,object> GetHSCompletedBooks(){
		return  (Dictionary<string,object>) gameStateHandle.GetState (GameStateName.HSBooksRead);
	}

	/// <summary>
	/// Same key scan as IsReadBook, run over the HSBooksRead dictionary.
	/// </summary>
	public bool IsHideAndSeekDone (string bookcode){

		Dictionary<string,object> completedBooks = GetHSCompletedBooks ();
		var enumerator = completedBooks.GetEnumerator();

		while(enumerator.MoveNext()){
			var kvp = enumerator.Current;
			if (kvp.Key.Equals (bookcode)) {
				return true;
			}
		}
		return false;
	}

	public string GetCurrentStory (){
		return  (string)gameStateHandle.GetState (GameStateName.currentStory);
	}

	public int GetCurrentPage (){
		// Convert.ToInt32 accepts any numeric boxed type, unlike the direct (int) casts used
		// elsewhere in this class.
		return System.Convert.ToInt32 (gameStateHandle.GetState (GameStateName.currentPage));
	}

	public int GetCurrentStoryScore (){
		return System.Convert.ToInt32 (gameStateHandle.GetState (GameStateName.currentStoryScore));
	}

	public MiniGameType GetCurrentGameType () {
		string _gameType = (string)gameStateHandle.GetState (GameStateName.currentGame);
		// The stored string is converted to MiniGameType through EnumEx.GetValueFromDescription.
		return EnumEx.GetValueFromDescription<MiniGameType>  (_gameType);
	}

	public Dictionary<string,object> GetCurrentState () {
		return gameStateHandle.GetCurrentState ();
	}

	public string GetUserGroup () {
		return ((string)gameStateHandle.GetState (GameStateName.UserGroup));
    }

    public string GetAppAssetsKeyName(string featureName)
    {
        // AppAssetBundles maps a feature name to a dictionary; null comes back when the feature or
        // its KeyName entry is missing.
        Dictionary<string, object> AppAssetBundles = (Dictionary<string, object>)gameStateHandle.GetState(GameStateName.AppAssetBundles);
		if (AppAssetBundles.ContainsKey (featureName)) {
			Dictionary<string, object> featureDict = ((Dictionary<string, object>)AppAssetBundles [featureName]);
			if (featureDict.ContainsKey ("KeyName")) {
				return (string)featureDict ["KeyName"];
			}
		}
		return null;
    }

	/// <summary>
	/// Same lookup as GetAppAssetsKeyName, reading the BundleName entry instead.
	/// </summary>
	public string GetAppAssetsBundleName(string featureName)
    {
        Dictionary<string, object> AppAssetBundles = (Dictionary<string, object>)gameStateHandle.GetState(GameStateName.AppAssetBundles);
		if (AppAssetBundles.ContainsKey (featureName)) {
			Dictionary<string, object> featureDict = ((Dictionary<string, object>)AppAssetBundles [featureName]);
			if (featureDict.ContainsKey ("BundleName")) {
				return (string)featureDict ["BundleName"];
			}
		}
		return null;
    }

    public DateTime GetSubscriptionStartDate()
    {
        string subscriptionStartDateStr = (string)gameStateHandle.GetState(GameStateName.SubscriptionStartDate);
        DateTime subscriptionStartDate;
        // The return value of TryParseExact is ignored, so a string that does not match the format
        // gives DateTime.MinValue.
        DateTime.TryParseExact(subscriptionStartDateStr, "yyyy-MM-dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out subscriptionStartDate);
        return subscriptionStartDate;
    }

    public void SetSubscriontStartDate(DateTime startDate)
    {
        // Writes in the same format the getters parse, so sub-second precision is dropped on the
        // round trip.
        gameStateHandle.SetState(GameStateName.SubscriptionStartDate, startDate.ToString("yyyy-MM-dd HH:mm:ss"));
    }

    public DateTime GetSubscriptionEndDate()
    {
        string subscriptionEndDateStr = (string)gameStateHandle.GetState(GameStateName.SubscriptionEndDate);
        DateTime subscriptionEndDate;
        // As with the start date, a stored string that does not parse gives DateTime.MinValue,
        // which counts as already past in every comparison below.
        DateTime.TryParseExact(subscriptionEndDateStr, "yyyy-MM-dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out subscriptionEndDate);
        return subscriptionEndDate;
    }

    /// <summary>
    /// Without force the end date only moves later: with a stored end on day 10, a new end on day 5
    /// is ignored and day 12 is written. force writes the value whatever it is.
    /// </summary>
    public void SetSubscriptionEndDate(DateTime endDateNew, bool force = false)
    {
        DateTime currentEndDate = GetSubscriptionEndDate();
        if (DateTime.Compare(endDateNew, currentEndDate) > 0 || force)
        {
            gameStateHandle.SetState(GameStateName.SubscriptionEndDate, endDateNew.ToString("yyyy-MM-dd HH:mm:ss"));
        }
    }

    public SubscriptionState GetSubscriptionState()
    {
        string _state = (string)gameStateHandle.GetState(GameStateName.SubscriptionState);
        SubscriptionState state = EnumEx.GetValueFromDescription<SubscriptionState>(_state);
        return state;
    }

    /// <summary>
    /// The three count getters return 0 when the entitlement is missing and throw if the stored
    /// value cannot be converted to an int.
    /// </summary>
    public int GetStoriesAllowedLifetimeCount(SubscriptionState state)
    {
        int count = 0;
        object _count = GetSubscriptionEntitlement(state, SubscriptionEntitlement.StoriesAllowedLifetime);
        if (_count != null)
        {
            count = System.Convert.ToInt32(_count);
        }
        return count;
    }

    public int GetStoriesAllowedPerDayCount(SubscriptionState state)
    {
        int count = 0;
        object _count = GetSubscriptionEntitlement(state, SubscriptionEntitlement.StoriesAllowedPerDay);
        if (_count != null)
        {
            count = System.Convert.ToInt32(_count);
        }
        return count;
    }

    /// <summary>
    /// A negative period means no time limit in HasValidSubscriptionEndDate and
    /// UpdateSubscriptionEndDateForCurrentState; a missing period gives 0.
    /// </summary>
    public int GetSubscriptionPeriod(SubscriptionState state)
    {

        int period = 0;
        object _period = GetSubscriptionEntitlement(state, SubscriptionEntitlement.SubscriptionPeriod);
        if (_period != null)
        {
            period = System.Convert.ToInt32(_period);
        }
        return period;
    }

    /// <summary>
    /// Each entry is cast to string; a missing entitlement gives an empty list, which HasValidBook
    /// treats as allowing every book.
    /// </summary>
    public List<string> GetAllowedBookList(SubscriptionState state)
    {

        List<object> bookList = (List<object>)GetSubscriptionEntitlement(state, SubscriptionEntitlement.bookList);
        List<string> list = new List<string>();
        if (bookList != null)
        {
            foreach (var b in bookList)
            {
                list.Add((string)b);
            }
        }
        return list;
    }

	public List<string> GetRecentlyReadBookList(){
		List<object> bookList = (List<object>) gameStateHandle.GetState (GameStateName.RecentlyReadBooks);
		List<string> list = new List<string>();
		if (bookList != null)
		{
			foreach (var b in bookList)
			{
				list.Add((string)b);
			}
		}
		return list;
	}

    /// <summary>
    /// SubscriptionConfig is keyed by the enum names of the state and then of the entitlement, so
    /// the config keys must match those names exactly; null comes back if either level is missing.
    /// </summary>
    public object GetSubscriptionEntitlement(SubscriptionState state, SubscriptionEntitlement entitlement)
    {
        object result = null;
        Dictionary<string, object> subscriptionConfig = (Dictionary<string, object>)gameStateHandle.GetState(GameStateName.SubscriptionConfig);
        if (subscriptionConfig.ContainsKey(state.ToString()))
        {
            Dictionary<string, object> config = (Dictionary<string, object>)subscriptionConfig[state.ToString()];
            if (config.ContainsKey(entitlement.ToString()))
            {
                result = config[entitlement.ToString()];
            }
        }
        return result;
    }

    /// <summary>
    /// Runs only in Trial and only while the stored start string is empty, so repeated calls do not
    /// restart the trial.
    /// </summary>
    public void SetStartAndEndDateForTrailIfNotSet()
    {
        SubscriptionState currentState = GetSubscriptionState();
        if (currentState == SubscriptionState.Trial)
        {
            string subscriptionStartDateStr = (string)gameStateHandle.GetState(GameStateName.SubscriptionStartDate);
            if (subscriptionStartDateStr.Equals(string.Empty))
            {
                //First time Trial started.
                DateTime startDate  = DateTime.UtcNow;
                SetSubscriontStartDate(startDate);
                // The end is start plus period days, for example now plus 30 for a 30-day trial;
                // it is not forced, so an end already stored further ahead is kept.
                int period = GetSubscriptionPeriod(currentState);
                if (period >= 0)
                {
                    startDate = startDate.AddDays(period);
                    SetSubscriptionEndDate(startDate);
                }
            }
        }
    }

    /// <summary>
    /// Looks up Parse Promocode objects whose Code equals the stored promocode; the result arrives
    /// on a task continuation and is handed to the main thread before any state changes.
    /// </summary>
    public void UpdatePromocodeFromSeverIfNeeded()
    {
        string promocode = (string)gameStateHandle.GetState(GameStateName.Promocode);
        var query = new ParseQuery<Promocode>().WhereEqualTo("Code", promocode);
        query.FindAsync().ContinueWith(t => { 
		SceneLoom.Loom.QueueOnMainThread (() => {
			// A failed or faulted query is dropped silently; only the first match is used, and
			// SetSubscriptionDateFromPromocode applies it only if it extends the end date.
			if (t.IsCompleted && t.Exception == null) {
				IEnumerable<Promocode> result = t.Result;
	            List<Promocode> codeList = result.ToList();
	            if (codeList.Count > 0)
	            {
	                SetSubscriptionDateFromPromocode(codeList[0]);
	            }
			}
		});
		});
    }

    /// <summary>
    /// An invalid Preview falls back to Trial; any other invalid state, Expired included, becomes
    /// Expired.
    /// </summary>
    public void UpdateSubscriptionStateIfNeed()
    {
        SubscriptionState subscriptionState = GetSubscriptionState();
        bool valid = HasValidSubscriptionEndDate(subscriptionState);

        if (!valid)
        {
            if (subscriptionState == SubscriptionState.Preview)
            {
                gameStateHandle.SetState(GameStateName.SubscriptionState, SubscriptionState.Trial.ToString());
            }
            else
            {
                gameStateHandle.SetState(GameStateName.SubscriptionState, SubscriptionState.Expired.ToString());
            }
        }
    }

    /// <summary>
    /// Recomputes the end as stored start plus the current state's period, but without force, so it
    /// can only push the end later; a negative period clears the stored end instead.
    /// </summary>
    public void UpdateSubscriptionEndDateForCurrentState()
    {
        SubscriptionState currentState = GetSubscriptionState();
        DateTime startDate = GetSubscriptionStartDate();
        int period = GetSubscriptionPeriod(currentState);
        if (period >= 0)
        {
            DateTime endDate = startDate.AddDays(period);
            SetSubscriptionEndDate(endDate);
        }
        else
        {
            gameStateHandle.SetState(GameStateName.SubscriptionEndDate, string.Empty);
        }
    }

    /// <summary>
    /// Subscribed and Preview always need an end date that has not passed. Other states are also
    /// valid when their period is negative. A missing period gives 0, and then a missing end date
    /// (MinValue) makes the state invalid.
    /// </summary>
    public bool HasValidSubscriptionEndDate(SubscriptionState state)
    {
        int period = GetSubscriptionPeriod(state);
        DateTime currentDate = DateTime.UtcNow;
        DateTime endDate = GetSubscriptionEndDate();

        if (state == SubscriptionState.Subscribed || state == SubscriptionState.Preview)
        {
            return DateTime.Compare(endDate, currentDate) >= 0;
        }
        return (period < 0 || DateTime.Compare(endDate, currentDate) >= 0);
    }

    /// <summary>
    /// An empty or missing list allows every book; otherwise only the listed codes are allowed.
    /// </summary>
    public bool HasValidBook(SubscriptionState state, string bookCode)
    {
        List<string> allowedBookList = GetAllowedBookList(state);
        if (allowedBookList.Count <= 0)
        {
            //When books list is empty all books is allowed
            return true;
        }
        return allowedBookList.Contains(bookCode);
    }

    /// <summary>
    /// Free books are the ones on the given state's list, Trial by default; unlike HasValidBook, an
    /// empty list means no free books.
    /// </summary>
    public bool IsFreeBook(string bookCode, SubscriptionState state = SubscriptionState.Trial)
    {
        //Free book defind by SubscriptionTrial books list only
        List<string> freeBooksList = GetAllowedBookList(state);
        return freeBooksList.Contains(bookCode);
    }

	public bool IsPromoBook(string bookCode, SubscriptionState state = SubscriptionState.Trial)
    {
        // The list comes from the comma-separated PromoBooks remote setting, split with no
        // trimming, so codes must match exactly.
        List<string> promoBooksList = RemoteSettingsHelper.instance.PromoBooks.Split(',').ToList();
        return promoBooksList.Contains(bookCode);
    }

    public List<string> GetFreeBooksList()
    {
        //Free book defind by SubscriptionTrial books list only
        return GetAllowedBookList(SubscriptionState.Trial);
    }

    /// <summary>
    /// Appends the codes in place to the Trial and Expired book lists, with no duplicate check,
    /// then writes the whole config back. A state whose config has no bookList is left unchanged,
    /// and adding codes to an empty list turns "all books allowed" into "only these books" for
    /// HasValidBook.
    /// </summary>
    public void AddBooksToFreeBooksList(List<string> unlockedBooks)
    {
        Dictionary<string, object> subscriptionConfig = (Dictionary<string, object>)gameStateHandle.GetState(GameStateName.SubscriptionConfig);
        if (subscriptionConfig.ContainsKey(SubscriptionState.Trial.ToString()))
        {
            Dictionary<string, object> config = (Dictionary<string, object>)subscriptionConfig[SubscriptionState.Trial.ToString()];
            if (config.ContainsKey(SubscriptionEntitlement.bookList.ToString()))
            {
                List<object> bookList = (List<object>)config[SubscriptionEntitlement.bookList.ToString()];
                foreach(var book in unlockedBooks)
                {
                    bookList.Add(book);
                }
                config[SubscriptionEntitlement.bookList.ToString()] = bookList;
            }
            subscriptionConfig[SubscriptionState.Trial.ToString()] = config;
        }
        

        if (subscriptionConfig.ContainsKey(SubscriptionState.Expired.ToString()))
        {
            Dictionary<string, object> config = (Dictionary<string, object>)subscriptionConfig[SubscriptionState.Expired.ToString()];
            if (config.ContainsKey(SubscriptionEntitlement.bookList.ToString()))
            {
                List<object> bookList = (List<object>)config[SubscriptionEntitlement.bookList.ToString()];
                foreach (var book in unlockedBooks)
                {
                    bookList.Add(book);
                }
                config[SubscriptionEntitlement.bookList.ToString()] = bookList;
            }
            subscriptionConfig[SubscriptionState.Expired.ToString()] = config;
        }
        gameStateHandle.SetState(GameStateName.SubscriptionConfig, subscriptionConfig);
    }

    /// <summary>
    /// Logs both dates and then applies them exactly as SetSubscriptionStartDateEndDate does.
    /// </summary>
    public void SetSubscriptionDateFromReceipt(DateTime startDate, DateTime endDate)
    {
        DebugExtension.LogFlow("SetSubscriptionDateFromReceipt startDate:" + startDate.ToString("yyyy-MM-dd HH:mm:ss"));
		DebugExtension.LogFlow("SetSubscriptionDateFromReceipt endDate:" + endDate.ToString("yyyy-MM-dd HH:mm:ss"));

        SetSubscriptionStartDateEndDate(startDate, endDate);
    }

    /// <summary>
    /// The end is forced, so it may move earlier. It is read back after storing, so the expiry
    /// check below uses the same value that is stored.
    /// </summary>
    public void SetSubscriptionStartDateEndDate(DateTime startDate, DateTime endDate)
    {
        SetSubscriontStartDate(startDate);
        SetSubscriptionEndDate(endDate, true);

        endDate = GetSubscriptionEndDate();
        // Strictly past the end gives Expired; reaching the end exactly still counts as
        // Subscribed.
        if (DateTime.Compare(DateTime.UtcNow, endDate) > 0)
        {
            gameStateHandle.SetState(GameStateName.SubscriptionState, SubscriptionState.Expired.ToString());
        }
        else
        {
            gameStateHandle.SetState(GameStateName.SubscriptionState, SubscriptionState.Subscribed.ToString());
        }
    }

    /// <summary>
    /// Nothing changes unless the promo end is later than the stored end; then its start is stored,
    /// its end is forced, the state is chosen against the current UTC time, and the code is saved
    /// so later refreshes query it.
    /// </summary>
    public void SetSubscriptionDateFromPromocode(Promocode promo)
    {
        DebugExtension.LogFlow("SetSubscriptionDateFromPromocode endDate:" + promo.SubscriptionEndDate.ToString("yyyy-MM-dd HH:mm:ss"));

        DateTime endDate = GetSubscriptionEndDate();
        DateTime promoEndDate = promo.SubscriptionEndDate;

        if (DateTime.Compare(promoEndDate, endDate) > 0)
        {
            SetSubscriontStartDate(promo.SubscriptionStartDate);
            SetSubscriptionEndDate(promoEndDate, true);
            if (DateTime.Compare(DateTime.UtcNow, promoEndDate) > 0)
            {
                gameStateHandle.SetState(GameStateName.SubscriptionState, SubscriptionState.Expired.ToString());
            }
            else
            {
                gameStateHandle.SetState(GameStateName.SubscriptionState, SubscriptionState.Subscribed.ToString());
            }
            gameStateHandle.SetState(GameStateName.Promocode, promo.Code);
        }
    }

	public string GetCurrentAppState(){
		return currentAppState;
	}


	public void SetParseCurrentUser (ParseUser currentUser)
	{
		gameStateHandle.SetParseCurrentUser (currentUser);
	}

	public void SaveGameUser (){
		gameStateHandle.SaveGameUser ();
	}

    public int GetNumberOfCompletedBooks()
    {
        return (int)gameStateHandle.GetState(GameStateName.numStories);
    }

    public Dictionary<string, object> GetLearningModel()
    {
        return (Dictionary<string, object>)gameStateHandle.GetState(GameStateName.LearningModel);
    }

    public Dictionary<string, object> GetLearningElementDict(string key)
    {
        Dictionary<string, object> state = (Dictionary<string, object>)gameStateHandle.GetState(GameStateName.LearningModel);
        if (state.ContainsKey(key.ToLower().Trim()))
        {
            return (Dictionary<string, object>)state[key.ToLower().Trim()];
        }
        return null;
    }


	public Dictionary<string, object> GetHSLearningModel()
    {
        return (Dictionary<string, object>)gameStateHandle.GetState(GameStateName.HideAndSeekLearningModel);
    }

	/// <summary>
	/// Access is granted at once if the first script approves the state and free-book flag;
	/// otherwise the second script decides from the book list check and the debug setting.
	/// </summary>
	public bool HasValidSubscription(string bookCode)
    {
        SubscriptionState state = GetSubscriptionState();
        bool isFreeBook = IsFreeBook(bookCode);
        if (HasValidSubscriptionFirstCheck(state, isFreeBook))
        {
            return true;
        }

        bool validBook = HasValidBook(state,bookCode);
        return HasValidSubscriptionSecondCheck(validBook, Settings.instance.DebugModeEnabled);
    }

    /// <summary>
    /// The Lua source comes from remote settings, passes through StringUtil.NewLineReplace, and is
    /// compiled in a new MoonSharp Script on every call; it must define a global FirstCheck
    /// function.
    /// </summary>
    private bool HasValidSubscriptionFirstCheck(SubscriptionState state, bool isFreeBook)
    {
        string func = RemoteSettingsHelper.instance.HasValidSubscriptionFirstCheck;
        func = StringUtil.NewLineReplace(func);
        MoonSharp.Interpreter.Script script = new MoonSharp.Interpreter.Script();

        script.DoString(func);
        MoonSharp.Interpreter.DynValue res = script.Call(script.Globals["FirstCheck"], state, isFreeBook);
        return res.Boolean;
    }

	/// <summary>
	/// Same pattern as the first check, calling a global SecondCheck with the book flag and the
	/// debug setting.
	/// </summary>
	private bool HasValidSubscriptionSecondCheck( bool isValidBook, bool DebugModeEnabled)
    {
        string func = RemoteSettingsHelper.instance.HasValidSubscriptionSecondCheck;
        func = StringUtil.NewLineReplace(func);
        MoonSharp.Interpreter.Script script = new MoonSharp.Interpreter.Script();

        script.DoString(func);

        MoonSharp.Interpreter.DynValue res = script.Call(script.Globals["SecondCheck"], isValidBook, DebugModeEnabled);
        return res.Boolean;
    }

	/// <summary>
	/// Only a Trial user can enter Preview. The state is changed before the end date is recomputed,
	/// because that step reads the current state's period. UsedPreview is then set so
	/// ShowAppPreview turns false from then on.
	/// </summary>
	public void SetSubscriptionStateToPreview()
    {
        SubscriptionState state = GetSubscriptionState();
        if (state == SubscriptionState.Trial)
        {
            gameStateHandle.SetState(GameStateName.SubscriptionState, SubscriptionState.Preview.ToString());
            UpdateSubscriptionEndDateForCurrentState();
            gameStateHandle.SetState(GameStateName.UsedPreview, true);
        }
    }

	/// <summary>
	/// After storing the features, the "subscriptionPage" entry is passed to AppAssetsHandler, so
	/// the features object must be a dictionary holding that key or GetAppFeature throws.
	/// </summary>
	public void SetAppFeature(object features)
    {
        gameStateHandle.SetState(GameStateName.AppFeatures, features);
        string previewPage = GetAppFeature("subscriptionPage");
        AppAssetsHandler.instance.UpdateAppFeaturesDataIfExist(AppAssetFeature.Subscription, previewPage);
    }

    /// <summary>
    /// Uses the dictionary indexer, so a missing key throws KeyNotFoundException instead of
    /// returning null.
    /// </summary>
    public string GetAppFeature(string key)
    {
        Dictionary<string, object> appFeatures = (Dictionary<string, object>)gameStateHandle.GetState(GameStateName.AppFeatures);
        return (string)appFeatures[key];
    }

	public bool ShowAppPreview()
    {
        // A preview is offered only to Trial users who have not used it yet, and only while the
        // EnablePreview remote setting is on.
        bool usedPreview = (bool)gameStateHandle.GetState(GameStateName.UsedPreview);
        bool state = SubscriptionState.Trial == GetSubscriptionState();
		return !usedPreview && state && RemoteSettingsHelper.instance.EnablePreview;
    }

	public void SetUserGroups(object userGroups)
    {
        gameStateHandle.SetState(GameStateName.UserGroups, userGroups);
    }

	/// <summary>
	/// Like GetAppFeature, a missing key throws; the value must be a string.
	/// </summary>
	public string GetUserGroups(string key)
    {
        Dictionary<string, object> userGroups = (Dictionary<string, object>)gameStateHandle.GetState(GameStateName.UserGroups);
        return (string)userGroups[key];
    }

	public void UpdateStateVarsFromRemote(){
		gameStateHandle.UpdateStateVarsFromRemote ();
	}


}

}
