/*
 * Declares the tracker contract. Events report targets found, lost and updated, projection matrix
 * changes, and tracking start and stop. Calls run from Initialize with a TrackerConfiguration,
 * through starting, pausing and stopping tracking, to Deinitialize. Properties expose the camera
 * frame texture with its offset, scale and size, along with the tracker and initialization status
 * values.
 */
using System;
using Lorsavo.LorveVio.Core.BasicTypes;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.Tracker
{
    /// <summary>
    /// A tracker: finds targets in the camera image and reports their poses, the projection matrix and
    /// the camera frame.
    /// </summary>
    public interface ITracker
    {
        event EventHandler<TrackerProjectionMatrixArgs> ProjectionMatrixEvent;
        event EventHandler<TrackerTargetEventArgs> TargetFoundEvent;
        event EventHandler<TrackerTargetEventArgs> TargetLostEvent;
        event EventHandler<TrackerTargetUpdateArgs> TargetUpdateEvent;
        event EventHandler<EventArgs> TrackerStartedEvent;
        event EventHandler<EventArgs> TrackerStoppedEvent;

        void Initialize(TrackerConfiguration trackerConfiguration);
        void Deinitialize();
        void StartTracking();
        void StopTracking(bool stopCamera);
        void PauseTracking();
        void StartInstantTracking();

        bool IsTargetFound(string targetName);
        /// <summary>
        /// GetReferencePose takes only the target id, while SetReferencePose takes both the id and
        /// the target name.
        /// </summary>
        PosRotScale GetReferencePose(string targetId);
        void SetReferencePose(string targetId, string targetName, PosRotScale referencePose);
        bool TryGetTargetLostImage(out Texture2D targetLost);

        Texture2D CameraFrameTexture { get; }
        Vector2 FrameOffset { get; }
        Vector2 FrameScale { get; }
        Dimension2i FrameSize { get; }
        /// <summary>
        /// Nullable, so the tracker can report that it has no projection matrix to give.
        /// </summary>
        Matrix4x4? ProjectionMatrix { get; }
        ScreenOrientation ScreenOrientation { get; }
        TrackerStatus TrackerStatus { get; }
        /// <summary>
        /// Distinguishes license and camera-access failures from a general Fail.
        /// </summary>
        InitializationStatus InitializationStatus { get; }
        bool CanInstantTracking { get; }
    }
}
