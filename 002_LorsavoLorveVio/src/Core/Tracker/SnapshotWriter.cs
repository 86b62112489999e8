/*
 * Records snapshots. CaptureSnapshot arms a one-shot handler on a tracker, and that tracker's next
 * target update passes its current frame, pose, projection matrix and orientation to
 * WriteSnapshot. WriteSnapshot encodes the frame as JPEG and loads the existing XML list, or
 * starts an empty one. It then appends the new entry and saves the image and the rewritten list
 * through the IRepository. Images go in the directory of the configuration file and are named by
 * local capture time.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Lorsavo.LorveVio.Core.BasicTypes;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.Utils;

using UnityEngine;

namespace Lorsavo.LorveVio.Core.Tracker
{
	/// <Summary>
	/// Writes the Snapshots to a file.
	/// Every snapshot contains an image of the camera image texture and infos like the tracker position and the projection matrix.
	///
	/// To capture a snapshot, call CaptureSnapshot() with the tracker; the next target update of that tracker is written.
	///
	/// </summary>
	public class SnapshotWriter
	{
		SnapshotsConfiguration config;
		IRepository repository;

		private string snapshotDirectory;

		public SnapshotWriter(SnapshotsConfiguration config, IRepository repository)
		{
			this.config = config;
			this.repository = repository;
			this.snapshotDirectory = PathUtils.EnsureForwardSeparator(Path.GetDirectoryName(config.ConfigurationFile));
		}

		public void CaptureSnapshot(ITracker tracker)
		{
			// Removing the handler before adding it keeps at most one subscription per tracker, so
			// repeated calls still capture a single update.
			tracker.TargetUpdateEvent -= HandleTargetUpdateEventHandler;
			tracker.TargetUpdateEvent += HandleTargetUpdateEventHandler;
		}

		void HandleTargetUpdateEventHandler(object sender, TrackerTargetUpdateArgs targetTrackerUpdateArgs)
		{
			// Frame data is read from the sender, so the sender must be an ITracker. When the
			// update comes through MetaTracker, the sender is the inner tracker.
			ITracker tracker = sender as ITracker;
			PosRot trackerPose = new PosRot();
			trackerPose.Pos = targetTrackerUpdateArgs.Position;
			trackerPose.Rot = targetTrackerUpdateArgs.Rotation;

			// A tracker without a projection matrix is recorded with a default Matrix4x4.
			this.WriteSnapshot(
				tracker.CameraFrameTexture,
				tracker.FrameSize,
				tracker.FrameScale,
				tracker.FrameOffset,
				trackerPose,
				tracker.ScreenOrientation,
				tracker.ProjectionMatrix.GetValueOrDefault(),
				targetTrackerUpdateArgs.TargetId,
				targetTrackerUpdateArgs.TargetName);
			// Unsubscribing after the write is what makes each capture one-shot.
			tracker.TargetUpdateEvent -= HandleTargetUpdateEventHandler;
		}

		public void WriteSnapshot(Texture2D tex, Dimension2i imgsize, Vector2 scale, Vector2 offset, PosRot trackerPose, ScreenOrientation screenOrientation, Matrix4x4 projmat, string targetId, string targetName)
		{
			// The JPEG is encoded before the asynchronous load starts, so the image is the frame
			// that was current at this update.
			Texture2D texrgb = TextureUtils.GetRGB24Texture(tex, imgsize, scale, offset);
			byte[] jpgData = texrgb.EncodeToJPG();

			XmlSerializer xmls = new XmlSerializer(typeof(Snapshots));

			repository.LoadText(config.ConfigurationFile, true, true).Then<Snapshots>((xmlString) =>
			{
				var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
				return xmls.Deserialize(XmlReader.Create(new StringReader(xmlString), readerSettings)) as Snapshots;
			}).Recover((error) =>
			{
				Log.Warn("error reading snapshots, creating empty list. " + error);
				return new Snapshots();
			}).OnResolved((snapshots) =>
			{
				var snapshot = new Core.Tracker.Snapshot();
				snapshot.Image = this.GenerateImageName();
				snapshot.TrackerPose = trackerPose;
				snapshot.ProjMat = projmat;
				snapshot.TargetId = targetId;
				snapshot.TargetName = targetName;
				snapshot.ScreenOrientation = screenOrientation;
				snapshots.Add(snapshot);

				Log.Info("Save snapshot-image: " + snapshot.Image);

				using (MemoryStream ms = new MemoryStream(jpgData))
				{
					// The image is saved before the list that names it is rewritten.
					repository.SaveStream(snapshot.Image, ms);
				}

				Log.Info("Successfully saved the snapshot-image: " + snapshot.Image);
				Log.Info("Save snapshots-configuration: " + config.ConfigurationFile);

				using (var ms = XmlUtils.SerializeAsStream(snapshots))
				{
					repository.SaveStream(config.ConfigurationFile, ms);
				}

				Log.Info("Successfully saved the snapshots-configuration: " + config.ConfigurationFile);
			});
		}

		public string GenerateImageName()
		{
			string fileEnding=".jpg";
			var now   = DateTime.Now;
			// The time is kept only to the second, with hours, minutes and seconds joined by dots.
			// Two captures within the same second therefore produce the same file name.
			var date  = now.ToString("yyyy-MM-dd HH.mm.ss");
			string snapshotFilename = date+fileEnding;

			return PathUtils.CombinePathForward(this.snapshotDirectory,snapshotFilename);
		}

        private static readonly ILogger Log = LoggerFactory.GetLoggerForClass();
    }
}
