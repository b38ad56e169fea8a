/*
 * Builds and persists the app's state model. At construction it reads the state machine, game
 * state, learning model and hide-and-seek learning model JSON files from the persistent data
 * folder. It merges the last three into one dictionary and wraps each entry in a State chosen by
 * its runtime type; entries with a formula become result states. Reads and writes go through
 * StateVars by enum name, and every set or update is saved to its JSON file and, for listed keys,
 * to the Parse user. Remote values are fetched asynchronously and applied on the Unity main
 * thread.
 */
namespace GameState.Internal
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UserStateManagement;
	using Newtonsoft.Json;

    public class GameState
    {
		/// <summary>
		/// File names joined to Application.persistentDataPath; the state machine file is only read
		/// here.
		/// </summary>
		private const string appFSMJSON = "appstateengine.json";
		private const string gameStateJSON = "gamestate.json";
        private const string learningModelJSON = "learningModel.json";

		/*
		 * Json Keys
		 * */
		private const string APP_STATE_KEY = "appState";
        /// <summary>
        /// SaveGameUser sends this key and the hide-and-seek key to their own files; all other keys
        /// go to the game state file.
        /// </summary>
        private const string LM_STATE_KEY = "LearningModel";
        /// <summary>
        /// Field inside the appState entry that holds the current state name, used both when
        /// loading and when saving.
        /// </summary>
        private const string STATE_KEY = "state";
		/// <summary>
		/// Keys inside a result-state entry; an object entry counts as a result state only if it
		/// has formula.
		/// </summary>
		private const string FORMULA_KEY = "formula";
		private const string VALUE_KEY = "value";
        private const string CONSTRAINT_KEY = "constraint";
        private const string TRIGGER_KEY = "trigger";
        private const string COMPARATOR_KEY = "comparator";
        private const string ACTION_KEY = "action";
        private const string DEFAULT_KEY = "default";

	    /// <summary>
	    /// Passed to every JsonHelper read and save; GameStateManager sets it false in the editor
	    /// and true elsewhere.
	    /// </summary>
	    private bool encode;
	    /// <summary>
	    /// Parse user that mirrors listed keys; null when nobody is signed in, which stops fetching
	    /// and pushing.
	    /// </summary>
	    private Parse.ParseUser onlineState;
	    
	    /// <summary>
	    /// Every loaded state by key; a later file or entry with the same key replaces the earlier
	    /// one.
	    /// </summary>
	    public Dictionary<string, State> StateVars = new Dictionary<string, State>();
        /// <summary>
        /// Only formula-backed states, in load order; each also appears in StateVars under its
        /// name.
        /// </summary>
        public List<State> ResultStateVars = new List<State>();
        public AppStateMachine<string, string> appStateMachine;

		//User's state
		public List<string> onlineStateKeys;
		public string gameStateJsonPath = string.Empty;
        public string learningModelJsonPath = string.Empty;

		//JSONHelper
		public JsonHelper appFSMHelper;
		public JsonHelper gameStateJsonHelper;
        public JsonHelper learningModelJsonHelper;

        private const string hsLearningModelJSON = "hsLearningModel.json";
        public string hsLearningModelJsonPath = string.Empty;
        private const string HS_LM_STATE_KEY = "HideAndSeekLearningModel";
        public JsonHelper hsLearningModelJsonHelper;

        /// <summary>
        /// Paths and helpers are set before InitializeGameStateOffline reads through them, and
        /// onlineStateKeys is loaded before anything can be saved. The remote fetch starts last, so
        /// remote subscription values land on top of local ones. The queued callback then saves
        /// every state. Without a signed-in user nothing is fetched and that save does not run.
        /// </summary>
        public GameState(bool encode)
        {
            this.encode = encode;
            gameStateJsonPath = Application.persistentDataPath + "/" + gameStateJSON;
            learningModelJsonPath = Application.persistentDataPath + "/" + learningModelJSON;
            hsLearningModelJsonPath = Application.persistentDataPath + "/" + hsLearningModelJSON;

            appFSMHelper = new JsonHelper();
            gameStateJsonHelper = new JsonHelper();
            learningModelJsonHelper = new JsonHelper();
            hsLearningModelJsonHelper = new JsonHelper();
            StateVars = new Dictionary<string, State>();
            ResultStateVars = new List<State>();
            onlineStateKeys = GetOnlineStateKeys();
            InitializeGameStateOffline();
            onlineState = Parse.ParseUser.CurrentUser;
            UpdateStateVarsFromRemoteIfNeeded(delegate()
            {
                           // Doing it in queue
                SaveGameUser();
                              
                
            });
        }

		/// <summary>
		/// Expects each source state to map to an object of event name to target state; Home
		/// mapping Tap to Read yields one transition from Home on Tap to Read. A source whose value
		/// is not an object is logged and skipped. A target that is not a string makes the cast
		/// throw.
		/// </summary>
		private List<AppStateTransition<string, string>> ReadAppStateFSM()
		{
			List<AppStateTransition<string, string>> AppFSM = new List<AppStateTransition<string, string>>();
			Dictionary<string, object> fsmData = appFSMHelper.ReadAndDeserializeJson(Application.persistentDataPath + "/" + appFSMJSON, encode);
			foreach (string sourceState in new List<string>(fsmData.Keys))
			{
				Type objType = fsmData[sourceState].GetType();
				if (objType != typeof(Dictionary<string, object>))
				{
					Debug.LogError(appFSMJSON+ " format error");
					continue;
				}
				var eventStates = (Dictionary<string, object>)fsmData[sourceState];
				foreach (string eventName in eventStates.Keys)
				{
					string transitionTo = (string)eventStates[eventName];
					AppFSM.Add(new AppStateTransition<string, string>(sourceState, eventName, transitionTo));
				}
			}
			return AppFSM;
		}

        /// <summary>
        /// Collects value, default and the four formula strings, leaving missing ones at zero or
        /// empty. An Int64 is read as an integer; any other value or default is cast to string and
        /// makes the whole state a string state. So with an integer value and a string default, the
        /// integer is dropped and the string value stays empty.
        /// </summary>
        private void ParseAndAddResultStateVar(string name, Dictionary<string, object> data)
        {
            int initValue = 0;
            int defaultValue = 0;
            string stringValue = string.Empty;
            string defaultStringValue = string.Empty;
            string valueType = "int";
            string constraints = string.Empty;
            string triggers = string.Empty;
            string actions = string.Empty;
            string comparators = string.Empty;

            foreach (string fieldName in new List<string>(data.Keys))
            {
                switch (fieldName)
                {
                    case VALUE_KEY:
                        if (data[fieldName].GetType() == typeof(Int64))
                        {
                            initValue = Convert.ToInt32(data[fieldName]);
                        }
                        else
                        {
                            stringValue = (string)data[fieldName];
                            valueType = "string";
                        }
                       
                        break;
                    case DEFAULT_KEY:
                        if (data[fieldName].GetType() == typeof(Int64))
                        {
                            defaultValue = Convert.ToInt32(data[fieldName]);
                        }
                        else
                        {
                            defaultStringValue = (string)data[fieldName];
                            valueType = "string";
                        }
                       
                        break;
                    case FORMULA_KEY:
                        var formula = (Dictionary<string, object>)data[fieldName];
                        foreach (string key in new List<string>(formula.Keys))
                        {
                            switch (key)
                            {
                                case CONSTRAINT_KEY:
                                    constraints = (string)formula[key];
                                    break;
                                case TRIGGER_KEY:
                                    triggers = (string)formula[key];
                                    break;
                                case ACTION_KEY:
                                    actions = (string)formula[key];
                                    break;
                                case COMPARATOR_KEY:
                                    comparators = (string)formula[key];
                                    break;
                            }   
                        }
                        
                        
                        break;
                    default:
                        break;
                }
            }
            // The state is re-evaluated through ResultStateVars and is readable by name through
            // StateVars.
            State t;
            if (valueType.Equals("int"))
            {
                ResultState<int> state = new ResultState<int>(name, initValue, defaultValue, constraints,
                                            triggers, actions, comparators);
                ResultStateVars.Add(state);
                t = state;
            }else
            {
                ResultState<string> state = new ResultState<string>(name, stringValue, defaultStringValue, constraints,
                                          triggers, actions, comparators);
                ResultStateVars.Add(state);
                t = state;
            }
			StateVars[name] = t;
        }

        /// <summary>
        /// The state machine is read first because the appState entry needs its transitions.
        /// Learning model entries, then hide-and-seek entries, are copied over the game state, so a
        /// duplicate key takes the later file's value. Each value then picks its State type by
        /// runtime type: 5 as Int64 gives an IntFactorState and a list gives a ListFactorState. An
        /// object becomes the state machine for appState, a result state if it has formula, and
        /// otherwise a string-keyed dictionary state.
        /// </summary>
        private void InitializeGameStateOffline()
        {
            var transitions = ReadAppStateFSM();
			var gameState = gameStateJsonHelper.ReadAndDeserializeJson(gameStateJsonPath, encode);
            var learningModel = learningModelJsonHelper.ReadAndDeserializeJson(learningModelJsonPath, encode);

            foreach (KeyValuePair<string, object> entry in learningModel)
            {
                gameState[entry.Key] = entry.Value;
            }
            var hsLearningModel = hsLearningModelJsonHelper.ReadAndDeserializeJson(hsLearningModelJsonPath, encode);

            foreach (KeyValuePair<string, object> entry in hsLearningModel)
            {
                gameState[entry.Key] = entry.Value;
            }
            foreach (string key in new List<string>(gameState.Keys))
			{
				State t;
				Type objType = gameState[key].GetType();
				if (objType == typeof(Int64))
				{
					t = new IntFactorState(key, Convert.ToInt32(gameState[key]));
					StateVars[key] = t;
				}
				else if (objType == typeof(bool))
				{
					t = new BoolFactorState(key, Convert.ToBoolean(gameState[key]));
					StateVars[key] = t;
				}
				else if (objType == typeof(string))
				{
					t = new StringFactorState(key, (string)gameState[key]);
					StateVars[key] = t;
				}
				else if (objType == typeof(List<object>))
				{
					t = new ListFactorState(key, (List<object>)gameState[key]);
					StateVars[key] = t;
				}
				else if (objType == typeof(Dictionary<string, object>))
				{
					var valueDict = (Dictionary<string, object>)gameState[key];
					// appStateMachine is assigned only here, and UpdateAppStateMachine and
					// GetCurrentState depend on it, so the game state must hold an appState object
					// with a state field.
					if (key.Equals(APP_STATE_KEY))
					{
						string initialAppState = (string)valueDict[STATE_KEY];
						appStateMachine = new AppStateMachine<string, string>(key, initialAppState, transitions);
						t = appStateMachine;
						StateVars[key] = t;
					}
					else if (valueDict.ContainsKey(FORMULA_KEY))
                    {
                        this.ParseAndAddResultStateVar(key, valueDict);
                    }
                    else
                    {
                        t = new DictStringFactorState(key, valueDict);
                        StateVars[key] = t;
                    }
				}
				else if (objType == typeof(Dictionary<int, object>))
				{
					var valueDict = (Dictionary<int, object>)gameState[key];
					t = new DictIntFactorState(key, valueDict);
					StateVars[key] = t;
				}
				else
				{
					// A value of any other runtime type is logged and gets no state, so GetState
					// on that key throws.
					Debug.LogError(gameStateJSON + " format error");
				}
			}
        }

		/// <summary>
		/// Reads a JSON array of key names from streaming assets; SaveGameUser tolerates a null
		/// result.
		/// </summary>
		public List<String> GetOnlineStateKeys(){
			
				string json = FileUtils.ReadContentFromStreamingAssets("onlineStates.json");
				List<String> onlineStateKeys = JsonConvert.DeserializeObject<List<String>>(json);
				return onlineStateKeys;
			
		}

		/// <summary>
		/// Applies remote subscription data only when the user holds UseServerDate as true. It sets
		/// that flag, then the end date and the subscription state when present. The state text is
		/// mapped through GetValueFromDescription to a SubscriptionState and stored by its enum
		/// name. Each SetState persists and may push back to Parse; an exception is logged and
		/// skips the remaining steps.
		/// </summary>
		private void UpdateSubscriptionFromRemote(){
			bool subscriptionFeature = false;
			if(onlineState.ContainsKey(GameStateName.UseServerDate.ToString())){
				bool didFetch = onlineState.TryGetValue<bool>(GameStateName.UseServerDate.ToString(),out subscriptionFeature);
				if (didFetch && subscriptionFeature) {
					try{
						SetState(GameStateName.UseServerDate,new object[]{subscriptionFeature});
						string subEndDate = string.Empty;
						didFetch = onlineState.TryGetValue<string>(GameStateName.SubscriptionEndDate.ToString(),out subEndDate);
						if (didFetch) {
							SetState(GameStateName.SubscriptionEndDate, new object[]{subEndDate});
						}
							string subState;
						didFetch = onlineState.TryGetValue<string>(GameStateName.SubscriptionState.ToString(),out subState);
						if (didFetch) {
							var subStateName = subState.GetValueFromDescription<SubscriptionState>();
							SetState(GameStateName.SubscriptionState,new object[]{subStateName.ToString()});
						}
					}catch (Exception e){
						Debug.Log("Error in Parse data :"+e);
					}
				}


			}

		}

		/// <summary>
		/// FetchAsync continues on a worker thread, so the work is queued onto the Unity main
		/// thread before state is touched. The continuation does not inspect the task, so it runs
		/// after a failed fetch as well. With no user, onComplete is never called.
		/// </summary>
		public void UpdateStateVarsFromRemoteIfNeeded(Action onComplete){
			if (onlineState != null) {
				onlineState.FetchAsync ().ContinueWith ((t) => {
					SceneLoom.Loom.QueueOnMainThread(() => {
						UpdateSubscriptionFromRemote();
						if(onComplete != null){
							onComplete.Invoke();
						}
					});
				}
				);
			} 
			
		}

		/// <summary>
		/// Re-reads the current Parse user first, so a sign-in after construction is picked up,
		/// then fetches and applies app features on the main thread.
		/// </summary>
		public void UpdateStateVarsFromRemote(){
			onlineState = Parse.ParseUser.CurrentUser;
			if (onlineState != null){
				onlineState.FetchAsync ().ContinueWith ((t) => {
					SceneLoom.Loom.QueueOnMainThread(()=>{
						UpdateStatesFromRemote();
					});
				}
				);
			} 
		}

		/// <summary>
		/// Only app features are applied, handed to the app state controller reached through
		/// GameInitManager.instance; errors are logged.
		/// </summary>
		private void UpdateStatesFromRemote(){
			try{
				object appFeatures;
				bool didSetUp = onlineState.TryGetValue<object>(GameStateName.AppFeatures.ToString(),out appFeatures);
				if (didSetUp) {
					GameInitManager.instance.stateManager.appStateController.SetAppFeature(appFeatures);
				}
			}catch (Exception e){
				Debug.Log("Error in Parse data :"+e);
			}


		}

		/*
		 * Saves the savable states (in local Json) in the local device 
		 * */
		public void SaveGameUser()
		{
			// Writes each state whose item is not null, with one SaveData call per key, routed
			// through the single-key overload.
			foreach (string name in StateVars.Keys)
			{
				var toSave = StateHelper.GetItemOfState(StateVars[name]);
				if (toSave != null)
				{
					SaveGameUser(name,toSave);
				}
			} 
		}
		/*
		 * Saves a given state and its value/method in the local device 
		 * */
		public void SaveGameUser(string key,object value){
			// The two learning model keys have their own files; every other key, appState
			// included, goes to the game state file.
			if (key.Equals (LM_STATE_KEY)) {
                learningModelJsonHelper.SaveData(learningModelJsonPath, encode, key, value);
            } else if (key.Equals (HS_LM_STATE_KEY)) {
                hsLearningModelJsonHelper.SaveData(hsLearningModelJsonPath, encode, key, value);
            } else {
                gameStateJsonHelper.SaveData(gameStateJsonPath, encode, key, value);
            }
			// Only keys listed in onlineStates.json are mirrored. SaveAsync is started but not
			// awaited, so local saving does not wait for the network.
			if (onlineState != null && onlineStateKeys != null && onlineStateKeys.Contains(key)) {
				onlineState[key] = value;
				onlineState.SaveAsync ();
			}

		}

		/// <summary>
		/// Swaps the mirror target without fetching; later saves of listed keys go to this user.
		/// </summary>
		public void SetParseCurrentUser(Parse.ParseUser currentUser){
			onlineState = currentUser;
		}


		/*
		 * Returns the value of the state variable with the name "appstate"; the state variable must exist.
		 * */
		public System.Object GetState(GameStateName appstate)
		{
			// Uses the dictionary indexer, so an unknown name throws KeyNotFoundException, whereas
			// UpdateState and SetState log a warning.
			string stateName = appstate.ToString ();
			var state = StateHelper.GetItemOfState(StateVars[stateName]);
			return state;
		}

		/*
		 * Applies the update method of the state variable with the name "appstate" to the arguments "args"
		 * and saves the resulting value.
		 * */
		public void UpdateState(GameStateName appstate, params object[] args)
		{
			// Runs the state's own update logic with args, then saves the resulting item, so each
			// update is persisted at once.
			string stateName = appstate.ToString ();
			if (StateVars.ContainsKey (stateName)) {
				StateHelper.InvokeUpdate (StateVars [stateName], args);
				var state = StateHelper.GetItemOfState (StateVars [stateName]);
				SaveGameUser (stateName,state);
			} else {
				Debug.LogWarning ("Update failed for invalid state name " + stateName);
			}
		}

		public void SetState(GameStateName appstate,params object[] value){
			// Same flow as UpdateState, but it invokes the state's set method instead of its
			// update method.
			string stateName = appstate.ToString ();
			if (StateVars.ContainsKey (stateName)) {
				StateHelper.InvokeSet (StateVars [stateName], value);
				var state = StateHelper.GetItemOfState (StateVars [stateName]);
				SaveGameUser (stateName, state);
			} else {
				Debug.LogWarning ("Set failed for invalid state name " + stateName);
			}
		}


		public System.Object GetStateTemp(GameStateName appstate)
		{
			// A List<object> is copied into a new List<string> by casting each element, which
			// throws if one is not a string; any other value is returned as is.
			string stateName = appstate.ToString ();
			var state = StateHelper.GetItemOfState(StateVars[stateName]);
			List<string> ret = new List<string>();
			if (state.GetType() == typeof(List<object>)) {
				foreach (object o in (List<object>)state) {
					ret.Add((string)o);
				}
				return ret;
			}
			return state;
		}


        public void ReevalAllResultStates()
        {
            // Passes the whole StateVars map to each result state in load order. Any entry that is
            // not ResultState<int> is taken as ResultState<string>, the only two kinds
            // ParseAndAddResultStateVar creates.
            foreach (State state in this.ResultStateVars)
            {
                if (state.GetType() == typeof(ResultState<int>))
                {
                    ResultState<int> res = (ResultState<int>)state;
                    res.Update(this.StateVars);
                }
                else
                {
                    ResultState<string> res = (ResultState<string>)state;
                    res.Update(this.StateVars);
                }
            }
        }
		/// <summary>
		/// Get the current state of app state machine
		/// </summary>
		/// <returns>The current state.</returns>
		public Dictionary<string, object> GetCurrentState()
		{
			// Same shape as the appState entry read at load, a state field holding the name, so
			// the saved file loads again.
			return new Dictionary<string, object>()
			{
                {STATE_KEY, this.appStateMachine.CurrentState}
			};
		}

		/// <summary>
		/// Update the app state machine congruent to user event and save it to gamestate json file
		/// </summary>
		/// <param name="evt">Evt.</param>
		public void UpdateAppStateMachine(TriggerEvent evt)
		{
			// Advances the machine on the event name first, then saves, so the file matches the
			// machine after each event.
			this.appStateMachine.Update(evt.ToString());
			this.SaveGameUser(APP_STATE_KEY, this.GetCurrentState());
		}


    }
}
