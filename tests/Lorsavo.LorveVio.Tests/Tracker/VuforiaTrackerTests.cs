/*
 * Drives VuforiaTracker through meta against a data set file holding an image target, a VuMark and
 * a model target. The tests check status changes, camera state, found and lost events, VuMark
 * names, the frame texture and its scale, poses kept while paused, extended tracking and the model
 * target's guide image. The constructor writes the data set into streaming assets, builds an
 * inactive AR camera prefab, clears the tracker's static instance by reflection so each test gets
 * a new one, and sets it as meta's current tracker; Dispose deinitializes it if a test left it
 * initialized. The last two tests cover EnableExtendedTrackingBehaviour with the setup and tracker
 * registered in IoCContainer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Lorsavo.LorveVio.Core.BasicTypes;
using Lorsavo.LorveVio.Core.Tracker;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Experience.Tracker;
using Lorsavo.LorveVio.MLC;
using Lorsavo.LorveVio.MLC.Authorization;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Tracker
{
    public class VuforiaTrackerTests : TrackerFixture
    {
        readonly VuforiaTracker vuforia;
        readonly VuforiaConfiguration config;

        public VuforiaTrackerTests()
        {
            // Three trackables of different kinds: an ImageTarget Box with size '1 1', a VuMark
            // Mark and a ModelTarget Engine; only Box and a Mark instance get entries in the
            // TargetConfiguration below.
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "targets.xml"),
                "<QCARConfig><Tracking><ImageTarget name='Box' size='1 1'/><VuMark name='Mark'/><ModelTarget name='Engine'/></Tracking></QCARConfig>");
            // The prefab holds a VuforiaBehaviour with a child Camera, which the first test finds
            // through VuforiaBehaviour.Instance to check the far plane taken from FarPlane.
            var prefab = new GameObject("ARCamera");
            prefab.SetActive(false);
            prefab.AddComponent<VuforiaBehaviour>();
            new GameObject("Camera", typeof(Camera)).transform.SetParent(prefab.transform);
            Host.MakePrefabAsset(prefab);

            // The tracker is a process-wide singleton: start each test from a fresh one.
            typeof(VuforiaTracker).GetField("vuforiaTracker", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            vuforia = VuforiaTracker.GetVuforiaTracker(unity, prefab);
            // Box is configured with ExtendedTracking and a display name. Mark_7 names a VuMark
            // with instance id 7, and the found event 'Mark 7' shows that the [data] in its name
            // is expected to be replaced by the mark's data.
            config = new VuforiaConfiguration
            {
                ConfigurationFile = "targets.xml",
                NearPlane = 0.05f,
                FarPlane = 50f,
                TargetConfiguration = new Dictionary<string, TargetConfiguration>
                {
                    { "Box", new TargetConfiguration { Name = "Box label", ExtendedTracking = true, ReferencePose = new PosRotScale() } },
                    { "Mark_7", new TargetConfiguration { Name = "Mark [data]", ReferencePose = new PosRotScale() } },
                },
            };
            // The tests act through meta, so it must wrap this tracker before any test calls
            // Initialize.
            meta.CurrentTracker = vuforia;
        }

        /// <summary>
        /// Deinitialize runs only when a test left the tracker initialized; a test that never
        /// called Initialize goes straight to the base cleanup.
        /// </summary>
        public override void Dispose()
        {
            if (vuforia.TrackerStatus != TrackerStatus.NotInitialized)
            {
                vuforia.Deinitialize();
            }
            base.Dispose();
        }

        /// <summary>
        /// A minimal ILorveVioSetup with no login that is always initialized. Load stores the app
        /// and then raises LorveVioAppLoadedEvent, which lets a test load the app after a behaviour
        /// has subscribed.
        /// </summary>
        class Setup : ILorveVioSetup
        {
            public bool UseLoginService { get { return false; } }
            public bool AutoLoginEnabled { get { return false; } }
            public Credentials AutoLoginCredentials { get { return null; } }
            public bool IsInitialized { get { return true; } }
            public bool LandscapeOnlyOrientation { get { return false; } }
            public LorveVioApp LorveVioApp { get; set; }
            public ITargetLostBehaviour TargetLostBehaviour { get { return null; } }
            public LoginBehaviour LoginScreen { get { return null; } }
            public ProjectSettings ProjectSettings { get { return null; } }
            public event EventHandler InitializedEvent;
            public event EventHandler LorveVioAppLoadedEvent;
            public void LoadLorveVioApp(string configResourceId) { }
            public void SetupDeviceOrientations() { }
            public void Load(LorveVioApp app) { LorveVioApp = app; LorveVioAppLoadedEvent?.Invoke(this, EventArgs.Empty); }
        }

        /// <summary>
        /// A linear search of every TrackableBehaviour in the scene by TrackableName that returns
        /// null when none matches, which the first test uses to see that Deinitialize removed the
        /// targets.
        /// </summary>
        static TrackableBehaviour Target(string name)
        {
            foreach (TrackableBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<TrackableBehaviour>())
                if (behaviour.TrackableName == name) return behaviour;
            return null;
        }

        // Job 48: initialize from a data set, camera and tracking started and stopped, found/lost, VuMark data, poses.
        [Fact]
        public void VuforiaTrackerTracksTargetsOfItsDataSet()
        {
            // Initialize alone reports Initialized without tracking, and after one frame the only
            // event is 'stopped'.
            meta.Initialize(config);
            Assert.Equal(TrackerStatus.Initialized, meta.TrackerStatus);
            Assert.Equal(InitializationStatus.Success, meta.InitializationStatus);
            Camera arCamera = VuforiaBehaviour.Instance.GetComponentInChildren<Camera>();
            Assert.Equal(50f, arCamera.farClipPlane);
            Host.Step();
            Assert.Equal(new[] { "stopped" }, events.ToArray());

            // Tracking needs a frame to start. Afterwards the camera is active, Box has the
            // extended tracking set in its configuration, and the projection handed on equals the
            // AR camera's.
            meta.StartTracking();
            Host.Step();
            Assert.Equal(TrackerStatus.Tracking, meta.TrackerStatus);
            Assert.True(CameraDevice.Instance.IsActive());
            Assert.True(((ObjectTargetImpl)Target("Box").Trackable).ExtendedTracking);
            Assert.Equal(arCamera.projectionMatrix, lastProjection);

            // A 1024x512 texture carries a 640x480 video frame, and the scale check below depends
            // on both ratios.
            var frame = new Texture2D(1024, 512);
            VuforiaRenderer.Instance.SetVideoBackground(frame, 640, 480);
            // With the camera 5 units behind the origin, the found target's pose is expected at
            // (0,0,5).
            VuforiaBehaviour.Instance.transform.localPosition = new Vector3(0, 0, -5);
            // DETECTED then TRACKED yields a single found event for Box.
            Target("Box").SetStatus(TrackableBehaviour.Status.DETECTED);
            Target("Box").SetStatus(TrackableBehaviour.Status.TRACKED);
            // The numeric instance id 7 matches the configured key Mark_7, which supplies the name
            // template.
            Target("Mark").GetComponent<VuMarkBehaviour>().VuMarkTarget = new VuMarkTarget(new InstanceId(BitConverter.GetBytes(7UL), InstanceIdType.NUMERIC));
            Target("Mark").SetStatus(TrackableBehaviour.Status.TRACKED);
            // Two frames let both found events and the pose update arrive.
            Host.Step(2);

            Assert.Same(frame, meta.CameraFrameTexture);
            // The checked ratio is y = -x * (480/640) * (1024/512) = -1.5x to three decimals, so
            // both the video aspect and the texture aspect enter the scale, with the sign of y
            // inverted.
            Assert.Equal(-meta.FrameScale.y, meta.FrameScale.x * 480f / 640f * 1024f / 512f, 3);
            Assert.Equal(new[] { "stopped", "started", "found Box Box label", "found Mark Mark 7 7" }, events.ToArray());
            AssertNear(new Vector3(0, 0, 5), lastUpdate.Position);
            Assert.True(meta.IsTargetFound("Mark 7"));

            events.Clear();
            // Box passes through EXTENDED_TRACKED to NO_POSE and is reported lost once.
            // StopTracking(false) then reports Mark lost and leaves the tracker at CameraRunning
            // rather than NotInitialized.
            Target("Box").SetStatus(TrackableBehaviour.Status.EXTENDED_TRACKED);
            Target("Box").SetStatus(TrackableBehaviour.Status.NO_POSE);
            meta.StopTracking(false);
            Assert.Equal(TrackerStatus.CameraRunning, meta.TrackerStatus);
            Assert.Equal(new[] { "lost Box", "lost Mark", "stopped" }, events.ToArray());

            // The trackables are gone one frame after Deinitialize.
            meta.Deinitialize();
            Assert.Equal(TrackerStatus.NotInitialized, meta.TrackerStatus);
            Host.Step();
            Assert.Null(Target("Box"));
        }

        // Job 48: pause keeps the found targets and answers a rotation from the stored pose; the freeze button
        // resumes; extended tracking on and off; the model target's guide image.
        [Fact]
        public void PausedVuforiaTrackerKeepsTargetsUntilResumed()
        {
            meta.Initialize(config);
            meta.StartTracking();
            Host.Step();
            // Box is found with the camera at x = 1, which sets the pose kept during the pause.
            VuforiaBehaviour.Instance.transform.localPosition = new Vector3(1, 0, 0);
            Target("Box").SetStatus(TrackableBehaviour.Status.TRACKED);
            Host.Step();

            // The freeze button's fields are set while its object is inactive, so they are in
            // place before the behaviour wakes.
            var freeze = new GameObject("freeze");
            freeze.SetActive(false);
            var behaviour = freeze.AddComponent<FreezeTrackerBehaviour>();
            var button = freeze.AddComponent<Button>();
            var icon = freeze.AddComponent<UnityEngine.UI.Image>();
            var startIcon = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
            SetField(behaviour, "trackerButton", button);
            SetField(behaviour, "buttonImage", icon);
            SetField(behaviour, "startIcon", startIcon);
            freeze.SetActive(true);

            events.Clear();
            // Freezing stops the camera, shows startIcon and sends only 'stopped'; Box going to
            // NO_POSE while paused sends no lost event yet.
            behaviour.FreezeTracking();
            Host.Step();
            Assert.Equal(TrackerStatus.Paused, meta.TrackerStatus);
            Assert.Same(startIcon, icon.sprite);
            Assert.False(CameraDevice.Instance.IsActive());
            Target("Box").SetStatus(TrackableBehaviour.Status.NO_POSE);
            Assert.Equal(new[] { "stopped" }, events.ToArray());

            // While paused, a change to portrait makes the tracker answer from the stored pose,
            // and the offset of length 1 is expected back on the y axis.
            Screen.orientation = ScreenOrientation.Portrait;
            Host.Step();
            AssertNear(new Vector3(0, 1, 0), lastUpdate.Position);

            // Resuming reports the held-back loss of Box before 'started', clears the icon and
            // leaves the button interactable.
            behaviour.ToggleTracking();
            Host.Step(2);
            Assert.Equal(TrackerStatus.Tracking, meta.TrackerStatus);
            Assert.Null(icon.sprite);
            Assert.True(button.interactable);
            Assert.Equal(new[] { "stopped", "lost Box", "started" }, events.ToArray());

            // Extended tracking is switched per trackable: turning it off clears it on Box, and
            // turning it on sets it on Engine too, which has no configuration entry.
            vuforia.StopExtendedTracking();
            Assert.False(vuforia.IsExtendedTracking);
            Assert.False(((ObjectTargetImpl)Target("Box").Trackable).ExtendedTracking);
            vuforia.StartExtendedTracking();
            Assert.True(((ObjectTargetImpl)Target("Engine").Trackable).ExtendedTracking);

            // No guide image is available until the model target's first guide view has one, and
            // the 4x2 image comes back as a texture 4 wide.
            Texture2D guide;
            Assert.False(meta.TryGetTargetLostImage(out guide));
            ((ModelTarget)Target("Engine").Trackable).GetGuideView(0).Image = new Vuforia.Image(4, 2, new Color32[8]);
            Assert.True(meta.TryGetTargetLostImage(out guide));
            Assert.Equal(4, guide.width);
        }

        // Job 48: EnableExtendedTrackingBehaviour starts extended tracking when its scene is (or becomes) visible.
        [Fact]
        public void ExtendedTrackingStartsWithItsScene()
        {
            // An app with one ARScene 'workshop' that is already shown, and a container that
            // resolves the setup and the tracker.
            var sceneManager = new SceneManager();
            var app = new LorveVioApp(sceneManager, null);
            var scene = new ARScene("workshop", app, null);
            app.Scenes.Add(scene);
            sceneManager.ShowScene(scene);
            IoCContainer.Initialize(c =>
            {
                c.Register<ILorveVioSetup>(new Setup { LorveVioApp = app });
                c.Register<ITracker>(meta);
            });

            var behaviourObject = new GameObject("extended tracking");
            behaviourObject.SetActive(false);
            // sceneIds is set while the object is inactive, so the behaviour sees it when it first
            // runs; extended tracking is expected only after a frame.
            SetField(behaviourObject.AddComponent<EnableExtendedTrackingBehaviour>(), "sceneIds", new[] { "workshop" });
            behaviourObject.SetActive(true);
            Assert.False(vuforia.IsExtendedTracking);
            Host.Step();
            Assert.True(vuforia.IsExtendedTracking);
        }

        // Job 48: destroyed without a container, or before the app loaded, it throws nothing, and the app loaded later starts nothing.
        [Fact]
        public void ExtendedTrackingBehaviourDestroyedEarlyLeavesQuietly()
        {
            // Exceptions logged while the behaviours start and are destroyed are collected, so the
            // assertion below can expect none.
            var errors = new List<string>();
            Application.LogCallback log = (text, trace, type) => { if (type == LogType.Exception) errors.Add(text); };
            Application.logMessageReceived += log;
            var setup = new Setup();
            // The container is marked uninitialized by reflection, so the first pass runs without
            // a container; the second pass has one whose setup has no app loaded yet.
            typeof(IoCContainer).GetProperty("IsInitialized").SetValue(null, false);
            for (int i = 0; i < 2; i++)
            {
                var behaviourObject = new GameObject("extended tracking");
                behaviourObject.SetActive(false);
                SetField(behaviourObject.AddComponent<EnableExtendedTrackingBehaviour>(), "sceneIds", new[] { "workshop" });
                behaviourObject.SetActive(true);
                Host.Step();
                UnityEngine.Object.Destroy(behaviourObject);
                Host.Step();
                IoCContainer.Initialize(c => { c.Register<ILorveVioSetup>(setup); c.Register<ITracker>(meta); });
            }
            Application.logMessageReceived -= log;
            Assert.Empty(errors);

            var sceneManager = new SceneManager();
            var app = new LorveVioApp(sceneManager, null);
            var scene = new ARScene("workshop", app, null);
            app.Scenes.Add(scene);
            sceneManager.ShowScene(scene);
            // Loading the app now with 'workshop' shown must not start extended tracking, because
            // both behaviours are already destroyed.
            setup.Load(app);
            Assert.False(vuforia.IsExtendedTracking);
        }
    }
}
