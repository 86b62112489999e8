/*
 * Acts as a swappable front for another ITracker. Every call is forwarded to the tracker held in
 * CurrentTracker, and that tracker's six events are raised again from this object's own events, so
 * subscribers keep a single source while the backing tracker changes. Assigning CurrentTracker
 * unhooks the old tracker's events before it hooks the new one. With no tracker set, most members
 * throw a plain Exception. IsTargetFound, TryGetTargetLostImage, CanInstantTracking,
 * ProjectionMatrix, TrackerStatus and InitializationStatus return a fallback value instead.
 * PerformFrameUpdate always throws rather than forwarding.
 */
using System;
using Lorsavo.LorveVio.Core.Tracker;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.Tracker
{
    public class MetaTracker : ITracker
    {
        /// <summary>
        /// The tracker currently used
        /// </summary>
        ITracker currentTracker = null;

        /// <summary>
        /// The current tracker used. Assigning <see cref="ITracker"/> will automatically register on 
        /// incoming events. Assigning <value>null</value> will unregister and stop incoming tracking.
        /// </summary>
        public ITracker CurrentTracker
        {
            get { return currentTracker; }
            // Reassigning the same tracker unsubscribes and then resubscribes it, so its handlers
            // are never attached twice. Assigning null only detaches the old tracker, after which
            // no more events are forwarded. Assignment neither initializes nor starts the new
            // tracker; callers still call Initialize and StartTracking afterwards.
            set
            {
                // Unregister current tracker
                if (currentTracker != null)
                {
                    // This must run before the field is overwritten, because
                    // UnregisterCurrentTracker works on currentTracker and would otherwise detach
                    // from the new tracker instead of the old one.
                    UnregisterCurrentTracker();
                }

                // Set new tracker
                currentTracker = value;

                // Register new tracker
                if (currentTracker != null)
                {
                    // This runs after the assignment for the same reason: RegisterCurrentTracker
                    // subscribes to whatever currentTracker holds at that moment.
                    RegisterCurrentTracker();
                }
            }
        }

        /// <summary>
        /// The constructor stores nothing, so a new instance has no tracker. Until CurrentTracker
        /// is assigned, every member that throws on a missing tracker does throw.
        /// </summary>
        public MetaTracker(IUnityProvider unityProvider)
        {

        }

        /// <summary>
        /// With no tracker this returns false and sets targetLost to null. Otherwise it returns the
        /// inner tracker's result and image unchanged.
        /// </summary>
        public bool TryGetTargetLostImage(out Texture2D targetLost)
        {
            if (currentTracker != null)
            {
                return currentTracker.TryGetTargetLostImage(out targetLost);
            }

            targetLost = null;
            return false;
        }

        /// <summary>
        /// Unregisters the current tracker.
        /// </summary>
        /// 
        void UnregisterCurrentTracker()
        {
            // This part needs to synchornized with RegisterCurrentTracker()
            currentTracker.ProjectionMatrixEvent -= TrackerProjectionMatrixUpdate;
            // These lines must remove exactly the six handlers that RegisterCurrentTracker adds. A
            // handler left attached would keep a replaced tracker's events flowing out of this
            // object.
            currentTracker.TargetFoundEvent -= TrackerTargetFound;
            currentTracker.TargetLostEvent -= TrackerTargetLost;
            currentTracker.TargetUpdateEvent -= TrackerTargetUpdate;
            currentTracker.TrackerStartedEvent -= HandleTrackerStarted;
            currentTracker.TrackerStoppedEvent -= HandleTrackerStopped;
        }

        /// <summary>
        /// Registers the current tracker.
        /// </summary>
        void RegisterCurrentTracker()
        {
            // This part needs to synchornized with UnregisterCurrentTracker()
            currentTracker.ProjectionMatrixEvent += TrackerProjectionMatrixUpdate;
            // This is called only from the CurrentTracker setter, after the previous tracker has
            // been unhooked, so each handler is subscribed at most once per tracker.
            currentTracker.TargetFoundEvent += TrackerTargetFound;
            currentTracker.TargetLostEvent += TrackerTargetLost;
            currentTracker.TargetUpdateEvent += TrackerTargetUpdate;
            currentTracker.TrackerStartedEvent += HandleTrackerStarted;
            currentTracker.TrackerStoppedEvent += HandleTrackerStopped;
        }

        // Tracker Update Event Distribution: 
        // Every incoming event of the registered tracker is forwarded to the subscribers of this instance.
        #region Update Event Distributor
        void TrackerProjectionMatrixUpdate(object sender, TrackerProjectionMatrixArgs args)
        {
            // The null check skips raising the event when nobody has subscribed. Every forwarder
            // passes the inner tracker's sender through unchanged, so listeners receive the
            // backing tracker, not this MetaTracker, as sender.
            if (ProjectionMatrixEvent != null)
            {
                ProjectionMatrixEvent(sender, args);
            }
        }

        void TrackerTargetFound(object sender, TrackerTargetEventArgs args)
        {
            if (TargetFoundEvent != null)
            {
                TargetFoundEvent(sender, args);
            }
        }

        void TrackerTargetLost(object sender, TrackerTargetEventArgs args)
        {
            if (TargetLostEvent != null)
            {
                TargetLostEvent(sender, args);
            }
        }

        void TrackerTargetUpdate(object sender, TrackerTargetUpdateArgs args)
        {
            if (TargetUpdateEvent != null)
            {
                TargetUpdateEvent(sender, args);
            }
        }
        

        void HandleTrackerStarted(object sender, EventArgs args)
        {
            if (TrackerStartedEvent != null)
            {
                TrackerStartedEvent(sender, args);
            }
        }

        void HandleTrackerStopped(object sender, EventArgs args)
        {
            if (TrackerStoppedEvent != null)
            {
                TrackerStoppedEvent(sender, args);
            }
        }
        #endregion

        #region ITracker interface implementation

        #region Tracker Event Handling, emitted from this implementation
        /// <summary>
        /// Optional <see cref="EventHandler{TrackerProjectionMatrixArgs}"/> that is called when the projection matrix is updated. 
        /// </summary>
        public event EventHandler<TrackerProjectionMatrixArgs> ProjectionMatrixEvent;
        /// <summary>
        /// Optional <see cref="EventHandler{TrackerTargetEventArgs}"/> that is called when a target is found. 
        /// </summary>
        public event EventHandler<TrackerTargetEventArgs> TargetFoundEvent;
        /// <summary>
        /// Optional <see cref="EventHandler{TrackerTargetEventArgs}"/> that is called when a target is lost. 
        /// </summary>
        public event EventHandler<TrackerTargetEventArgs> TargetLostEvent;
        /// <summary>
        /// Optional <see cref="EventHandler{TrackerTargetUpdateArgs}"/> that is called when a target has been updated.
        /// </summary>
        public event EventHandler<TrackerTargetUpdateArgs> TargetUpdateEvent;
        /// <summary>
        /// Optional <see cref="EventHandler{EventArgs}"/> that is called when the tracker is started.
        /// </summary>
        public event EventHandler<EventArgs> TrackerStartedEvent;
        /// <summary>
        /// Optional <see cref="EventHandler{EventArgs}"/> that is called when the tracker is stopped.
        /// </summary>
        public event EventHandler<EventArgs> TrackerStoppedEvent;

        #endregion Event Handling

        /// <summary>
        /// Each lifecycle call below forwards its arguments unchanged. Without a tracker it throws
        /// instead of doing nothing, so callers must assign CurrentTracker first.
        /// </summary>
        public void Initialize(TrackerConfiguration trackerConfiguration)
        {
            if (currentTracker != null)
            {
                currentTracker.Initialize(trackerConfiguration);
            }
            else
            {
                throw new Exception("no current tracker set");
            }
        }

        public void Deinitialize()
        {
            if (currentTracker != null)
            {
                currentTracker.Deinitialize();
            }
            else
            {
                throw new Exception("no current tracker set");
            }
        }

        public void StartTracking()
        {
            if (currentTracker != null)
            {
                currentTracker.StartTracking();
            }
            else
            {
                throw new Exception("no current tracker set");
            }
        }

        public void StopTracking(bool stopCamera)
        {
            if (currentTracker != null)
            {
                currentTracker.StopTracking(stopCamera);
            }
            else
            {
                throw new Exception("no current tracker set");
            }
        }

        public void PauseTracking()
        {
            if (currentTracker != null)
            {
                currentTracker.PauseTracking();
            }
            else
            {
                throw new Exception("no current tracker set");
            }
        }

        /// <summary>
        /// This throws when no tracker is set; CanInstantTracking reports false in that same state,
        /// so checking it first avoids the exception.
        /// </summary>
        public void StartInstantTracking()
        {
            if (currentTracker != null)
            {
                currentTracker.StartInstantTracking();
            }
            else
            {
                throw new Exception("no current tracker set");
            }
        }

        /// <summary>
        /// Unlike the lifecycle calls, a missing tracker reports the target as not found instead of
        /// throwing.
        /// </summary>
        public bool IsTargetFound(string targetName)
        {
            if (currentTracker == null)
                return false;

            return currentTracker.IsTargetFound(targetName);
        }

        /// <summary>
        /// Reading and writing reference poses both need a tracker and throw without one.
        /// </summary>
        public BasicTypes.PosRotScale GetReferencePose(string targetId)
        {
            if (currentTracker != null)
            {
                return currentTracker.GetReferencePose(targetId);
            }
            else
            {
                throw new Exception("no current tracker set");
            }

        }

        public void SetReferencePose(string targetId, string targetName, BasicTypes.PosRotScale referencePose)
        {
            if (currentTracker != null)
            {
                currentTracker.SetReferencePose(targetId, targetName, referencePose);
            }
            else
            {
                throw new Exception("no current tracker set");
            }
        }

        /// <summary>
        /// Frame updates are never forwarded. Calling this on the wrapper always throws, whether or
        /// not a tracker is set.
        /// </summary>
        public void PerformFrameUpdate()
        {
            throw new Exception("PerformFrameUpdate must not be called on MetaTracker. MetaTracker handels this for you!");
        }


        /// <summary>
        /// The frame properties (texture, offset, scale, size, and ScreenOrientation further down)
        /// all throw without a tracker. SnapshotWriter reads them from the event sender, which is
        /// the inner tracker.
        /// </summary>
        public Texture2D CameraFrameTexture
        {
            get
            {
                if (currentTracker != null)
                {
                    return currentTracker.CameraFrameTexture;
                }
                else
                {
                    throw new Exception("no current tracker set");
                }
            }
        }

        public Vector2 FrameOffset
        {
            get
            {
                if (currentTracker != null)
                {
                    return currentTracker.FrameOffset;
                }
                else
                {
                    throw new Exception("no current tracker set");
                }
            }
        }

        public Vector2 FrameScale
        {
            get
            {
                if (currentTracker != null)
                {
                    return currentTracker.FrameScale;
                }
                else
                {
                    throw new Exception("no current tracker set");
                }
            }
        }

        public BasicTypes.Dimension2i FrameSize
        {
            get
            {
                if (currentTracker != null)
                {
                    return currentTracker.FrameSize;
                }
                else
                {
                    throw new Exception("no current tracker set");
                }
            }
        }

        /// <summary>
        /// This returns null instead of throwing when no tracker is set, which the nullable type
        /// allows. SnapshotWriter turns a null matrix into a default Matrix4x4.
        /// </summary>
        public Matrix4x4? ProjectionMatrix
        {
            get
            {
                if (currentTracker != null)
                {
                    return currentTracker.ProjectionMatrix;
                }
                else
                {
                    return null;
                }
            }
        }

        public ScreenOrientation ScreenOrientation
        {
            get
            {
                if (currentTracker != null)
                {
                    return currentTracker.ScreenOrientation;
                }
                else
                {
                    throw new Exception("no current tracker set");
                }
            }
        }
        /// <summary>
        /// A missing tracker reads as NotInitialized here, and InitializationStatus below reads as
        /// Fail, so status polling works before any tracker is assigned.
        /// </summary>
        public TrackerStatus TrackerStatus
        {
            get
            {
                if (currentTracker == null)
                    return TrackerStatus.NotInitialized;
                else
                    return currentTracker.TrackerStatus;
            }
        }

        public InitializationStatus InitializationStatus
        {
            get
            {
                if (currentTracker == null)
                    return InitializationStatus.Fail;
                else
                    return currentTracker.InitializationStatus;
            }
        }

        public bool CanInstantTracking
        {
            get
            {
                if (currentTracker == null)
                    return false;
                else
                    return currentTracker.CanInstantTracking;
            }
        }

        #endregion ITracker interface implementation

    }
}
