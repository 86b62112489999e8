/*
 * Activates only the TargetBehaviours registered under the name of the target the tracker last
 * found. A found event cancels any pending loss, disables the previous target's behaviours and
 * enables the new one's. A lost event starts a timer; after targetLostTimeout seconds Update
 * disables the active behaviours and, if no TargetObserverEvent handler vetoes it, raises
 * TargetInactiveEvent. ModuleAwake must run before RegisterTarget, since it creates the registry.
 */
using System;
using System.Collections.Generic;
using Lorsavo.LorveVio.Core;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Tracker;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.Tracker
{
    public class TargetManager : Module, ITargetManager
    {
        [Inject]
        protected ITracker tracker = null;

        [SerializeField]
        private float targetLostTimeout = 0.0F;

        /// <summary>
        /// Null means no target's behaviours are currently enabled, either before the first find or
        /// after a loss timed out.
        /// </summary>
        private string activeTargetName;
        private TargetObserverArgs targetObserverArgs;

        /// <summary>
        /// Keyed by target name; one name can hold many behaviours, and the same behaviour added
        /// twice is stored twice.
        /// </summary>
        private Dictionary<string, List<TargetBehaviour>> mapTargetBehaviours;
        private bool isTargetLost;
        private float targetLostStartTime;

        public event EventHandler<EventArgs> TargetActiveEvent;
        public event EventHandler<EventArgs> TargetInactiveEvent;
        public event EventHandler<TargetObserverArgs> TargetObserverEvent;

        public bool IsTargetActive { get; private set; }

        public
        void RegisterTarget(TargetBehaviour targetBehaviour)
        {
            string targetName = targetBehaviour.TargetName;

            List<TargetBehaviour> targetBehaviours;
            if (!mapTargetBehaviours.TryGetValue(targetName, out targetBehaviours))
            {
                targetBehaviours = new List<TargetBehaviour>();
                mapTargetBehaviours.Add(targetName, targetBehaviours);
            }

            targetBehaviours.Add(targetBehaviour);
            // A behaviour registered late is shown at once if its target is the active one, and
            // hidden otherwise.
            targetBehaviour.gameObject.SetActive(targetName == activeTargetName);
        }

        public
        void UnregisterTarget(TargetBehaviour targetBehaviour)
        {
            string targetName = targetBehaviour.TargetName;

            List<TargetBehaviour> targetBehaviours;
            if (mapTargetBehaviours.TryGetValue(targetName, out targetBehaviours))
            {
                // Removes one occurrence; a list left empty stays in the map.
                targetBehaviours.Remove(targetBehaviour);
            }
            else
            {
                Log.ErrorFormat("The target-behaviour '{0}' is not registered for the target-name '{1}'",
                                        targetBehaviour.GetGameObjectPath(), targetName);
            }
        }

        public override
        void ModuleAwake()
        {
            targetObserverArgs = new TargetObserverArgs();
            mapTargetBehaviours = new Dictionary<string, List<TargetBehaviour>>();
            // targetLostStartTime is still zero here, so a target already lost at start times out
            // counting from time zero.
            isTargetLost = !tracker.IsTargetFound(null);
            // Starts active, so the first timed-out loss can raise TargetInactiveEvent.
            IsTargetActive = true;

            tracker.TargetFoundEvent += HandleTargetFoundEvent;
            tracker.TargetLostEvent  += HandleTargetLostEvent;
        }

        private
        void OnDestroy()
        {
            tracker.TargetFoundEvent -= HandleTargetFoundEvent;
            tracker.TargetLostEvent  -= HandleTargetLostEvent;
        }

        private
        void Update()
        {
            if (!isTargetLost)
            {
                return;
            }

            // Example: lost at 10.0 with a timeout of 2.0, Update returns each frame until
            // Time.time reaches 12.0.
            if (Time.time - targetLostStartTime < targetLostTimeout)
            {
                return;
            }
            
            // Clearing the name here means the behaviours are disabled only once per loss, while
            // the checks below rerun every frame.
            if (activeTargetName != null)
            {
                DisableActiveTarget();
            }

            // Observers are asked again each frame while lost, so a veto given later flips the
            // state back to active and raises TargetActiveEvent.
            if (IsTargetActive)
            {
                if (IsTargetLostAllowed)
                {
                    IsTargetActive = false;
                    OnTargetInactive();
                }
            }
            else
            {
                if (!IsTargetLostAllowed)
                {
                    IsTargetActive = true;
                    OnTargetActive();
                }
            }
        }

        private
        void HandleTargetLostEvent(object sender, TrackerTargetEventArgs targetEvent)
        {
            isTargetLost = true;
            targetLostStartTime = Time.time;
        }

        private
        void HandleTargetFoundEvent(object sender, TrackerTargetEventArgs targetEvent)
        {
            isTargetLost = false;

            // With no active name the previous loss had timed out (or nothing was found yet), so
            // TargetActiveEvent is raised; switching straight from one target to another only
            // disables the old behaviours.
            if (activeTargetName == null)
            {
                OnTargetActive();
            }
            else
            {
                EnableTargetBehaviours(activeTargetName, false);
            }

            IsTargetActive = true;
            EnableTarget(targetEvent.TargetName);
        }

        private
        void DisableActiveTarget()
        {
            EnableTargetBehaviours(activeTargetName, false);
            activeTargetName = null;
        }

        private
        void EnableTarget(string targetName)
        {
            activeTargetName = targetName;
            EnableTargetBehaviours(activeTargetName, true);
        }

        private
        void EnableTargetBehaviours(string targetName, bool isActive)
        {
            List<TargetBehaviour> targetBehaviours;
            // Names with no registered behaviours, including one never registered, are ignored.
            if (!mapTargetBehaviours.TryGetValue(targetName, out targetBehaviours))
            {
                return;
            }

            // Iterates a copy, so activating or deactivating objects can add or remove entries of
            // this list without breaking the loop.
            TargetBehaviour[] targetBehavioursArray = targetBehaviours.ToArray();
            foreach (TargetBehaviour targetBehaviour in targetBehavioursArray)
            {
                targetBehaviour.gameObject.SetActive(isActive);
            }
        }

        /// <summary>
        /// Reading this raises TargetObserverEvent: the shared args are reset to allowed with the
        /// loss start time, and any handler can set IsTargetLostAllowed to false to keep the target
        /// active.
        /// </summary>
        private bool IsTargetLostAllowed
        {
            get
            {
                targetObserverArgs.TargetLostStartTime = targetLostStartTime;
                targetObserverArgs.IsTargetLostAllowed = true;
                OnTargetObserver(targetObserverArgs);
                return targetObserverArgs.IsTargetLostAllowed;
            }
        }

        private
        void OnTargetActive()
        {
            // Copying the delegate first keeps the null check and the call on the same handler
            // list.
            EventHandler<EventArgs> handlerTargetActive = TargetActiveEvent;
            if (handlerTargetActive != null)
            {
                handlerTargetActive(this, EventArgs.Empty);
            }
        }

        private
        void OnTargetInactive()
        {
            EventHandler<EventArgs> handlerTargetInactive = TargetInactiveEvent;
            if (handlerTargetInactive != null)
            {
                handlerTargetInactive(this, EventArgs.Empty);
            }
        }

        private
        void OnTargetObserver(TargetObserverArgs observerArgs)
        {
            EventHandler<TargetObserverArgs> handlerTargetObserver = TargetObserverEvent;
            if (handlerTargetObserver != null)
            {
                handlerTargetObserver(this, observerArgs);
            }
        }

    }
}
