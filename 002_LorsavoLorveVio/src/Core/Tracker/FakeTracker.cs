/*
 * Plays back recorded snapshots as if they came from a live tracker. Each snapshot from the
 * SnapshotReader carries a target id and name, a pose, a projection matrix, a screen orientation
 * and an image key. ShowSnapshot turns a snapshot into the same lost, found, projection matrix and
 * update events a real tracker raises. Initialize must run first: it shows snapshot 0 once the
 * reader has loaded, and subscribes to screen changes, which re-emit the projection matrix and
 * pose for the current orientation. The image loads asynchronously from the repository, and the
 * frame scale and offset are recomputed when it arrives.
 */
using System;
using Lorsavo.LorveVio.Core.BasicTypes;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Lorsavo.LorveVio.Core.Tracker
{
	public class FakeTracker : ITracker
	{
		private static readonly ILogger Log = LoggerFactory.GetLoggerForClass ();

		private Texture2D snapshotTexture;

		/// <summary>
		/// Position of the snapshot on display; ShowNextSnapshot advances from it.
		/// </summary>
		private int snapshotIndex;

		/// <summary>
		/// Id of the target in the snapshot on display, or null before the first one. A non-null
		/// value means a found event was raised and a lost event is still due.
		/// </summary>
		private string              lastTargetId;

		private Snapshot                     snapshot;
		/// <summary>
		/// These argument objects are created once and reused for every event, so handlers get the
		/// same instance each time and should copy any values they keep.
		/// </summary>
		private TrackerProjectionMatrixArgs  trackerProjectionArgs;
		private TrackerTargetUpdateArgs      trackerUpdateArgs;
		private TrackerTargetEventArgs       trackerTargetArgs;

		private IRepository       repository;
		private IUnityProvider    unityProvider;
		private SnapshotReader    snapshotReader;

		public event EventHandler<TrackerProjectionMatrixArgs> ProjectionMatrixEvent;
		public event EventHandler<TrackerTargetEventArgs> TargetFoundEvent;
		public event EventHandler<TrackerTargetEventArgs> TargetLostEvent;
		public event EventHandler<TrackerTargetUpdateArgs> TargetUpdateEvent;
		public event EventHandler<EventArgs> TrackerStartedEvent;
		public event EventHandler<EventArgs> TrackerStoppedEvent;

		public FakeTracker (IRepository repository, IUnityProvider unityProvider, SnapshotReader snapshotReader)
		{
			this.repository     = repository;
			this.unityProvider  = unityProvider;
			this.snapshotReader = snapshotReader;

			lastTargetId = null;

			trackerProjectionArgs = new TrackerProjectionMatrixArgs();
			trackerProjectionArgs.ProjectionMatrix = Matrix4x4.identity;

			trackerTargetArgs = new TrackerTargetEventArgs();
			trackerUpdateArgs = new TrackerTargetUpdateArgs();
		}

		public void Initialize (TrackerConfiguration trackerConfiguration)
		{
			Log.Info ("Initialize tracker");

			// Showing the first snapshot waits for the reader to resolve, since GetSnapshot reads
			// its data.
			snapshotReader.Init().OnResolved (_ => {
				ShowSnapshot (0);
			});

			unityProvider.ScreenChangedEvent += HandleScreenChangedEvent;
		}

		public void Deinitialize ()
		{
			Log.Info ("Deinitialize tracker");

			// Closes the found/lost pair for the snapshot on display, so listeners do not keep a
			// target that is no longer shown.
			if ( lastTargetId != null )
			{
				OnTargetLost ( lastTargetId, snapshot.TargetName );
			}

			unityProvider.ScreenChangedEvent -= HandleScreenChangedEvent;
		}

		public void StartTracking ()
		{
			Log.Info ("StartTracking");

			OnTrackerStarted();
		}

		public void StopTracking (bool stopCamera)
		{
			Log.Info ("StopTracking");

			OnTrackerStopped();
		}

		public void PauseTracking ()
		{
			// not implemented
		}

		public void StartInstantTracking()
		{
			Log.Info ("StartInstantTracking is not supported for this tracker");
		}

		public bool IsTargetFound (string targetName)
		{
			// Ignores targetName and returns true for any name once a snapshot has been shown.
			return lastTargetId != null;
		}

		public PosRotScale GetReferencePose (string targetId)
		{
			// not implemented
			return null;
		}

		public void SetReferencePose(string targetId, string targetName, PosRotScale referencePose)
		{
			// not implemented
		}

		public bool TryGetTargetLostImage (out Texture2D targetLost)
		{
			targetLost = null;
			return false;
		}

		#region private

		private void OnTrackerStarted ()
		{
			// Copying the delegate to a local keeps it from becoming null between the check and
			// the call if the last handler unsubscribes. The other raise methods do the same.
			EventHandler<EventArgs> handler = TrackerStartedEvent;

			if ( handler != null )
			{
				handler ( this, EventArgs.Empty );
			}
		}

		private void OnTrackerStopped ()
		{
			EventHandler<EventArgs> handler = TrackerStoppedEvent;

			if ( handler != null )
			{
				handler ( this, EventArgs.Empty );
			}
		}

		private void OnProjectionMatrix ()
		{
			//targetAspect
			float fakeFrameAspect    = Screen.width / (float)Screen.height;
			// Aspect ratio of the recorded camera, taken from its projection matrix and compared
			// with the current screen's.
			float snapshotFrameAspect = snapshot.ProjMat.ComputeAspectRatio ();

			Vector2 aspectScale = TrackerUtils.ComputeScaleForAspect(snapshotFrameAspect, fakeFrameAspect, ScreenOrientation);

			var projMat = snapshot.ProjMat;
			// Elements 0 and 5 of a Unity Matrix4x4 are m00 and m11, the horizontal and vertical
			// scale terms, so this fits the recorded projection to the screen's aspect.
			projMat[0] *= aspectScale.x;
			projMat[5] *= aspectScale.y;

			// Rotates the matrix from the orientation the snapshot was recorded in to the current
			// one.
			trackerProjectionArgs.ProjectionMatrix  = TrackerUtils.ConvertProjectionMatrix(projMat, snapshot.ScreenOrientation, ScreenOrientation);

			//this was so that the frame is correctly adjusted to the AR Camera
			if ( snapshotTexture != null )
			{
				ComputeFrameScaleOffset ();
			}

			EventHandler<TrackerProjectionMatrixArgs> handler = ProjectionMatrixEvent;

			if ( handler != null )
			{
				handler ( this, trackerProjectionArgs );
			}
		}

		private bool IsPortrait(ScreenOrientation screenOrientation)
		{
			return screenOrientation == ScreenOrientation.Portrait || screenOrientation == ScreenOrientation.PortraitUpsideDown;
		}

		private void ComputeFrameScaleOffset()
		{
			Vector2 snapshotFrameSize   = new Vector2 (snapshotTexture.width, snapshotTexture.height);
			Vector2 displayFrameSize    = new Vector2 (Screen.width, Screen.height);

			Vector2 aspectScale = TrackerUtils.ComputeScaleForAspect(snapshotFrameSize, displayFrameSize, ScreenOrientation);
			// Inverting gives the fraction of the image that stays visible on each axis, which is
			// then used as the frame's scale.
			aspectScale.x = 1f / aspectScale.x;
			aspectScale.y = 1f / aspectScale.y;

			//this is to center the slected frame
			Vector2 offset = new Vector2((1f - aspectScale.x) * 0.5f, (1f - aspectScale.y) * 0.5f);

			// Adjusts offset and scale when the recorded and current orientations need the image's
			// Y axis flipped.
			TrackerUtils.FlipFrameAxisYForOrientation(snapshot.ScreenOrientation, ScreenOrientation, ref offset, ref aspectScale);

			FrameOffset = offset;
			FrameScale  = aspectScale;
		}

		private void OnTargetFound( string targetId, string targetName )
		{
			trackerTargetArgs.TargetId   = targetId;
			trackerTargetArgs.TargetName = targetName;

			EventHandler<TrackerTargetEventArgs> handler = TargetFoundEvent;

			if ( handler != null )
			{
				handler( this, trackerTargetArgs );
			}
		}

		private void OnTargetLost( string targetId, string targetName )
		{
			trackerTargetArgs.TargetId   = targetId;
			trackerTargetArgs.TargetName = targetName;

			EventHandler<TrackerTargetEventArgs> handler = TargetLostEvent;

			if ( handler != null )
			{
				handler( this, trackerTargetArgs );
			}
		}

		private void OnTargetUpdate()
		{
			Vector3     pos = snapshot.TrackerPose.Pos;
			Quaternion  rot = snapshot.TrackerPose.Rot;

			// The recorded pose is converted to the current orientation on every call. It
			// therefore only changes when the snapshot or the orientation does.
			TrackerUtils.ConvertPose(ref pos, ref rot,
				snapshot.ScreenOrientation, ScreenOrientation);

			trackerUpdateArgs.TargetId = snapshot.TargetId;
			trackerUpdateArgs.TargetName = snapshot.TargetName;
			trackerUpdateArgs.SetPose( pos, rot, false );

			EventHandler<TrackerTargetUpdateArgs> handler = TargetUpdateEvent;

			if ( handler != null )
			{
				handler( this, trackerUpdateArgs );
			}
		}

		private void HandleScreenChangedEvent(object sender, ScreenEventArgs e)
		{
			// Only the orientation-dependent outputs are refreshed; found/lost state stays as it
			// is.
			OnProjectionMatrix();
			OnTargetUpdate();
		}
		#endregion

		#region Tracker Accessors
		public Texture2D CameraFrameTexture
		{
			get { return snapshotTexture; }
		}

		public Vector2   FrameOffset
		{
			get;
			private set;
		}

		public Vector2 FrameScale
		{
			get;
			private set;
		}

		public Dimension2i FrameSize
		{
			// Needs the snapshot texture to have loaded. Before that, snapshotTexture is null and
			// reading its size throws.
			get { return new Dimension2i(snapshotTexture.width, snapshotTexture.height); }
		}

		public Matrix4x4? ProjectionMatrix
		{
			get { return trackerProjectionArgs.ProjectionMatrix; }
		}

		public ScreenOrientation ScreenOrientation
		{
			get { return unityProvider.ScreenOrientation; }
		}


		public TrackerStatus TrackerStatus
		{
			// Always reports tracking, whatever has been called.
			get { return TrackerStatus.Tracking; }
		}

		public InitializationStatus InitializationStatus
		{
			get { return InitializationStatus.Success; }
		}

		public bool CanInstantTracking
		{
			get { return false; }
		}
		#endregion
		#region fake methods

		/// <summary>
		/// The previous target is reported lost before the new snapshot replaces it. The projection
		/// matrix is sent before the found and update events, so listeners already have it when
		/// those arrive.
		/// </summary>
		public void ShowSnapshot( int index )
		{
			if( lastTargetId != null )
			{
				OnTargetLost( lastTargetId, snapshot.TargetName );
			}

			this.snapshotIndex = index;
			snapshot           = snapshotReader.GetSnapshot( index );
			lastTargetId       = snapshot.TargetId;

			// Neutral frame values until the new image loads and ComputeFrameScaleOffset replaces
			// them.
			FrameScale  = Vector2.one;
			FrameOffset = Vector2.zero;

			repository.LoadTexture (snapshot.Image, false, true).OnResolved (texture => {
				snapshotTexture = texture as Texture2D;
				ComputeFrameScaleOffset ();
			});

			OnProjectionMatrix ();
			OnTargetFound (snapshot.TargetId, snapshot.TargetName);
			OnTargetUpdate ();
		}

		public void ShowNextSnapshot ()
		{
			// Wraps to the start: with 3 snapshots, index 2 advances to (2 + 1) % 3 = 0. With no
			// snapshots the modulo divides by zero and throws.
			this.snapshotIndex = ( snapshotIndex + 1 ) % snapshotReader.GetNumberOfSnapshots ();
			ShowSnapshot( snapshotIndex );
		}
		#endregion
	}
}
