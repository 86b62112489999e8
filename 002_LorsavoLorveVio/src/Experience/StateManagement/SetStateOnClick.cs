/*
 * Makes a tap or button click on this object request a state change from the GlobalStateManager.
 * The manager reference arrives through the MatchMaker callback registered in Awake, and clicks do
 * nothing before then. The transition style chooses a routed request, a single direct step, or a
 * fixed list of direct steps queued one after another.
 */
using Lorsavo.LorveVio.Core;
using Lorsavo.LorveVio.Core.InputController;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Lorsavo.LorveVio.Experience.StateManagement
{
    public class SetStateOnClick : TapBehaviour
    {
        public enum TransitionStyle
        {
            Pathfinding=0,
            Direct,
            FixedPath
        }

        /// <summary>
        /// Pathfinding may pass through intermediate states. Direct and FixedPath accept only steps
        /// that exist as direct connections.
        /// </summary>
        [SerializeField] private TransitionStyle transitionStyle = TransitionStyle.Pathfinding;

        [SerializeField] private StateRef stateNew;
        
        [Inject]
        protected MatchMaker matchMaker;

        private GlobalStateManager moduleStates;
        
        private void Awake()
        {
            IoCContainer.Instance.BuildUp(this);
            matchMaker.AddModuleChecker<GlobalStateManager>(HandleModuleStatesAppeared);
            var b = GetComponent<Button>();
            if (b != null)
            {
                b.onClick.AddListener(HandleButtonClick);
            }

        }

        /// <summary>
        /// For FixedPath, each entry is queued separately. QueueStateTransition starts from the
        /// last queued state, so the entries chain into one route. A failed entry is logged, and
        /// later entries are still tried.
        /// </summary>
        private void DoEnqueue()
        {
            if (moduleStates != null)
            {
                if (transitionStyle == TransitionStyle.Pathfinding)
                {
                    if (!moduleStates.QueueStateTransition(stateNew))
                    {
                        Log.ErrorFormat("Transition (Pathfinding) to state '{0}' is not possible",
                            moduleStates.GetStateName(stateNew));
                    }
                }
                else if (transitionStyle == TransitionStyle.Direct)
                {
                    if (!moduleStates.QueueStateTransition(stateNew, false))
                    {
                        Log.ErrorFormat("Transition (direct) to state '{0}' is not possible",
                            moduleStates.GetStateName(stateNew));
                    }
                }
                else if (transitionStyle == TransitionStyle.FixedPath)
                {
                    foreach (var s in pathToFollow)
                    {
                        if (!moduleStates.QueueStateTransition(s, false))
                        {
                            Log.ErrorFormat("Transition (direct, fixed-path) to state '{0}' is not possible",
                                moduleStates.GetStateName(stateNew));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only TransitionStyle.FixedPath reads this, in array order.
        /// </summary>
        [SerializeField]
        private StateRef[] pathToFollow = new StateRef[0];

        private void HandleModuleStatesAppeared(object sender, MatchMakerArgs args)
        {
            moduleStates = (GlobalStateManager)args.Object;
        }

        private void HandleButtonClick()
        {
            DoEnqueue();
        }

        /// <summary>
        /// An object with a Button is handled by its onClick listener, so a tap does not enqueue a
        /// second time.
        /// </summary>
        public override void OnTap(PointerEventData eventData)
        {
            if (GetComponent<Button>() == null)
            {
                DoEnqueue();
            }
        }
    }
}
