using Lorsavo.LorveVio.Core.BasicTypes;
using Lorsavo.LorveVio.Core.Tracker;
using Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Tracker
{
    public class TrackerUtilsTests
    {
        static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).magnitude < 1e-4f, "expected " + expected + " but was " + actual);
        }

        // Job 49: pose inversion, world alignment (also through the update args' reference pose), orientation turns.
        [Fact]
        public void PosesAreInvertedAlignedAndTurned()
        {
            Vector3 position;
            Quaternion rotation;
            TrackerUtils.ConvertToCameraPose(new Vector3(0, 0, 5), Quaternion.Euler(0, 90, 0), out position, out rotation);
            Near(new Vector3(5, 0, 0), position);
            TrackerUtils.ConvertToTargetPose(position, rotation, out position, out rotation);
            Near(new Vector3(0, 0, 5), position);
            Near(new Vector3(0, 90, 0), rotation.eulerAngles);

            TrackerUtils.AlignCameraToWorld(new Vector3(2, 0, 0), Quaternion.identity, new Vector3(1, 0, 0), Quaternion.identity, 2f, out position, out rotation);
            Near(new Vector3(0.5f, 0, 0), position);

            var args = new TrackerTargetUpdateArgs();
            var reference = new PosRotScale { Pos = new Vector3(1, 0, 0), Rot = Quaternion.identity, Scale = new Vector3(2, 2, 2) };
            args.SetPoseAlignedToRefPose(new Vector3(0, 0, 5), Quaternion.identity, reference);
            Near(new Vector3(0.5f, 0, 2.5f), args.Position);
            args.SetPoseAlignedToRefPose(new Vector3(0, 0, 5), Quaternion.identity, null);
            Near(new Vector3(0, 0, 5), args.Position);

            position = new Vector3(1, 0, 0);
            rotation = Quaternion.identity;
            TrackerUtils.ConvertPose(ref position, ref rotation, ScreenOrientation.LandscapeLeft, ScreenOrientation.LandscapeRight);
            Near(new Vector3(1, 0, 0), position);
            TrackerUtils.ConvertPose(ref position, ref rotation, ScreenOrientation.Portrait, ScreenOrientation.LandscapeLeft);
            Near(new Vector3(0, 1, 0), position);
            TrackerUtils.ConvertPose(ref position, ref rotation, ScreenOrientation.LandscapeLeft, ScreenOrientation.Portrait);
            Near(new Vector3(1, 0, 0), position);
        }

        // Job 49: projection matrix turns and aspect fitting of the camera frame.
        [Fact]
        public void ProjectionAndFrameFitTheScreen()
        {
            Matrix4x4 projection = Matrix4x4.Perspective(60f, 4f / 3f, 0.1f, 100f);
            projection[0, 2] = 0.1f;
            projection[1, 2] = 0.2f;
            Assert.Equal(4f / 3f, projection.ComputeAspectRatio(), 4);
            Assert.Equal(60f, projection.ComputeFieldOfView(), 3);

            Matrix4x4 portrait = TrackerUtils.ConvertProjectionMatrix(projection, ScreenOrientation.LandscapeLeft, ScreenOrientation.Portrait);
            Assert.Equal(projection[1, 1], portrait[0, 0]);
            Assert.Equal(0.2f, portrait[0, 2]);
            Assert.Equal(-0.1f, portrait[1, 2]);
            Assert.Equal(projection, TrackerUtils.ConvertProjectionMatrix(portrait, ScreenOrientation.Portrait, ScreenOrientation.LandscapeLeft));
            Matrix4x4 right = TrackerUtils.ConvertProjectionMatrix(projection, ScreenOrientation.LandscapeLeft, ScreenOrientation.LandscapeRight);
            Assert.Equal(-0.1f, right[0, 2]);

            Vector2 landscapeScale = TrackerUtils.ComputeScaleForAspect(new Vector2(1280, 720), new Vector2(1024, 768), ScreenOrientation.LandscapeLeft);
            Assert.Equal(4f / 3f, landscapeScale.x, 4);
            Assert.Equal(1f, landscapeScale.y);
            Vector2 portraitScale = TrackerUtils.ComputeScaleForAspect(16f / 9f, 0.75f, ScreenOrientation.Portrait);
            Assert.Equal(1f, portraitScale.x);
            Assert.Equal(4f / 3f, portraitScale.y, 4);
            Assert.Equal(new Vector2(1f, 2f), TrackerUtils.ComputeScaleForTexture(new Vector2(1280, 720), new Vector2(640, 360), ScreenOrientation.Portrait, new Vector2(1f, 2f)));

            var offset = new Vector2(0.1f, 0.9f);
            var scale = new Vector2(0.8f, -0.8f);
            TrackerUtils.FlipFrameAxisYForOrientation(ScreenOrientation.Portrait, ScreenOrientation.Portrait, ref offset, ref scale);
            TrackerUtils.FlipFrameAxisYForOrientation(ScreenOrientation.LandscapeLeft, ScreenOrientation.Portrait, ref offset, ref scale);
            Assert.Equal(new Vector2(0.1f, 0.9f), offset);
            TrackerUtils.FlipFrameAxisYForOrientation(ScreenOrientation.LandscapeLeft, ScreenOrientation.LandscapeRight, ref offset, ref scale);
            Assert.Equal(0.1f, offset.y, 4);
            Assert.Equal(0.8f, scale.y);
        }

        // The meta tracker without a current tracker: safe defaults for status queries, errors for actions.
        [Fact]
        public void MetaTrackerWithoutTrackerRefusesActions()
        {
            var meta = new MetaTracker(null);
            Assert.Equal(TrackerStatus.NotInitialized, meta.TrackerStatus);
            Assert.Equal(InitializationStatus.Fail, meta.InitializationStatus);
            Assert.False(meta.IsTargetFound("Box"));
            Assert.Null(meta.ProjectionMatrix);
            Assert.Throws<System.Exception>(() => meta.StartTracking());
            Assert.Throws<System.Exception>(() => meta.FrameScale);
            Assert.Throws<System.Exception>(() => meta.PerformFrameUpdate());
        }

        // VuMark data: numbers, strings and bytes as the target's text.
        [Fact]
        public void TargetDataPrintsItsType()
        {
            Assert.Equal("7", new TargetData(7UL).ToString());
            Assert.Equal("AB", new TargetData("AB").ToString());
            Assert.Equal("01-02", new TargetData(new byte[] { 1, 2 }).ToString());
        }
    }
}
