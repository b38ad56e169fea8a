using GameState.Internal;

namespace GameState
{
    using System.Collections.Generic;
    using UnityEngine;
    using GameState.LearningModel;

    public class GameStateManager
    {
        private GameState.Internal.GameState state;
        public TriggerEventHandler eventHandler;
        public AppStateController appStateController;
        public BadgesHandler badgesHandler;
        public LearningElementsData leData;

        public GameStateManager()
        {
            bool encode = false;
#if UNITY_EDITOR
            encode = false;
#else
            encode = true;
#endif

            state = new GameState.Internal.GameState(encode);
            badgesHandler = new BadgesHandler(state);
            appStateController = new AppStateController(state);
            this.InitLEModel();
            eventHandler = new TriggerEventHandler(state,badgesHandler,leData);
        }

        public void HandleEvent(TriggerEvent evt, List<object> args)
        {
			this.state.UpdateAppStateMachine(evt);
			this.eventHandler.InvokeEventHandler(evt, args);
			this.state.ReevalAllResultStates();
			this.appStateController.SetStateForUserState((string)this.state.appStateMachine.CurrentState);

        }
        public void InitLEModel()
        {
            Dictionary<string, object> lmData = appStateController.GetLearningModel();
            leData = new LearningElementsData(lmData);
        }

        public void InitHSLEModel()
        {
            Dictionary<string, object> lmData = appStateController.GetHSLearningModel();
            leData = new LearningElementsData(lmData);
        }
    }
}
