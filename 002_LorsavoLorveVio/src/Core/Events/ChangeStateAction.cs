/*
 * Invoke queues a transition of the global state manager to a serialized target state and logs the
 * result. The manager is looked up through the injected matchMaker only after the base class has
 * built up injection on this object. Once the manager is found it is cached and not looked up
 * again.
 */
using System;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Experience.StateManagement;
using UnityEngine;
using ILogger = Lorsavo.LorveVio.Core.Logger.ILogger;

namespace Lorsavo.LorveVio.Core.Events
{
    [Serializable]
    public class ChangeStateAction : ActionEventWithIoC
    {
        #region Fields

        [Inject]
        protected MatchMaker matchMaker;

        [SerializeField]
        private StateRef activateState;

        #endregion

        #region Instance Variables

        private static ILogger Log = LoggerFactory.GetLoggerForClass();

        private GlobalStateManager stateManager;

        private bool isInitialized = false;

        #endregion

        #region Constructors

        public ChangeStateAction()
        {

        }

        #endregion

        #region ActionEventWithIoC

        public override void Invoke()
        {
            Initialize();

            // While no manager has been found, every Invoke retries the lookup and returns early
            // with a warning.
            if (!isInitialized)
            {
                Log.Warn("ChangeStateAction is not initialized");
                return;
            }

            // A false return is only logged as an error; nothing is thrown.
            if (!stateManager.QueueStateTransition(activateState, true))
            {
                Log.ErrorFormat("Transition to state '{0}' is not possible", stateManager.GetStateName(activateState));
            } 
            else
            {
                Log.Info("Change State " + stateManager.GetStateName(activateState));
            }
        }

        #endregion

        protected override bool Initialize()
        {
            // This local hides the field: it holds the base result, and the lookup is skipped only
            // when both it and the field are true.
            var isInitialized = base.Initialize();
            
            if (isInitialized && this.isInitialized)
            {
                return true;
            }
            
            // A null result leaves the field false, so the next Invoke looks the manager up again.
            this.stateManager = this.matchMaker.GetSingle<GlobalStateManager>(null, null);
            
            if (this.stateManager != null)
            {
                this.isInitialized = true;
            }
            
            return this.isInitialized;
        }
    }
}
