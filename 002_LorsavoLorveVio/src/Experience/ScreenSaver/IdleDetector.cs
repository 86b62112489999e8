using System;
using Lorsavo.LorveVio.Core.InputController;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.SystemUtils;
using Lorsavo.LorveVio.Core.Tracker;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.ScreenSaver
{
    /// <summary>
    /// Detects when the app is idle.
    /// </summary>
    /// Idle is detected, when no touch input is recognized or object is tracked for a specific time.
    public class IdleDetector : MonoBehaviourWithLogger
    {
        /// <summary>
        /// Binding of 'path name' to 'matchmaker target' by MatchMaker.
        /// </summary>
        [Inject]
        protected MatchMaker matchMaker = null;

        /// <summary>
        /// The Touch and Key event proxy.
        /// </summary>
        [Inject]
        protected NativeInputController nativeInputController = null;

        /// <summary>
        /// Provides the device information.
        /// </summary>
        [Inject]
        protected IDeviceInfo deviceInfo = null;

        /// <summary>
        /// Provides the tracking system information.
        /// </summary>
        [Inject]
        protected ITracker tracker = null;

        /// <summary>
        /// The time to wait for no activity until the IdleState is detected.
        /// </summary>
        [SerializeField]
        private float timeout = 60;

        /// <summary>
        /// Enables the check of the touch input.
        /// </summary>
        [SerializeField]
        private bool checkTouch = true;

        /// <summary>
        /// Enables the check of power state i.e. charging.
        /// </summary>
        [SerializeField]
        private bool checkPowerStateChanged = true;

        /// <summary>
        /// Enables the check of the target detection state.
        /// </summary>
        [SerializeField]
        private bool checkTargetFound = true;

        /// <summary>
        /// Enables the check if target is lost.
        /// </summary>
        [SerializeField]
        private bool checkTargetLost = false;

        /// <summary>
        /// Enables the check if target is updated.
        /// </summary>
        [SerializeField]
        private bool checkTargetUpdated = false;

        /// <summary>
        /// The state of the idle detector.
        /// </summary>
        public enum IdleState
        {
            /// <summary>
            /// No activity is detected for specific amount of time.
            /// </summary>
            Idle,

            /// <summary>
            /// The normal state with activity through touch or target.
            /// </summary>
            Activity,
        }

        /// <summary>
        /// The state of the detector.
        /// </summary>
        private IdleState state = IdleState.Activity;

        /// <summary>
        /// The last touch seen by the IdleDetector.
        /// </summary>
        private NativeTouch lastTouch = null;

        /// <summary>
        /// Event is fired when the idle start is detected.
        /// </summary>
        public event EventHandler<IdleDetectedArgs> IdleDetectedEvent;

        /// <summary>
        /// Event if fired when the application is in idle but should become awake again.
        /// </summary>
        public event EventHandler<ActivityDetectedArgs> ActivityDetectedEvent;

        /// <summary>
        /// Flag if any power state has changed in an active trigger cycle.
        /// </summary>
        private bool powerStateChanged = false;

        /// <summary>
        /// Flag if target in this trigger cycle is found.
        /// </summary>
        private bool targetFound = false;

        /// <summary>
        /// Flag if target in this trigger cycle is lost.
        /// </summary>
        private bool targetLost = false;

        /// <summary>
        /// Flag if target in this trigger cycle has updated.
        /// </summary>
        private bool targetUpdated = false;

        /// <summary>
        /// Sets up harvesting of signals for idle detection.
        /// </summary>
        protected void Awake()
        {
            IoCContainer.Instance.BuildUp(this);

            matchMaker.Register(this);

            deviceInfo.PowerStateEvent += HandlePowerStateEvent;

            tracker.TargetFoundEvent += HandleTargetFoundEvent;
            tracker.TargetLostEvent += HandleTargetLostEvent;
            tracker.TargetUpdateEvent += HandleTargetUpdateEvent;

            // initialize the idle start time and the last activity
            idleStartedTime = Time.unscaledTime;
            lastActivity = Time.unscaledTime;
        }

        /// <summary>
        /// Cleans up subscription of signals.
        /// </summary>
        protected void OnDestroy()
        {
            deviceInfo.PowerStateEvent -= HandlePowerStateEvent;

            tracker.TargetFoundEvent -= HandleTargetFoundEvent;
            tracker.TargetLostEvent -= HandleTargetLostEvent;
            tracker.TargetUpdateEvent -= HandleTargetUpdateEvent;
        }

        /// <summary>
        /// Updates output-state on received signals.
        /// </summary>
        protected void HandleTargetFoundEvent(object sender, TrackerTargetEventArgs e)
        {
            targetFound = true;
        }

        protected void HandleTargetUpdateEvent(object sender, TrackerTargetUpdateArgs e)
        {
            targetUpdated = true;
        }

        protected void HandleTargetLostEvent(object sender, TrackerTargetEventArgs e)
        {
            targetLost = true;
        }
        /// <summary>
        /// Updates output-state on received signals.
        /// </summary>
        protected void HandlePowerStateEvent(object sender, PowerStateEventArgs e)
        {
            powerStateChanged = true;
        }

        /// <summary>
        /// Updates time-out to new value.
        /// </summary>
        /// <param name="timeout">The new time-out.</param>
        public void SetTimeout(float timeout)
        {
            this.timeout = timeout;
        }

        /// <summary>
        /// The time of the last detected activity.
        /// </summary>
        private float lastActivity = .0f;

        /// <summary>
        /// The start time of the idle detection.
        /// </summary>
        private float idleStartedTime = 0;

        /// <summary>
        /// Gets the current idle detector state.
        /// </summary>
        public IdleState State
        {
            get { return state; }
        }

        /// <summary>
        /// Transition state if no activity is observed.
        /// </summary>
        private void Update()
        {
            // find activity in this trigger cycle
            bool hasActivity = false;

            if (checkTouch && nativeInputController.CurrentTouch == null && lastTouch != null) // no touch in the system
            {
                lastActivity = Time.unscaledTime;
                hasActivity = true;
            }

            // check for all signals and determine if activity occurred
            if (checkPowerStateChanged && (powerStateChanged) ||
                checkTargetFound && targetFound ||
                checkTargetLost && targetLost ||
                checkTargetUpdated && targetUpdated)
            {
                lastActivity = Time.unscaledTime;
                hasActivity = true;
            }

            // set state
            if (state == IdleState.Idle)
            {
                if (hasActivity)
                {
                    var args = new ActivityDetectedArgs();
                    args.IdleDuration = Time.unscaledTime - idleStartedTime;
                    OnActivityDetectedEvent(args);
                    state = IdleState.Activity;
                }
            }
            else
            {
                // in activity mode: update global timer aware of timeout
                if (Time.unscaledTime > lastActivity + timeout)
                {
                    IdleDetectedArgs args = new IdleDetectedArgs();
                    OnIdleDetectedEvent(args);
                    state = IdleState.Idle;
                    idleStartedTime = Time.unscaledTime;
                }
            }

            // update last touch state
            lastTouch = nativeInputController.CurrentTouch;

            // reset per cycle state updates
            targetFound = false;
            targetUpdated = false;
            targetLost = false;
            powerStateChanged = false;
        }

        /// <summary>
        /// Notify idle detection event-handler.
        /// </summary>
        /// <param name="eventArgs">The event arguments</param>
        private void OnIdleDetectedEvent(IdleDetectedArgs eventArgs)
        {
            EventHandler<IdleDetectedArgs> IdleDetectedEvent = this.IdleDetectedEvent;

            if (IdleDetectedEvent != null)
                IdleDetectedEvent(this, eventArgs);
        }

        /// <summary>
        /// Notify activity detection event-handler.
        /// </summary>
        /// <param name="eventArgs">The event arguments</param>
        private void OnActivityDetectedEvent(ActivityDetectedArgs eventArgs)
        {
            EventHandler<ActivityDetectedArgs> ActivityDetectedEvent = this.ActivityDetectedEvent;

            if (ActivityDetectedEvent != null)
                ActivityDetectedEvent(this, eventArgs);
        }
    }
}
