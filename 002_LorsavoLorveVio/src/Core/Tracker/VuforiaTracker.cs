/*
 * Drives the Vuforia engine through a singleton that is created on first request. Initialize
 * instantiates the prefab, sets up the AR camera and subscribes to the per-frame, screen and pause
 * events, and Deinitialize undoes all of it. Start and stop requests only set flags, and
 * HandleUpdate acts on them once VuforiaManager reports it is initialized. The first start loads
 * the data set and wraps every scene TrackableBehaviour. Found and lost callbacks from those
 * wrappers maintain trackablesFound, which drives pose updates, name lookups and the lost events
 * fired on reset. While paused, screen rotations are answered by converting the last stored frame
 * mapping, matrix and poses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Vuforia;
using Lorsavo.LorveVio.Core.BasicTypes;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.Utils.Extensions;
using Object = UnityEngine.Object;
using ILogger = Lorsavo.LorveVio.Core.Logger.ILogger;

namespace Lorsavo.LorveVio.Core.Tracker
{
    /// <summary>
    /// Instances are only built through GetVuforiaTracker. Initialize and Deinitialize reach the
    /// prefab object through the static vuforiaTracker field, so that field and this instance must
    /// be the same object.
    /// </summary>
    public class VuforiaTracker : ITracker
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger<VuforiaTracker>();

        /// <summary>
        /// Shared instance, set on the first GetVuforiaTracker call.
        /// </summary>
        private static VuforiaTracker vuforiaTracker;

        private IUnityProvider unityProvider;

        private VuforiaConfiguration vuforiaConfiguration;

        /// <summary>
        /// Wrappers for every TrackableBehaviour present when the data set loaded. LoadDataSet
        /// fills the list and only Deinitialize empties it.
        /// </summary>
        private List<VuforiaTrackable> vuforiaTrackables;
        /// <summary>
        /// Targets currently found, keyed by the trackable name reported in the found event.
        /// HandleTargetFound adds entries, HandleTargetLost removes them, and ResetTrackablesFound
        /// empties the set while firing lost events.
        /// </summary>
        private Dictionary<string, VuforiaTrackable> trackablesFound;

        private TrackerStatus trackerStatus;
        private InitializationStatus initializationStatus;

        /// <summary>
        /// Set by the Vuforia callback and consumed on a later HandleUpdate, so the texture and
        /// mapping are read on the update path.
        /// </summary>
        private bool backgroundTextureChanged;
        /// <summary>
        /// Deferred requests read by HandleUpdate. startTracking is checked first, so it wins when
        /// both are set, and each flag is cleared by the internal method that acts on it.
        /// </summary>
        private bool startTracking;
        private bool stopTracking;
        /// <summary>
        /// Makes LoadDataSet run once per Initialize. It stays false after a failed load, so the
        /// next start tries again.
        /// </summary>
        private bool dataSetsLoaded;

        private bool isDisposed;

        /// <summary>
        /// Mapping of the camera frame, rewritten by CalculateTextureScaleOffset and, while paused,
        /// by HandleScreenChangedEvent. The y scale is kept negative for a vertical flip.
        /// </summary>
        private Vector2 frameOffset;
        private Vector2 frameScale;

        /// <summary>
        /// Last matrix copied from the AR camera by HandleUpdate, compared each frame to detect
        /// changes.
        /// </summary>
        private Matrix4x4 projectionMatrix;

        /// <summary> A public event that will fire whenever <see cref="ProjectionMatrix"/> changes </summary>
        public event EventHandler<TrackerProjectionMatrixArgs> ProjectionMatrixEvent;

        /// <summary> A public event that will fire whenever trackable is found </summary>
        public event EventHandler<TrackerTargetEventArgs> TargetFoundEvent;

        /// <summary> A public event that will fire whenever trackable is lost </summary>
        public event EventHandler<TrackerTargetEventArgs> TargetLostEvent;

        /// <summary> A public event that will fire whenever trackable is updated </summary>
        public event EventHandler<TrackerTargetUpdateArgs> TargetUpdateEvent;

        /// <summary> A public event that will fire whenever tracking is started </summary>
        public event EventHandler<EventArgs> TrackerStartedEvent;

        /// <summary> A public event that will fire whenever tracking is stopped </summary>
        public event EventHandler<EventArgs> TrackerStoppedEvent;

        /// <summary>
        /// Null until HandleUpdate sees the first background texture change with video background
        /// info available.
        /// </summary>
        public Texture2D CameraFrameTexture { get; private set; }

        public bool IsExtendedTracking { get; private set; }

        public Vector2 FrameOffset
        {
            get { return frameOffset; }
        }

        public Vector2 FrameScale
        {
            get { return frameScale; }
        }

        /// <summary>
        /// Reads CameraFrameTexture directly, so a frame texture must have arrived first.
        /// </summary>
        public Dimension2i FrameSize
        {
            get { return new Dimension2i(CameraFrameTexture.width, CameraFrameTexture.height); }
        }

        /// <summary>
        /// Never null here despite the nullable type. It holds the all-zero default before the
        /// first update and identity after Deinitialize.
        /// </summary>
        public Matrix4x4? ProjectionMatrix
        {
            get { return projectionMatrix; }
        }

        public ScreenOrientation ScreenOrientation
        {
            get { return unityProvider.ScreenOrientation; }
        }

        public TrackerStatus TrackerStatus
        {
            get { return trackerStatus; }
        }

        public InitializationStatus InitializationStatus
        {
            get { return initializationStatus; }
        }

        public bool CanInstantTracking { get { return false; } }


        private int TargetIdOffset = 0;

        private Camera arCamera;
        private GameObject vuforiaPrefab;
        private GameObject vuforiaObject;

        /// <summary>
        /// Reused for every update event and as a scratch carrier in ResetTrackablesFound, so
        /// TargetUpdateEvent subscribers receive the same object each time.
        /// </summary>
        private TrackerTargetUpdateArgs trackerTargetUpdateArgs;
        private TrackerProjectionMatrixArgs trackerProjectionMatrixArgs;

        /// <summary>
        /// Screen orientation in force when projectionMatrix was last taken.
        /// HandleScreenChangedEvent converts from it to the new orientation.
        /// </summary>
        private ScreenOrientation trackingOrientation;
        /// <summary>
        /// Last pose per target id. Entries are added on first lookup by GetTrackingPose and never
        /// removed here.
        /// </summary>
        private Dictionary<string, PosRot> trackingPoses;
        /// <summary>
        /// Copies of frameOffset and frameScale as computed for trackingOrientation. Paused
        /// rotations restart from these instead of stacking flips.
        /// </summary>
        private Vector2 trackingOffset;
        private Vector2 trackingScale;

        private VuforiaTracker(IUnityProvider unityProvider, GameObject vuforiaPrefab)
        {
            this.unityProvider = unityProvider;
            this.vuforiaPrefab = vuforiaPrefab;

            vuforiaTrackables = new List<VuforiaTrackable>();
            trackablesFound = new Dictionary<string, VuforiaTrackable>();

            trackerTargetUpdateArgs = new TrackerTargetUpdateArgs();
            trackerProjectionMatrixArgs = new TrackerProjectionMatrixArgs();
            trackingPoses = new Dictionary<string, PosRot>();
        }

        ~VuforiaTracker()
        {
            Dispose(false);
        }

        /// <summary>
        /// Only the first call constructs the instance. Later calls return it and ignore their
        /// arguments.
        /// </summary>
        public static VuforiaTracker GetVuforiaTracker(IUnityProvider unityProvider, GameObject vuforiaPrefab)
        {
            if (vuforiaTracker == null)
            {
                vuforiaTracker = new VuforiaTracker(unityProvider, vuforiaPrefab);
            }

            return vuforiaTracker;
        }


        /// <summary>
        /// Applies only to ObjectTarget trackables already wrapped. Trackables loaded later get
        /// extended tracking from their configuration in ConfigureExtendedTracking, not from this
        /// flag.
        /// </summary>
        public void StartExtendedTracking()
        {
            IsExtendedTracking = true;

            foreach (var target in vuforiaTrackables)
            {
                if (target.TrackableBehaviour != null && target.TrackableBehaviour.Trackable is ObjectTarget)
                {
                    (target.TrackableBehaviour.Trackable as ObjectTarget).StartExtendedTracking();
                }

            }
        }
        /// <summary>
        /// Mirrors StartExtendedTracking over the same wrapped ObjectTarget trackables.
        /// </summary>
        public void StopExtendedTracking()
        {
            IsExtendedTracking = false;

            foreach (var target in vuforiaTrackables)
            {
                if (target.TrackableBehaviour != null && target.TrackableBehaviour.Trackable is ObjectTarget)
                {
                    (target.TrackableBehaviour.Trackable as ObjectTarget).StopExtendedTracking();
                }
            }
        }

        /// <summary>
        /// This callback delegate method will contain error messages when
        /// the delegate is called.
        /// </summary>
        /// <param name="err">The given error type.</param>
        private void VuforiaErrorHanlder(VuforiaUnity.InitError err)
        {
            // License failures map to LicenseError, a denied camera to NoCameraAccess, and device
            // or generic failures to Fail. Any other code leaves initializationStatus as it was.
            switch (err)
            {
                case VuforiaUnity.InitError.INIT_EXTERNAL_DEVICE_NOT_DETECTED:
                    Log.Error("Failed to initialize Vuforia because this device is not docked with required external hardware.");
                    initializationStatus = InitializationStatus.Fail;
                    break;
                case VuforiaUnity.InitError.INIT_LICENSE_ERROR_PRODUCT_TYPE_MISMATCH:
                    Log.Error("Vuforia App key is not valid for this product. Please get a valid key, by logging into your account at developer.vuforia.com and choosing the right product type during project creation");
                    initializationStatus = InitializationStatus.LicenseError;
                    break;
                case VuforiaUnity.InitError.INIT_LICENSE_ERROR_CANCELED_KEY:
                    Log.Error("This App license key has been cancelled and may no longer be used. Please get a new license key.");
                    initializationStatus = InitializationStatus.LicenseError;
                    break;
                case VuforiaUnity.InitError.INIT_LICENSE_ERROR_NO_NETWORK_TRANSIENT:
                    Log.Error("Unable to contact server. Please try again later.");
                    initializationStatus = InitializationStatus.LicenseError;
                    break;
                case VuforiaUnity.InitError.INIT_LICENSE_ERROR_NO_NETWORK_PERMANENT:
                    Log.Error("No network available. Please make sure you are connected to the internet.");
                    initializationStatus = InitializationStatus.LicenseError;
                    break;
                case VuforiaUnity.InitError.INIT_LICENSE_ERROR_INVALID_KEY:
                    Log.Error("Invalid Key used. Please make sure you are using a valid Vuforia App Key");
                    initializationStatus = InitializationStatus.LicenseError;
                    break;
                case VuforiaUnity.InitError.INIT_LICENSE_ERROR_MISSING_KEY:
                    Log.Error("Vuforia App key is missing. Please get a valid key, by logging into your account at developer.vuforia.com and creating a new project");
                    initializationStatus = InitializationStatus.LicenseError;
                    break;
                case VuforiaUnity.InitError.INIT_NO_CAMERA_ACCESS:
                    Log.Error("Camera Access was denied to this App. Users must explicitly allow the App to access the camera.");
                    initializationStatus = InitializationStatus.NoCameraAccess;
                    break;
                case VuforiaUnity.InitError.INIT_DEVICE_NOT_SUPPORTED:
                    Log.Error("Failed to initialize Vuforia because this device is not supported.");
                    initializationStatus = InitializationStatus.Fail;
                    break;
                case VuforiaUnity.InitError.INIT_ERROR:
                    Log.Error("Failed to initialize Vuforia.");
                    initializationStatus = InitializationStatus.Fail;
                    break;
            }
        }

        public void Initialize(TrackerConfiguration trackerConfiguration)
        {

            Log.Info("Initialize Vuforia Tracker");
            Log.Info(trackerConfiguration.ConfigurationFile);
            // Calling Initialize on an initialized tracker tears everything down first, then
            // builds it again.
            if (trackerStatus != TrackerStatus.NotInitialized)
            {
                Log.Error("Tracker is already initialized");
                Deinitialize();
            }

            try
            {

                // Only a VuforiaConfiguration carries the clip planes, data set file and target
                // entries read below and later.
                vuforiaConfiguration = trackerConfiguration as VuforiaConfiguration;
                if (vuforiaConfiguration == null)
                {
                    Log.Error("The passed configuration must be of the type: " + typeof(VuforiaConfiguration));
                }


                VuforiaRuntime.Instance.InitVuforia();

                // If InitVuforia completes at once, the status becomes Success. Otherwise the
                // error callback is registered to record a failure, and nothing here sets Success
                // afterwards.
                if (VuforiaRuntime.Instance.HasInitialized)
                {
                    initializationStatus = InitializationStatus.Success;
                }
                else
                {
                    VuforiaRuntime.Instance.RegisterVuforiaInitErrorCallback(VuforiaErrorHanlder);
                }

                // Stored through the static singleton, which is this instance when created via
                // GetVuforiaTracker. Deinitialize destroys it the same way.
                vuforiaTracker.vuforiaObject = Object.Instantiate(vuforiaPrefab);

                // Default mapping until the first background texture arrives: the whole texture
                // with y flipped.
                frameOffset = new Vector2(0, 1);
                frameScale = new Vector2(1, -1);

                VuforiaBehaviour.Instance.gameObject.SetActive(true);

                VuforiaManager.Instance.Init();

                arCamera = VuforiaBehaviour.Instance.GetComponentInChildren<Camera>();
                arCamera.nearClipPlane = vuforiaConfiguration.NearPlane;
                arCamera.farClipPlane = vuforiaConfiguration.FarPlane;

                trackerStatus = TrackerStatus.Initialized;

                // Leaves a stop request pending. The first HandleUpdate after Vuforia initializes
                // then stops the camera and tracker, which stay off until StartTracking is called.
                startTracking = false;
                stopTracking = true;

                VuforiaARController.Instance.RegisterBackgroundTextureChangedCallback(OnBackgroundTextureChanged);
                VuforiaARController.Instance.RegisterTrackablesUpdatedCallback(HandleTargetUpdate);
                                
                // Removing before adding keeps a single subscription even if Initialize runs more
                // than once.
                unityProvider.UpdateEvent -= HandleUpdate;
                unityProvider.UpdateEvent += HandleUpdate;

                unityProvider.ScreenChangedEvent -= HandleScreenChangedEvent;
                unityProvider.ScreenChangedEvent += HandleScreenChangedEvent;

                unityProvider.ApplicationPauseEvent -= HandleApplicationPause;
                unityProvider.ApplicationPauseEvent += HandleApplicationPause;

                Log.Info("Vuforia initialization successful.");
            }
            catch (InitializationException exception)
            {
                // Only InitializationException is caught and rolled back through Deinitialize. Any
                // other exception propagates with the setup only partly done.
                Log.Error(exception.Message);
                Deinitialize();
            }
        }

        public void Deinitialize()
        {
            Log.Info("Deinitialize Vuforia Tracker");

            // The frame, screen and pause handlers are removed first, so neither HandleUpdate nor
            // a resume can start tracking again during teardown.
            unityProvider.ApplicationPauseEvent -= HandleApplicationPause;
            unityProvider.ScreenChangedEvent -= HandleScreenChangedEvent;
            unityProvider.UpdateEvent -= HandleUpdate;

            VuforiaRuntime.Instance.UnregisterVuforiaInitErrorCallback(VuforiaErrorHanlder);

            // Stops the camera and tracker, fires TargetLostEvent for every found target and then
            // TrackerStoppedEvent, all before the wrappers are released.
            StopTracking(true);

            foreach (var vuforiaTrackable in vuforiaTrackables)
            {
                vuforiaTrackable.Deinitialize();
            }
            vuforiaTrackables.Clear();
            trackablesFound.Clear();

            // Data sets are destroyed before the object tracker itself is deinitialized.
            var objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            if (objectTracker != null)
            {
                // destroy all data sets:
                objectTracker.DestroyAllDataSets(false);
            }

            // Makes the next StartTrackingInternal after re-initialization load the data set
            // again.
            dataSetsLoaded = false;

            // Shutting down the Vuforia Object Tracker, as no
            // datasets exist and targets will be turned off.
            TrackerManager.Instance.DeinitTracker<ObjectTracker>();


            // Callbacks can only be unregistered while the Vuforia behaviour still exists.
            // Otherwise only a warning is logged.
            if (VuforiaBehaviour.Instance != null)
            {
                VuforiaARController.Instance.UnregisterBackgroundTextureChangedCallback(OnBackgroundTextureChanged);
                VuforiaARController.Instance.UnregisterTrackablesUpdatedCallback(HandleTargetUpdate);

                VuforiaBehaviour.Instance.gameObject.SetActive(false);

            }
            else
            {
                Log.Warn("Vuforia Behaviour already destroyed before unregistering callbacks");
            }

            VuforiaManager.Instance.Deinit();
            Object.Destroy(vuforiaTracker.vuforiaObject);
            vuforiaTracker.vuforiaObject = null;

            // With identity stored, the next HandleUpdate after re-initialization reports the
            // camera matrix again, unless that matrix is identity.
            projectionMatrix = Matrix4x4.identity;

            trackerStatus = TrackerStatus.NotInitialized;
        }

        /// <summary>
        /// Only queues the request for HandleUpdate. Setting the status to Initialized also lifts
        /// HandleUpdate's Paused early return, which is how a paused tracker resumes.
        /// </summary>
        public void StartTracking()
        {
            startTracking = true;
            stopTracking = false;
            trackerStatus = TrackerStatus.Initialized;
        }

        /// <summary>
        /// Acts immediately rather than through HandleUpdate. With stopCamera false the camera
        /// keeps running and the status becomes CameraRunning.
        /// </summary>
        public void StopTracking(bool stopCamera)
        {
            StopTrackingInternal(stopCamera, false);
        }

        /// <summary>
        /// Stops the tracker and camera but keeps the found targets without firing lost events.
        /// While Paused, HandleUpdate and lost callbacks are ignored, and screen rotations are
        /// answered from stored data.
        /// </summary>
        public void PauseTracking()
        {
            StopTrackingInternal(true, true);
        }

        public void StartInstantTracking()
        {
            Log.Info("StartInstantTracking is not supported for this tracker");
        }

        /// <summary>
        /// Without a name, any found target counts. With a name, it compares the configured display
        /// name from GetConfigTargetName, not the id. An empty name therefore matches any found
        /// target that has no configuration entry.
        /// </summary>
        public bool IsTargetFound(string targetName = null)
        {
            if (targetName == null)
            {
                return trackablesFound.Count > 0;
            }
            foreach (var keyValue in trackablesFound)
            {
                if (GetConfigTargetName(keyValue.Value) == targetName)
                {
                    return true;
                }
            }

            return false;
        }

        public PosRotScale GetReferencePose(string targetId)
        {
            Log.Warn("GetReferencePose: In case of VuMarks this methode might not return the correct values");

            // Looks the id up as an exact key only, without the data-suffixed keys the private
            // overload tries. A missing entry logs an error and yields a default PosRotScale.
            TargetConfiguration configuration = vuforiaConfiguration.TargetConfiguration.GetValueOrDefault(targetId);
            if (configuration == null)
            {
                Log.Error("Could not find ReferencePose for targetId: " + targetId);
            }
            return configuration == null ? new PosRotScale() : configuration.ReferencePose;
        }

        public void SetReferencePose(string targetId, string targetName, PosRotScale referencePose)
        {
            // Adds or overwrites the entry under targetId in the same dictionary GetTargetConfig
            // searches. An id such as Name_data therefore applies to one data value only. The call
            // below pushes the new alignment to found targets at once.
            if(!vuforiaConfiguration.TargetConfiguration.ContainsKey(targetId))
            {
                vuforiaConfiguration.TargetConfiguration.Add(targetId, new TargetConfiguration());
            }
            vuforiaConfiguration.TargetConfiguration[targetId].Name = targetName;
            vuforiaConfiguration.TargetConfiguration[targetId].ReferencePose = referencePose;

            // force update of target data
            HandleTargetUpdate();
        }

        public bool TryGetTargetLostImage(out Texture2D targetLost)
        {
            var images = new List<Image>();
            // Collects guide view 0 of each wrapped ModelTarget that has an image. It succeeds
            // only with exactly one such image: two model targets with guide images give false and
            // null, and so does none.
            for (int i = 0; i < vuforiaTrackables.Count; i++)
            {
                if (vuforiaTrackables[i].TrackableBehaviour != null && vuforiaTrackables[i].TrackableBehaviour.Trackable is ModelTarget)
                {  
                    var target = vuforiaTrackables[i].TrackableBehaviour.Trackable as ModelTarget;
                    var view = target.GetGuideView(0);
                    if (view.Image != null)
                    {
                        images.Add(view.Image);
                        if (images.Count > 1)
                        {
                            Log.Warn("More than one target lost images found - fallback to default");
                            targetLost = null;
                            return false;
                        }
                    }
                }
            }

            if (images.Count == 1)
            {
                // The single image is copied into a new texture of the same width and height,
                // owned by the caller.
                targetLost = new Texture2D(images[0].Width, images[0].Height);
                images[0].CopyToTexture(targetLost);
                return true;
            }

            targetLost = null;
            Debug.LogError("No target lost images found - fallback to default");
            return false;
        }

        public void OnBackgroundTextureChanged()
        {
            // Called by Vuforia. It only raises a flag, so the texture and mapping are recomputed
            // in HandleUpdate once video background info is available.
            backgroundTextureChanged = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing once isDisposed is set. Both Dispose and the finalizer
            // deinitialize a tracker that is still initialized.
            if (isDisposed)
                return;

            if (trackerStatus != TrackerStatus.NotInitialized)
            {
                Deinitialize();
            }

            isDisposed = true;
        }

        private void CalculateTextureScaleOffset()
        {
            // Computes the part of the padded video texture that holds the camera image, fitted to
            // the screen aspect and orientation, with y flipped.
            var videoTextureInfo = VuforiaRenderer.Instance.GetVideoTextureInfo();
            var texSize = new Vector2(videoTextureInfo.textureSize.x, videoTextureInfo.textureSize.y);
            var imageSize = new Vector2(videoTextureInfo.imageSize.x, videoTextureInfo.imageSize.y);
            var screenSize = new Vector2(Screen.width, Screen.height);

            var scale = TrackerUtils.ComputeScaleForAspect(imageSize, screenSize, ScreenOrientation);
            scale = TrackerUtils.ComputeScaleForTexture(imageSize, texSize, ScreenOrientation, scale);

            // xRatio and yRatio are the image's share of the texture. For example, a 640x480 image
            // in a 1024x512 texture gives 0.625 and 0.9375.
            var xRatio = imageSize.x / texSize.x;
            var yRatio = imageSize.y / texSize.y;
            frameScale.x = scale.x;
            frameScale.y = -scale.y;
            // The offsets center the fitted region. With the ratios above and a scale of (0.5,
            // 0.9375), offset.x = (0.625 - 0.5) * 0.5 = 0.0625 and offset.y = 0.9375 - 0 = 0.9375,
            // so y starts at the image's top edge and runs down by the negative scale.
            frameOffset.x = (xRatio - scale.x) * 0.5f;
            frameOffset.y = yRatio - (yRatio - scale.y) * 0.5f;
            // Saved as the reference values for the orientation recorded in trackingOrientation.
            trackingOffset = frameOffset;
            trackingScale = frameScale;
        }


        private void LoadDataSet(string configFile)
        {
            // some assets only load from specific storages:
            VuforiaUnity.StorageType storageType;

            // Rooted paths are read from absolute storage, relative ones from the app's resources.
            if (Path.IsPathRooted(configFile))
            {
                storageType = VuforiaUnity.StorageType.STORAGE_ABSOLUTE;
            }
            else
            {
                storageType = VuforiaUnity.StorageType.STORAGE_APPRESOURCE;
            }

            // Every early return leaves dataSetsLoaded false, so the next StartTrackingInternal
            // tries the load again.
            if (!DataSet.Exists(configFile, storageType))
            {
                Debug.LogError("Data set not found!");
                return;
            }

            var objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();


            if (objectTracker == null)
            {
                Log.Info("Object Tracker not yet there!");
                return;
            }

            var dataSet = objectTracker.CreateDataSet();

            if (!dataSet.Load(configFile, storageType))
            {
                Debug.LogError("Failed to load data set!");
                return;
            }
            // Every TrackableBehaviour in the scene at this point is wrapped and subscribed to the
            // found and lost handlers. The list is emptied only by Deinitialize, which is what
            // prevents duplicates on a later load.
            var allTrackables = Object.FindObjectsOfType<TrackableBehaviour>();

            foreach (var trackableBehaviour in allTrackables)
            {
                ConfigureExtendedTracking(trackableBehaviour);

                var newTrackable = new VuforiaTrackable(trackableBehaviour);
                newTrackable.Initialize();
                newTrackable.TargetFoundEvent += HandleTargetFound;
                newTrackable.TargetLostEvent += HandleTargetLost;

                vuforiaTrackables.Add(newTrackable);
            }

            // The data set is activated only after the wrappers and their handlers exist.
            objectTracker.ActivateDataSet(dataSet);
            dataSetsLoaded = true;
        }

        private void ConfigureExtendedTracking(TrackableBehaviour tb)
        {
            // Only ObjectTarget trackables whose bare name has a configuration entry with
            // ExtendedTracking set are switched on. The lookup ignores any data suffix.
            if (tb.Trackable is ObjectTarget)
            {
                string name = tb.Trackable.Name;

                // Check if there is a configuration entry
                TargetConfiguration config = vuforiaConfiguration.TargetConfiguration.GetValueOrDefault(name);

                if (config != null && config.ExtendedTracking)
                {
                    (tb.Trackable as ObjectTarget).StartExtendedTracking();
                }
            }
        }


        private void StartTrackingInternal()
        {
            Log.Debug("Start camera");
            // The behaviour is enabled before the tracker is fetched and is disabled again in
            // StopTrackingInternal.
            VuforiaBehaviour.Instance.enabled = true;

            // Reuses an existing object tracker or initializes one. If neither yields a tracker,
            // the method returns with startTracking still set, so HandleUpdate retries on the next
            // frame.
            var objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            if (objectTracker == null)
            {
                objectTracker = TrackerManager.Instance.InitTracker<ObjectTracker>();
            }

            if (objectTracker == null)
            {
                Log.Debug("Wait for ObjectTracker initialization");
                // wait for ObjectTracker to be initialized
                return;
            }

            Log.Debug("Start tracker");
            // A failed tracker start is only logged, and the status still becomes Tracking.
            if (!objectTracker.IsActive && !objectTracker.Start())
            {
                Log.Error("Could not start tracker");
            }
            

            trackerStatus = TrackerStatus.Tracking;

            // Fires lost events for targets left from before the stop, so listeners start from an
            // empty set.
            ResetTrackablesFound();

            if (!dataSetsLoaded)
            {
                Log.Debug("Load data set");
                LoadDataSet(vuforiaConfiguration.ConfigurationFile);
            }

            OnTrackerStarted();

            // Cleared last, so only a start that got this far ends the retries.
            startTracking = false;
        }

        private void ResetTrackablesFound()
        {
            Log.Debug("Reset found trackables");

            // The dictionary is swapped before any event fires. Handlers see an empty set, and the
            // loop walks the old copy, which changes to trackablesFound cannot disturb. The new
            // dictionary keeps the old count as its capacity.
            var trackablesFoundCopy = trackablesFound;
            trackablesFound = new Dictionary<string, VuforiaTrackable>(trackablesFoundCopy.Count);

            foreach (var item in trackablesFoundCopy)
            {
                // The shared update args carry the values, and OnTargetLost copies them into a new
                // args object for subscribers.
                trackerTargetUpdateArgs.TargetId = item.Value.Name;
                trackerTargetUpdateArgs.TargetName = GetConfigTargetName(item.Value);
                trackerTargetUpdateArgs.Data = item.Value.Data;
                OnTargetLost(trackerTargetUpdateArgs);
            }
        }

        private void StopTrackingInternal(bool stopCamera, bool pauseTracking)
        {
            Log.Debug("Stop Tracking");

            // Pausing gives Paused, a full stop Initialized, and a stop that keeps the camera
            // CameraRunning.
            if (pauseTracking)
            {
                trackerStatus = TrackerStatus.Paused;
            }
            else
            {
                if (stopCamera)
                {
                    trackerStatus = TrackerStatus.Initialized;
                }
                else
                {
                    trackerStatus = TrackerStatus.CameraRunning;
                }
            }

            var objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();

            if (objectTracker != null && objectTracker.IsActive)
            {
                objectTracker.Stop();
            }

            // The camera is stopped and deinitialized only when stopCamera is set. PauseTracking
            // passes true, so pausing also stops the camera.
            if (CameraDevice.Instance.IsActive())
            {
                if (stopCamera)
                {
                    if (!CameraDevice.Instance.Stop())
                    {
                        Log.Error("Camera could not be stopped");
                    }

                    if (!CameraDevice.Instance.Deinit())
                    {
                        Log.Error("Camera could not be deinitialized");
                    }
                }
            }

            // Pausing keeps trackablesFound, so no lost events fire and HandleScreenChangedEvent
            // can still update those targets.
            if (!pauseTracking)
            {
                ResetTrackablesFound();
            }

            OnTrackerStopped();

            // Clears a pending stop so that HandleUpdate does not run it again.
            stopTracking = false;

            if (VuforiaBehaviour.Instance != null)
            {
                VuforiaBehaviour.Instance.enabled = false;
            }
        }
        
        private TargetConfiguration GetTargetConfig(VuforiaTrackable trackable)
        {
            // Tries the most specific key first. For a trackable named Box whose data prints as 7,
            // the keys tried are Box_7, then Box7, then Box. Without data, only Box is tried.
            TargetData targetData = trackable.Data;
            if (targetData != null)
            {
                TargetConfiguration obj = vuforiaConfiguration.TargetConfiguration.GetValueOrDefault(trackable.Name + "_" + targetData.ToString());
                if (obj != null)
                {
                    return obj;
                }
                obj = vuforiaConfiguration.TargetConfiguration.GetValueOrDefault(trackable.Name + targetData.ToString());
                if (obj != null)
                {
                    return obj;
                }
            }
            return vuforiaConfiguration.TargetConfiguration.GetValueOrDefault(trackable.Name);
        }

        private PosRotScale GetReferencePose(VuforiaTrackable trackable)
        {
            // Uses the same data-aware lookup as the display name, so a per-data entry overrides
            // the plain one.
            TargetConfiguration configuration = GetTargetConfig(trackable);
            if (configuration == null)
            {
                Log.Error("Could not find ReferencePose for targetId: " + trackable.Id);
            }

            return configuration == null ? new PosRotScale() : configuration.ReferencePose;
        }

        private string GetConfigTargetName(VuforiaTrackable trackable)
        {
            // A missing configuration gives an empty name. A [data] placeholder is replaced by the
            // data text, so Label [data] with data 7 becomes Label 7.
            TargetConfiguration configuration = GetTargetConfig(trackable);
            string text = (configuration != null) ? configuration.Name : string.Empty;
            TargetData targetData = trackable.Data;
            if (targetData != null)
            {
                return text.Replace("[data]", targetData.ToString());
            }
            return text;
        }

        private void HandleTargetUpdate()
        {
            // Registered as Vuforia's trackables-updated callback and also called by
            // SetReferencePose. It returns at once when nothing is found.
            if (trackablesFound.Count == 0)
            {
                return;
            }

            Transform cameraTransform = VuforiaBehaviour.Instance.transform;

            foreach (var item in trackablesFound)
            {
                var targetId = item.Value.Name;

                // Each found target gets the pose converted from the Vuforia camera's local
                // transform. The pose is set on the entry from GetTrackingPose before the update
                // event fires.
                PosRot trackingData = GetTrackingPose(targetId);
                Vector3 position;
                Quaternion rotation;
                TrackerUtils.ConvertToTargetPose(cameraTransform.localPosition, cameraTransform.localRotation, out position, out rotation);

                trackingData.Pos = position;
                trackingData.Rot = rotation;
                
                OnTargetUpdateEvent(targetId, item.Value, position, rotation);
            }
        }

        private PosRot GetTrackingPose(string targetId)
        {
            PosRot data;
            if (!trackingPoses.TryGetValue(targetId, out data))
            {
                data = new PosRot();
                trackingPoses.Add(targetId, data);
            }

            return data;
        }

        private void OnTrackerStarted()
        {
            EventHandler<EventArgs> handler = TrackerStartedEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void OnTrackerStopped()
        {
            EventHandler<EventArgs> handler = TrackerStoppedEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void HandleUpdate()
        {
            // A paused tracker skips everything, pending start and stop requests included, until
            // StartTracking resets the status.
            if (trackerStatus == TrackerStatus.Paused)
            {
                return;
            }

            // The texture and mapping are refreshed only once video background info exists. Until
            // then the flag stays set and is checked again each frame.
            if (backgroundTextureChanged && VuforiaRenderer.Instance.IsVideoBackgroundInfoAvailable())
            {
                CameraFrameTexture = VuforiaRenderer.Instance.VideoBackgroundTexture as Texture2D;
                CalculateTextureScaleOffset();
                backgroundTextureChanged = false;
            }

            // Requests wait until VuforiaManager is initialized, and a start request takes
            // precedence over a stop request.
            if (VuforiaManager.Instance.Initialized)
            {
                if (startTracking)
                {
                    StartTrackingInternal();
                }
                else if (stopTracking)
                {
                    StopTrackingInternal(true, false);
                }
            }

            // Handle Projection Matrix changes
            if (projectionMatrix != arCamera.projectionMatrix)
            {
                // for efficiency we could lazy calculate this matrix and just let the arCamera run lag behind by one frame
                trackingOrientation = ScreenOrientation;
                // The orientation is recorded together with the matrix, so a later rotation knows
                // which orientation the matrix and poses belong to.
                projectionMatrix = arCamera.projectionMatrix;
                OnProjectionMatrix(projectionMatrix);
            }
        }

        private void OnTargetUpdateEvent(string targetId, VuforiaTrackable trackable, Vector3 position, Quaternion rotation)
        {
            // The reference pose comes from the most specific configuration entry and is passed
            // with the tracked pose to SetPoseAlignedToRefPose. The args object is shared, so a
            // subscriber must copy anything it keeps before the next event.
            PosRotScale referencePose = GetReferencePose(trackable);

            trackerTargetUpdateArgs.TargetId = targetId;
            trackerTargetUpdateArgs.TargetName = GetConfigTargetName(trackable);
            trackerTargetUpdateArgs.Data = trackable.Data;
            trackerTargetUpdateArgs.SetPoseAlignedToRefPose(position, rotation, referencePose);

            EventHandler<TrackerTargetUpdateArgs> targetUpdateHandler = TargetUpdateEvent;

            if (targetUpdateHandler != null)
            {
                targetUpdateHandler(this, trackerTargetUpdateArgs);
            }
        }

        private void OnProjectionMatrix(Matrix4x4 matrix)
        {
            // The shared args object is filled only when someone listens.
            EventHandler<TrackerProjectionMatrixArgs> matrixHandler = ProjectionMatrixEvent;
            if (matrixHandler != null)
            {
                trackerProjectionMatrixArgs.ProjectionMatrix = matrix;
                matrixHandler(this, trackerProjectionMatrixArgs);
            }
        }

        private void HandleApplicationPause(object sender, ApplicationPauseEventArgs e)
        {
            // Going to the background stops tracking but keeps the camera, fires lost events and
            // sets CameraRunning. Returning calls StartTrackingInternal directly, whatever the
            // status was before.
            if (e.IsPaused)
            {
                Log.Info("OnApplicationPause => Stop Tracking");
                StopTrackingInternal(false, false);
            }
            else
            {
                Log.Info("Resume Application => Start Tracking");
                StartTrackingInternal();
            }
        }

        private void HandleTargetLost(object sender, TrackerTargetEventArgs e)
        {
            // Lost callbacks are ignored while paused so that found targets survive the pause.
            // Otherwise a lost event fires only for a target that was in the found set.
            if (trackerStatus == TrackerStatus.Paused)
            {
                return;
            }

            string trackableName = e.TargetId;
            VuforiaTrackable trackable;
            if (trackablesFound.TryGetValue(trackableName, out trackable) && trackablesFound.Remove(trackableName))
            {
                // fire target lost event
                e.TargetName = GetConfigTargetName(trackable);
                e.Data = trackable.Data;
                OnTargetLost(e);
            }
        }

        private void OnTargetLost(TrackerTargetEventArgs e)
        {
            // Subscribers get a fresh args object, never the shared update args or the wrapper's
            // own args.
            EventHandler<TrackerTargetEventArgs> lostHandler = TargetLostEvent;
            if (lostHandler != null)
            {
                TrackerTargetEventArgs args = new TrackerTargetEventArgs();
                args.TargetId = e.TargetId;
                args.TargetName = e.TargetName;
                args.Data = e.Data;
                lostHandler(this, args);
            }
        }

        private void HandleTargetFound(object sender, TrackerTargetEventArgs e)
        {
            // The id is used unchanged as the found-set key, and the sender must be a
            // VuforiaTrackable. A target already in the set fires no second found event.
            string internalTargetId = e.TargetId;
            Log.Info("HandleTargetFound (vuforia) id = " + e.TargetId + " internal id = " + internalTargetId);

            if (!trackablesFound.ContainsKey(internalTargetId))
            {
                VuforiaTrackable vuforiaTrackable = (VuforiaTrackable)sender;
                trackablesFound.Add(internalTargetId, vuforiaTrackable);

                e.TargetName = GetConfigTargetName(vuforiaTrackable);
                e.Data = vuforiaTrackable.Data;

                OnTargetFound(e);
            }
        }

        private void HandleScreenChangedEvent(object sender, ScreenEventArgs screenArgs)
        {
            // Acts only while paused, when HandleUpdate is idle. The saved mapping, the last
            // projection matrix and the stored poses are converted from trackingOrientation to the
            // new orientation and sent as events. projectionMatrix and the stored poses keep their
            // tracked values.
            if (trackerStatus == TrackerStatus.Paused)
            {
                // Looks like Unity was updated, as the orientation has
                // been changed before the first Update() call.
                // We need to calculate everything here.
                frameOffset = trackingOffset;
                // Restarting from the saved values means repeated rotations, such as portrait to
                // landscape and back, convert from trackingOrientation each time instead of
                // stacking flips.
                frameScale = trackingScale;
                TrackerUtils.FlipFrameAxisYForOrientation(trackingOrientation, screenArgs.Orientation, ref frameOffset, ref frameScale);
               
                // recalculate projection matrix
                Matrix4x4 matrix = TrackerUtils.ConvertProjectionMatrix(projectionMatrix, trackingOrientation, screenArgs.Orientation);
                OnProjectionMatrix(matrix);

                // recalculate pose
                foreach (var item in trackablesFound)
                {
                    var targetId = item.Key;
                    PosRot posRot = GetTrackingPose(targetId);
                    Vector3 position = posRot.Pos;
                    Quaternion rotation = posRot.Rot;

                    // Poses are converted from the values stored at the last tracked update, not
                    // from earlier converted results.
                    TrackerUtils.ConvertPose(ref position, ref rotation, trackingOrientation, screenArgs.Orientation);
                    OnTargetUpdateEvent(targetId, item.Value, position, rotation);
                }
            }
        }

        private void OnTargetFound(TrackerTargetEventArgs e)
        {
            EventHandler<TrackerTargetEventArgs> foundHandler = TargetFoundEvent;

            if (foundHandler != null)
            {
                // Like OnTargetLost, this hands subscribers a fresh copy so the wrapper's args are
                // never shared.
                TrackerTargetEventArgs args = new TrackerTargetEventArgs();
                args.TargetId = e.TargetId;
                args.TargetName = e.TargetName;
                args.Data = e.Data;
                foundHandler(this, args);
            }
        }
    }
}
