/*
 * Drives a freeze button that pauses and resumes the injected tracker, swapping the button image
 * between a start and a freeze sprite. The three public entry points share one busy flag, so only
 * one state-change coroutine runs at a time; further calls just log a warning. Tracker start and
 * stop events keep the icon and the button's interactable state in step while enabled.
 */
using System.Collections;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Tracker;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;
using UnityEngine.UI;

namespace Lorsavo.LorveVio.Experience.Tracker
{
    public class FreezeTrackerBehaviour : MonoBehaviourWithLogger
    {
        [SerializeField]
        private Button trackerButton = null;
        
        [SerializeField]
        private Image buttonImage = null;

        [SerializeField]
        private Sprite startIcon = null;

        [SerializeField]
        private Sprite freezeIcon = null;
        
        [Inject]
        protected ITracker tracker = null;

        /// <summary>
        /// Set by each public entry point before its coroutine starts and cleared at the
        /// coroutine's end or in OnDisable, so a coroutine that never finishes cannot block later
        /// calls.
        /// </summary>
        private bool isChangingTrackerState;

        private void Awake()
        {
            IoCContainer.Instance.BuildUp(this);
        }
        
        private void OnEnable()
        {
            tracker.TrackerStartedEvent += HandleTrackerStateChanged;
            tracker.TrackerStoppedEvent += HandleTrackerStateChanged;
            // Resyncs the icon on enable, since state changes while unsubscribed were not
            // observed.
            UpdateIcon();
        }

        private void OnDisable()
        {
            tracker.TrackerStartedEvent -= HandleTrackerStateChanged;
            tracker.TrackerStoppedEvent -= HandleTrackerStateChanged;
            isChangingTrackerState = false;
        }

        private enum TrackerStateChangeInstruction
        {
            Toggle,
            Pause,
            Track
        }

        public
        void ToggleTracking()
        {
            if (!isChangingTrackerState)
            {
                isChangingTrackerState = true;
                StartCoroutine(ToggleTrackingAsync(TrackerStateChangeInstruction.Toggle));
            }
            else
            {
                Log.Warn("Can't change tracker state because tracker state change is currently in progress.");
            }                       
        }

        public
        void FreezeTracking()
        {
            if (!isChangingTrackerState)
            {
                isChangingTrackerState = true;
                StartCoroutine(ToggleTrackingAsync(TrackerStateChangeInstruction.Pause));
            }
            else
            {
                Log.Warn("Can't change tracker state because tracker state change is currently in progress.");
            }                       
        }

        public
        void UnfreezeTracking()
        {
            if (!isChangingTrackerState)
            {
                isChangingTrackerState = true;
                StartCoroutine(ToggleTrackingAsync(TrackerStateChangeInstruction.Track));
            }
            else
            {
                Log.Warn("Can't change tracker state because tracker state change is currently in progress.");
            }                       
        }
        
        private
        IEnumerator ToggleTrackingAsync(TrackerStateChangeInstruction targetState)
        {
            // Outcomes by status and instruction: Paused with Toggle or Track starts tracking;
            // Paused with Pause falls to the second branch and calls PauseTracking again; any
            // other status with Toggle or Pause pauses; any other status with Track does nothing.
            if (tracker.TrackerStatus == TrackerStatus.Paused && targetState != TrackerStateChangeInstruction.Pause)
            {
                buttonImage.sprite = freezeIcon;
                // Waits one frame after setting the sprite, so the icon change is applied before
                // the tracker call runs.
                yield return null;
                tracker.StartTracking();
            }
            else if (targetState != TrackerStateChangeInstruction.Track)
            {
                buttonImage.sprite = startIcon;
                yield return null;
                tracker.PauseTracking();
            }
            
            // Reached on every path, including the no-op one, so the flag is always released when
            // the coroutine completes.
            isChangingTrackerState = false;
        }
        
        private
        void HandleTrackerStateChanged(object sender, System.EventArgs eventArgs)
        {
            UpdateIcon();
        }
        
        private
        void UpdateIcon()
        {
            // Every status other than Paused, including non-tracking ones, shows the freeze icon.
            if (tracker.TrackerStatus == TrackerStatus.Paused)
            {
                buttonImage.sprite = startIcon;
            }
            else
            {
                buttonImage.sprite = freezeIcon;
            }
            
            if (trackerButton != null)
            {
                // Only Paused and Tracking allow pressing the button; any other status makes it
                // non-interactable.
                trackerButton.interactable =
                    tracker.TrackerStatus == TrackerStatus.Paused ||
                    tracker.TrackerStatus == TrackerStatus.Tracking;
            }
        }
    }
}
