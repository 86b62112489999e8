/*
 * Connects a FocusPoint to the global state machine. For each configured transition, it registers
 * a need that lasts as long as the focus manager's transition time for this point. At that need's
 * Start stage, it focuses the point, or unfocuses when the object has no FocusPoint. The two
 * managers can appear in either order, and needs are unregistered on destroy.
 */
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Experience;
using Lorsavo.LorveVio.Experience.FocusManagement;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.StateManagement
{
    public class StateChangeListenerFocusPoint : MonoBehaviour
    {
        public StateRefTransition[] focusOnTransitions = new StateRefTransition[0];

        [Inject]
        protected MatchMaker matchMaker;

        private FocusManager focusManager;
        private GlobalStateManager moduleStates;
        private FocusPoint focusPoint;
        private float time;

        private void Awake()
        {
            focusPoint = GetComponent<FocusPoint>();
            
            IoCContainer.Instance.BuildUp(this);
            matchMaker.AddModuleChecker<FocusManager>(HandleModuleFocusAppeared);

            matchMaker.AddModuleChecker<GlobalStateManager>(HandleModuleStatesAppeared);
        }

        private void OnDestroy()
        {
            if (moduleStates != null)
            {
                for (var i = 0; i < needs.Count; i++)
                {
                    moduleStates.UnregisterNeed(needs[i]);
                }
            }
        }

        /// <summary>
        /// If the state manager has not appeared yet, needs is empty, and only time is stored for
        /// the later registration.
        /// </summary>
        private void HandleModuleFocusAppeared(object sender, MatchMakerArgs args)
        {
            focusManager = (FocusManager)args.Object;
            time = focusManager.GetFocusTransitionTime(focusPoint);
            
            for (var i = 0; i < needs.Count; i++)
            {
                moduleStates.SetTransitionTime(needs[i], time);
            }
        }

        /// <summary>
        /// Ids returned by RegisterNeed, kept for SetTransitionTime and UnregisterNeed.
        /// </summary>
        List<int> needs = new List<int>();

        /// <summary>
        /// time is still 0 here if the focus manager has not appeared yet; its later arrival
        /// corrects it through SetTransitionTime.
        /// </summary>
        private void HandleModuleStatesAppeared(object sender, MatchMakerArgs args)
        {
            moduleStates = (GlobalStateManager)args.Object;

            for (var i = 0; i < focusOnTransitions.Length; i++)
            {
                needs.Add(moduleStates.RegisterNeed(focusOnTransitions[i].stateFrom, focusOnTransitions[i].stateTo, time,
                    HandleTransitionStarted, focusOnTransitions[i].prio));
            }
        }

        /// <summary>
        /// Only the Start stage acts. Update and Finished are ignored, and nothing happens before
        /// the focus manager is known.
        /// </summary>
        void HandleTransitionStarted(float maxTime, float normalizedCurrentTime,
            GlobalStateManager.TransitionAnimationState animationState)
        {
            if (animationState == GlobalStateManager.TransitionAnimationState.Start && focusManager!=null)
            {
                if (focusPoint != null)
                {
                    focusManager.Focus(focusPoint);
                }
                else
                {
                    focusManager.UnFocus();
                }
            }
        }
    }
}
