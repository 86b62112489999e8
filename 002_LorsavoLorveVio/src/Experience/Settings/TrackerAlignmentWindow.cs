/*
 * Lets the user adjust the reference pose of one dataset target with a transform gizmo or numeric
 * input, then save it as an alignment. SetDataset must be called before the window is enabled.
 * OnEnable asks TrackerManager to initialize the tracker; once TrackerInitializedEvent fires,
 * InitializeTracker loads any saved alignment, takes or creates the pose and subscribes to gizmo,
 * input, option and tracker events. Every edit changes the shared referencePose, is pushed to the
 * tracker at once and keeps the gizmo and input fields in step. SaveAlignment persists the pose,
 * and CloseWindow re-applies the last saved alignment.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Lorsavo.LorveVio.Core.BasicTypes;
using Lorsavo.LorveVio.Core.Tracker;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Experience.Tracker;

namespace Lorsavo.LorveVio.Experience.Settings
{
    public class TrackerAlignmentWindow : WindowBehaviour
    {
        [Inject]
        protected TrackerManager trackerManager;

        [Inject]
        protected ITracker tracker;

        [SerializeField]
        private TransformGizmo transformGizmo;

        [SerializeField]
        private TransformInput transformInput;

        [SerializeField]
        private Text coordinateSystemText;

        [SerializeField]
        private Text statusText;

        [SerializeField]
        private Text pauseButtonText;

        [SerializeField]
        private TrackingConfigWindow trackingConfigWindow;

        [SerializeField]
        private TrackerAlignmentOptions trackerOptions;

        private TrackerDatasetAccess trackerDatasetAccess;
        private TrackerType trackerType;
        private string targetId;
        private string targetName;
        private string datasetFile;
        /// <summary>
        /// Holds the last saved alignment for the target, or null when the dataset has none.
        /// CloseWindow uses it to restore the tracker after unsaved edits.
        /// </summary>
        private AlignmentXml alignmentXml;
        /// <summary>
        /// Null from OnEnable until InitializeTracker runs. Every edit handler and
        /// InitializeTransform dereference it, so they need initialization to have completed.
        /// </summary>
        private PosRotScale referencePose;
        /// <summary>
        /// True only while this window has paused tracking for a gizmo drag, so
        /// HandleGizmoTransformEnd restarts only what it paused itself.
        /// </summary>
        private bool isTrackerPaused;

        /// <summary>
        /// Set by SaveAlignment when the dataset has no tracker configuration, in which case the
        /// config window is opened next. Reset in OpenWindow.
        /// </summary>
        public bool IsOpenTrackingConfigWindow { get; private set; }

        #region public methods
        
        /// <summary>
        /// Only stores the values. They take effect at the next OnEnable, which passes trackerType
        /// and datasetFile to the tracker initialization.
        /// </summary>
        public void SetDataset(TrackerType trackerType, string targetId, string targetName, string datasetFile)
        {
            this.trackerType = trackerType;
            this.targetId = targetId;
            this.targetName = targetName;
            this.datasetFile = datasetFile;
        }

        #endregion

        #region Unity

        protected override void Awake()
        {
            base.Awake();
            // Fills the [Inject] fields; this must run before trackerManager is read on the next
            // line.
            IoCContainer.Instance.BuildUp(this);
            
            this.trackerDatasetAccess = trackerManager.TrackerDatasetAccess;
        }

        private void OnEnable()
        {
            // Clears the previous session's pose so no handler edits it before the tracker is
            // reinitialized.
            referencePose = null;

            trackerManager.TrackerInitializedEvent += HandleTrackerInitialized;
            // The handler is attached before this call, so the event is caught even if
            // initialization completes during the call.
            trackerManager.InitializeTracker(trackerType, datasetFile, true);
        }

        private void OnDisable()
        {
            // These removals are harmless even when InitializeTracker never ran and the handlers
            // were never added, because C# ignores removal of a delegate that is not subscribed.
            trackerManager.TrackerInitializedEvent -= HandleTrackerInitialized;

            transformGizmo.TransformBeginEvent -= HandleGizmoTransformBegin;
            transformGizmo.TransformEndEvent -= HandleGizmoTransformEnd;

            transformGizmo.TranslateEvent -= HandleGizmoTranslate;
            transformGizmo.RotateEvent -= HandleGizmoRotate;
            transformGizmo.ScaleEvent -= HandleGizmoScale;

            transformInput.PositionChangedEvent -= HandleInputTranslate;
            transformInput.RotationChangedEvent -= HandleInputRotate;
            transformInput.ScaleChangedEvent -= HandleInputScale;

            trackerOptions.OptionsChangedEvent -= HandleOptionsChanged;

            tracker.TargetFoundEvent -= HandleTargetFoundEvent;
            tracker.TargetLostEvent -= HandleTargetLostEvent;

            tracker.TrackerStartedEvent -= HandleTrackerStateChanged;
            tracker.TrackerStoppedEvent -= HandleTrackerStateChanged;
        }

        #endregion

        #region Event Handler

        private void HandleTrackerInitialized(object sender, EventArgs e)
        {
            // Unsubscribes first, so later initializations by the manager do not run
            // InitializeTracker again and subscribe every handler a second time.
            trackerManager.TrackerInitializedEvent -= HandleTrackerInitialized;

            InitializeTracker();
        }

        #endregion

        #region WindowBehaviour

        public override void OpenWindow()
        {
            base.OpenWindow();

            // Each opening starts with only the translate gizmo enabled.
            transformGizmo.gameObject.SetActive(true);
            transformGizmo.EnableTranslateGizmo(true);
            transformGizmo.EnableRotateGizmo(false);
            transformGizmo.EnableScaleGizmo(false);
            IsOpenTrackingConfigWindow = false;
        }

        public override void CloseWindow()
        {
            base.CloseWindow();

            // With a saved alignment, this discards unsaved edits on the tracker. After
            // SaveAlignment, alignmentXml holds the just-saved pose, so the same values are
            // re-applied. Without a saved alignment, edits stay on the tracker.
            transformGizmo.gameObject.SetActive(false);

            // restore original values
            if (alignmentXml != null)
            {
                tracker.SetReferencePose(alignmentXml.TargetId, alignmentXml.MapsToTarget, alignmentXml.ReferencePose);
            }
        }

        #endregion

        #region TrackerAlignmentWindow public Methods

        public void SaveAlignment()
        {
            Log.Debug("SaveAlignment");

            if (alignmentXml == null)
            {
                // The first save for this target creates the alignment record; later saves
                // overwrite its fields.
                alignmentXml = new AlignmentXml();
            }

            alignmentXml.TargetId = targetId;
            alignmentXml.MapsToTarget = targetName;
            alignmentXml.ReferencePose = referencePose;

            trackerDatasetAccess.SaveAlignment(trackerType, datasetFile, alignmentXml);

            // If the dataset has no tracker configuration, the flag becomes true and the config
            // window opens after this one closes.
            TrackerXml trackerXml = trackerDatasetAccess.GetTrackerXmlForDataset(datasetFile);
            IsOpenTrackingConfigWindow = (trackerXml == null);

            // This window closes before the config window opens; CloseWindow does not reset
            // IsOpenTrackingConfigWindow.
            CloseWindow();

            if (IsOpenTrackingConfigWindow)
            {
                trackingConfigWindow.SetConfigurationForDataset(datasetFile);
                trackingConfigWindow.OpenWindow();
            }
        }

        public void ToggleTransformInput()
        {
            // The options and transform input panels are never shown together. Values are
            // refreshed from referencePose before the panel is toggled.
            trackerOptions.gameObject.SetActive(false);

            InitializeTransform();

            transformInput.gameObject.SetActive(!transformInput.gameObject.activeSelf);
        }

        public void ToggleOptions()
        {
            transformInput.gameObject.SetActive(false);

            trackerOptions.gameObject.SetActive(!trackerOptions.gameObject.activeSelf);
        }

        public void TogglePauseTracker()
        {
            // Any status other than Tracking starts tracking. The button label follows through
            // HandleTrackerStateChanged when the tracker raises its started or stopped events.
            if (tracker.TrackerStatus == TrackerStatus.Tracking)
            {
                tracker.PauseTracking();
            }
            else
            {
                tracker.StartTracking();
            }
        }

        public void ToggleTranslateGizmo()
        {
            InitializeTransform();

            // At most one gizmo mode is enabled at a time, and toggling the active one leaves none
            // enabled; the rotate and scale toggles below work the same way.
            transformGizmo.EnableTranslateGizmo(!transformGizmo.IsTranslateGizmoEnabled);
            transformGizmo.EnableRotateGizmo(false);
            transformGizmo.EnableScaleGizmo(false);
        }

        public void ToggleRotateGizmo()
        {
            InitializeTransform();

            transformGizmo.EnableRotateGizmo(!transformGizmo.IsRotateGizmoEnabled);
            transformGizmo.EnableTranslateGizmo(false);
            transformGizmo.EnableScaleGizmo(false);
        }

        public void ToggleScaleGizmo()
        {
            InitializeTransform();

            transformGizmo.EnableScaleGizmo(!transformGizmo.IsScaleGizmoEnabled);
            transformGizmo.EnableTranslateGizmo(false);
            transformGizmo.EnableRotateGizmo(false);
        }

        public void ToggleCoordinateSystem() 
        {
            // Flips the mode: global becomes Local, and local becomes World.
            CoordRef coordRef = (transformGizmo.IsGlobalCoordinateSystem ? CoordRef.Local : CoordRef.World);
            transformGizmo.SetCoordinateSystem(coordRef);

            SetCoordinateSystemText();
        }
        #endregion

        #region private Methods

        private void InitializeTracker()
        {
            // get the current alignment (if available) for later use
            alignmentXml = trackerDatasetAccess.GetAlignmentXml(this.datasetFile, this.targetId);
            
            // get current reference pose or init a new one
            referencePose = tracker.GetReferencePose(targetId);
            // A target with no pose on the tracker starts from a new PosRotScale, which is handed
            // to the tracker at once.
            if (referencePose == null)
            {
                referencePose = new PosRotScale();
            }
            
            // set referece pose
            tracker.SetReferencePose(targetId, targetName, referencePose);
            
            // show gizmos
            transformGizmo.gameObject.SetActive(true);
            // The transform input is shown, the options are hidden, and the status reads "target
            // not found" until the tracker reports the target.
            transformInput.gameObject.SetActive(true);
            trackerOptions.gameObject.SetActive(false);

            InitializeTransform();
            SetCoordinateSystemText();
            SetTrackerOptions();
            SetTrackerStatus(targetId, targetName, false);
            SetTrackerButtonText();

            // Subscriptions come after the UI is filled from referencePose. Every one is removed
            // in OnDisable.
            transformGizmo.TransformBeginEvent += HandleGizmoTransformBegin;
            transformGizmo.TransformEndEvent += HandleGizmoTransformEnd;

            transformGizmo.TranslateEvent += HandleGizmoTranslate;
            transformGizmo.RotateEvent += HandleGizmoRotate;
            transformGizmo.ScaleEvent += HandleGizmoScale;

            transformInput.PositionChangedEvent += HandleInputTranslate;
            transformInput.RotationChangedEvent += HandleInputRotate;
            transformInput.ScaleChangedEvent += HandleInputScale;
            
            trackerOptions.OptionsChangedEvent += HandleOptionsChanged;
            
            tracker.TargetFoundEvent += HandleTargetFoundEvent;
            tracker.TargetLostEvent += HandleTargetLostEvent;

            tracker.TrackerStartedEvent += HandleTrackerStateChanged;
            tracker.TrackerStoppedEvent += HandleTrackerStateChanged;
        }

        private void InitializeTransform()
        {
            transformGizmo.SetPosition(referencePose.Pos);
            transformGizmo.SetRotation(referencePose.Rot);
            // Only the x component of scale is shown and edited, so a pose scaled (2, 3, 4)
            // appears as 2, and the input handlers write it back as a uniform scale.
            transformGizmo.SetScale(referencePose.Scale.x);

            transformInput.Position = referencePose.Pos;
            transformInput.EulerAngles = referencePose.Rot.eulerAngles;
            transformInput.Scale = referencePose.Scale.x;
        }

        private void SetCoordinateSystemText()
        {
            if (transformGizmo.IsGlobalCoordinateSystem)
            {
                coordinateSystemText.text = "Global";
            }
            else
            {
                coordinateSystemText.text = "Local";
            }
        }

        private void SetTrackerStatus(string targetId, string targetName, bool isTargetFound)
        {
            string status = (isTargetFound ? "tracking" : "target not found");
            // Builds rich text. For target "7" named "Box" while found, it reads
            // "<b>Target-Id:</b> 7 <b>Name:</b> Box<b> Status:</b> tracking".
            statusText.text = string.Format("<b>Target-Id:</b> {0} <b>Name:</b> {1}<b> Status:</b> {2}", targetId, targetName, status);
        }

        private void HandleGizmoTransformBegin(object sender, EventArgs eventArgs)
        {
            // Pauses only when the option is on and the tracker is tracking, so a tracker the user
            // already froze is not restarted when the drag ends.
            if (trackerOptions.IsPauseTrackerForGizmo && tracker.TrackerStatus == TrackerStatus.Tracking)
            {
                tracker.PauseTracking();
                isTrackerPaused = true;
            }
        }

        private void HandleGizmoTransformEnd(object sender, EventArgs eventArgs)
        {
            if (isTrackerPaused)
            {
                tracker.StartTracking();
                isTrackerPaused = false;
            }
        }

        private void HandleGizmoTranslate(object sender, TranslateEventArgs translateEvent)
        {
            // Gizmo translation arrives as a delta and accumulates: Pos (1, 0, 0) plus delta (0.5,
            // 0, 0) gives (1.5, 0, 0).
            referencePose.Pos += translateEvent.DeltaTranslation;
            transformInput.Position = referencePose.Pos;

            tracker.SetReferencePose(targetId, targetName, referencePose);
        }

        private void HandleGizmoRotate(object sender, RotateEventArgs rotateEvent)
        {
            // Euler deltas are added to the current angles and rebuilt as a quaternion. The
            // read-back eulerAngles lie in the 0–360 range, so (0, 350, 0) plus (0, 20, 0) is
            // shown as (0, 10, 0).
            referencePose.Rot = Quaternion.Euler(referencePose.Rot.eulerAngles + rotateEvent.DeltaEulerAngles);
            transformInput.EulerAngles = referencePose.Rot.eulerAngles;

            tracker.SetReferencePose(targetId, targetName, referencePose);
        }

        private void HandleGizmoScale(object sender, ScaleEventArgs scaleEvent)
        {
            // Scale from the gizmo is an absolute value, not a delta.
            referencePose.Scale = scaleEvent.WorldScale;
            transformInput.Scale = referencePose.Scale.x;

            tracker.SetReferencePose(targetId, targetName, referencePose);
        }

        private void HandleInputTranslate(Vector3 position)
        {
            // Input values are absolute and replace the pose component directly.
            referencePose.Pos = position;
            transformGizmo.SetPosition(referencePose.Pos);

            tracker.SetReferencePose(targetId, targetName, referencePose);
        }

        private void HandleInputRotate(Vector3 eulerAngles)
        {
            referencePose.Rot = Quaternion.Euler(eulerAngles);
            transformGizmo.SetRotation(referencePose.Rot);

            tracker.SetReferencePose(targetId, targetName, referencePose);
        }

        private void HandleInputScale(float scale)
        {
            // One number becomes a uniform scale; for example, 1.5 gives (1.5, 1.5, 1.5).
            referencePose.Scale = new Vector3(scale, scale, scale);
            transformGizmo.SetScale(scale);

            tracker.SetReferencePose(targetId, targetName, referencePose);
        }

        private void HandleOptionsChanged()
        {
            SetTrackerOptions();
        }

        private void HandleTargetFoundEvent(object sender, TrackerTargetEventArgs eventArgs)
        {
            // A found event for a different target shows "target not found" and hides the gizmo.
            bool isTargetFound = (eventArgs.TargetId == this.targetId);

            SetTrackerStatus(this.targetId, this.targetName, isTargetFound);

            transformGizmo.gameObject.SetActive(isTargetFound);
        }

        private void HandleTargetLostEvent(object sender, TrackerTargetEventArgs eventArgs)
        {
            // Runs for any lost target id and hides the gizmo, whichever target was lost.
            SetTrackerStatus(this.targetId, this.targetName, false);

            transformGizmo.gameObject.SetActive(false);
        }

        private void HandleTrackerStateChanged(object sender, EventArgs eventArgs)
        {
            SetTrackerButtonText();
        }

        private void SetTrackerOptions()
        {
            // With snap off, distances of 0 are passed; with sensitivity off, 1 is passed for all
            // three.
            if (trackerOptions.IsSnapToDistance)
            {
                transformGizmo.SetSnapDistance(trackerOptions.SnapTranslateDistance, trackerOptions.SnapRotateDistance, trackerOptions.SnapScaleDistance);
            }
            else
            {
                transformGizmo.SetSnapDistance(0f, 0f, 0f);
            }

            if (trackerOptions.IsSensitivity)
            {
                transformGizmo.SetSensitivity(trackerOptions.SensitivityTranslate, trackerOptions.SensitivityRotate, trackerOptions.SensitivityScale);
            }
            else
            {
                transformGizmo.SetSensitivity(1f, 1f, 1f);
            }
        }

        private void SetTrackerButtonText()
        {
            // The label names the action TogglePauseTracker would take: "Freeze" while tracking,
            // otherwise "Start".
            if (tracker.TrackerStatus == TrackerStatus.Tracking)
            {
                pauseButtonText.text = "Freeze";
            }
            else
            {
                pauseButtonText.text = "Start";
            }
        }

        #endregion
    }
}
