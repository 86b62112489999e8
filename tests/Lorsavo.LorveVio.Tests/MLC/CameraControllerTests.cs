/*
 * Tests camera controllers. FromCamera builds a controller from a new Unity camera with near plane
 * 0.1, aspect 2 and a matrix that scales x and y by 2. Near accepts vectors within 1e-3 of each
 * other. The tests check that InitializeFromCamera copies the camera and raises its projection
 * event before its pose event. They check that BasicLerpCameraController blends from a start
 * controller to an end controller over a time fade driven by frame steps and raises its end event
 * once per lerp. FocusLerpCameraController is driven directly by a progress value instead of by
 * frames.
 */
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.MLC;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.MLC
{
    public class CameraControllerTests : EngineTest
    {
        static CameraController FromCamera(Vector3 position, Vector3 forward, float fieldOfView)
        {
            var camera = new GameObject("camera", typeof(Camera)).GetComponent<Camera>();
            camera.transform.position = position;
            camera.transform.rotation = Quaternion.LookRotation(forward);
            camera.fieldOfView = fieldOfView;
            camera.nearClipPlane = 0.1f;
            camera.aspect = 2f;
            var controller = new CameraController();
            controller.InitializeFromCamera(camera, Matrix4x4.Scale(new Vector3(2, 2, 1)));
            return controller;
        }

        static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + " got " + actual);
        }

        [Fact]
        public void InitializeFromCameraCopiesProjectionThenPoseAndRaisesBothEvents()
        {
            var camera = new GameObject("camera", typeof(Camera)).GetComponent<Camera>();
            camera.transform.position = new Vector3(1, 2, 3);
            camera.fieldOfView = 45f;
            var controller = new CameraController();
            var log = new List<string>();
            controller.CameraProjectionEvent += (s, e) => log.Add("projection " + (e.ProjectionMatrix == camera.projectionMatrix));
            controller.CameraPoseEvent += (s, e) => log.Add("pose " + e.Position);
            controller.InitializeFromCamera(camera, Matrix4x4.identity);

            // The expected list fixes the order: projection first, carrying the camera's own
            // projection matrix, then pose.
            Assert.Equal(new[] { "projection True", "pose " + new Vector3(1, 2, 3) }, log);
            Assert.Equal(45f, controller.FieldOfView);
            Assert.Equal(camera.aspect, controller.AspectRatio);
            // 1000 is the far plane of a newly created Unity camera, left unchanged here.
            Assert.Equal(1000f, controller.FarClipPlane);
            // A camera at (1, 2, 3) with default rotation faces +z, so a point one unit ahead is
            // (1, 2, 4).
            Near(new Vector3(1, 2, 4), controller.LookAt);
        }

        [Fact]
        public void BasicLerpBlendsPoseAndProjectionOverTheFadeAndEndsOnTheEndPose()
        {
            // At 0.1 s per frame, a 1 s fade covers 10 frames.
            Host.FrameStep = 0.1f;
            var provider = UnityProvider.Create(new GameObject("provider").AddComponent<MonoBehaviour>());
            var start = FromCamera(new Vector3(0, 0, -10), Vector3.forward, 60f);
            var end = FromCamera(new Vector3(10, 0, 0), Vector3.left, 30f);
            var lerp = new BasicLerpCameraController(provider);
            int ended = 0;
            lerp.LerpEndEvent += (s, e) => ended++;

            lerp.StartLerp(start, end, 1f);
            Near(start.Position, lerp.Position);
            Assert.Equal(60f, lerp.FieldOfView);
            // After 5 frames (0.5 s), x lies between the start's 0 and the end's 10, and the field
            // of view lies between 60 and 30; the end event has not fired.
            Host.Step(5);
            Assert.InRange(lerp.Position.x, 1f, 9f);
            Assert.InRange(lerp.FieldOfView, 31f, 59f);
            Assert.Equal(0, ended);
            // Eight more frames bring the total to 1.3 s, past the fade, so the end event fires
            // once and the end pose and projection are taken exactly.
            Host.Step(8);

            Assert.Equal(1, ended);
            Near(end.Position, lerp.Position);
            Assert.Equal(0f, Quaternion.Angle(end.Rotation, lerp.Rotation), 2);
            Assert.Equal(30f, lerp.FieldOfView);
            Assert.Equal(end.ProjectionMatrix, lerp.ProjectionMatrix);

            lerp.StartLerp(end, start, 0.5f);
            Near(end.Position, lerp.Position);
            // A 0.5 s fade back finishes within 8 frames (0.8 s), raising the end event a second
            // time.
            Host.Step(8);
            Assert.Equal(2, ended);
            Near(start.Position, lerp.Position);
        }

        [Fact]
        public void FocusLerpKeepsTheCameraAimedAtTheMovingFocusAndEndsOnTheEndPose()
        {
            var provider = UnityProvider.Create(new GameObject("provider").AddComponent<MonoBehaviour>());
            var start = FromCamera(new Vector3(0, 0, -10), Vector3.forward, 60f);
            var end = FromCamera(new Vector3(10, 0, 0), Vector3.left, 30f);
            var lerp = new FocusLerpCameraController(provider);
            lerp.SetControllers(start, end);
            int poses = 0;
            lerp.CameraPoseEvent += (s, e) => poses++;

            // Progress 0.5 puts the position halfway from (0, 0, -10) to (10, 0, 0), at (5, 0,
            // -5), and the field of view halfway from 60 to 30, at 45. The aim is checked toward
            // the point (2.25, 0, 0).
            lerp.UpdateLerp(0.5f);
            Near(new Vector3(5, 0, -5), lerp.Position);
            Near((new Vector3(2.25f, 0, 0) - new Vector3(5, 0, -5)).normalized, lerp.Rotation * Vector3.forward);
            Assert.Equal(45f, lerp.FieldOfView, 3);
            Assert.Equal(start.ZoomMatrix, lerp.ZoomMatrix);

            lerp.UpdateLerp(1f);
            Near(end.Position, lerp.Position);
            Assert.Equal(0f, Quaternion.Angle(end.Rotation, lerp.Rotation), 2);
            Assert.Equal(30f, lerp.FieldOfView);
            // Each UpdateLerp call raised one pose event, two in all.
            Assert.Equal(2, poses);
        }
    }
}
