using Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions;
using Lorsavo.LorveVio.Experience.ARCameraManagement;
using Lorsavo.LorveVio.Experience.ProjectBase;
using Lorsavo.LorveVio.Project;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Tracker
{
    public class ARCameraTests : TrackerFixture
    {
        class Changer : IProjectionMatrixChanger
        {
            readonly Matrix4x4 matrix;
            readonly int priority;

            public Changer(Matrix4x4 matrix, int priority)
            {
                this.matrix = matrix;
                this.priority = priority;
            }

            public Matrix4x4 GetProjectionMatrix() { return matrix; }
            public int GetPriority() { return priority; }
        }

        static T Add<T>(GameObject gameObject, params object[] fields) where T : Component
        {
            gameObject.SetActive(false);
            var component = gameObject.AddComponent<T>();
            for (int i = 0; i < fields.Length; i += 2) SetField(component, (string)fields[i], fields[i + 1]);
            gameObject.SetActive(true);
            return component;
        }

        // Job 53: the camera frame into the raw image and the background material, by orientation.
        [Fact]
        public void BackgroundsShowTrackerFrame()
        {
            StartFakeTracker();
            var image = new GameObject("image", typeof(RectTransform)).AddComponent<RawImage>();
            Add<ARVideoBackground>(new GameObject("video"), "shader", Shader.Find("Unlit"), "image", image);
            var background = Add<DrawBackground>(new GameObject("background", typeof(Camera)), "shader", Shader.Find("Unlit"));
            Screen.orientation = ScreenOrientation.Portrait;
            Host.Step(2);

            Assert.Same(meta.CameraFrameTexture, image.texture);
            Assert.Equal(new Rect(meta.FrameOffset.x, meta.FrameOffset.y, meta.FrameScale.x, meta.FrameScale.y), image.uvRect);
            Assert.Equal(270f, image.rectTransform.localEulerAngles.z, 3);
            Assert.Equal(600f / 800f, image.rectTransform.localScale.x, 4);
            Assert.Equal(CameraClearFlags.SolidColor, background.GetComponent<Camera>().clearFlags);
            Assert.Equal(new Vector2(1, 0), GL.TexCoords[0]);

            Screen.orientation = ScreenOrientation.LandscapeLeft;
            Host.Step(2);
            Rect landscape = image.uvRect;
            Assert.Equal(0f, image.rectTransform.localEulerAngles.z);
            Assert.Equal(Vector2.zero, GL.TexCoords[0]);

            // Allowing rotation, as the setup does, leaves the screen and the frame as they are.
            Screen.orientation = ScreenOrientation.AutoRotation;
            Host.Step(2);
            Assert.Equal(landscape, image.uvRect);
        }

        // Job 53: changers multiplied in priority order into the camera (or onto its own matrix), mirrored by CopyARCamera; RenderTest's globals.
        [Fact]
        public void ProjectionMatrixManagerAppliesChangersInPriorityOrder()
        {
            Matrix4x4 perspective = Matrix4x4.Perspective(40f, 4f / 3f, 0.1f, 100f);
            Matrix4x4 shift = Matrix4x4.identity;
            shift[0, 3] = 0.5f;
            matchMaker.Register(new Changer(perspective, 2));
            matchMaker.Register(new Changer(shift, 1));
            var arCamera = new GameObject("ar camera", typeof(Camera));
            arCamera.tag = "MainCamera";
            var manager = arCamera.AddComponent<ProjectionMatrixManager>();
            var copy = Add<CopyARCamera>(new GameObject("copy", typeof(Camera)));
            bool changed = false;
            manager.EventCameraSettingsChanged += (s, e) => changed = true;
            Host.Step();

            Assert.True(changed);
            Assert.Equal(shift * perspective, arCamera.GetComponent<Camera>().projectionMatrix);
            Assert.Equal(40f, manager.Fov, 3);
            Assert.Equal(40f, copy.GetComponent<Camera>().fieldOfView, 3);
            manager.SetLocalPosition(new Vector3(0, 1, 0));
            Assert.Equal(new Vector3(0, 1, 0), copy.transform.position);
            manager.multiplyDefaultCamMatrix = true;
            Host.Step();
            Assert.Equal(arCamera.GetComponent<Camera>().projectionMatrix.ComputeFieldOfView(), manager.Fov, 3);

            StartFakeTracker();
            Host.SetLayerName(9, "FadeLayer");
            var renderObject = new GameObject("object");
            Add<RenderTest>(new GameObject("render", typeof(Camera)), "renderObject", renderObject, "glowPower", 2f);
            Host.Step();
            Assert.Same(meta.CameraFrameTexture, Shader.GetGlobalTexture("_BackgroundTex"));
            Assert.Equal(new Vector4(1, 1, 0, 0), Shader.GetGlobalVector("_BackgroundTex_ST"));
            Assert.Equal(2f, Shader.GetGlobalFloat("_GlowPower"));
            Assert.Equal(0, renderObject.layer);
        }
    }
}
