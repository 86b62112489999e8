/*
 * Tests the tracking windows on the TrackingTest setup. The dataset window lists the targets of a
 * data set and marks those without alignment. It passes a target to the alignment window, which
 * sets the pose from a typed value and a translate gizmo drag, snaps, switches the coordinate
 * system and saves an alignment file, then opens the config window. The config window adds a
 * configuration from a data set, saves it under a name and deletes another. SavedTrackers reads
 * the persistent config back as strings of the form name type target:dataset.
 */
using System.IO;
using System.Linq;
using Kender.uGUI;
using Lorsavo.LorveVio.Core.Tracker;
using Lorsavo.LorveVio.Experience.Settings;
using Lorsavo.LorveVio.Experience.Tracker;
using XmlUtils = Lorsavo.LorveVio.Core.Utils.XmlUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Lorsavo.LorveVio.Tests.SettingsWindows
{
    public class TrackerWindowsTests : TrackingTest
    {
        /// <summary>
        /// Built by BuildConfigWindow and used both directly and as the alignment window's link.
        /// </summary>
        TrackingConfigWindow configWindow;

        void BuildConfigWindow()
        {
            configWindow = Window<TrackingConfigWindow>("TrackingConfigWindow");
            // The template element is hidden so that only elements the window creates show up in
            // GetComponentsInChildren, which skips inactive objects by default.
            Get<TrackerConfigElement>(configWindow, "firstConfigElement").gameObject.SetActive(false);
        }

        // The saved configurations: name, type and data sets of each.
        string[] SavedTrackers()
        {
            // Reads the copy in persistentDataPath, where the windows save, not the repository
            // file.
            string xml = File.ReadAllText(Path.Combine(Application.persistentDataPath, "tracking/TrackingConfig.xml"));
            return XmlUtils.DeserializeFromString<TrackingConfigXml>(xml).Trackers
                .Select(t => t.Name + " " + t.TrackerType + " " + string.Join(",", t.TrackableObjects.Select(o => o.TargetId + ":" + o.Dataset))).ToArray();
        }

        // Job 58: the dataset window marks targets without alignment and opens the alignment window,
        // which sets the target's pose from typed values and gizmo drags and saves it; a data set in
        // no tracker then gets a new configuration in the config window.
        [Fact]
        public void DatasetWindowOpensTheAlignmentWhoseSavedPoseGetsAConfiguration()
        {
            StartTracking();
            // A camera tagged MainCamera, 10 units back from the origin, is provided for the
            // alignment window and its gizmo drag.
            var camera = new GameObject("Camera", typeof(Camera));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 0f, -10f);
            BuildConfigWindow();
            var alignment = Window<TrackerAlignmentWindow>("TrackerAlignmentWindow");
            // Window leaves fields that hold other windows empty, so the links are set here as a
            // scene would set them.
            Set(alignment, "trackingConfigWindow", configWindow);
            var gizmo = Get<TransformGizmo>(alignment, "transformGizmo");
            // Fill gives the gizmo no axis handles, so a translate handle along x is added under
            // its translate part.
            var axis = new GameObject("axis");
            axis.transform.SetParent(Get<GameObject>(gizmo, "translateGizmo").transform, false);
            var handle = axis.AddComponent<TranslateAxisGizmo>();
            Set(handle, "translationAxis", Vector3.right);
            var datasets = Window<TrackableDatasetWindow>("TrackableDatasetWindow");
            Set(datasets, "trackerAlignmentWindow", alignment);
            Get<TrackableDatasetElement>(datasets, "firstDatasetElement").gameObject.SetActive(false);

            datasets.OpenWindow();
            Host.Step(3);
            // front has an alignment in box_alignment.xml, back has none and is marked.
            Assert.Equal(new[] { "front", "back (not aligned)" }, datasets.GetComponentsInChildren<TrackableDatasetElement>()
                .Select(e => Get<Text>(e, "targetIdText").text).ToArray());
            // Item 1 is other.xml, whose single target x is unaligned and in no tracker.
            Get<ComboBox>(datasets, "datasetFileComboBox").SelectItem(1);
            Host.Step(3);
            var element = datasets.GetComponentsInChildren<TrackableDatasetElement>().Single();
            Assert.Equal("x (not aligned)", Get<Text>(element, "targetIdText").text);
            Get<Button>(element, "alignmentButton").onClick.Invoke();
            Host.Step(3);
            Assert.False(datasets.gameObject.activeSelf);
            Assert.Equal("<b>Target-Id:</b> x <b>Name:</b> Box<b> Status:</b> target not found", Get<Text>(alignment, "statusText").text);

            var input = Get<TransformInput>(alignment, "transformInput");
            var x = Get<InputField>(input, "inputPositionX");
            x.text = "0.5";
            // Setting the text does not raise onEndEdit, so it is invoked directly; 0.5 becomes
            // the x of the reference pose.
            x.onEndEdit.Invoke(x.text);
            Assert.Equal(new Vector3(0.5f, 0f, 0f), meta.GetReferencePose("x").Pos);
            // An 80 pixel drag to the right along the handle's x axis moves the pose beyond 0.6,
            // and the input then shows the new x with two to five decimals.
            handle.OnBeginDrag(new PointerEventData(null) { position = Centre });
            handle.OnDrag(new PointerEventData(null) { position = Centre + new Vector2(80f, 0f), delta = new Vector2(80f, 0f) });
            handle.OnEndDrag(new PointerEventData(null) { position = Centre + new Vector2(80f, 0f) });
            float dragged = meta.GetReferencePose("x").Pos.x;
            Assert.True(dragged > 0.6f, "dragged to " + dragged);
            Assert.Equal(dragged.ToString("0.00###"), x.text);
            var options = Get<TrackerAlignmentOptions>(alignment, "trackerOptions");
            alignment.ToggleOptions();
            // The snap distance text and the toggle together make 0.25 the handle's snap distance.
            Get<InputField>(options, "snapTranslateInput").text = "0.25";
            Get<Toggle>(options, "snapToggle").isOn = true;
            Assert.Equal(0.25f, handle.SnapDistance);
            alignment.ToggleCoordinateSystem();
            Assert.Equal("Global", Get<Text>(alignment, "coordinateSystemText").text);

            // Saving writes other.xml_alignment.xml beside the data set and, with x in no tracker,
            // opens the config window.
            alignment.SaveAlignment();
            Host.Step(3);
            Assert.Contains("targetId=\"x\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "tracking/vuforia/other.xml_alignment.xml")));
            Assert.True(configWindow.gameObject.activeSelf);
            Get<InputField>(configWindow, "configNameInput").text = "Other";
            // The saved configuration lists target id 1 with the other.xml data set.
            Get<Button>(configWindow, "saveButton").onClick.Invoke();
            Assert.Equal("Other Vuforia 1:tracking/vuforia/other.xml", SavedTrackers().Last());
        }

        // An alignment window closed before its tracker is ready stays as closed, at its place, once the tracker is ready.
        [Fact]
        public void AlignmentWindowClosedBeforeItsTrackerIsReadyStaysClosedAtItsPlace()
        {
            StartTracking();
            var alignment = Window<TrackerAlignmentWindow>("TrackerAlignmentWindow");
            // Closed at once, before the three steps in which the tracker becomes ready.
            alignment.SetDataset(TrackerType.Vuforia, "front", "Box", Dataset);
            alignment.OpenWindow();
            alignment.CloseWindow();
            Host.Step(3);

            Assert.False(Get<TransformGizmo>(alignment, "transformGizmo").gameObject.activeSelf);
            Assert.Equal(new Vector2(640f, 360f), ((RectTransform)alignment.transform).anchoredPosition);
        }

        // Job 58: a new configuration from a listed data set, then an existing one deleted.
        [Fact]
        public void TrackingConfigWindowAddsADatasetConfigurationAndDeletesOne()
        {
            StartTracking();
            BuildConfigWindow();
            configWindow.OpenWindow();
            Host.Step(2);
            var configs = Get<ComboBox>(configWindow, "configurationComboBox");
            // The first entry creates a new configuration; the rest follow the file.
            Assert.Equal(new[] { "Add new configuration", "Snapshots", "Box" }, configs.Items.Select(i => i.Caption).ToArray());
            // Only box.xml, the one data set named in the config, is offered, although other.xml
            // lies in the same folder.
            Assert.Equal(new[] { "box.xml" }, Get<ComboBox>(configWindow, "datasetComboBox").Items.Select(i => i.Caption).ToArray());

            Get<Button>(configWindow, "addDatasetButton").onClick.Invoke();
            var element = configWindow.GetComponentsInChildren<TrackerConfigElement>().Single();
            Assert.Equal("1 Box box.xml", string.Join(" ", new[] { "targetIdText", "targetNameText", "datasetText" }.Select(f => Get<Text>(element, f).text)));
            // A save without a name keeps the window open; once it is named Front, saving closes
            // the window.
            Get<Button>(configWindow, "saveButton").onClick.Invoke();
            Assert.True(configWindow.gameObject.activeSelf);
            Get<InputField>(configWindow, "configNameInput").text = "Front";
            Get<Button>(configWindow, "saveButton").onClick.Invoke();
            Assert.False(configWindow.gameObject.activeSelf);
            Assert.Equal("Front Vuforia 1:tracking/vuforia/box.xml", SavedTrackers().Last());

            configWindow.OpenWindow();
            Host.Step(2);
            // The fake configuration's type is not in the window's type list: the type stays unselected.
            configs.SelectItem(1);
            Assert.Equal("Snapshots", Get<InputField>(configWindow, "configNameInput").text);
            // Item 2 is Box; deleting it leaves Snapshots and the new Front.
            configs.SelectItem(2);
            Assert.Equal("Box", Get<InputField>(configWindow, "configNameInput").text);
            Get<Button>(configWindow, "deleteButton").onClick.Invoke();

            Assert.Equal(new[] { "Snapshots", "Front" }, SavedTrackers().Select(t => t.Split(' ')[0]).ToArray());
        }
    }
}
