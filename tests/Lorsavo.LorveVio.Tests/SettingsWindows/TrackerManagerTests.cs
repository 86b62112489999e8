/*
 * Tests the tracker manager on the tracking setup that TrackingTest writes. The first test starts
 * with the active Snapshots config on the fake tracker, takes a snapshot, switches by name to the
 * Vuforia Box config with clip planes, and switches back by type. The second test shows a station
 * build setting sending startup to a tracking config that does not exist, which is logged and
 * leaves no tracker. The third drives the tracker setup window: it lists the configs, switches
 * them, toggles the tracker, camera, pause and extended tracking, and saves the active choice.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Kender.uGUI;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Tracker;
using Lorsavo.LorveVio.Experience.Settings;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lorsavo.LorveVio.Tests.SettingsWindows
{
    public class TrackerManagerTests : TrackingTest
    {
        // Job 57: the config loads on wake, the fake tracker runs; switching to Vuforia with clip planes, back, and a snapshot.
        [Fact]
        public void TrackerManagerLoadsTheConfigSwitchesTrackersSetsPlanesAndCapturesSnapshots()
        {
            // Snapshots is active because activeTracker is 0 in the config file, the first
            // configuration.
            StartTracking();
            Assert.Same(scene.TrackerManager, manager);
            Assert.Equal("Snapshots", manager.CurrentTrackerName);
            Assert.IsType<FakeTracker>(meta.CurrentTracker);

            // The snapshot is taken at the tracker's next target update.
            manager.CaptureSnapshot();
            ((FakeTracker)meta.CurrentTracker).ShowNextSnapshot();
            // Five steps let the requested snapshot be taken before the switch.
            Host.Step(5);
            // Switching by name to Box starts Vuforia, sets the AR camera's planes to 0.5 and 20,
            // and the aligned front target takes the pose 1, 0, 0 from box_alignment.xml.
            manager.SetTracker("Box", 0.5f, 20f);
            Host.Step(5);
            Assert.IsType<VuforiaTracker>(meta.CurrentTracker);
            Camera camera = Object.FindObjectsOfType<Camera>().Single(c => c.transform.parent.name == "ARCamera(Clone)");
            Assert.Equal(new[] { 0.5f, 20f }, new[] { camera.nearClipPlane, camera.farClipPlane });
            Assert.Equal(new Vector3(1f, 0f, 0f), meta.GetReferencePose("front").Pos);
            // Requesting Box again and then starting the fake tracker by type leaves no named
            // config, so CurrentTrackerName is null.
            manager.SetTracker("Box", 0.5f, 20f);
            manager.InitializeTracker(TrackerType.Fake, null);
            Host.Step(5);

            Assert.IsType<FakeTracker>(meta.CurrentTracker);
            Assert.Null(manager.CurrentTrackerName);
            Assert.Equal(3, initialized);
            Assert.Equal(2, Count("Deinitialize current tracker"));
            Assert.Single(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "snapshots"), "*.jpg"));
            // The new snapshot records the screen's landscape orientation, as the recorded one does.
            string snapshots = File.ReadAllText(Path.Combine(Application.persistentDataPath, "snapshots/snapshots.xml"));
            // Splitting on the attribute and subtracting one counts its occurrences: two, the
            // recorded entry and the new one.
            Assert.Equal(2, snapshots.Split(new[] { "screenOrientation=\"3\"" }, System.StringSplitOptions.None).Length - 1);
            // The named tracker comes back after the one started by type.
            manager.SetTracker("Box", 0.5f, 20f);
            Host.Step(5);
            Assert.IsType<VuforiaTracker>(meta.CurrentTracker);
        }

        [Fact]
        public void TheStationBuildSettingOverridesTheTrackingConfigAndAMissingConfigIsLogged()
        {
            // Written before Start so startup reads it; the redirected config does not exist, so
            // both messages are logged once and no tracker is current.
            File.WriteAllText(Path.Combine(Application.dataPath, "Resources/StationBuildSettings.json"),
                "{ \"itsListScenes\": [ { \"itsName\": \"Undefined\", \"itsTrackingConfig\": \"tracking/Station.xml\" } ] }");
            Start("apps/two-scenes.xml");

            Assert.Equal(1, Count("Use tracking-config from the station-build settings: tracking/Station.xml"));
            Assert.Equal(1, Count("Error reading the tracking-configuration: tracking/Station.xml"));
            Assert.Null(((MetaTracker)IoCContainer.Instance.Resolve<ITracker>()).CurrentTracker);
        }

        // Job 57: the setup window lists the trackers, switches them and drives tracker, camera, pause and extended tracking.
        [Fact]
        public void TrackerSetupWindowSwitchesAndDrivesTheTrackerAndSavesTheActiveConfiguration()
        {
            StartTracking();
            var setup = Window<TrackerSetupWindow>("TrackerSetupWindow");
            setup.OpenWindow();
            Host.Step();
            var combo = Get<ComboBox>(setup, "trackerConfigsComboBox");
            // The combo lists the configs in file order followed by an entry for the fake tracker;
            // the snapshot button is usable because the fake tracker is current.
            Assert.Equal(new[] { "Snapshots", "Box", "Fake Tracker" }, combo.Items.Select(i => i.Caption).ToArray());
            Assert.True(Get<Button>(setup, "showNextSnapshotButton").interactable);

            // Item 1 is Box, the Vuforia config.
            combo.SelectItem(1);
            Host.Step(5);
            Assert.IsType<VuforiaTracker>(meta.CurrentTracker);
            Text tracker = Get<Text>(setup, "trackerButtonText"), camera = Get<Text>(setup, "cameraButtonText");
            Text pause = Get<Text>(setup, "pausePlayTrackingButtonText"), extended = Get<Text>(setup, "extendedTrackingButtonText");
            // Stopping the tracker leaves the camera running, so the labels offer to start the
            // tracker and stop the camera.
            setup.ToggleStartStopTracker();
            Assert.Equal(TrackerStatus.CameraRunning, meta.TrackerStatus);
            Assert.Equal("Start tracker|Stop camera", tracker.text + "|" + camera.text);
            // Stopping the camera and starting it again brings the status back to Tracking, not
            // just to a running camera.
            setup.ToggleStartStopCamera();
            Assert.Equal("Start tracker|Start camera", tracker.text + "|" + camera.text);
            // A start takes effect at the tracker's next update.
            setup.ToggleStartStopCamera();
            Host.Step(2);
            Assert.Equal(TrackerStatus.Tracking, meta.TrackerStatus);
            setup.TogglePlayPauseTracker();
            Assert.Equal(TrackerStatus.Paused, meta.TrackerStatus);
            Assert.Equal("Play", pause.text);
            // The scene holds no running copy of the AR camera prefab that would start the camera again.
            Host.Step(2);
            // After two steps in the paused state the camera stays inactive.
            Assert.False(Vuforia.CameraDevice.Instance.IsActive());
            setup.TogglePlayPauseTracker();
            Assert.Equal("Pause", pause.text);
            setup.ToggleStartStopExtendedTracking();
            Assert.Equal("Stop\nextended tracking", extended.text);
            // Saving makes Box, index 1, the active tracker in the persistent copy of the config.
            setup.SaveAsActiveConfiguration();

            Assert.Contains("activeTracker=\"1\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "tracking/TrackingConfig.xml")));
            // Item 2, the fake entry, switches back; ShowNextSnapshot then raises one target-found
            // event before any further step.
            combo.SelectItem(2);
            Host.Step(5);
            Assert.IsType<FakeTracker>(meta.CurrentTracker);
            int found = 0;
            meta.TargetFoundEvent += (s, e) => found++;
            setup.ShowNextSnapshot();
            Assert.Equal(1, found);
        }
    }
}
