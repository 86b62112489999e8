using System.IO;
using Lorsavo.LorveVio.Core.Tracker;
using Lorsavo.LorveVio.Experience.Tracker;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Tracker
{
    public class FakeTrackerTests : TrackerFixture
    {
        // Job 46: snapshots replayed through the MetaTracker; the button steps them while the fake tracker runs.
        [Fact]
        public void FakeTrackerReplaysSnapshots()
        {
            var buttonObject = new GameObject("next", typeof(Button));
            buttonObject.AddComponent<FakeTrackerButton>();
            Assert.False(buttonObject.activeSelf);

            FakeTracker fake = StartFakeTracker();

            Assert.Equal(new[] { "found Box Box", "started" }, events.ToArray());
            AssertNear(new Vector3(0, 0, 5), lastUpdate.Position);
            Assert.Equal(1.732051f, lastProjection.m11, 4);
            Assert.Equal(64, fake.CameraFrameTexture.width);
            Assert.Equal(Vector2.one, meta.FrameScale);
            Assert.Equal(TrackerStatus.Tracking, meta.TrackerStatus);
            Assert.True(buttonObject.activeSelf);

            events.Clear();
            buttonObject.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(new[] { "lost Box", "found Lid Lid" }, events.ToArray());
            AssertNear(new Vector3(2, 0, 5), lastUpdate.Position);

            fake.ShowNextSnapshot();
            Assert.Equal("Box", lastUpdate.TargetId);
        }

        // Job 47: the next update of a tracker is written as a snapshot (cropped JPEG and entry), and read back.
        [Fact]
        public void SnapshotWriterCapturesNextUpdate()
        {
            FakeTracker fake = StartFakeTracker();
            var config = new SnapshotsConfiguration { ConfigurationFile = "captured/snapshots.xml" };
            new SnapshotWriter(config, repository).CaptureSnapshot(meta.CurrentTracker);
            fake.ShowNextSnapshot();
            Host.Step(5);
            fake.ShowNextSnapshot();
            Host.Step(5);

            var reader = new SnapshotReader(config, repository);
            var read = reader.Init();
            for (int i = 0; i < 20 && !read.IsDone; i++) Host.Step();
            Assert.Equal(1, reader.GetNumberOfSnapshots());
            Snapshot snapshot = reader.GetSnapshot(0);
            Assert.Equal("Lid", snapshot.TargetId);
            AssertNear(new Vector3(2, 0, 5), snapshot.TrackerPose.Pos);
            Assert.Equal(ScreenOrientation.LandscapeLeft, snapshot.ScreenOrientation);
            Assert.Equal(1.732051f, snapshot.ProjMat.m11, 4);
            Assert.StartsWith("captured/", snapshot.Image);

            var image = new Texture2D(2, 2);
            Assert.True(image.LoadImage(File.ReadAllBytes(Path.Combine(Application.persistentDataPath, snapshot.Image))));
            Assert.Equal(64, image.width);
            Color32 left = image.GetPixels32()[10 * 64 + 5];
            Assert.True(left.r > 200 && left.b < 60);
        }
    }
}
