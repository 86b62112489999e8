/*
 * Turns a set of behaviours on while the global state, or the target of the running transition, is
 * one of the listed states, and turns them off otherwise. It finds the GlobalStateManager through
 * the MatchMaker and checks again at both the start and the end of every state change. It
 * unsubscribes on destroy. The list can be inverted when the manager arrives, and everything can
 * stay off while a transition runs.
 */
using Lorsavo.LorveVio.Core;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.StateManagement
{
    public class StateChangeListenerBehaviours : MonoBehaviour
    {
        public StateRef[] activeStates = new StateRef[0];

        public bool invertBehaviour;

        public bool disableOnTransitioning;

        [SerializeField]
        private Behaviour[] behaviours;

        [Inject]
        protected MatchMaker matchMaker;


        private GlobalStateManager moduleStates;

        /// <summary>
        /// If the manager has not been found yet, active stays false here, so every listed
        /// behaviour is turned off.
        /// </summary>
        private void Awake()
        {
            IoCContainer.Instance.BuildUp(this);
            matchMaker.AddModuleChecker<GlobalStateManager>(HandleModuleStatesAppeared);
            UpdateState();
        }

        private void OnDestroy()
        {
            if (moduleStates != null)
            {
                moduleStates.StateChangeStartedEvent -= HandleGlobalStateChangedEvent;
                moduleStates.StateChangedEndedEvent -= HandleGlobalStateChangedEvent;
            }
        }

        private void EnableComponents(bool enable)
        {
            for (var i = 0; i < behaviours.Length; i++)
            {
                if (behaviours[i].enabled != enable)
                {
                    behaviours[i].enabled = enable;
                }
            }
        }

        /// <summary>
        /// Matching the transition target turns behaviours on as soon as a change toward a listed
        /// state starts. With disableOnTransitioning set, they stay off until the change ends
        /// instead.
        /// </summary>
        private void UpdateState()
        {
            var active = false;
            if (moduleStates != null)
            {
                if (disableOnTransitioning && moduleStates.TransitionActive)
                {
                    EnableComponents(false);
                    return;
                }

                var state = moduleStates.CurrentState;
                var toState = moduleStates.TransitionToState;

                for (var i = 0; i < activeStates.Length; i++)
                {
                    if (activeStates[i].Equals(state) || activeStates[i].Equals(toState))
                    {
                        active = true;
                        break;
                    }
                }
            }

            EnableComponents(active);
        }

        private void HandleModuleStatesAppeared(object sender, MatchMakerArgs args)
        {
            moduleStates = (GlobalStateManager)args.Object;
            moduleStates.StateChangeStartedEvent += HandleGlobalStateChangedEvent;
            moduleStates.StateChangedEndedEvent += HandleGlobalStateChangedEvent;

            // On arrival, the list becomes every state of the current station that was not listed.
            if (invertBehaviour)
            {
                activeStates = moduleStates.GetStatesAllBut(activeStates).ToArray();
            }
            
            UpdateState();
        }

        private void HandleGlobalStateChangedEvent(StateRef arg1, StateRef arg2)
        {
            UpdateState();
        }
    }
}
