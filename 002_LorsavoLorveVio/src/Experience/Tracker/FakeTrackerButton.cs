/*
 * Shows a button that steps a fake tracker to its next snapshot, and keeps the button's GameObject
 * active only while the injected tracker is a MetaTracker whose current tracker is a FakeTracker.
 * Visibility is checked in Awake and again on each tracker start. The click listener is attached
 * only while the component is enabled.
 */
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Tracker;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;
using UnityEngine.UI;

namespace Lorsavo.LorveVio.Experience.Tracker
{
    [RequireComponent(typeof(Button))]
    public class FakeTrackerButton : MonoBehaviourWithLogger
    {

        [Inject]
        protected SnapshotReader snapshotReader;

        [Inject]
        protected ITracker tracker;

        private Button button;

        private void Awake()
        {
            button = GetComponent<Button>();
            // Injection has to come before the subscription below, because tracker is unset until
            // BuildUp fills it.
            IoCContainer.Instance.BuildUp(this);
            tracker.TrackerStartedEvent += HandleTrackerStartedEvent;
            // If this hides the object, OnEnable does not run yet, but the start subscription
            // stays and can show it later.
            gameObject.SetActive(FakeTracker != null);
        }

        private void OnDestroy()
        {
            tracker.TrackerStartedEvent -= HandleTrackerStartedEvent;
        }

        private void OnEnable()
        {
            button.onClick.AddListener(HandleButtonClick);
        }

        private void OnDisable()
        {
            button.onClick.RemoveListener(HandleButtonClick);
        }

        private void HandleTrackerStartedEvent(object sender, System.EventArgs e)
        {
            gameObject.SetActive(FakeTracker != null);
        }

        private void HandleButtonClick()
        {
            if (FakeTracker == null)
            {
                return;
            }

            FakeTracker.ShowNextSnapshot();
        }

        /// <summary>
        /// Evaluated fresh on every access, so it follows whichever tracker the MetaTracker
        /// currently holds; yields null for any other tracker type.
        /// </summary>
        private FakeTracker FakeTracker
        {
            get
            {
                MetaTracker metaTracker = tracker as MetaTracker;
                if (metaTracker == null)
                {
                    return null;
                }

                return metaTracker.CurrentTracker as FakeTracker;
            }
        }
    }
}
